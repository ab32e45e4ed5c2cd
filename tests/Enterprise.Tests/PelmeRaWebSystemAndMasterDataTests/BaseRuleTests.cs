/*
 * Checks master-data and print-template controller rules that are settled before any session is
 * read. FakeSql scripts the answer to each SQL command by its text and records what runs, so a
 * test can check both the result and what was never executed. Protected members are reached
 * through a nested subclass, and non-public ones through reflection. Tests in the shared
 * EntityGlobal collection do not run in parallel with one another.
 */
using System.Data;
using System.Reflection;
using Enterprise.Tests.PelmeRaBllTests;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web.Controllers.Base;
using PelmeRa.Web.Controllers.Print;
using Xunit;

namespace Enterprise.Tests.PelmeRaWebSystemAndMasterDataTests
{
    /// <summary>
    /// Rules of the master-data and print-template controllers that answer before a session is
    /// read; the business objects, where reached, go through PelmeRaBizGlobal on 022's FakeSql.
    /// </summary>
    [Collection("EntityGlobal")]
    public class BaseRuleTests
    {
        /// <summary>
        /// The subclass exists only to call the protected AddItemToTable. The unit rows are passed
        /// in, and the target table comes from GetTable.
        /// </summary>
        private class PriceAdjust : PriceAdjustController
        {
            /// <summary>
            /// Only the unit table carries test data. The other arguments are fixed values, and the
            /// stock the method needs comes from FakeSql's answer.
            /// </summary>
            public DataTable AddUnitRow(DataTable units) { return AddItemToTable("", "1", "", units, GetTable(), new string[0], "0"); }
        }

        [Fact]
        public void PriceAdjustOldRetailAmountIsRetailPriceTimesStock()
        {
            FakeSql db = FakeSql.Start();
            // Any command whose text sums StockQty gets 24, and every other command gets null, so
            // the stock lookup is the only query with data.
            db.Answer = cmd => cmd.CommandText.Contains("sum(StockQty)") ? (object)24 : null;
            DataTable units = FakeSql.Rows("itemId,Barcode,BarcodeName,UnitId,UnitName,UnitFactor,PurchasePrice,SalesPrice,RetailPrice,VipPrice,VipPrice2,VipPrice3,VipPrice4,VipPrice5,MinRetailPrice,DeliveryPrice",
                new object[] { "I1", "6901", "I1 box", "U6", "box", "6", "8", "10", "12", "11", "11", "11", "11", "11", "9", "9" });

            DataRow row = new PriceAdjust().AddUnitRow(units).Rows[0];

            // 24 in stock over a unit factor of 6 gives 4 boxes, and 4 boxes at a retail price of
            // 12 gives the old retail amount of 48.
            Assert.Equal("4", row["ActualQty"].ToString());
            Assert.Equal("48", row["OldRetailAmt"].ToString());
        }

        /// <summary>
        /// The new barcode I1 equals the item id I1 and the unit-barcode flag is 1. The test starts
        /// no FakeSql, so it expects the refusal message from the input string alone.
        /// </summary>
        [Fact]
        public void UnitBarcodeEqualToTheItemCodeIsRefused()
        {
            // Fields: item id, old barcode, new barcode, unit-barcode flag, valuation flag.
            Assert.Equal("大包装条码不能商品编码相同。", new ItemBarcodeUpdateController().UpdateItemBarcode("I1,111,I1,1,0"));
        }

        [Fact]
        public void AnApprovedNewItemRequestIsNotApprovedAgain()
        {
            FakeSql db = FakeSql.Start();
            // The NewItemApply lookup returns a row with ApproveFlag 1, which marks the request as
            // already approved.
            db.Answer = cmd => cmd.CommandText.Contains("from NewItemApply a") ? FakeSql.Row(cmd, "FlowId", "F1", "ApproveFlag", "1") : null;

            var re = new NewItemApplyController().DoApprove(new NewItemApply { FlowId = "F1", SupplierId = "S1" });

            Assert.Equal(0, re.Status);
            Assert.Equal("该申请单已审核，不能重复审核。", re.Msg);
            // No command starting "insert into Item", in any letter case, may appear in the log,
            // so a refused approval creates no item.
            Assert.DoesNotContain(db.Log, l => l.StartsWith("insert into Item", System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Each case gives a single top_empty entry. In the first case both values are expected to
        /// be 0; in the second, up takes the entry's value 2 and down stays 0.
        /// </summary>
        [Theory]
        [InlineData("<top_empty><name>下空行</name><value>1</value></top_empty>", "0", "0")]
        [InlineData("<top_empty><name>上空行</name><value>2</value></top_empty>", "2", "0")]
        public void TemplateWithoutOneOfTheBlankLinesOpens(string topEmpty, string up, string down)
        {
            var model = new PrintTemplateModel();
            // InitData is non-public, so it is found by reflection and its XML is wrapped in
            // NewDataSet. An exception inside it surfaces as a TargetInvocationException and fails
            // the test.
            typeof(PrintTemplateController).GetMethod("InitData", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new PrintTemplateController(), new object[] { model, "<NewDataSet>" + topEmpty + "</NewDataSet>" });

            Assert.Equal(up, model.top_empty_up);
            Assert.Equal(down, model.top_empty_down);
        }
    }
}
