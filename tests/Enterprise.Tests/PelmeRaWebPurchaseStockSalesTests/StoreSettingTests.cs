/*
 * Controllers run with a bare HttpContext and FakeSql as the database. Share's static constructor
 * is forced to run before the application path is set, and Dispose clears HttpContext.Current.
 * StorePays exposes the protected OnNewEntity. Enlisted logs how the ambient transaction ends, as
 * in the promotion tests. The three tests cover how a new store payment fills its bank fields, the
 * rollback when saving store settings fails partway, and the LIKE patterns that find report
 * columns for a custom property.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Transactions;
using System.Web;
using Enterprise.Tests.PelmeRaBllTests;
using PelmeRa.Model;
using PelmeRa.Model.Retail;
using PelmeRa.Web.Controllers.Cash;
using PelmeRa.Web.Controllers.Retail;
using PelmeRa.Web.Controllers.Sales;
using PelmeRa.Web.ViewModel.Sales;
using Xunit;

namespace Enterprise.Tests.PelmeRaWebPurchaseStockSalesTests
{
    /// <summary>
    /// Store payment sheets, per-store settings and the wholesale settings, for a request with no
    /// signed-in user; FakeSql stands for the database.
    /// </summary>
    [Collection("EntityGlobal")]
    public class StoreSettingTests : IDisposable
    {
        /// <summary>
        /// Runs before the constructor body, so the global is in place when Share is initialized.
        /// </summary>
        private readonly FakeSql db = FakeSql.Start();

        public StoreSettingTests()
        {
            // Share reads the application path once, before a request is set up.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(PelmeRa.Web.Share).TypeHandle);
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
        }

        public void Dispose()
        {
            HttpContext.Current = null;
        }

        private class StorePays : StorePayController
        {
            /// <summary>
            /// Lets the test call the protected OnNewEntity directly.
            /// </summary>
            public void New(StorePay e) { OnNewEntity(e); }
        }

        [Fact]
        public void ANewStorePaymentTakesTheBankAndAccountOfTheBranchsOnlyBank()
        {
            // One BankBranch row; the test expects PaymentBank to take BankName and
            // PaymentAccountNo to take BankId.
            db.Answer = cmd => cmd.CommandText.Contains("from BankBranch a")
                ? FakeSql.Rows("FlowId,BankId,BankName", new object[] { 1, "6222020200112233", "工商银行" }) : null;
            StorePay sheet = new StorePay();
            new StorePays().New(sheet);
            Assert.Equal(new[] { "工商银行", "6222020200112233" }, new[] { sheet.PaymentBank, sheet.PaymentAccountNo });
        }

        // Stands for the database's part in the request's transaction.
        private class Enlisted : IEnlistmentNotification
        {
            private readonly List<string> log;
            public Enlisted(List<string> log) { this.log = log; }
            public void Prepare(PreparingEnlistment e) { e.Prepared(); }
            public void Commit(Enlistment e) { log.Add("scope commit"); e.Done(); }
            public void Rollback(Enlistment e) { log.Add("scope rollback"); e.Done(); }
            public void InDoubt(Enlistment e) { e.Done(); }
        }

        [Fact]
        public void StoreSettingsThatFailToInsertLeaveTheClearedTableToBeRolledBack()
        {
            db.Answer = cmd =>
            {
                // Enlists on the delete that clears the table. StartsWith is case-sensitive here,
                // so only this exact casing matches.
                if (cmd.CommandText.StartsWith("DELETE FROM dbo.EvtatixBranchSet") && Transaction.Current != null)
                    Transaction.Current.EnlistVolatile(new Enlisted(db.Log), EnlistmentOptions.None);
                // Only the insert for the second entry (POSId "02") throws, so the first insert
                // succeeds and the second fails after the delete. The cast works because Command
                // takes its parameters from a SqlCommand.
                if (cmd.CommandText.StartsWith("insert into EvtatixBranchSet", StringComparison.OrdinalIgnoreCase)
                    && ((SqlParameterCollection)cmd.Parameters).Cast<SqlParameter>().Any(p => "02".Equals(p.Value)))
                    throw new InvalidOperationException("String or binary data would be truncated.");
                return null;
            };
            var settings = new PelmeRa.Web.Controllers.Retail.data
            {
                defaultParm = new EvtatixBranchSet { EvtatixBranchId = "S0" },
                list = new List<EvtatixBranchSet>
                {
                    new EvtatixBranchSet { BranchId = "0001", POSId = "01", EvtatixBranchId = "S1" },
                    new EvtatixBranchSet { BranchId = "0001", POSId = "02", EvtatixBranchId = "S2" }
                }
            };
            Assert.ThrowsAny<Exception>(() => new BranchEvtatixSettingController().SaveBranchEvtatixSetting(settings));
            // The logged "scope rollback" shows that the transaction holding the delete was rolled
            // back.
            Assert.Contains("scope rollback", db.Log);
        }

        [Fact]
        public void ADroppedCustomPropertyTakesOnlyTheReportColumnsOfItsOwnId()
        {
            db.Answer = cmd =>
            {
                // Every count query answers 0.
                if (cmd.CommandText.IndexOf("count(*)", StringComparison.OrdinalIgnoreCase) >= 0)
                    return 0;
                if (cmd.CommandText.Contains("from SysSetting"))
                    return FakeSql.Rows("Id,Name,Value,ModifiableFlag,Description,FuncId", new object[] { "", "", "0", "", "", "" });
                // A custom property with Id SalesProInfo1 in table SalesProInfo.
                if (cmd.CommandText.Contains("from CustomProperty a"))
                    return FakeSql.Row(cmd, "Id", "SalesProInfo1", "TableName", "SalesProInfo", "Name", "产地");
                return null;
            };

            new SalesSettingController().DoSaveEntity(new ViewSalesSetting { Sales_Order_ValidDays = "0" });

            string reports = db.Log.Single(l => l.Contains("SqlExpr like"));
            // The first pattern needs a non-digit after the id, so "SalesProInfo1," matches but
            // "SalesProInfo12" does not; the second pattern matches the id at the very end of
            // SqlExpr.
            Assert.Contains("(SqlExpr like '%SalesProInfo1[^0-9]%' or SqlExpr like '%SalesProInfo1')", reports);
        }
    }
}
