/*
 * Tests the shared rules of the Controllers/Page base classes through small subclasses that expose
 * protected hooks or record what OnGetData receives. The constructor points WebGlobal at
 * MemorySvcClient, whose GetBizObject always returns a MemoryBiz serving AutoPriceAdjust objects.
 * MemoryBiz.Approved is static, so the approval theory sets it before each case. Filters are
 * checked as the exact SQL text the base classes build, and paging as the PagerInfo they pass to
 * OnGetData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Web;
using GalvaVio.Web;
using Newtonsoft.Json.Linq;
using PelmeRa.Model.Account;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web;
using PelmeRa.Web.Classes;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Controllers.Pick;
using ZalvoRa.Core;
using Xunit;

namespace Enterprise.Tests.PelmeRaWebSystemAndMasterDataTests
{
    /// <summary>
    /// The rules the list, sheet, pick and tree pages inherit from Controllers/Page, run without a
    /// database: the entity service the base classes create (WebGlobal.CreateSvcClient) is
    /// answered from memory.
    /// </summary>
    public class PageRuleTests
    {
        public class MemoryBiz
        {
            public static bool Approved;

            public object Load(string key)
            {
                // The sheet keeps the requested key, and its ApproveFlag follows the static
                // Approved, so one field controls every loaded sheet.
                return new AutoPriceAdjust { Id = key, ApproveFlag = Approved };
            }

            public System.Collections.IList ListByParams(EntityParams ps)
            {
                return new List<AutoPriceAdjust> { new AutoPriceAdjust { Id = "S1" } };
            }
        }

        public class MemorySvcClient : SvcClient
        {
            public override object GetBizObject(Type entityType)
            {
                return new MemoryBiz();
            }
        }

        private class SheetList : ListPageController<AutoPriceAdjust>
        {
            public string Filter(object query) { return OnSqlFilter(query); }
            public void Approving(string id) { PreApprove(id); }
        }

        /// <summary>
        /// Records the EntityParams the pick page passes in and reports 57 rows, so a test can see
        /// both the paging that went in and the total that came back.
        /// </summary>
        private class SheetPick : PickController<AutoPriceAdjust>
        {
            public EntityParams Seen;

            protected override object OnGetData(EntityParams pm)
            {
                Seen = pm;
                pm.PagerInfo.SetRecordCount(57);
                return new List<AutoPriceAdjust>();
            }
        }

        public PageRuleTests()
        {
            WebGlobal.SetSvcClientType(typeof(MemorySvcClient));
        }

        [Fact]
        public void ListFilterLikesEachFilledFieldAndSkipsEmptyOnes()
        {
            // The empty Memo adds no condition. The single quote in Name is doubled, so ab'c
            // becomes '%ab''c%'.
            string sql = new SheetList().Filter(JObject.Parse("{\"Name\":\"ab'c\",\"Memo\":\"\"}"));
            Assert.Equal(" 1=1  and a.Name like '%ab''c%'", sql);
        }

        private class ExportList : ListPageController<AutoPriceAdjust>
        {
            /// <summary>
            /// Starts at -1 so that an export which never reads any data stays visible as -1.
            /// </summary>
            public int ReadIndex = -1;

            protected override object OnGetData(EntityParams pm)
            {
                ReadIndex = pm.PagerInfo.ActiveIndex;
                return new List<AutoPriceAdjust>();
            }
        }

        [Fact]
        public void AnExportShownOnPage3ReadsEveryRowFromTheFirst()
        {
            // Share reads its root path once, outside a request, as the app's start does.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Share).TypeHandle);
            // HttpContext needs .appPath and .appVPath when running outside a host; the finally
            // block clears HttpContext.Current so other tests start without it.
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
            try
            {
                ExportList list = new ExportList();
                list.ExportExcel(JObject.Parse("{\"Condi\":{\"PageName\":\"调价单\",\"ActiveIndex\":3,\"PageSize\":20,\"QueryParam\":{}},\"Column\":[{\"Name\":\"Id\",\"Caption\":\"单号\",\"Visible\":true}]}"));
                // The request shows ActiveIndex 3, yet the export reads from index 0 rather than
                // from the page on screen.
                Assert.Equal(0, list.ReadIndex);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void PickPagesFromOneBasedPageAndIgnoresKeysThatAreNotColumns()
        {
            SheetPick pick = new SheetPick();
            PagedList page = pick.GetListData(JObject.Parse(
                "{\"ActiveIndex\":3,\"PageSize\":20,\"QueryParam\":{\"Name\":\"x\",\"Id) or (1=1\":\"y\"}}"));
            // The one-based ActiveIndex 3 becomes index 2. The key "Id) or (1=1" is not a column,
            // so only Name yields a condition, and the 57 that SheetPick set comes back as
            // TotalCount.
            Assert.Equal(2, pick.Seen.PagerInfo.ActiveIndex);
            Assert.Equal(20, pick.Seen.PagerInfo.PageSize);
            Assert.Equal(57, page.TotalCount);
            Assert.Equal(" 1=1  and a.Name like '%x%'", pick.Seen.SqlFilter);
        }

        [Fact]
        public void PickSearchFieldAndValueAreNotColumnFilters()
        {
            SheetPick pick = new SheetPick();
            // FieldName and FieldValue go to the pick's search and are passed on as FieldValue,
            // which leaves the column filter at a bare 1=1.
            pick.GetListData(JObject.Parse("{\"ActiveIndex\":1,\"PageSize\":20,\"QueryParam\":{\"FieldName\":\"Id\",\"FieldValue\":\"TJ01\"}}"));
            Assert.Equal(" 1=1 ", pick.Seen.SqlFilter);
            Assert.Equal("TJ01", pick.Seen.FieldValue);
        }

        [Fact]
        public void StatisticsFieldTakesItsNameFromThePropertyAndKeyAndModeFromItsValue()
        {
            // The property name Amt becomes Name, while Key and AggrMode come from the nested
            // object's key and AggrMode values.
            var f = new SheetList().GetStatisticsField(JObject.Parse("{\"Amt\":{\"key\":\"a.Amt\",\"AggrMode\":\"sum\"}}"))[0];
            Assert.Equal(new[] { "Amt", "a.Amt", "sum" }, new[] { f.Name, f.Key, f.AggrMode });
        }

        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        public void ApprovedSheetCannotBeChangedAgain(bool approved, bool refused)
        {
            // When true, the loaded sheet is already approved and approving it must throw with the
            // shown message. When false, approving must not throw.
            MemoryBiz.Approved = approved;
            Exception ex = Record.Exception(() => new SheetList().Approving("TJ0001"));
            Assert.Equal(refused, ex != null);
            if (refused)
                Assert.Equal("本记录已被审核。", ex.Message);
        }

        [Fact]
        public void ListSettingWithoutDataIsRefused()
        {
            // A body with IsPublic but no setting data comes back as Status 0 with the shown
            // message rather than as an exception.
            var result = new SheetList().SaveColSetting(JObject.Parse("{\"IsPublic\":\"1\"}"));
            Assert.Equal(0, result.Status);
            Assert.Equal("参数有误", result.Msg);
        }

        [Fact]
        public void SubjectTreeNestsChildrenUnderParentsWithPaths()
        {
            var subjects = new List<SubjectFinance>
            {
                new SubjectFinance { Id = "1001", SubName = "现金", SubParentID = "" },
                new SubjectFinance { Id = "100101", SubName = "库存现金", SubParentID = "1001" },
                new SubjectFinance { Id = "1002", SubName = "银行存款", SubParentID = "" }
            };
            // BuildNode starts from a root with an empty Id, and subjects whose SubParentID is
            // empty become its children. A child's IdPath and NamePath join its ancestors' values
            // with commas, so 1001 followed by 100101 gives "1001,100101".
            var root = new FinanceSubjectPickController().BuildNode(new IViewTreeNode { Id = "", children = new List<IViewTreeNode>() }, subjects);
            Assert.Equal(new[] { "1001", "1002" }, root.children.ConvertAll(n => n.Id));
            IViewTreeNode child = root.children[0].children[0];
            Assert.Equal("1001,100101", child.IdPath);
            Assert.Equal("现金,库存现金", child.NamePath);
            Assert.Empty(root.children[1].children);
        }

        /// <summary>
        /// Non-admin with "101" gets browse and delete. Admin with "101" gets all three. Non-admin
        /// with "010" gets only insert.
        /// </summary>
        [Theory]
        [InlineData(false, "101", true, false, true)]
        [InlineData(true, "101", true, true, true)]
        [InlineData(false, "010", false, true, false)]
        public void ButtonRightsFollowThePermissionStringByCaptionPosition(bool admin, string grant, bool browse, bool insert, bool delete)
        {
            // SetBtnPower is private and static, so it is called through reflection with the
            // captions and the grant string as a char array. Each caption takes the right at the
            // same position in that array.
            MethodInfo setBtnPower = typeof(BasePageController).GetMethod("SetBtnPower", BindingFlags.NonPublic | BindingFlags.Static);
            var power = new PelmeRa.Web.PowerItem();
            setBtnPower.Invoke(null, new object[] { power, admin, "浏览,新增,删除".Split(','), grant.ToCharArray() });
            Assert.Equal(new[] { browse, insert, delete }, new[] { power.CanBrowse, power.CanInsert, power.CanDelete });
        }

        private class CenterRegionPick : BranchRegionPickController
        {
            public string Filter;

            protected override object OnGetData(EntityParams pm)
            {
                Filter = pm.SqlFilter;
                return null;
            }
        }

        [Fact]
        public void CenterRegionPickLimitsToCenterPropertiesInValidSql()
        {
            CenterRegionPick pick = new CenterRegionPick();
            pick.GetListData(JObject.Parse("{\"ActiveIndex\":1,\"PageSize\":20,\"QueryParam\":{},\"Param\":{\"type\":\"Center\"}}"));
            // Type Center limits the results to Property 0 or 1. The two checks are wrapped in
            // parentheses so they stay one term after 1=1.
            Assert.Equal(" 1=1  AND (a.Property=0 or a.Property=1) ", pick.Filter);
        }

        private class CarPick : CarPickController
        {
            public string Filter(object param) { return OnSqlFilter(null, param); }
        }

        [Fact]
        public void CarPickByStateIsValidSql()
        {
            // Static "1" becomes an equality test on CarState with the value quoted.
            Assert.Equal(" 1=1  and a.CarState='1' ", new CarPick().Filter(JObject.Parse("{\"Static\":\"1\"}")));
        }

        private class SupplierList : SupplierPickController
        {
            public object Data(EntityParams pm) { return OnGetData(pm); }
        }

        [Fact]
        public void SupplierPickWithoutSheetTypeListsSuppliers()
        {
            // No sheet type is given, and the single row that comes back matches the one sheet
            // MemoryBiz.ListByParams returns.
            var data = new SupplierList().Data(new EntityParams { PagerInfo = new PagerInfo() }) as System.Collections.IList;
            Assert.Equal(1, data.Count);
        }
    }
}
