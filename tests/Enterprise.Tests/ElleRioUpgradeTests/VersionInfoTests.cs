/*
 * Calls VersionInfo.Compare with a local and a server version string and checks both the upgrade
 * flag and the version it reports.
 */
using ElleRio.Upgrade.BaseInfo;
using Xunit;

namespace Enterprise.Tests.ElleRioUpgradeTests
{
    public class VersionInfoTests
    {
        /// <summary>
        /// Only a later server string gives an upgrade; an equal or older server version reports no
        /// upgrade and keeps the local version, as the first three rows show.
        /// </summary>
        [Theory]
        [InlineData("V10.2019.01.07.01", "V10.2019.04.30.01", true, "V10.2019.04.30.01")]
        [InlineData("V10.2019.04.30.01", "V10.2019.04.30.01", false, "V10.2019.04.30.01")]
        [InlineData("V10.2019.04.30.01", "V10.2019.01.07.01", false, "V10.2019.04.30.01")]
        // a missing server version throws inside and falls back to the fixed version
        [InlineData("V10.2019.04.30.01", null, false, "2012.01.01")]
        public void CompareReportsAnUpgradeOnlyForANewerServerVersion(string local, string server, bool upgrade, string version)
        {
            CompareResult r = VersionInfo.Compare(local, server);
            Assert.Equal(upgrade, r.Result);
            Assert.Equal(version, r.Version);
        }
    }
}
