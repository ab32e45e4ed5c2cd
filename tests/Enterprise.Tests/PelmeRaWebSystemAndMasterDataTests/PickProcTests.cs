/*
 * Each test registers one procedure's parameter names in FakeSql's ProcParams, drives a controller
 * subclass through its Pick helper and checks the first call text in Log; the constructor must run
 * first, since it sets up the HttpContext the controllers use.
 */
using System;
using System.IO;
using System.Web;
using Enterprise.Tests.PelmeRaBllTests;
using Newtonsoft.Json.Linq;
using PelmeRa.Web.Controllers.Pick;
using PelmeRa.Web.Controllers.Pick.Sheet;
using ZalvoRa.Core;
using Xunit;

namespace Enterprise.Tests.PelmeRaWebSystemAndMasterDataTests
{
    /// <summary>
    /// Picks that hand the dialog's filter to a stored query: the filter the page gets back from
    /// OnSqlFilter returns to OnGetData, for a request with no signed-in user; FakeSql stands for
    /// the database.
    /// </summary>
    [Collection("EntityGlobal")]
    public class PickProcTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own FakeSql.
        /// </summary>
        private readonly FakeSql db = FakeSql.Start();

        public PickProcTests()
        {
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // HttpContext.Current is shared by the whole process, which is why the class is in the
            // EntityGlobal collection and Dispose resets it.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
        }

        public void Dispose()
        {
            // Clearing it keeps this request from reaching later tests.
            HttpContext.Current = null;
        }

        private class Customers : CustomerPickController
        {
            public object Pick(JObject query, JObject param)
            {
                // param is used twice: to build the filter and as EntityParams.Param.
                return OnGetData(new EntityParams { PagerInfo = new PagerInfo(), SqlFilter = OnSqlFilter(query, param), Param = param });
            }
        }

        private class ReceivingNotes : ReceivingNotePickForDisController
        {
            public object Pick(JObject query)
            {
                // With a null param, the filter comes from the query alone.
                return OnGetData(new EntityParams { PagerInfo = new PagerInfo(), SqlFilter = OnSqlFilter(query, null) });
            }
        }

        [Fact]
        public void ASupplyChainCustomerPickSearchesByTextAndRegion()
        {
            db.ProcParams["Bi_Pr_Select_Customer "] = new[] { "@SheetType", "@Param", "@CustomerRegionId", "@TotalSize out" };
            new Customers().Pick(JObject.Parse("{\"Id\":\"milk\",\"CustomerRegionId\":\"R1\"}"), JObject.Parse("{\"SheetType\":\"DO\"}"));
            // The dialog text under Id is expected as @Param, SheetType comes from param, and the
            // region keeps its own name.
            Assert.Contains("@SheetType=DO @Param=milk @CustomerRegionId=R1", db.Log[0]);
        }

        [Fact]
        public void AReceivingNotePickForDistributionKeepsTheOptionFilter()
        {
            db.ProcParams["Bi_Pr_Select_Voucher "] = new[] { "@SheetType", "@OptionId", "@TotalSize out" };
            new ReceivingNotes().Pick(JObject.Parse("{\"OptionId\":\"2\"}"));
            // ZX is not in the query, so this expectation relies on the controller supplying the
            // sheet type.
            Assert.Contains("@SheetType=ZX @OptionId=2", db.Log[0]);
        }
    }
}
