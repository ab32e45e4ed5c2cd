using System;
using System.IO;
using PelmeRa.Web.AutoJobs;
using Xunit;

namespace Enterprise.Tests.PelmeRaWebStartTests
{
    /// <summary>
    /// DelUpgradePackJob (025) on the folder that posUpgradePackDir names (App.config). The cron
    /// trigger path is DelLogJobTests'; here Execute is called as the trigger calls it.
    /// The other jobs (TicketsBarToWX, EvtatixLedger*, RechargeStagingLimit, CloudsBarCode) begin
    /// with a SQL Server query, and CashAppJob with a call to a fixed host: no test here.
    /// The job runs in an AppDomain of its own with the test assembly's config: once a test of the
    /// web start has touched System.Web, ConfigurationManager in this domain reads the web config.
    /// </summary>
    public class DelUpgradePackJobTests
    {
        private static void RunJob()
        {
            new DelUpgradePackJob().Execute(null);
        }

        [Fact]
        public void ExecuteKeepsTheNewestSetupPackAndDeletesTheRest()
        {
            string dir = "/tmp/enterprise_tests_upgradepack";
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
            Directory.CreateDirectory(Path.Combine(dir, "V10.2017.06.12.01"));
            File.WriteAllText(Path.Combine(dir, "V10.2017.06.12.01", "BravoVo.exe"), "unpacked");
            foreach (string name in new[] { "PelmeRa_Setup_V10.2017.06.12.01.zip", "PelmeRa_Setup_V10.2018.01.05.01.zip", "PelmeRa_Setup_V9.2022.01.01.01.zip", "notes.txt" })
            {
                File.WriteAllText(Path.Combine(dir, name), name);
            }
            try
            {
                string bin = Path.GetDirectoryName(typeof(DelUpgradePackJob).Assembly.Location);
                AppDomain domain = AppDomain.CreateDomain("jobs", null, new AppDomainSetup
                {
                    ApplicationBase = bin,
                    ConfigurationFile = Path.Combine(bin, "Enterprise.Tests.dll.config")
                });
                try
                {
                    domain.DoCallBack(RunJob);
                }
                finally
                {
                    AppDomain.Unload(domain);
                }
                Assert.Equal(new[] { Path.Combine(dir, "PelmeRa_Setup_V10.2018.01.05.01.zip") }, Directory.GetFileSystemEntries(dir));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
