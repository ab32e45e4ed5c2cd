using System;
using System.Collections.Generic;
using System.Data;
using Enterprise.Tests.LanteTecBllTests;
using LanteTec.Dal;
using PelmeRa.Dal;
using PelmeRa.Dal.BaseInfo;
using Xunit;
using ZalvoRa.Core;

namespace Enterprise.Tests.PelmeRaDalTests
{
    // The DAOs of 023 against a recording connection (FakeDb of 004): the SQL text and parameters
    // each one builds from its condition, with no server.
    public class DaoQueryTests
    {
        private readonly FakeDb _Db = new FakeDb();

        private class Provider : DaoProvider
        {
            private readonly FakeDb _Db;
            public Provider(FakeDb db) { _Db = db; }
            protected override DbContext CreateContext(string dbName) { return _Db.NewContext(); }
        }

        private class Pager : IPagerInfo
        {
            public int Index, Size, Count;
            public void SetRecordCount(int value) { Count = value; }
            public int GetPageSize() { return Size; }
            public int GetActiveIndex() { return Index; }
            public int GetRecordCount() { return Count; }
        }

        private T Dao<T>() where T : BaseDao
        {
            Provider provider = new Provider(_Db);
            provider.Open(null);
            return (T)provider.GetDao(typeof(T));
        }

        // Like-filters are added only for non-empty values (operator id trimmed, name untrimmed);
        // an empty start date opens the range at 2000-1-1 and the end date runs to 23:59 of its day.
        [Theory]
        [InlineData("", "", "", "2024-03-01", "2024-03-31",
            "", "@BranchId=01 @BeginDate=2024-03-01 @EndDate=2024-03-31 23:59:00 ")]
        [InlineData("R1", " Ann ", "A", "", "2024-03-31",
            " and Retail.Id like '%' + @SheetId + '%'  and (Retail.OperId like '%' + @OperIdTrim + '%'  or Operator.Name like '%' + @OperId + '%')  and Retail.SellWay like '%' + @SellWay + '%' ",
            "@BranchId=01 @SheetId=R1 @OperIdTrim=Ann @OperId= Ann  @SellWay=A @BeginDate= 2000-1-1  @EndDate=2024-03-31 23:59:00 ")]
        public void RetailSheetListFiltersAndDateRange(string sheetId, string operId, string sellWay, string begin, string end, string filters, string parameters)
        {
            Dao<RetailEntryDao>().GetSheetTable(sheetId, operId, sellWay, begin, end, "01");

            string sql = Assert.Single(_Db.Log);
            Assert.EndsWith("and Retail.BranchId =@BranchId and Retail.OperId = Operator.Id" + filters
                + " and Retail.BusinessDate between @BeginDate and @EndDate   order by (Retail.OperDate) desc    | " + parameters, sql);
        }

        // A ';'-terminated branch list becomes one parameter per branch; the child ids come back
        // joined with ';'.
        [Fact]
        public void ChildBranchesOfABranchList()
        {
            _Db.Results.Enqueue(FakeDb.Rows("Id", new object[] { "01" }, new object[] { "0101" }));

            string ids = Dao<BranchDao>().GetAllChildByBranchs("01;02;");

            Assert.Equal("01;0101;", ids);
            string sql = Assert.Single(_Db.Log);
            Assert.Contains("charindex('\\'+@BranchId0+'\\',Relation) > 0  or  charindex('\\'+@BranchId1+'\\',Relation) > 0  ) ", sql);
            Assert.EndsWith("| @BranchId0=01 @BranchId1=02", sql);
        }

        // With a pager the list is counted first, then the page is read by nested TOP queries;
        // the field name of the like-filter is bracket-quoted and both queries keep the parameters.
        [Fact]
        public void PromotionListIsCountedThenPaged()
        {
            _Db.Results.Enqueue(25);

            Dao<PromotionMDao>().listByParamsD(new Pager { Index = 1, Size = 10 }, "Memo]x", "50%", "PX", "O1", "");

            Assert.Equal(2, _Db.Log.Count);
            Assert.StartsWith("select count(*)  from (", _Db.Log[0]);
            Assert.Contains("and a.[Memo]]x] like '%' + @FieldValue + '%'  and a.Type = @SheetType", _Db.Log[0]);
            Assert.Contains("SELECT TOP 10 KeyID FROM", _Db.Log[1]);
            Assert.Contains("(SELECT TOP 20 * FROM", _Db.Log[1]);
            Assert.All(_Db.Log, s => Assert.EndsWith("| @FieldValue=50% @SheetType=PX @OperId=O1", s));
        }

        // The month plans are filtered by month range with yyyyMM parameters; the column name of
        // the by-column lookup must be a plain identifier, anything else is refused unsent.
        [Fact]
        public void MonthPlanRangeAndRefusedColumn()
        {
            Dao<PelmeRa.Dal.Analysis.OperatorMonthSalesPlanDao>().listByParamsD("2024", "3", "2024", "12");
            Assert.EndsWith("where a.MonthYear between @FromMonth and @ToMonth order by a.MonthYear,a.OperatorId | @FromMonth=202403 @ToMonth=202412", Assert.Single(_Db.Log));

            Assert.Throws<ArgumentException>(() => Dao<ItemDao>().GetListItembyParam("Id]=1 or [Id", "x"));
            Assert.Single(_Db.Log);
        }
    }
}
