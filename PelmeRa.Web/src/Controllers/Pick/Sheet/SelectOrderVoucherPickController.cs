/*
 * Builds the encoded filter string for an order-voucher pick list. It copies each non-empty query
 * field into a SelectOrderVoucherParams, widens the period to whole-day bounds, adds the logged-in
 * user's id, branch and super-grant flag from the session, and encodes the result through
 * StrUtil.EncodeParams for the base PickController.
 */
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using System;
using System.Web;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Pick.Sheet
{
    /// <summary>
    /// 订单单据拣选控制器
    /// </summary>
    public partial class SelectOrderVoucherPickController : PickController<SelectOrderVoucher>
    {
        #region Sql过滤，附加参数
        /// <summary>
        /// Sql过滤，附加参数
        /// </summary>
        /// <param name="queryParam">查询参数</param>
        /// <returns></returns>
        protected override string OnSqlFilter(dynamic queryParam, object param)
        {
            // Each field is set only when its query value is non-empty. Both DCBranchId and
            // DestBranchId write DestBranchId, so DestBranchId wins when both are given.
            SelectOrderVoucherParams p = new SelectOrderVoucherParams();

            //单据类型
            if (!BaseUtil.IsEmpty(queryParam.SheetType)) p.SheetType = BaseUtil.VarToStr(queryParam.SheetType);
            // 单据流水号
            if (!BaseUtil.IsEmpty(queryParam.Id)) p.VoucherId = BaseUtil.VarToStr(queryParam.Id);
            // 分仓编号
            if (!BaseUtil.IsEmpty(queryParam.BranchId)) p.BranchId = BaseUtil.VarToStr(queryParam.BranchId);
            // 客户编号
            if (!BaseUtil.IsEmpty(queryParam.CustomerId)) p.CustomerId = BaseUtil.VarToStr(queryParam.CustomerId);
            // 供应商编号
            if (!BaseUtil.IsEmpty(queryParam.SupplierId)) p.SupplierId = BaseUtil.VarToStr(queryParam.SupplierId);
            // 目的分仓编号
            if (!BaseUtil.IsEmpty(queryParam.DCBranchId)) p.DestBranchId = BaseUtil.VarToStr(queryParam.DCBranchId);
            // 目的分仓编号
            if (!BaseUtil.IsEmpty(queryParam.DestBranchId)) p.DestBranchId = BaseUtil.VarToStr(queryParam.DestBranchId);
            // 时间段
            if (!BaseUtil.IsEmpty(queryParam.Period)) 
            {
                // Period is read as a two-element list: index 0 is the begin date and index 1 is
                // the end date.
                string TaskBeginDate = queryParam.Period[0];
                string TaskEndDate = queryParam.Period[1];
                // An empty begin falls back to a fixed early start. Otherwise only the date part
                // is kept with 00:00:00, so a begin of 14:30 still covers that whole day.
                p.OperDateFrom = string.IsNullOrEmpty(TaskBeginDate) ? "2000-01-01 00:00:00" : BaseUtil.VarToDate(TaskBeginDate).ToString("yyyy-MM-dd") + " 00:00:00";
                // An empty end becomes ten years from today. Either way the time is 23:59:59, so
                // the end day is included in full.
                p.OperDateTo = string.IsNullOrEmpty(TaskEndDate) ? DateTime.Today.AddYears(10).ToString("yyyy-MM-dd") + " 23:59:59" : BaseUtil.VarToDate(TaskEndDate).ToString("yyyy-MM-dd") + " 23:59:59";
            }
            // 有效期
            if (!BaseUtil.IsEmpty(queryParam.ValidityDate)) p.ValidityDate = BaseUtil.VarToStr(queryParam.ValidityDate);

            //设置当前登录操作ID，分仓编号，超级管理员权限标志位
            p.OperId = Sess.User.ID;
            // The session values are set after every query field, so the query cannot replace
            // them.
            p.OperBranchId = Sess.User.OperBranchId; //当前登录分仓编号；
            p.OperSuperGrantFlag = Sess.User.SuperGrantFlag;//超级管理员权限

            return StrUtil.EncodeParams(p);
        }
        #endregion

    }
}
