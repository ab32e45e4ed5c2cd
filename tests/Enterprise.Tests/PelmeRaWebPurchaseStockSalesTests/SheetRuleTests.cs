/*
 * Checks the rules behind purchase, stock, wholesale and delivery sheets by calling
 * business-object proxies and controller hooks, often without any stored rows. FakeSql records
 * each command it receives in Log. Assertions then check which inserts, updates, procedure calls
 * and commit happened, and in what order. Other tests read back computed fields, filter text or
 * messages. Controller subclasses expose protected hooks such as OnValidate, OnSaveEntity,
 * OnSqlFilter and OnLoadEntity.
 */
using System;
using System.Data;
using System.Linq;
using Enterprise.Tests.PelmeRaBllTests;
using Newtonsoft.Json.Linq;
using PelmeRa.Bll;
using PelmeRa.Bll.DictTable;
using PelmeRa.Model;
using PelmeRa.Model.Promotion;
using PelmeRa.Web.Controllers.Purchase;
using Xunit;

namespace Enterprise.Tests.PelmeRaWebPurchaseStockSalesTests
{
    /// <summary>
    /// The rules the purchase, stock, wholesale and delivery sheets rest on, run without rows: the
    /// business objects go through PelmeRaBizGlobal with 022's FakeSql for the database.
    /// </summary>
    [Collection("EntityGlobal")]
    public class SheetRuleTests
    {
        [Fact]
        public void ReversingAStockAdjustStoresTheRedSheetMarksTheOriginalAndPostsTheRedSheet()
        {
            FakeSql db = FakeSql.Start();
            // Declaring the procedure's parameter names lets FakeSql log the call as name |
            // @SheetId=value.
            db.ProcParams["St_Pr_Approve_StockAdjust"] = new[] { "@SheetId" };
            // The original is on file; the update reads it back first.
            db.Answer = cmd => cmd.CommandText.StartsWith("select") && cmd.CommandText.Contains("from StockAdjust a")
                && cmd.Parameters.Cast<System.Data.SqlClient.SqlParameter>().Any(p => "IA001".Equals(p.Value))
                ? FakeSql.Row(cmd, "Id", "IA001", "RedState", "0") : null;

            // The arguments are the original id, the operator, the new red sheet IA002 and the
            // original sheet IA001.
            StockAdjustBiz.Proxy.Approve("IA001", "9", new StockAdjust { Id = "IA002" }, new StockAdjust { Id = "IA001", RedState = "0" });

            // Order under test: insert the red sheet, mark the original (RedState 1, RedSheetId
            // IA002), approve the red sheet, run the approve procedure on IA002, then commit.
            Assert.Contains(db.Log, l => l.StartsWith("insert into StockAdjust", StringComparison.OrdinalIgnoreCase) && l.Contains("@Id=IA002"));
            Assert.Contains(db.Log, l => l.StartsWith("update StockAdjust", StringComparison.OrdinalIgnoreCase)
                && l.Contains("@RedState=1") && l.Contains("@RedSheetId=IA002") && l.Contains("@Id=IA001"));
            Assert.Contains(db.Log, l => l.StartsWith("Update StockAdjust set ApproveFlag=1") && l.EndsWith("@Id=IA002"));
            // The procedure call and the commit must be the last two log entries.
            Assert.Equal(new[] { "St_Pr_Approve_StockAdjust | @SheetId=IA002", "commit" }, db.Log.Skip(db.Log.Count - 2));
        }

        [Fact]
        public void AnUnapprovedWholesalePriceSheetCannotBeStoppedAndStaysUntouched()
        {
            FakeSql db = FakeSql.Start();
            // Every SalesPriceAdjust read returns an unapproved, not yet effective sheet.
            db.Answer = cmd => cmd.CommandText.Contains("from SalesPriceAdjust a")
                ? FakeSql.Row(cmd, "Id", "SP001", "ApproveFlag", "0", "EffectFlag", "0") : null;

            string msg;
            SalesPriceAdjustBiz.Proxy.StopPrice("SP001", "9", "wrong", out msg);

            Assert.Equal("终止的单据未审核，无需终止删除即可！", msg);
            // Because the sheet is unapproved, no update is issued and only the message comes
            // back.
            Assert.DoesNotContain(db.Log, l => l.StartsWith("update SalesPriceAdjust", StringComparison.OrdinalIgnoreCase));
        }

