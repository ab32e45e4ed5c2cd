/*
 * Runs Config.Init inside an application domain of its own. That domain's base folder is a
 * temporary directory holding copies of the test and library assemblies and a generated
 * Web.Config, which the domain uses as its configuration. Runner is created in that domain and
 * returns the connection string and kind back across the domain boundary as a string array. The
 * domain is unloaded and the folder deleted whether or not Init succeeds. The theory checks the
 * cases with an encrypted password, with an upper-case key, and without any password.
 */
using System;
using System.IO;
using MireLio.Hosting;
using Xunit;

namespace Enterprise.Tests.MireLioHostingTests
{
    /// <summary>
    /// Config.Init reads the site's Web.Config: it runs in an application domain of its own whose
    /// base folder holds that file as the domain's configuration.
    /// </summary>
    public class ConfigInitTests
    {
        /// <summary>
        /// Deriving from MarshalByRefObject makes CreateInstanceAndUnwrap hand back a proxy, so
        /// Init and the static Config it fills run in the new domain, not in the test's.
        /// </summary>
        public class Runner : MarshalByRefObject
        {
            public string[] Init()
            {
                Config.Init();
                return new[] { Config.ConnectionString, Config.Kind };
            }
        }

        private static string[] InitWith(string connectionString)
        {
            // A GUID-named folder keeps repeated or parallel runs from sharing files.
            string dir = Path.Combine(Path.GetTempPath(), "mirelio-config-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // The new domain resolves assemblies from its own ApplicationBase, so everything
            // Runner and Config load must be copied beside the config file.
            foreach (string dll in new[] { "Enterprise.Tests.dll", "MireLio.Hosting.dll", "Quanerel.Core.dll", "ZalvoRa.Core.dll", "log4net.dll" })
                File.Copy(Path.Combine(bin, dll), Path.Combine(dir, dll));
            string config = Path.Combine(dir, "Web.Config");
            // appSettings holds the two keys the test reads back: the connection string under test
            // and the fixed kind "MIS".
            File.WriteAllText(config, "<configuration><appSettings><add key=\"ConnectionString\" value=\"" + connectionString + "\" /><add key=\"Kind\" value=\"MIS\" /></appSettings></configuration>");
            AppDomain domain = AppDomain.CreateDomain("config", null, new AppDomainSetup { ApplicationBase = dir, ConfigurationFile = config });
            try
            {
                Runner runner = (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
                return runner.Init();
            }
            finally
            {
                // Unloading first releases the assemblies loaded from the folder, which could
                // otherwise keep their files locked and make the recursive delete fail.
                AppDomain.Unload(domain);
                Directory.Delete(dir, true);
            }
        }

        // The password is kept encrypted (the site's Web.config: "sa_password" under the
        // connection-string key) and Init decrypts it; a string without one is kept.
        [Theory]
        [InlineData("Data Source=127.0.0.1;Initial Catalog=MireLio;User ID=sa;Password=Zq8GpLs1/ObTNYnJlhEeKhpNloOZ8Eli;", "Data Source=127.0.0.1;Initial Catalog=MireLio;User ID=sa;Password=sa_password;")]
        [InlineData("Data Source=127.0.0.1;User ID=sa;PASSWORD=Zq8GpLs1/ObTNYnJlhEeKhpNloOZ8Eli", "Data Source=127.0.0.1;User ID=sa;PASSWORD=sa_password")]
        [InlineData("Data Source=127.0.0.1;Integrated Security=true;", "Data Source=127.0.0.1;Integrated Security=true;")]
        public void PasswordIsDecryptedAndKindRead(string connectionString, string expected)
        {
            string[] result = InitWith(connectionString);

            // result[0] is the connection string and result[1] the kind, in the order Runner
            // returns them.
            Assert.Equal(expected, result[0]);
            Assert.Equal("MIS", result[1]);
        }
    }
}
