/*
 * Backs the list and approval page for delivery difference sheets. OnSqlFilter turns the page's
 * query object into an SQL WHERE clause and adds a multi-stage approval condition for the current
 * user. OnLoadListPage supplies that user's default date window. OnApprove approves a sheet by id,
 * and OnLoadEntity gives a default stock type to sheets that have none.
 */
using PelmeRa.Bll;
using PelmeRa.Bll.Delivery;
using PelmeRa.Model;
using PelmeRa.Model.Delivery;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using System;
using ZalvoRa.Core;

namespace PelmeRa.Web.Controllers.Delivery
{
    public class DeliveryDiffController : SheetPageController<DeliveryDiff>
    {
        protected override string GetFuncId()
        {
            return "0720";//配送中心直配差异
        }
        protected override string OnSqlFilter(object obj)
        {
            // Query fields are read dynamically. BranchName and DCBranchName carry encoded keys
            // that DecodeKeyAsStr turns into ids for exact matches.
            string Id = ((dynamic)obj).Id;
            string BranchId = ((dynamic)obj).BranchName;
            string DCBranchId = ((dynamic)obj).DCBranchName;
            string OperId = ((dynamic)obj).OperId;
            string OperDateFrom = ((dynamic)obj).OperDateFrom;
            string OperDateTo = ((dynamic)obj).OperDateTo;
            string ApproveFlag = ((dynamic)obj).ApproveFlag;
            string DeliveryStatus = ((dynamic)obj).DeliveryStatus;
            string VoucherId = ((dynamic)obj).VoucherId;
            string sWhere = "1 = 1";
            SqlUtil.AndQDoubleLike(ref sWhere, "a.Id", BaseUtil.VarToStr(Id));
            SqlUtil.AndQSame(ref sWhere, "a.BranchId", BaseUtil.DecodeKeyAsStr(BranchId));
            SqlUtil.AndQSame(ref sWhere, "ff.BranchId", BaseUtil.DecodeKeyAsStr(DCBranchId));
            SqlUtil.AndQSame(ref sWhere, "a.OperId", BaseUtil.DecodeKeyAsStr(OperId));
            // Blank dates widen the range to 2000-01-01 through ten years after today, so an unset
            // bound does not filter.
            DateTime dtDateFrom = string.IsNullOrEmpty(OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom);
            DateTime dtDateTo = string.IsNullOrEmpty(OperDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(OperDateTo);
            SqlUtil.AndQSmallDate(ref sWhere, "a.operDate", dtDateFrom.ToString("yyyy-MM-dd"), dtDateTo.ToString("yyyy-MM-dd"));
            SqlUtil.AndQSame(ref sWhere, "a.ApproveFlag", BaseUtil.VarToStr(ApproveFlag));
            SqlUtil.AndQDoubleLike(ref sWhere, "a.VoucherId", BaseUtil.VarToStr(VoucherId));

            // The approval-stage clause is appended last and ties the results to the current
            // user's ID.
            sWhere += MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID);

            return sWhere;
        }
        protected override object OnLoadListPage()
        {
            // The list page opens with the user's configured query start and end values.
            string DateFrom = user.SheetQueryDaysBegin;
            string DateTo = user.SheetQueryDaysEnd;
            return new { DateFrom, DateTo };
        }
        protected override ObjResult OnApprove(string id)
        {
            ObjResult res = new ObjResult();
            res.Status = 1;
            // Status is set to 1 without checking the result of Approve; the true argument and the
            // user ID are passed straight through.
            DeliveryDiffBiz.Proxy.Approve(id, true, Sess.User.ID);
            return res;
        }
        protected override void OnLoadEntity(DeliveryDiff entity)
        {
            if (string.IsNullOrEmpty(entity.StockType))
            {
                entity.StockType = "0";//  采购要货=0, 配送中心=1 
            }
        }
    }
}