        [Theory]
        // Unit-barcode lines are priced per case: 3 cases at 30 = 90, i.e. 36 pieces at 2.5.
        [InlineData("1", "30", 36, 90, 2.5)]
        // Other lines are priced per piece: 3 cases of 12 at 2.5 = 90.
        [InlineData("0", "2.5", 36, 90, 2.5)]
        public void AutoPurchaseLinesCarryPiecesAmountUnitPriceAndTax(string unitBarcode, string price, double qty, double amount, double unitPrice)
        {
            FakeSql db = FakeSql.Start();
            // The first argument lists the column names and each object array is one row.
            DataTable heads = FakeSql.Rows("SheetId,BranchId,SupplierId,Amount,OperId,OperDate",
                new object[] { "PO001", "01", "S1", "90", "9", "2026-01-05 10:00:00" });
            // The PO002 line has no head row, so only the PO001 line is saved. This is why the
            // test expects a single entry.
            DataTable lines = FakeSql.Rows("SheetId,ItemId,Barcode,PurchaseQty,PurchasePrice,PurchaseUnitFactor,UnitBarcodeFlag,PurchaseTaxRate,RetailPrice",
                new object[] { "PO001", "I1", "690", "3", price, "12", unitBarcode, "13", "4" },
                new object[] { "PO002", "I2", "691", "5", "1", "1", "0", "13", "2" });

            PurchaseOrderBiz.Proxy.AutoPurchaseSave("0", "01", heads, lines);

            Assert.Single(db.Log, l => l.StartsWith("insert into PurchaseOrder ", StringComparison.OrdinalIgnoreCase)
                && l.Contains("@Id=PO001") && l.Contains("@Type=PO") && l.Contains("@SupplierId=S1"));
            string entry = Assert.Single(db.Log, l => l.StartsWith("insert into PurchaseOrderEntry", StringComparison.OrdinalIgnoreCase));
            Assert.Contains("@ItemId=I1", entry);
            // Quantity is converted to pieces: 3 cases times a unit factor of 12 gives 36.
            Assert.Contains("@ActualQty=" + qty, entry);
            Assert.Contains("@SubAmt=" + amount, entry);
            Assert.Contains("@ActualPrice=" + unitPrice, entry);
            Assert.Contains("@TaxRate=13", entry);
        }

        [Fact]
        public void SheetListsShowApprovedOwnUntemplatedOrStageApproverSheetsOnly()
        {
            FakeSql.Start();

            // The quote in o'1 checks that the operator id is escaped wherever it is embedded.
            string sql = MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(typeof(StockAdjust), "o'1");

            // A sheet is listed if it is approved, or the operator made it, or no approval
            // template exists for it. The clauses after that cover stage approvers.
            Assert.StartsWith(" and (a.ApproveFlag = '1' or a.OperId = 'o''1' or not exists (", sql);
            Assert.Contains("mat.SheetType = left(a.Id, 2)", sql);
            Assert.Contains("mab.BranchId = a.BranchId", sql);
            Assert.Contains("(mafo.Flag = 0 and mafo.OperId = 'o''1')", sql);
            Assert.Contains("select RoleId from RoleOperRelation where OperId = 'o''1'", sql);
            // Lists of entities without approval stages are not limited.
            Assert.Equal("", MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(typeof(Supplier), "o1"));
        }

        private class Tags : PriceTagController
        {
            public string Filter(object query) { return OnSqlFilter(query); }
        }

        [Fact]
        public void PriceTagQueryOpensMissingDatesAndMatchesTheRest()
        {
            // The Id contains a quote. Branch and operator are blank, and both dates are empty.
            string sql = new Tags().Filter(JObject.Parse("{\"Id\":\"T'1\",\"BranchId\":\"\",\"OperId\":\"\",\"OperDateFrom\":\"\",\"OperDateTo\":\"\",\"ApproveFlag\":\"1\"}"));

            // The filter starts from 1=1 so that each condition can be appended with and.
            Assert.StartsWith(" 1=1 ", sql);
            Assert.Contains("T''1", sql);
            // Missing dates are opened up: the start becomes a fixed early date and the end
            // becomes ten years from today, as the next assertion checks.
            Assert.Contains("2000-01-01", sql);
            Assert.Contains(DateTime.Today.AddYears(10).ToString("yyyy-MM-dd"), sql);
            Assert.Contains("a.ApproveFlag", sql);
            // A blank BranchId adds no branch condition.
            Assert.DoesNotContain("a.BranchId", sql);
        }

