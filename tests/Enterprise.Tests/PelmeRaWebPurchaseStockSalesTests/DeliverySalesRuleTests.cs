/*
 * Checks delivery and wholesale controller rules through small subclasses that expose their
 * protected validate, filter and item-lookup methods. Tests that need data set db.Answer to return
 * a scalar or a row for one matching command and null otherwise. The cases are an approval time
 * window, an obsolete item on a pre-return, a region's own parent, an item picked with a quantity
 * and the in-effect filter for price sheets.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Enterprise.Tests.PelmeRaBllTests;
using Newtonsoft.Json.Linq;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Delivery;
using PelmeRa.Web.Controllers.Sales;
using PelmeRa.Web.Models;
using Xunit;

namespace Enterprise.Tests.PelmeRaWebPurchaseStockSalesTests
{
    /// <summary>
    /// Delivery and wholesale sheet rules that answer before any row is stored and before the
    /// session's user is read; FakeSql stands for the database.
    /// </summary>
    [Collection("EntityGlobal")]
    public class DeliverySalesRuleTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so FakeSql is started afresh before each
        /// one.
        /// </summary>
        private readonly FakeSql db = FakeSql.Start();

        private class Enquiry : EnquiryRequestController
        {
            public bool Open(string begin, string end) { return IsSheetOperaTime(begin, end); }
        }

        private class PreReturns : SalesPreReturningController
        {
            public ObjResult Check(SalesPreReturning e) { return OnValidate(e); }
        }

        private class Regions : CustomerRegionController
        {
            public ObjResult Check(CustomerRegion e) { return OnValidate(e); }
        }

        private class Promotions : EnquiryPromotionController
        {
            public ObjResult Add(string ids) { return GetItemBySheetType(GetTable(), "", ids, null); }
        }

        private class PriceSheets : SalesPriceAdjustController
        {
            public string Filter(object query) { return OnSqlFilter(query); }
        }

        [Fact]
        public void AStoreOpenUntil2359CanApproveAtAnyTimeOfTheDay()
        {
            // An end of 23:59 covers the whole day, so the check passes whenever the test runs.
            Assert.True(new Enquiry().Open("00:00", "23:59"));
        }

        [Fact]
        public void APreReturnWithAnObsoleteItemIsRefused()
        {
            // The scalar "2" is returned as ItemStatus for any item, and the validator treats that
            // status as obsolete.
            db.Answer = cmd => cmd.CommandText.Contains("select ItemStatus from Item") ? "2" : null;
            var sheet = new SalesPreReturning();
            sheet.Details.Add(new SalesPreReturningEntry { ItemId = "I1", ItemName = "A" });
            ObjResult r = new PreReturns().Check(sheet);
            Assert.Equal(0, r.Status);
            Assert.Equal("商品[I1]A是淘汰商品。", r.Msg);
        }

        [Fact]
        public void ARegionCannotBecomeItsOwnParent()
        {
            // The region is an existing one (IsNewEntity false) whose ParentId equals its own Id.
            // It is refused with Status 0.
            ObjResult r = new Regions().Check(new CustomerRegion { IsNewEntity = false, Id = "01", ParentId = "01", Name = "东区" });
            Assert.Equal(0, r.Status);
            Assert.Equal("该客户区域上级编码不能为：01", r.Msg);
        }

        [Fact]
        public void PickedItemWithAQuantityIsLookedUpByItsCode()
        {
            // Only an Item query with the bound code 1001 gets a row. Any other lookup returns
            // null.
            db.Answer = cmd => cmd.CommandText.Contains("from Item a") && ((SqlParameterCollection)cmd.Parameters).Cast<SqlParameter>().Any(p => "1001".Equals(p.Value))
                ? FakeSql.Row(cmd, "Id", "1001", "StockFlag", "1", "BulkItemFlag", "0") : null;
            // The part after the $ is the quantity. 1001$3 looks up item 1001 and sets its
            // quantity to 3.
            ObjResult r = new Promotions().Add("1001$3");
            Assert.Equal("", r.Msg);
            // ActualQty holds the quantity text "3" from the picked string.
            Assert.Equal("3", ((DataTable)r.Data).Rows[0]["ActualQty"]);
        }

        [Fact]
        public void InEffectPriceSheetsAreThoseRunningToday()
        {
            string sql = new PriceSheets().Filter(JObject.Parse("{\"EffectFlag\":\"1\"}"));
            // EffectFlag 1 adds a begin and end check around today's date. The expected text
            // formats DateTime.Now.Date the same way the filter does.
            Assert.Contains(string.Format(" and a.BeginDate<='{0}' and a.EndDate>='{0}'", DateTime.Now.Date), sql);
        }
    }
}
