using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Enterprise.Tests.LanteTecBllTests;
using LanteTec.Dal;
using PelmeRa.Dal;
using PelmeRa.Dal.BaseInfo;
using PelmeRa.Dal.Report;
using PelmeRa.Dal.StockManage;
using PelmeRa.Dal.Vip;
using PelmeRa.Model;
using PelmeRa.Model.Vip;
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

        [Fact]
        public void AroundBranchesAreCountedThenPaged()
        {
            _Db.Results.Enqueue(25);

            Dao<BranchDao>().getBranchByAround("01", "1=1", new Pager { Index = 1, Size = 10 });

            Assert.Equal(2, _Db.Log.Count);
            Assert.Contains("SELECT TOP 10 KeyID FROM", _Db.Log[1]);
            Assert.EndsWith("| @BranchId=01", _Db.Log[1]);
        }

        // The mobile pick reads the suppliers of the asked rows only.
        [Fact]
        public void SupplierMobilePickReadsTheAskedRows()
        {
            Dao<PelmeRa.Dal.SMS.SelectMobleDao>().GetSupplierMobilePickData(11, 20, "1=1");

            Assert.Contains("where t.RowId BETWEEN 11 AND 20 ) order by  a.OperDate desc", Assert.Single(_Db.Log));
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

        // A combo saved for the first time with its parts has no old rows to delete; its parts
        // are written all the same.
        [Fact]
        public void ComboUpdateWritesPartsWhenNoOldRowsExist()
        {
            _Db.Results.Enqueue(0);
            ComboItem combo = new ComboItem { ItemId = "C1" };
            combo.Details.Add(new ComboItemEntry { ComboItemId = "C1", Sequence = 1, ItemId = "I1", ActualQty = 2, ActualPrice = 3, SubAmt = 6 });

            Dao<ComboItemDao>().UpdateComboItem(combo);

            Assert.StartsWith("delete from ComboItemEntry where ComboItemId=@ComboItemId;", _Db.Log[0]);
            Assert.Equal("insert into ComboItemEntry(ComboItemId,Sequence,ItemId,ActualQty,ActualPrice,SubAmt) values (@ComboItemId0,1,@ItemId0,2,3,6); | @ComboItemId0=C1 @ItemId0=I1", _Db.Log[1]);
        }

        // Names are picked by the quoted, quote-doubled list that CommonBiz.GetPickNamesByIds3
        // builds; an id with a quote in it keeps its one quote.
        [Fact]
        public void PickNamesTakeTheQuotedIdList()
        {
            Dao<CommonDao>().GetPickNamesByIds("Branch", "Name", "'01','O''B'");

            Assert.Equal("SELECT Name FROM Branch WHERE Id IN ('01','O''B') Order By charindex(','+ Rtrim(Id) +',', ',01,O''B,')", Assert.Single(_Db.Log));
        }

        // The pick page searches several fields given as a ';'-terminated list; the empty entry
        // after the last ';' adds no condition and no ' or '.
        [Fact]
        public void BranchSearchOverAFieldListEndingInSemicolon()
        {
            Dao<PBranchDao>().listByParamsD(null, "Id;Name;", "01", "O1", "");

            Assert.EndsWith(" and ( a.[Id] like '%01%' or  a.[Name] like '%01%')", Assert.Single(_Db.Log));
        }

        // The operators of a picking group come as one list joined by "','" (the form the query
        // once took inside its quotes); each is checked on its own.
        [Fact]
        public void PickingOperatorCheckTakesTheWholeGroup()
        {
            Dao<PelmeRa.Dal.Picking.PickingGroupDao>().existsPickingOper("P1", "01','02");

            Assert.EndsWith("OperatoeId in (@OperId0,@OperId1) | @PickingNo=P1 @OperId0=01 @OperId1=02", Assert.Single(_Db.Log));
        }

        // Margin rows taken from retail sales for one voucher stay within the chosen branches.
        [Fact]
        public void RetailMarginKeepsBranchesBesideTheVoucher()
        {
            Dao<PelmeRa.Dal.Promotion.PromotionMarginDao>().GetDetailFromRetail("S1", "2024-03-01", "2024-03-31 23:59:59", "'01','02'", "V1");

            string sql = Assert.Single(_Db.Log);
            Assert.Contains("and b.OperDate between @BeginDate and @EndDate   and b.BranchId in ('01','02') and g.SheetId=@VoucherId ", sql);
            Assert.EndsWith("| @SupplierId=S1 @BeginDate=2024-03-01 @EndDate=2024-03-31 23:59:59 @VoucherId=V1", sql);
        }

        // The id of a new template picture is the one its own insert made (the picture data is
        // then saved under it), not the highest id in the table.
        [Fact]
        public void TemplatePictureIdComesFromItsOwnInsert()
        {
            _Db.Results.Enqueue(1);
            _Db.Results.Enqueue(7m);

            string id = Dao<PelmeRa.Dal.Print.PosTemplateDao>().InsertPosTemplatePic("3", "O1", "Top", "80", "40");

            Assert.Equal("7", id);
            Assert.Equal(2, _Db.Log.Count);
        }

        // A sheet with no lines asks for the bulk entries of no items: the IN list is not left
        // empty (a syntax error on the server).
        [Fact]
        public void BulkEntriesOfNoItems()
        {
            Dao<BulkItemDao>().GetBulkItemEntryList("");

            Assert.EndsWith("WHERE ItemId IN (NULL)", Assert.Single(_Db.Log));
        }

        // The supplier's open vouchers for chosen branches up to the pay date: the promotion-margin
        // and cost-adjust parts are limited like the sheet part, and the operator's branches apply
        // to all three.
        [Fact]
        public void SupplierVouchersKeepBranchDateAndOperatorLimitsInEveryPart()
        {
            Dao<SupSheetStatusDao>().ListBySupplierId("S1", "O1", "01;02;", "2024-03-31");

            string sql = _Db.Log[_Db.Log.Count - 1];
            Assert.Equal(4, Regex.Matches(sql, Regex.Escape(" and a.BranchId in ('01','02')")).Count);
            Assert.Equal(3, Regex.Matches(sql, Regex.Escape(" AND convert(char(10),a.OperDate,120) <='2024-03-31'")).Count);
            Assert.Equal(3, Regex.Matches(sql, Regex.Escape("Sys_Fn_Select_OperatorBranch('O1')")).Count);
        }

        // The quoted column list of a report becomes one parameter per column.
        [Fact]
        public void ReportColumnsAreDeletedByParameters()
        {
            Dao<ReportDao>().DeleteSysReportSetupByParams("Rm_Query_CashierSum", "'RetailARMB','VipARMB'");

            Assert.EndsWith("ColumnCode in (@Col0,@Col1) | @ReportId=Rm_Query_CashierSum @Col0=RetailARMB @Col1=VipARMB", Assert.Single(_Db.Log));
        }

        // An item that is the parent of an open combine/split sheet is found by the parent's id.
        [Fact]
        public void OpenCombineSheetIsFoundByItsParentItem()
        {
            Dao<StocktakingBatchDao>().ItemInNotApproveSheet("P1");

            Assert.Matches(@"a\.ItemId from CombineSplit a\s+LEFT JOIN CombineSplitEntry b\s+ON a\.id=b\.SheetId\s+where a\.ApproveFlag='0' and a\.ItemId='P1'", Assert.Single(_Db.Log));
        }

        // A fixed-period gift keeps its own begin and end dates.
        [Fact]
        public void PaidVipGiftKeepsItsBeginDate()
        {
            DateTime begin = new DateTime(2024, 3, 1), end = new DateTime(2024, 3, 31);

            Dao<PaidVipSendGiftDao>().InsertEntry(new PaidVipSendGift { VipClsId = "C1", GiftBeginDate = begin, GiftEndDate = end });

            Assert.Contains("@GiftBeginDate=" + Convert.ToString(begin) + " @GiftEndDate=" + Convert.ToString(end) + " ", Assert.Single(_Db.Log));
        }
    }
}