        [Fact]
        public void AFixedSettleDayGivesAPayDateInTheFormsFormat()
        {
            // Day 1 always falls in next month.
            string pay = new ReceivingNoteController().GetPayDate(new Supplier { SettleFlag = "2", SettleDay = 1 });

            // SettleFlag 2 with SettleDay 1 gives the first day of next month, formatted
            // yyyy-MM-dd.
            Assert.Equal(new DateTime(DateTime.Today.AddMonths(1).Year, DateTime.Today.AddMonths(1).Month, 1).ToString("yyyy-MM-dd"), pay);
        }

        [Fact]
        public void ASellWayCheckForASupplierNotYetStoredPasses()
        {
            FakeSql.Start();

            // S404 has no row, so the sell-way change is accepted with Status 1.
            Assert.Equal(1, new SupplierController().CheckChangeSellWay("A", "S404").Status);
        }

        private class PriceSheet : PromotionPurchasePriceController
        {
            public void Open(PromotionPurchasePriceM sheet) { OnLoadEntity(sheet); }
        }

        [Fact]
        public void APromotionPriceSheetWhoseGrantedBranchIsGoneStillOpens()
        {
            FakeSql db = FakeSql.Start();
            // Only the grant table answers. The branch lookup finds nothing, so the branch name
            // comes back empty.
            db.Answer = cmd => cmd.CommandText.Contains("from SheetBranchGrant a") ? FakeSql.Row(cmd, "SheetId", "PB001", "BranchId", "B9") : null;
            PromotionPurchasePriceM sheet = new PromotionPurchasePriceM { Id = "PB001", BranchFlag = "1" };

            new PriceSheet().Open(sheet);

            Assert.Equal("B9", sheet.BranchId);
            // Opening the sheet does not fail, and BranchName is left as an empty string.
            Assert.Equal("", sheet.BranchName);
        }

        private class Brief : PelmeRa.Web.Controllers.Stock.BriefStocktakingController
        {
            public int Check(BriefStocktaking e) { return OnValidate(e).Status; }
        }

        [Fact]
        public void BriefStocktakingBalanceIsCountedInStockUnits()
        {
            var sheet = new BriefStocktaking { Memo = "" };
            // 2 cases of 12 = 24 pieces against 20 in stock: 4 over.
            sheet.Details.Add(new BriefStocktakingEntry { StocktakingQty = 2, UnitFactor = 12, ActualQty = 24, SystemQty = 20, BalanceQty = 4 });
            // Stock units: ActualQty 24 = 2 × 12, BalanceQty 4 = 24 − 20. The figures agree, so
            // validation returns Status 1.
            Assert.Equal(1, new Brief().Check(sheet));
        }

        private class Combine : PelmeRa.Web.Controllers.Stock.CombineSplitController
        {
            public void Save(CombineSplit e) { OnSaveEntity(e); }
        }

        [Fact]
        public void CombinedParentCostsItsChildrenTimesTheirQuantityPerParent()
        {
            FakeSql.Start();
            // CombineSplitFlag "0" is a combine of two parent units.
            var sheet = new CombineSplit { ItemId = "P1", CombineSplitFlag = "0", ActualQty = 2 };
            sheet.Details.Add(new CombineSplitEntry { ActualPrice = 15, Factor = 1 });
            sheet.Details.Add(new CombineSplitEntry { ActualPrice = 7.5, Factor = 2 });
            new Combine().Save(sheet);
            // The parent unit price is the sum of each child's price times its factor: 15 × 1 +
            // 7.5 × 2 = 30. The amount is 30 × 2 = 60.
            Assert.Equal(30, sheet.ActualPrice);
            Assert.Equal(60, sheet.Amount);
        }

        private class Transfer : PelmeRa.Web.Controllers.Stock.TransferInternalController
        {
            public void Save(TransferInternal e) { OnSaveEntity(e); }
        }

        [Fact]
        public void InternalTransferLineAmountIsPiecesTimesPiecePrice()
        {
            var sheet = new TransferInternal();
            sheet.Details.Add(new TransferInternalEntry { TransferQty = 3, UnitFactor = 12, ActualPrice = 2.5 });
            new Transfer().Save(sheet);
            // The line amount is 3 cases × 12 pieces × 2.5 = 90.
            Assert.Equal(90, sheet.Details[0].SubAmt);
        }
    }
}
