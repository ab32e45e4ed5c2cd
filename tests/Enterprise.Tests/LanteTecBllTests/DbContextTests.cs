/*
 * Checks LanteTec DbContext calls against FakeDb, reading each outcome from FakeDb.Log and the
 * queued Results: a statement list run in one transaction with shared parameters, GetArray closing
 * its reader, a procedure reader, and an output parameter read back by name. xUnit makes a new
 * class instance per test, so each test gets its own FakeDb with an empty Log.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using Xunit;

namespace Enterprise.Tests.LanteTecBllTests
{
    // DbContext (005 LanteTec.Dal) on the FakeDb connection, as the daos of 023 call it.
    public class DbContextTests
    {
        private readonly FakeDb _Db = new FakeDb();

        [Fact]
        public void AListOfStatementsRunsEachWithTheParameters()
        {
            // The one SqlParameter goes with both statements; the log shows '@X=1' on each, and
            // both sit between 'begin' and 'commit'.
            int done = _Db.NewContext().Execute(new List<string> { "update A set X=@X", "update B set X=@X" }, new SqlParameter("@X", "1"));

            Assert.Equal(2, done);
            Assert.Equal(new[] { "begin", "update A set X=@X | @X=1", "update B set X=@X | @X=1", "commit" }, _Db.Log);
        }

        [Fact]
        public void GetArrayClosesItsReader()
        {
            // One reader result with two rows, Id '01' and '02'; GetArray is expected to return
            // the first column of each.
            _Db.Results.Enqueue(FakeDb.Rows("Id", new object[] { "01" }, new object[] { "02" }));

            Assert.Equal(new object[] { "01", "02" }, _Db.NewContext().GetArray("select Id from Branch"));
            // LastReader is the reader FakeCommand handed out, so IsClosed shows whether GetArray
            // closed it.
            Assert.True(_Db.LastReader.IsClosed);
        }

        [Fact]
        public void AProcedureReaderIsReadBeforeItsReturnValueArrives()
        {
            // 'ret' makes @RETURN_VALUE a return-value parameter; it logs as NULL because Run logs
            // before filling outputs and Outputs holds nothing for it.
            _Db.ProcParams["Pr_List"] = new[] { "@RETURN_VALUE ret", "@BranchId" };
            _Db.Results.Enqueue(FakeDb.Rows("Id", new object[] { "S1" }));
            DynReportStoredProc proc = new DynReportStoredProc("Pr_List");
            proc.SetParamValue("BranchId", "01");

            IDataReader reader = _Db.NewContext().GetProcDataReader(proc);

            // The reader still yields 'S1' after GetProcDataReader returns, so the context hands
            // back an open reader.
            Assert.True(reader.Read());
            Assert.Equal("S1", reader[0]);
            Assert.Equal(new[] { "Pr_List | @RETURN_VALUE=NULL @BranchId=01" }, _Db.Log);
        }

        [Fact]
        public void AnOutputParameterIsReadBackByItsName()
        {
            // 'out' makes @TotalSize InputOutput, and Run copies Outputs["@TotalSize"] = 25 into
            // it after logging, so the log shows NULL while the read-back gives 25.
            _Db.ProcParams["Pr_Report"] = new[] { "@PageSize", "@TotalSize out" };
            _Db.Outputs["@TotalSize"] = 25;
            DynReportStoredProc proc = new DynReportStoredProc("Pr_Report");
            proc.SetParamValue("PageSize", 10);

            _Db.NewContext().ExecProc(proc);

            Assert.Equal(new[] { "Pr_Report | @PageSize=10 @TotalSize=NULL" }, _Db.Log);
            // Read back by the name without its '@' prefix.
            Assert.Equal(25, proc.GetParamValue("TotalSize"));
        }
    }
}
