/*
 * The constructor gives the app domain an application path and virtual root and sets
 * HttpContext.Current to a bare request with no user; Dispose clears it so later tests do not see
 * it. Enlisted joins the ambient System.Transactions transaction when a chosen command runs and
 * logs how that transaction ends. This lets a test see whether the controller's scope committed or
 * rolled back the work done before a failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Transactions;
using System.Web;
using Enterprise.Tests.PelmeRaBllTests;
using Newtonsoft.Json.Linq;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Promotion;
using PelmeRa.Web.Models;
using Xunit;

namespace Enterprise.Tests.PelmeRaWebPromotionVipFinanceReportsTests
{
    /// <summary>
    /// The promotion sheet page for a request with no signed-in user; FakeSql stands for the
    /// database.
    /// </summary>
    [Collection("EntityGlobal")]
    public class PromotionSheetTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so FakeSql.Start comes before the
        /// HttpContext is set.
        /// </summary>
        private readonly FakeSql db = FakeSql.Start();

        public PromotionSheetTests()
        {
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
        }

        public void Dispose()
        {
            HttpContext.Current = null;
        }

        // Stands for the database's part in the request's transaction.
        private class Enlisted : IEnlistmentNotification
        {
            private readonly List<string> log;
            public Enlisted(List<string> log) { this.log = log; }
            /// <summary>
            /// Voting prepared lets a commit proceed; each outcome is logged and then marked done.
            /// </summary>
            public void Prepare(PreparingEnlistment e) { e.Prepared(); }
            public void Commit(Enlistment e) { log.Add("scope commit"); e.Done(); }
            public void Rollback(Enlistment e) { log.Add("scope rollback"); e.Done(); }
            public void InDoubt(Enlistment e) { e.Done(); }
        }

        [Fact]
        public void AReplacementThatFailsToCopyLeavesTheStopToBeRolledBack()
        {
            // The sheet-number procedure takes two inputs and returns @SheetNo as an output.
            db.ProcParams["sys_pr_get_sheetno"] = new[] { "@SheetType", "@OperBranchId", "@SheetNo out" };
            db.Answer = cmd =>
            {
                // Enlists only when the cancel insert runs inside an ambient transaction; the
                // Promotion insert fails afterwards.
                if (cmd.CommandText.StartsWith("insert into PromotionCancel", StringComparison.OrdinalIgnoreCase) && Transaction.Current != null)
                    Transaction.Current.EnlistVolatile(new Enlisted(db.Log), EnlistmentOptions.None);
                // The "(" or space after "Promotion" keeps "insert into PromotionCancel" from
                // matching.
                if (cmd.CommandText.StartsWith("insert into Promotion(", StringComparison.OrdinalIgnoreCase)
                    || cmd.CommandText.StartsWith("insert into Promotion ", StringComparison.OrdinalIgnoreCase))
                    throw new InvalidOperationException("String or binary data would be truncated.");
                // An approved, effective promotion whose dates run from yesterday to tomorrow, so
                // its period spans today.
                return cmd.CommandText.Contains("from Promotion a") ? FakeSql.Row(cmd, "Id", "PM001", "Type", "PM", "ApproveFlag", "1", "EffectFlag", "1",
                    "BeginDate", DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), "EndDate", DateTime.Today.AddDays(1).ToString("yyyy-MM-dd")) : null;
            };

            ObjResult r = new PromotionSheetController().ChangePromotion("PM001");

            // The failure comes back as Status 0 rather than as an exception, after the cancel was
            // written and the scope rolled back.
            Assert.Equal(0, r.Status);
            Assert.Contains(db.Log, l => l.StartsWith("insert into PromotionCancel", StringComparison.OrdinalIgnoreCase));
            Assert.Contains("scope rollback", db.Log);
        }

        [Fact]
        public void AnItemPickedByBarcodeWithNoBranchKeepsItsOwnPrice()
        {
            // The barcode procedure has one input parameter.
            db.ProcParams["Bi_Pr_Get_ItemBarcodeUnitPrice"] = new[] { "@Barcode" };
            db.Answer = cmd => cmd.CommandText == "Bi_Pr_Get_ItemBarcodeUnitPrice"
                ? FakeSql.Rows("ItemId,Barcode,RetailPrice", new object[] { "I1", "6901", "12" }) : null;

            // Param.BranchId is null; the expected price 12 is the procedure row's RetailPrice,
            // converted from the string "12".
            var items = (List<Item>)new PromotionSheetController().GetDropDownData(
                JObject.Parse("{\"QueryParam\":{\"Id\":\"6901\"},\"Param\":{\"pickName\":\"ItemPick\",\"BranchId\":null}}"));

            Assert.Equal(12, items[0].RetailPrice);
        }
    }
}
