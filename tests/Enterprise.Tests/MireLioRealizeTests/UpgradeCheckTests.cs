/*
 * Runs the upgrade service in a second application domain whose configuration file points
 * posUpThegradePackDir at a temporary folder of empty package files, so the service reads that
 * setting without touching the test runner's own configuration. Runner is created inside that
 * domain, and the test calls it from outside. Results come back as plain string arrays. The test
 * checks which package each client version is offered and which files DelFile removes. The finally
 * block unloads the domain and then removes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ElleRio.Upgrade.BaseInfo;
using ElleRio.Upgrade.Enums;
using MireLio.Realize.WebPosUpgradeService;
using Xunit;

namespace Enterprise.Tests.MireLioRealizeTests
{
    /// <summary>
    /// WebPosUpgradeWCFService.CheckUpgradeVersion finds the newest upgrade-tool package in the
    /// folder the posUpThegradePackDir setting names; it runs in an application domain whose
    /// configuration file holds that setting. DelFile deletes only files in that folder.
    /// </summary>
    public class UpgradeCheckTests
    {
        /// <summary>
        /// Deriving from MarshalByRefObject makes CreateInstanceAndUnwrap return a proxy, so Check
        /// and Delete run inside the new domain and see its configuration file.
        /// </summary>
        public class Runner : MarshalByRefObject
        {
            public string[] Check(string clientVersion)
            {
                ServerInfo server = new WebPosUpgradeWCFService().CheckUpgradeVersion(new ClientInfo { ClientType = "EllaDex", ClientVersion = clientVersion });
                // The ServerInfo is flattened into strings so only an array crosses the domain
                // boundary: upgrade type, server version, then each offered file.
                List<string> result = new List<string> { server.UpgradeType.ToString(), server.ServerVersion };
                result.AddRange(server.Files);
                return result.ToArray();
            }

            public void Delete(string filePath)
            {
                new WebPosUpgradeWCFService().DelFile(filePath);
            }
        }

        [Fact]
        public void OlderClientGetsNewestPackageNewestClientGetsNoneAndOnlyPackagesAreDeleted()
        {
            // A Guid-named folder per run keeps parallel or repeated runs from sharing packages.
            string dir = Path.Combine(Path.GetTempPath(), "mirelio-upgrade-" + Guid.NewGuid().ToString("N"));
            string pack = Path.Combine(dir, "UpThegradePack");
            Directory.CreateDirectory(pack);
            File.WriteAllText(Path.Combine(pack, "EllaDex_Setup_V10.2020.05.01.01.zip"), "");
            File.WriteAllText(Path.Combine(pack, "EllaDex_Setup_V10.2021.03.02.01.zip"), "");
            // Sorted as text, V9 would come after V10: the newest is chosen by number.
            File.WriteAllText(Path.Combine(pack, "EllaDex_Setup_V9.2022.01.01.01.zip"), "");
            string config = Path.Combine(dir, "app.config");
            File.WriteAllText(config, "<configuration><appSettings><add key=\"posUpThegradePackDir\" value=\"" + pack + "\" /></appSettings></configuration>");
            // ApplicationBase is the runner's own folder, so the test and service assemblies load
            // in the new domain. Only the configuration file differs.
            AppDomain domain = AppDomain.CreateDomain("upgrade", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                Runner runner = (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);

                string[] older = runner.Check("V10.2020.05.01.01");
                string[] newest = runner.Check("V10.2021.03.02.01");

                // A client on V10.2020.05.01.01 is offered BravoVo with the highest version by
                // number and that package's full path.
                Assert.Equal(new[] { UpgradeType.BravoVo.ToString(), "V10.2021.03.02.01", Path.Combine(pack, "EllaDex_Setup_V10.2021.03.02.01.zip") }, older);
                // A client already on the newest version gets latest, an empty version and no
                // files.
                Assert.Equal(new[] { UpgradeType.latest.ToString(), "" }, newest);

                // DelFile removes a package in the upgrade folder and leaves any other file.
                string other = Path.Combine(dir, "other.txt");
                File.WriteAllText(other, "");
                // other.txt sits in the parent folder, outside the package folder, so this call
                // leaves it in place.
                runner.Delete(other);
                runner.Delete(Path.Combine(pack, "EllaDex_Setup_V9.2022.01.01.01.zip"));
                Assert.True(File.Exists(other));
                Assert.False(File.Exists(Path.Combine(pack, "EllaDex_Setup_V9.2022.01.01.01.zip")));
            }
            finally
            {
                // Unloading sits in finally, so the domain is released even when an assertion
                // fails.
                AppDomain.Unload(domain);
                Directory.Delete(dir, true);
            }
        }
    }
}
