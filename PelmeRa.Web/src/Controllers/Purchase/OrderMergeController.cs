/*
 * Serves a purchase-order merge page: one action lists mergeable orders for the current user,
 * supplier and branch, and the other merges chosen orders. MergeSheet reloads the chosen ids,
 * keeps only orders that share a supplier name and branch name with another chosen order, and
 * passes those to the business merge. It then queries the resulting sheets and the left-out orders
 * separately, through the same SearchNeedMergeSheet search.
 */
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Controllers.Stock;
using System;
using System.Linq;
using System.Web.Http;
using System.Data;
using ZalvoRa.Core;
using ElleRio;

namespace PelmeRa.Web.Controllers.Purchase
{
    public class OrderMergeController : BasePageController
    {
        protected override string GetFuncId()
        {
            return "0215";
        }

        [HttpGet]
        public object GetLoadData(string SupplierId, string BranchId, string OperDateFrom, string OperDateTo)
        {
            DataTable dt = EntityBiz<PurchaseOrderBiz, PurchaseOrder>.Proxy.SearchNeedMergeSheet(Sess.User.ID, SupplierId, BranchId, "", "");
            var queryMain = from r in dt.AsEnumerable()
                            group r by new
                            {
                                r1 = r.Field<string>("SupplierName"),
                                r2 = r.Field<string>("BranchName")
                            } into r
                            where r.Count() > 1
                            select r;
            var canSelectIds = dt.AsEnumerable().Where(r=> queryMain.Select(s=>s.Key.r1).Contains(r.Field<string>("SupplierName")) && queryMain.Select(s => s.Key.r2).Contains(r.Field<string>("BranchName")) ).Select(r => r.Field<string>("Id"));
            var allIds = dt.AsEnumerable().Select(r => r.Field<string>("Id"));
            string canSelect = string.Join(";", allIds);
            string canSelectSplit = string.Join(";", canSelectIds);
            // Only the raw search rows reach the client; canSelect is always an empty string.
            return new { Data = dt, canSelect = "" };
        }

        [HttpPost]
        public object MergeSheet(dynamic obj)
        {
            ObjResult Result = new ObjResult() { Status = 0, Msg = "" };
            object sheetIdStr = obj.sheetIdStr;
            if (string.IsNullOrWhiteSpace(sheetIdStr.ToString()))
            {
                Result.Msg = "请选择需要合并的订单";
                return Result;
            }
            string condition = "";
            // Each semicolon-separated id is wrapped in single quotes with embedded quotes
            // doubled, so "A1;B'2" becomes 'A1','B''2' for the IN list below.
            string SupplierId = string.Join(",", BaseUtil.VarToStr(sheetIdStr).Split(';').Select(a => "'" + a.Replace("'", "''") + "'").ToList());
            condition += string.Format(" and a.id IN ({0}) ", SupplierId);
            string OrginSupplierId = "";
            string OrginBranchId = "";
            if (obj != null)
            {
                OrginSupplierId = obj.SupplierId;
                OrginBranchId = obj.BranchId;
            }
            DataTable dt = EntityBiz<PurchaseOrderBiz, PurchaseOrder>.Proxy.SearchNeedMergeSheet(Sess.User.ID, "", "", "", condition);
            // Groups rows by supplier name and branch name and keeps groups of two or more; with
            // orders A and B for S1/B1 and C for S2/B1, only the S1/B1 group is kept.
            var queryMain = from r in dt.AsEnumerable()
                            group r by new
                            {
                                r1 = r.Field<string>("SupplierName"),
                                r2 = r.Field<string>("BranchName")
                            } into r
                            where r.Count() > 1
                            select r;
            // Continuing the example, canSelectSplit is "A;B" while canSelect holds all three ids.
            var canSelectIds = dt.AsEnumerable().Where(r => queryMain.Any(s => s.Key.r1 == r.Field<string>("SupplierName") && s.Key.r2 == r.Field<string>("BranchName"))).Select(r => r.Field<string>("Id"));
            var allIds = dt.AsEnumerable().Select(r => r.Field<string>("Id"));
            string canSelect = string.Join(";", allIds);
            string canSelectSplit = string.Join(";", canSelectIds);
            // An empty search result joins to an empty string and returns here with Status still
            // 0.
            if (canSelect.Length < 2)
            {
                Result.Msg = "两张及两张订单以上才能合并";
                return Result;
            }
            if (string.IsNullOrEmpty(canSelectSplit))
            {
                Result.Msg = "同一供应商同一采购仓存在两张或两张以上订单时才能合并";
                return Result;
            }
            // Ids outside any shared group, C in the example, are returned as unmerged orders.
            var exceptIds = canSelect.Split(';').Except(canSelectSplit.Split(';'));
            string dontSelectIds = string.Join(";", exceptIds);
            // The business merge returns semicolon-separated sheet ids; the trailing separator is
            // trimmed before they serve as an id filter.
            string orderSheetId = EntityBiz<PurchaseOrderBiz, PurchaseOrder>.Proxy.MergeSheet(canSelectSplit, Sess.User.ID, Sess.User.OperBranchId).TrimEnd(';');

            DataTable mergedOrders = EntityBiz<PurchaseOrderBiz, PurchaseOrder>.Proxy.SearchNeedMergeSheet(Sess.User.ID, OrginSupplierId, OrginBranchId, orderSheetId, "");
            DataTable unmergedOrders = EntityBiz<PurchaseOrderBiz, PurchaseOrder>.Proxy.SearchNeedMergeSheet(Sess.User.ID, OrginSupplierId, OrginBranchId, dontSelectIds, "");

            canSelect = "";
            canSelectSplit = "";
            // Status 1 marks success; both tables are filtered by the supplier and branch sent in
            // the request.
            Result.Status = 1;
            Result.Data = new { MergeData = unmergedOrders, OrderSheetData = mergedOrders };
            return Result;
        }
    }
}
