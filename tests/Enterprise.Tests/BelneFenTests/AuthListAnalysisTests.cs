/*
 * Tests AuthListAnalysis against a licence list whose every value comes from one DecryUtil call,
 * paired with a connection string that reaches no SQL Server. The first test checks what each
 * getter reports for such a list, and that an empty dictionary counts as having no licence
 * information. The second test checks that each validation which needs the database throws a
 * SqlException instead of passing.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BelneFen;
using TellaVan.Model;
using Xunit;

namespace Enterprise.Tests.BelneFenTests
{
    public class AuthListAnalysisTests
    {
        // no SQL Server listens here
        private const string NoServer = "Data Source=127.0.0.1,1;Initial Catalog=ShopDb;User ID=sa;Password=x;Connect Timeout=2";

        // the list as DbSrvSpy reads it: every value through DecryUtil, which gives nothing back
        private static AuthListAnalysis UnreadList()
        {
            // All nine keys get the same value, the one DecryUtil returns for this input, so every
            // field the analysis reads holds identical content.
            var list = new[] { "CI", "CS", "PAT", "AC", "NAC", "SLTAC", "SSRD", "ED", "RED" }
                .ToDictionary(k => k, k => DecryUtil.DecryString("A1B2C3", "k1", 3));
            // The first test expects no exception from here, so building an AuthListAnalysis must
            // not open the database.
            return new AuthListAnalysis(NoServer, list);
        }

        [Fact]
        public void UnreadLicenceIsNotFormalNorFreeAndHasNoSeats()
        {
            AuthListAnalysis a = UnreadList();
            // True only because the dictionary has entries; the last assertion shows that an empty
            // dictionary gives false.
            Assert.True(a.AuthInfoExists());
            Assert.Equal(CustStatus.TempAuth, a.GetCustStatus());
            Assert.NotEqual(AuthType.None, a.GetAuthType());
            Assert.NotEqual(AuthType.Free, a.GetAuthType());
            // Both seat counts come back as the string "0", while the SLT count is numeric.
            Assert.Equal("0", a.GetAuthCount());
            Assert.Equal("0", a.GetNewAuthCountString());
            Assert.Equal(0, a.GetSLTAuthCount());
            Assert.Empty(a.GetStoreSiteRespData());
            Assert.Equal("", a.GetExpireDate());
            Assert.Null(a.GetRegExpireDate());
            // a missing entry reads as the marker SysController.GetCustName looks for
            Assert.Equal("-NotFoundEntryInSn-", a.GetCustName());
            Assert.False(new AuthListAnalysis(NoServer, new Dictionary<string, string>()).AuthInfoExists());
        }

        [Fact]
        public void ChecksNeverPassWithoutTheDbServer()
        {
            AuthListAnalysis a = UnreadList();
            // Even a zero count with empty strings is not judged before the database is contacted,
            // since a SqlException is expected and not a false result.
            Assert.Throws<SqlException>(() => a.ValidateAuthCount(0, "", ""));
            Assert.Throws<SqlException>(() => a.ValidateExpireDate());
            Assert.Throws<SqlException>(() => a.ValidateDbSrvEnviroment());
        }
    }
}
