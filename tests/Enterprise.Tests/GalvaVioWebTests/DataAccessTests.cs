/*
 * Exercises GalvaVio's DbContext against an in-memory SQLite database through a small IDbDriver,
 * then checks report procedure parameter lookup, connection-string preparation and grid footer
 * totals. Each database test opens its own context and closes it in finally, so its database lives
 * only as long as that connection. SqliteDriver implements only connection creation and named
 * parameters; parameter derivation and paged data sets throw, so these tests must not reach them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using GalvaVio.Web.DataAccess;
using GalvaVio.Web.Report;
using GalvaVio.Web.Utils;
using Mono.Data.Sqlite;
using Xunit;

namespace Enterprise.Tests.GalvaVioWebTests
{
    public class DataAccessTests
    {
        private class SqliteDriver : IDbDriver
        {
            /// <summary>
            /// Any path that needs derived procedure parameters or paging throws
            /// NotSupportedException here.
            /// </summary>
            public void DeriveParameters(IDbCommand cmd) { throw new NotSupportedException(); }
            public DataSet GetDataSet(IDbCommand cmd, int startIndex, int pageSize) { throw new NotSupportedException(); }
            public IDbConnection CreateConnection(string connectionString) { return new SqliteConnection(connectionString); }
            public bool UseParamName() { return true; }
        }

        [Fact]
        public void ExecuteOfASqlListIsAllOrNothing()
        {
            DbContext ctx = new DbContext(new SqliteDriver());
            // ':memory:' gives a new empty SQLite database bound to this connection, so each test
            // starts with no tables.
            ctx.SetConnection("Data Source=:memory:");
            ctx.Open();
            try
            {
                ctx.Execute("create table Item (Id int primary key)");
                // The expected 0L shows the count comes back as SQLite's 64-bit integer, not an
                // int, and that the statement with its '{where}' marker runs.
                Assert.Equal(0L, ctx.GetScalar("select count(*) from Item {where} Id > 0"));

                // Both inserts succeed, one row each, so the result is 2.
                Assert.Equal(2, ctx.Execute(new List<string> { "insert into Item values (1)", "insert into Item values (2)" }));
                // The second statement repeats primary key 1 and fails; Execute reports 0 rather
                // than throwing.
                Assert.Equal(0, ctx.Execute(new List<string> { "insert into Item values (3)", "insert into Item values (1)" }));
                // 3 was rolled back with the failed statement, so it can go in now.
                Assert.Equal(1, ctx.Execute(new List<string> { "insert into Item values (3)" }));
            }
            finally
            {
                // Closing the connection also discards the in-memory database.
                ctx.Close();
            }
        }

        [Fact]
        public void BlobIsStreamedWhole()
        {
            DbContext ctx = new DbContext(new SqliteDriver());
            ctx.SetConnection("Data Source=:memory:");
            ctx.Open();
            try
            {
                byte[] data = new byte[5000];
                // (byte)i wraps, so index 256 holds 0 again and the pattern 0 to 255 repeats
                // across all 5000 bytes.
                for (int i = 0; i < data.Length; i++)
                    data[i] = (byte)i;
                ctx.Execute("create table Pic (Id int, Data blob)");
                // The blob goes in as a SQLite hex literal: BitConverter gives '00-01-02-...', and
                // removing the dashes leaves the X'000102...' form.
                ctx.Execute("insert into Pic values (1, X'" + BitConverter.ToString(data).Replace("-", "") + "')");
                System.IO.MemoryStream strm = new System.IO.MemoryStream();

                // SaveToStream writes the blob into strm; comparing the full arrays catches
                // truncated as well as altered data.
                ctx.GetBlobReader("select Data from Pic where Id = 1").SaveToStream(strm);

                Assert.Equal(data, strm.ToArray());
            }
            finally
            {
                ctx.Close();
            }
        }

        [Fact]
        public void ReportProcParamsMatchDerivedNames()
        {
            DynReportStoredProc proc = new DynReportStoredProc("Sys_Pr_Report");
            proc.SetParamValue("PageSize", 50);

            // The value is set as 'PageSize' and read as '@pagesize', so the lookup ignores the
            // '@' prefix and letter case; an unset parameter such as @TotalSize reads as
            // DBNull.Value.
            Assert.Equal(50, proc.GetParamValue("@pagesize"));
            Assert.Equal(DBNull.Value, proc.GetParamValue("@TotalSize"));
        }

        /// <summary>
        /// Expected: with changeTestDb the '_test' suffix is dropped from Initial Catalog;
        /// otherwise MultipleActiveResultSets=true is appended, a Provider entry is removed, and a
        /// missing trailing ';' is added before the append. A string without a password comes back
        /// unchanged.
        /// </summary>
        [Theory]
        [InlineData("Data Source=127.0.0.1;Initial Catalog=Shop_test;User ID=sa;Pwd=x;", true,
            "Data Source=127.0.0.1;Initial Catalog=Shop;User ID=sa;Pwd=x;")]
        [InlineData("Data Source=127.0.0.1;Initial Catalog=Shop_test;User ID=sa;Pwd=x;", false,
            "Data Source=127.0.0.1;Initial Catalog=Shop_test;User ID=sa;Pwd=x;MultipleActiveResultSets=true")]
        [InlineData("Provider=SQLOLEDB;Data Source=127.0.0.1;Initial Catalog=Shop;User ID=sa;Pwd=x;", false,
            "Data Source=127.0.0.1;Initial Catalog=Shop;User ID=sa;Pwd=x;MultipleActiveResultSets=true")]
        [InlineData("Data Source=127.0.0.1;Initial Catalog=Shop;User ID=sa;Pwd=x", false,
            "Data Source=127.0.0.1;Initial Catalog=Shop;User ID=sa;Pwd=x;MultipleActiveResultSets=true")]
        [InlineData("Data Source=127.0.0.1;Initial Catalog=Shop;User ID=sa", false,
            "Data Source=127.0.0.1;Initial Catalog=Shop;User ID=sa")] // no password: left as given
        public void ConnStringIsPreparedForTheWebApp(string given, bool changeTestDb, string expected)
        {
            Assert.Equal(expected, FileOperUtil.DecryConnString(given, changeTestDb));
        }

        [Fact]
        public void GridFooterTakesTheTotalsRowByColumnName()
        {
            CGridView grid = new CGridView();
            grid.AddNumColumn("Amt");
            DataTable total = new DataTable();
            total.Columns.Add("Amt", typeof(decimal));
            total.Columns.Add("Qty", typeof(int));
            // Only Amt is a grid column; the totals table also holds Qty, which SetTotal has to
            // pass over because columns are matched by name.
            total.Rows.Add(12.50m, 3);

            grid.SetTotal(total);

            // The decimal 12.50 shows in the footer as '12.50', keeping its two decimal places.
            Assert.Equal("12.50", grid.FindColumn("Amt").FooterValue);
        }
    }
}
