/*
 * Drives the back office Biz classes through PelmeRaBizGlobal and each class's Proxy against
 * FakeSql. Each test calls FakeSql.Start for a fresh recorder. ProcParams gives a stored
 * procedure's parameter names, with " out" marking an output. Answer maps each command to its
 * result, or to null. The assertions read Log, which holds "begin", "commit" or "rollback" and one
 * "text | @name=value ..." entry per command. Together they check the statement order, the
 * parameter values and whether the transaction commits. Several tests chain Answer functions to
 * serve more than one query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using LanteTec.Bll;
using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Model.Promotion;
using Xunit;

namespace Enterprise.Tests.PelmeRaBllTests
{
    /// <summary>
    /// The back office's business objects as the web app reaches them: PelmeRaBizGlobal (made at
    /// start), the proxy per Biz class, the [Transaction] around a call; the database is FakeSql.
    /// The globals are static, so these share the "EntityGlobal" collection.
    /// </summary>
    [Collection("EntityGlobal")]
    public class PelmeRaBllTests
    {
        [Fact]
        public void StartFindsTheBizOfAnEntityByName()
        {
            FakeSql.Start();
            // PelmeRaSvcClient.GetBizObject asks for entityType.Name + "Biz".
            Assert.IsAssignableFrom<OperatorBiz>(PelmeRaBizGlobal.Instance.FindBizObject(typeof(Operator).Name + "Biz"));
            Assert.IsAssignableFrom<PriceAdjustBiz>(PelmeRaBizGlobal.Instance.FindBizObject("PriceAdjustBiz"));
            // Assert.Throws matches the exact type, so an unknown name must raise a plain
            // Exception, not a subclass.
            Assert.Throws<Exception>(() => PelmeRaBizGlobal.Instance.FindBizObject("NoSuchBiz"));
        }
            /// <summary>
            /// maxStage 2 logs "StageId=2" for the sheet. With -1 no stage update is logged, though
            /// the approval and price procedure still run.
            /// </summary>
            [Theory]
        [InlineData(2, true)]
        [InlineData(-1, false)]
        public void ApprovingAPriceAdjustFlagsTheSheetSetsItsStageAndAppliesThePrices(int maxStage, bool stageSet)
        {
            FakeSql db = FakeSql.Start();
            // Declaring only @SheetId for the procedure makes its log entry show that one
            // parameter.
            db.ProcParams["Bi_Pr_Approve_PriceAdjust"] = new[] { "@SheetId" };
            // The sheet's approval template gives its last stage.
            db.Answer = cmd => cmd.CommandText.Contains("max(SeqNum)") ? FakeSql.Rows("SeqNum", new object[] { maxStage }) : null;

            PriceAdjustBiz.Proxy.Approve("PA0001", true, "9");

            Assert.Equal("begin", db.Log[0]);
            Assert.Equal("Update PriceAdjust set ApproveFlag=1,ApproveOper=@ApproveOper,ApproveDate=getDate() where Id=@Id and IsNull(ApproveFlag,0)<>1"
                + " | @ApproveOper=9 @Id=PA0001", db.Log[1]);
            Assert.Equal(stageSet, db.Log.Contains("update PriceAdjust set StageId=2 where Id='PA0001'"));
            // The price procedure is the last statement before commit, so prices are applied
            // inside the same transaction as the flag.
            Assert.Equal(new[] { "Bi_Pr_Approve_PriceAdjust | @SheetId=PA0001", "commit" }, db.Log.Skip(db.Log.Count - 2));
        }

        [Fact]
        public void ASheetAlreadyApprovedIsRefusedAndNothingIsApplied()
        {
            FakeSql db = FakeSql.Start();
            // A row count of 0 from the guarded UPDATE (IsNull(ApproveFlag,0)<>1) is what marks
            // the sheet as approved by someone else. The cast gives both branches the type object.
            db.Answer = cmd => cmd.CommandText.StartsWith("Update PriceAdjust") ? (object)0 : null;

            Exception e = Assert.Throws<Exception>(() => PriceAdjustBiz.Proxy.Approve("PA0001", true, "9"));

            Assert.Equal("本单据已经被他人审核,请勿再执行此操作！", e.Message);
            // The transaction rolls back, and the price procedure is never reached.
            Assert.Equal("rollback", db.Log.Last());
            Assert.DoesNotContain(db.Log, l => l.StartsWith("Bi_Pr_Approve_PriceAdjust"));
        }

        [Fact]
        public void SchemeEntriesThatFailToInsertLeaveTheOldEntriesInPlace()
        {
            FakeSql db = FakeSql.Start();
            db.Answer = cmd => { if (cmd.CommandText.StartsWith("Insert into CommissionSchemeEntry")) throw new Exception("conversion failed"); return null; };

            // ThrowsAny accepts the failure whatever exception type reaches the caller.
            Assert.ThrowsAny<Exception>(() => CommissionSchemeEntryBiz.Proxy.AddEntry(new List<CommissionSchemeEntryM> { new CommissionSchemeEntryM { SchemeModelId = "M1" } }));

            Assert.Equal("begin", db.Log[0]);
            // The old entries are deleted before the insert fails. Only the rollback logged last
            // keeps them.
            Assert.StartsWith("DELETE CommissionSchemeEntry", db.Log[1]);
            Assert.Equal("rollback", db.Log.Last());
        }

        /// <summary>
        /// The cases cover an unapproved sheet, a sheet already stopped and a sheet used by a
        /// return. In the last case there is no message and the stop procedure runs.
        /// </summary>
        [Theory]
        [InlineData("0", "1", false, "终止的单据未审核，无需终止删除即可！")]
        [InlineData("1", "0", false, "终止的单据已是终止状态，无需终止！")]
        [InlineData("1", "1", true, "终止的单据被配退单引用，不可以被终止！")]
        [InlineData("1", "1", false, "")]
        public void StoppingADeliveryReturnRequestNeedsAnApprovedLiveSheetNoReturnUses(string approved, string effect, bool used, string message)
        {
            FakeSql db = FakeSql.Start();
            db.ProcParams["Dm_Pr_Stop_DeliveryReturnRequest"] = new[] { "@SheetId", "@CancelOper", "@CancelReason", "@Message out" };
            db.Answer = cmd =>
            {
                // Row builds the sheet read's answer from name/value pairs. It is matched by its
                // FROM and WHERE text.
                if (cmd.CommandText.Contains("from DeliveryReturnRequest a") && cmd.CommandText.Contains("where a.Id =@Id"))
                    return FakeSql.Row(cmd, "Id", "DQ0001", "ApproveFlag", approved, "EffectFlag", effect);
                // A return sheet row comes back only in the used case.
                if (cmd.CommandText.Contains("from DeliveryReturning a") && used)
                    return FakeSql.Row(cmd, "Id", "YT0001", "VoucherId", "DQ0001");
                if (cmd.CommandText == "Dm_Pr_Stop_DeliveryReturnRequest")
                    ((SqlParameter)cmd.Parameters["@Message"]).Value = "";
                return null;
            };

            string result;
            DeliveryReturnRequestBiz.Proxy.OrderStop("DQ0001", "9", "why", out result);

            Assert.Equal(message, result);
            // The stop procedure is logged exactly when no message was returned.
            Assert.Equal(message == "", db.Log.Contains("Dm_Pr_Stop_DeliveryReturnRequest | @SheetId=DQ0001 @CancelOper=9 @CancelReason=why"));
        }

        [Fact]
        public void AReturnOverTheSpendAndSaveLimitIsSplitIntoTwoReturnSlices()
        {
            // LimitQty 2 at price 8. A return of -5 is split into -2 at 8 and -3 at the regular
            // price 10 passed to GetPromotionItem.
            PromotionLookup("1", "Id,ItemId,PromotionPrice,LimitQty", "P1", "I1", "8", "2");

            List<PromotionItem> slices = PromotionItemBiz.Proxy.GetPromotionItem("01", "", "I1", -5, 10);

            Assert.Equal(new[] { -2.0, -3.0 }, slices.Select(s => s.ItemQuantity));
            Assert.Equal(new[] { 8.0, 10.0 }, slices.Select(s => s.PromotionPrice));
        }

        [Fact]
        public void BuyAndGetFreeAloneChargesEveryThresholdUnitItsPrice()
        {
            // Threshold 3 at price 0: of 3 units one slice is free and two are charged 10 each.
            PromotionLookup("5", "Id,ItemId,PromotionPrice,ShresholdAmt", "B1", "I1", "0", "3");

            List<PromotionItem> slices = PromotionItemBiz.Proxy.GetPromotionItem("01", "", "I1", 3, 10);

            Assert.Equal(new[] { 0.0, 10.0, 10.0 }, slices.Select(s => s.PromotionPrice));
            Assert.Equal(3, slices.Sum(s => s.ItemQuantity));
        }

        [Fact]
        public void BuyAndGetFreeIsCountedOverTheRemainderLeftBySpendAndSave()
        {
            FakeSql db = PromotionLookup("1", "Id,ItemId,PromotionPrice,LimitQty", "P1", "I1", "1", "2");
            // The previous Answer is kept, so mode "5" gets the buy-and-get-free row and
            // everything else falls through to spend-and-save.
            Func<IDbCommand, object> spendAndSave = db.Answer;
            db.Answer = cmd => Mode(cmd) == "5" ? FakeSql.Rows("Id,ItemId,PromotionPrice,ShresholdAmt", new object[] { "B1", "I1", "0", "3" }) : spendAndSave(cmd);

            List<PromotionItem> slices = PromotionItemBiz.Proxy.GetPromotionItem("01", "", "I1", 5, 10);

            // 2 at the spend-and-save price; of the other 3, the third is free.
            Assert.Equal(new[] { 2.0, 1.0, 1.0, 1.0 }, slices.Select(s => s.ItemQuantity));
            // 5 units: 2 at price 1 (LimitQty 2). The remaining 3 come as single slices, one free
            // and two at 10.
            Assert.Equal(new[] { 1.0, 0.0, 10.0, 10.0 }, slices.Select(s => s.PromotionPrice));
        }

        // The promotion lookup (Bi_Pr_Get_Promotion_Item) answers one row for the given mode only.
        private static FakeSql PromotionLookup(string mode, string columns, params object[] row)
        {
            FakeSql db = FakeSql.Start();
            // Listing @PModel makes it a bound parameter, so Mode can read it back.
            db.ProcParams["Bi_Pr_Get_Promotion_Item"] = new[] { "@PModel", "@ItemId", "@ActualQty", "@BranchId", "@VipId" };
            // Any other mode or command gets null.
            db.Answer = cmd => Mode(cmd) == mode ? FakeSql.Rows(columns, row) : null;
            return db;
        }

        private static string Mode(IDbCommand cmd)
        {
            // Null is returned for every other command, so it never equals a mode string.
            return cmd.CommandText == "Bi_Pr_Get_Promotion_Item" ? Convert.ToString(((SqlParameter)cmd.Parameters["@PModel"]).Value) : null;
        }

        [Fact]
        public void EachReturnSheetMadeFromARetailReturnCarriesTheAmountOfItsOwnLines()
        {
            FakeSql db = FakeSql.Start();
            db.ProcParams["sys_pr_get_sheetno"] = new[] { "@SheetType", "@OperBranchId", "@SheetNo out" };
            int sheets = 0;
            db.Answer = cmd =>
            {
                // Each sheet-number request gets the next value, DB0001, DB0002 and so on.
                if (cmd.CommandText == "sys_pr_get_sheetno")
                    ((SqlParameter)cmd.Parameters["@SheetNo"]).Value = "DB000" + (++sheets);
                if (cmd.CommandText.Contains("from Branch a"))
                    return FakeSql.Row(cmd, "Id", "01", "DeliveryBranchId", "00");
                if (cmd.CommandText.Contains("from Item a"))
                    return FakeSql.Row(cmd, "Id", "I1", "UnitId", "U1");
                return null;
            };
            // Of the three return lines (-10, -20, -5), only the PickUpType 2 and 3 lines lead to
            // return sheets. Each sheet's amount is its own line's amount, logged as 10 and 20.
            RetailM rm = new RetailM { Id = "RT01", BranchId = "01", Amount = -35 };
            rm.Details.Add(new RetailEntry { ItemId = "I1", PickUpType = "2", ActualQty = -1, SubAmt = -10 });
            rm.Details.Add(new RetailEntry { ItemId = "I1", PickUpType = "3", ActualQty = -2, SubAmt = -20 });
            rm.Details.Add(new RetailEntry { ItemId = "I1", PickUpType = "1", ActualQty = -1, SubAmt = -5 });

            DeliveryReturnStockBiz.Proxy.InsertByRetail(rm);

            Assert.Equal(new[] { "10", "20" }, db.Log.Where(l => l.StartsWith("insert into DeliveryReturnStock "))
                .Select(l => System.Text.RegularExpressions.Regex.Match(l, @"@Amount=(\S+)").Groups[1].Value));
        }

        [Fact]
        public void ATableTurnedIntoJsonKeepsQuotesBackslashesAndLineBreaksInItsValues()
        {
            FakeSql.Start();
            // The Name value holds a quote, CR LF and a backslash.
            DataTable table = FakeSql.Rows("Id,Name", new object[] { "01", "A \"B\"\r\nC\\" });

            // Each of these appears escaped in the output as \", \r\n and \\. The array keeps its
            // "[{ " and "} ]" spacing.
            Assert.Equal("[{ \"Id\":\"01\",\"Name\":\"A \\\"B\\\"\\r\\nC\\\\\"} ]", MiscBiz.Proxy.CreateJsonParameters(table));
        }

            /// <summary>
            /// With class flag 0 and unpaid, 30 valid days end 29 days from today. Class flag 1
            /// ends today. Paid with Validity 12 ends 12 months from today.
            /// </summary>
            [Theory]
        [InlineData("0", "0", 0, 30, 29, 0)]
        [InlineData("1", "0", 0, 30, 0, 0)]
        [InlineData("0", "1", 12, 30, 0, 12)]
        public void IssuingVipCardsSetsTheirEndDateByTheClassAndValidDays(string clsCardFlag, string paid, int validity, double validDay, int days, int months)
        {
            FakeSql db = FakeSql.Start();
            db.ProcParams["Vip_Pr_OpenCard"] = new[] { "@VipId", "@BeginDate", "@EndDate", "@BranchId" };
            db.Answer = cmd =>
            {
                if (cmd.CommandText.Contains("from Vip a"))
                    return FakeSql.Row(cmd, "Id", "V1", "VipClsId", "C1");
                if (cmd.CommandText.Contains("from VipCls a"))
                    return FakeSql.Row(cmd, "Id", "C1", "VipClsCardFlag", clsCardFlag, "PaidFlag", paid, "Validity", validity.ToString());
                return null;
            };

            // The web page sends the keys quoted; a quote inside a key stays inside its literal.
            VipMBiz.Proxy.DispenseVip("('V1','O''B')", "01", "9", validDay);

            // Log[1] holds the Vip read, with the key list inserted as sent, doubled quote
            // included.
            Assert.Contains(" a.Id in ('V1','O''B') and (a.Status = '1' or a.Status = '5')", db.Log[1]);
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            string end = DateTime.Now.AddDays(days).AddMonths(months).ToString("yyyy-MM-dd");
            // The open-card call must match one log entry exactly, with both dates as yyyy-MM-dd.
            Assert.Contains("Vip_Pr_OpenCard | @VipId=V1 @BeginDate=" + today + " @EndDate=" + end + " @BranchId=01", db.Log);
        }
    }
}
