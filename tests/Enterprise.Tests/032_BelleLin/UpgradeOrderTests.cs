using BelleLin;
using BelleLinExample;
using DorraVik;
using Xunit;

namespace Enterprise.Tests.PosLocalDbTests
{
    [Collection("PosLocalDb")]
    public class UpgradeOrderTests
    {
        [Fact]
        public void Run_TakesStepsInVersionOrderAndSkipsAppliedOnes()
        {
            object[] found = PosLocalDb.Run(UpgradeTwice);
            string[] run = (string[])found[0];

            // Dated steps first, then the numbered ones in numeric order.
            Assert.Equal("V10.2016.03.29.01", run[0]);
            Assert.True(System.Array.IndexOf(run, "V10.2019.03.31.02") < System.Array.IndexOf(run, "V10.1.1.20190404"));
            Assert.True(System.Array.IndexOf(run, "V10.2.2.20190515") < System.Array.IndexOf(run, "V10.11.1.20200109"));
            Assert.Equal("V10.38.2.20221024", run[run.Length - 1]);
            // With V10.38.1 stored only the last version runs again; then nothing is left.
            Assert.Equal(new[] { "V10.38.2.20221024" }, (string[])found[1]);
            Assert.Empty((string[])found[2]);
            Assert.Equal("V10.38.2.20221024", found[3]);
        }

        private static void UpgradeTwice()
        {
            LocalDatabase.Create();
            string[] all = UpgradePosRunner.Run().ToArray();
            UpgradeHelperBase.UpgradePosVersion("V10.38.1.20221017");
            string[] rest = UpgradePosRunner.Run().ToArray();
            PosLocalDb.Result(all, rest, UpgradePosRunner.Run().ToArray(), new SysSettingBLL().Load("System_Version_SQL").Value);
        }
    }
}
