/*
 * Serves a paged report of message send records through a POST endpoint. GetSysReportData builds a
 * QueryMsgParams filter from the session user's ID, branch and grant flag plus the posted query
 * fields. It passes that filter and a PagerInfo to ReportBiz.GetQueryMessageSendDetail and wraps
 * the rows in a ReportData.
 */
using System;
using System.Data;
using System.Web.Http;
using System.Web.Mvc;
using ZalvoRa.Core;
using TellaVan.Model;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Params;
using PelmeRa.Model.Report;
using PelmeRa.Web.Controllers.Page;
using Microsoft.AspNet.SignalR;
using ActionResult = System.Web.Mvc.ActionResult;

namespace PelmeRa.Web.Controllers.Vip
{
    public class QueryMessageController : BasePageController
    {
        protected override string GetFuncId()
        {
            return "1406";
        }

        #region GetSysReportData
        [System.Web.Http.HttpPost]
        public ReportData GetSysReportData(dynamic obj)
        {
            var search = new QueryMsgParams();
            search.OperId = Sess.User.ID;
            search.OperBranchId = Sess.User.OperBranchId;
            search.OperSuperGrantFlag = Sess.User.SuperGrantFlag;
            // Each filter is set only when its field is present in the posted QueryParam. Dates
            // keep only the day, with the start set to 00:00 and the end to 23:59, so both whole
            // days fall in the range.
            if (obj.QueryParam.OperDateFrom != null)
                search.BeginDate = Convert.ToDateTime(obj.QueryParam.OperDateFrom.Value).ToString("yyyy-MM-dd") + " 00:00";
            if (obj.QueryParam.OperDateTo != null)
                search.EndDate = Convert.ToDateTime(obj.QueryParam.OperDateTo.Value).ToString("yyyy-MM-dd") + " 23:59";
            if (obj.QueryParam.BranchId != null)
                search.BranchId = StrUtil.DelBracket(obj.QueryParam.BranchId.Value);
            if (obj.QueryParam.OperatorId != null)
                search.MsgUserNo = BaseUtil.VarToStr(obj.QueryParam.OperatorId.Value);
            if (obj.QueryParam.Mobile != null)
                search.Mobile = BaseUtil.VarToStr(obj.QueryParam.Mobile.Value);
            if (obj.QueryParam.SendFlag != null)
                search.SendStatus = BaseUtil.VarToStr(obj.QueryParam.SendFlag.Value);

            PagerInfo pager = new PagerInfo();
            // Client page numbers start at 1 while ActiveIndex is zero-based, so page 3 becomes
            // index 2.
            pager.ActiveIndex = (int)obj.ActiveIndex.Value - 1;
            pager.PageSize = (int)obj.PageSize.Value;
            var totalData = new DataTableRef();
            //获取当前数据列表
            DataTable reportData = DataBiz<ReportBiz>.Proxy.GetQueryMessageSendDetail(pager, search);

            // The record count is read from the pager after the query call.
            return new ReportData() { TotalCount = pager.GetRecordCount(), DataList = reportData, TotalData = totalData.Table };
        }
        #endregion
    }
}
