/*
 * Serves a list page of recharge staging limit flows and a manual action that runs selected flows.
 * The overrides give the page its function id, a default date range from the user's session and a
 * SQL WHERE fragment. OnSqlFilter builds that fragment by concatenating the query fields, with
 * single quotes doubled by EscapeSql. ExecRechargeStaging loads the chosen flows through the
 * recharge scheme business proxy and passes them to the scheduled-job routine. It reports members
 * that failed, using the names that routine collects in a string.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Vip;
using PelmeRa.Model;
using PelmeRa.Model.Vip;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using PelmeRa.Web.ScheduleJob;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.UI;

namespace PelmeRa.Web.Controllers.Vip
{
    public class RechargeStagingLimitListController : SheetPageController<RechargeStagingLimitFlow>
    {
        protected override string GetFuncId()
        {
            return "0683";
        }
        protected override object OnLoadListPage()
        {
            return new { DateFrom = Sess.User.SheetQueryDaysBegin, DateTo = Sess.User.SheetQueryDaysEnd };
        }

        /// <summary>
        /// Starts from " 1=1 " so each later condition can be appended with a leading AND. Users
        /// without SuperGrantFlag "1" are limited to the branches returned for their user ID.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            var BranchId = EscapeSql((string)(obj.BranchId));
            var OperDateFrom = (string)(obj.OperDateFrom);
            var OperDateTo = (string)(obj.OperDateTo);
            var vipId = EscapeSql((string)(obj.vipId));
            var VipClsId = EscapeSql((string)(obj.VipClsId));
            var RechargeId = EscapeSql((string)(obj.RechargeId));
            var RechargeSchemeId = EscapeSql((string)(obj.RechargeSchemeId));
            var Status = EscapeSql((string)(obj.Status));
            var Memo = EscapeSql((string)(obj.Memo));
            string filter = " 1=1 ";
            if (Sess.User.SuperGrantFlag != "1")
            {
                filter += " AND Branch.Id in (SELECT BranchId FROM  Sys_Fn_Select_OperatorBranch('" + Sess.User.ID + "')) ";
            }
 
            // Empty bounds default to 2000-01-01 and today plus ten years, so the StagingDate
            // range is always applied. For example, both fields empty on 2024-05-01 gives between
            // '2000-01-01' AND '2034-05-01'.
            DateTime from = string.IsNullOrEmpty(OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom);
            DateTime to = string.IsNullOrEmpty(OperDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(OperDateTo);
            filter += "  and a.StagingDate between '" + from.ToString("yyyy-MM-dd") + "' AND '" + to.ToString("yyyy-MM-dd") + "' ";
            if (!string.IsNullOrEmpty(BranchId))
            {
                // A member matches a chosen branch if its BranchId is '*' or equals the branch.
                // When setting System_ReportBranchSelect has Value "1", child branches also match.
                // Both paths close the opening parenthesis.
                var mdl = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("System_ReportBranchSelect");
                filter += " and (Vip.BranchId='*' or Vip.BranchId ='" + BranchId + "' ";
                if (mdl != null && mdl.Value == "1")
                    filter += "or Vip.BranchId in (select id from Bi_Fn_Get_ChildBranch('" + BranchId + "')))";
                else
                    filter += ")";
            }

            if (!string.IsNullOrEmpty(vipId))
            {
                filter += " and a.Vip.Id like '%" + vipId + "%' ";
            }
            if (!string.IsNullOrEmpty(VipClsId))
            {
                filter += " and Vip.VipClsId = '" + VipClsId.Trim() + "' ";
            }
            if (!string.IsNullOrEmpty(RechargeId))
            {
                filter += " and a.RechargeId  like '%" + RechargeId + "%' ";
            }
            if (!string.IsNullOrEmpty(RechargeSchemeId))
            {
                filter += " and a.RechargeSchemeId  like '%" + RechargeSchemeId + "%' ";
            }
            SqlUtil.AndQSame(ref filter, "a.Status", BaseUtil.VarToStr(Status));
            if (!string.IsNullOrEmpty(Memo))
            {
                filter += " and a.Memo  like '%" + Memo + "%' ";
            }
            return filter;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal. Null stays null,
        /// and the IsNullOrEmpty checks then skip that field.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        [System.Web.Http.HttpPost]
        public ObjResult ExecRechargeStaging(vCondi con)
        {
            ObjResult ret = new ObjResult { Status = 0, Msg = "" };
            try
            {
                string[] idArr = con.Ids.Split(';');
                if (idArr == null || idArr.Length == 0) { ret.Status = 0; ret.Msg = "请选择一行记录"; return ret; }
                // The lookup takes a comma-separated list, so "a;b" becomes "a,b".
                string ids = con.Ids.Replace(';', ',');
                List<RechargeStagingLimitFlow> staging = new List<RechargeStagingLimitFlow>();
                staging = EntityBiz<RechargeSchemeBiz, RechargeScheme>.Proxy.GetRechargeStagingLimitByFlowId(ids);
                // A null result means none of the selected rows can be run.
                if (staging == null) { ret.Status = 0; ret.Msg = "请选择未赠送的行"; return ret; ;}
                string errVip = "";
                // Failed members are appended to errVip by the job routine; any non-empty result
                // is reported as a failure listing them.
                RechargeStagingLimitJob.ExecRechargeStagingExec(staging, true, Sess.User.ID, Sess.User.OperBranchId, ref errVip);
                if (errVip != "") { ret.Status = 0; ret.Msg = "以下会员返还失败" + errVip; return ret; ;}
                ret.Status = 1; ret.Msg = "手动返还成功"; return ret;
            }
            catch (Exception e)
            {
                // Any exception is turned into Status 0 with its message, so the caller always
                // gets an ObjResult.
                ret.Status = 0; ret.Msg = e.Message; return ret;
            }
        }
    }
}
