/*
 * Checks that DataTableSource shows only the rows of the page set by a start position and page
 * size. It also checks that cell values and column types come from the DataTable, and that the
 * error for an unknown column names that column.
 */
using System;
using System.Data;
using VellaVio.Web;
using Xunit;

namespace Enterprise.Tests.VellaVioWebTests
{
    public class DataTableSourceTests
    {
        /// <summary>
        /// Builds a one-column int table where No equals the row index, so the first No on a page
        /// equals the page's start position.
        /// </summary>
        private static DataTable Rows(int count)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("No", typeof(int));
            for (int i = 0; i < count; i++) dt.Rows.Add(i);
            return dt;
        }

        [Theory]
        [InlineData(0, -1, 25, 0)]   // no paging: every row
        [InlineData(10, 10, 10, 10)] // a full page
        [InlineData(20, 10, 5, 20)]  // the last, partial page
        public void PageExposesItsSliceOfRows(int posStart, int pageSize, int count, int firstNo)
        {
            // With 25 rows, a page of 10 starting at 20 holds only rows 20 to 24, so the count is
            // 5 and the first No is 20.
            IDataSource src = new DataTableSource(Rows(25), posStart, pageSize);

            Assert.Equal(count, src.GetItemCount());
            Assert.Equal(firstNo, src.GetCellValue(src.GetItemObject(0), "No"));
            Assert.Equal(typeof(int), src.GetCellValueType("No"));
        }

        [Fact]
        public void UnknownColumnIsNamedInTheError()
        {
            IDataSource src = new DataTableSource(Rows(1));

            Exception e = Assert.Throws<Exception>(() => src.GetCellValueType("Price"));
            Assert.Contains("Price", e.Message);
        }
    }
}
