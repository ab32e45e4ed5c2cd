/*
 * Serves the list page and query endpoints for stocktaking batch sheets. OnLoadListPage supplies
 * the default date range and the RangeFlag dictionary. OnSqlFilter turns the posted query object
 * into a SQL condition string on alias "a", with later clauses appended by AND.
 * GetNextApproveStatus returns two flags for a sheet id, both read from StocktakingBiz.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Bll.DictTable;
using PelmeRa.Web.Controllers.Page;
using System.Web.UI;

namespace PelmeRa.Web.Controllers.Stock
{
    /// <summary>
    /// 盘点批次控制器
    /// </summary>
    public class StocktakingBatchController : SheetPageController<StocktakingBatch>
    {
        protected override string GetFuncId()
        {
            return "0801";
        }

        protected override object OnLoadListPage()
        {
            // The default query dates come from the current user's settings, and the "1=1"
            // condition loads every RangeFlag dictionary row.
            string beginTime = user.SheetQueryDaysBegin;
            string endTime = user.SheetQueryDaysEnd;
            System.Data.DataTable rangeFlagDt = DictTableBiz.Proxy.GetDict("RangeFlag", "1=1");
            return new
            {
                BeginTime = beginTime,
                EndTime = endTime,
                RangeFlagDict = rangeFlagDt
            };
        }
        /// <summary>
        /// 查询解析
        /// </summary>
        /// <returns></returns>
        protected override string OnSqlFilter(dynamic obj)
        {
            string id = obj.Id;
            string branchId = obj.BranchId;
            string operId = obj.OperId;
            string operDateFrom = obj.OperDateFrom;
            string operDateTo = obj.OperDateTo;
            string approveDateFrom = obj.ApproveDateFrom;
            string approveDateTo = obj.ApproveDateTo;
            string approveFlag = obj.ApproveFlag;
            string itemId = obj.ItemId;
            string barcode = obj.Barcode;
            string rangeFlag = obj.RangeFlag;
            string state = obj.State;
            string qrel = " ";
            // State picks the base condition. "1" keeps rows with DestroyFlag=1, "0" keeps rows
            // where it is null, and any other value adds no limit. The base is never empty, so the
            // clauses appended after it can start with AND.
            switch (state)
            {
                case "1":
                    qrel = " a.DestroyFlag=1";
                    break;
                case "0":
                    qrel = " a.DestroyFlag is null";
                    break;
                default:
                    qrel = " 1=1 ";
                    break;
            }

            SqlUtil.AndQDoubleLike(ref qrel, "a.Id", id.VarToStr());
            // Branch and operator ids arrive encoded and are decoded before the exact match.
            SqlUtil.AndQSame(ref qrel, "a.BranchId", BaseUtil.DecodeKeyAsStr(branchId));
            SqlUtil.AndQSame(ref qrel, "a.OperId", BaseUtil.DecodeKeyAsStr(operId));
            SqlUtil.AndQSame(ref qrel, "a.RangeFlag", rangeFlag.VarToStr());

            // 日期
            DateTime operBeginDate = string.IsNullOrEmpty(operDateFrom) ? "2000-01-01".VarToDate() : operDateFrom.VarToDate();
            // A missing bound is replaced, so the operDate filter is always applied. With both
            // fields empty, the range runs from 2000-01-01 to ten years after today.
            DateTime operEndDate = string.IsNullOrEmpty(operDateTo) ? DateTime.Today.AddYears(10) : operDateTo.VarToDate();
            SqlUtil.AndQSmallDate(ref qrel, "a.operDate", operBeginDate.ToString("yyyy-MM-dd"), operEndDate.ToString("yyyy-MM-dd"));

            // 审核日期
            if (!string.IsNullOrEmpty(approveDateFrom) && !string.IsNullOrEmpty(approveDateTo))
            {
                DateTime approveBeginDate = approveDateFrom.VarToDate();
                DateTime approveEndDate = approveDateTo.VarToDate();
                SqlUtil.AndQSmallDate(ref qrel, "a.ApproveDate", approveBeginDate.ToString("yyyy-MM-dd"), approveEndDate.ToString("yyyy-MM-dd"));
            }

            // 审核状态
            SqlUtil.AndQSame(ref qrel, "a.ApproveFlag", approveFlag.VarToStr());

            if (!string.IsNullOrWhiteSpace(itemId.VarToStr()))
            {
                // This keeps sheets that have at least one entry line for the item. The value is
                // formatted with GetSQLValue.
                qrel += string.Format(@" AND EXISTS (SELECT 1 FROM dbo.StocktakingBatchEntry WHERE SheetId = a.Id AND ItemId = {0}) ", itemId.GetSQLValue());
            }
            if (!string.IsNullOrWhiteSpace(barcode.VarToStr()))
            {
                // The barcode is resolved to item ids through dbo.Item, and then matched against
                // the entry lines like the item filter.
                qrel += string.Format(@" AND EXISTS (SELECT 1 FROM dbo.StocktakingBatchEntry WHERE SheetId = a.Id AND ItemId IN (SELECT Id FROM dbo.Item WHERE Barcode = {0})) ", barcode.GetSQLValue());
            }
            return qrel;
        }

        public object GetNextApproveStatus(string id)
        {
            // Each flag is read separately for the same id.
            var IsExistMoreBill = StocktakingBiz.Proxy.IsExistMoreBill(id);
            var IsExistMoreApprove = StocktakingBiz.Proxy.IsExistMoreBillNApprove(id);
            return new
            {
                MoreBill = IsExistMoreBill,
                MoreApprove = IsExistMoreApprove
            };
        }
    }
}
