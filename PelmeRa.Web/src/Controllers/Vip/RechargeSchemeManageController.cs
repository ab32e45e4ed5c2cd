/*
 * Backs the recharge scheme management page: it builds a WHERE-clause fragment from query fields
 * and the current user's branch rights, and it exposes actions that stop a scheme or push back its
 * end date. Both actions return an ObjResult whose Status starts at 0 and becomes 1 only on
 * success, with Msg explaining a refusal. Each call stands alone, and the session user is the only
 * outside state it reads.
 */
using System;
using System.Web;
using System.Web.Mvc;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Model.Vip;
using PelmeRa.Bll;
using ZalvoRa.Core;
using PelmeRa.Bll.Vip;
using ElleRio;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Vip
{
    public class GridCondi
    {
        public string Ids;
        public string Type;
        public string VipClsCardFlag;
    }

    /// <summary>
    /// 充值方案业务操作
    /// </summary>
    public class RechargeSchemeManageController : SheetPageController<RechargeSchemeManage>
    {
        /// <summary>
        /// Supplies the fixed function identifier that the base SheetPageController asks for.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0627";
        }
        
        /// <summary>
        /// SQL过滤器(查询优化)
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override string OnSqlFilter(dynamic obj)
        {
            string branchId = (string)obj.BranchId;
            string schemeId = (string)obj.SchemeId;
            string queryDate = (string)obj.QueryDate;
            string effectFlag = (string)obj.EffectFlag;
			//查询类型
            string gridCondi = (string)obj.PresentTypeFlag;

            // Starts with an always-true condition so that every later clause can begin with AND.
            string sql = " 1=1 ";

            // A user who is not a super user sees only shared schemes (BranchId '*') and the
            // branches that the database function returns for that user's ID.
            if (Sess.User.SuperGrantFlag != "1")
                sql += " AND (a.BranchId = '*' or a.BranchId in (SELECT BranchId FROM  Sys_Fn_Select_OperatorBranch('" + EscapeSql(Sess.User.ID) + "'))) ";

            if (!string.IsNullOrEmpty(queryDate))
            {
                DateTime q = string.IsNullOrEmpty(queryDate) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(queryDate);
                // The date is formatted as yyyy-MM-dd, and BETWEEN includes both ends, so a scheme
                // still matches on its BeginDate and on its EndDate.
                sql += " and  '" + q.ToString("yyyy-MM-dd") + "' between a.BeginDate and a.EndDate ";
            }

            if (!string.IsNullOrEmpty(branchId))
                sql += " and (a.BranchId='*' or a.BranchId ='" + EscapeSql(branchId) + "') ";

            SqlUtil.AndQSame(ref sql, "a.SchemeId", schemeId);
            SqlUtil.AndQSame(ref sql, "a.EffectFlag", effectFlag);

            if (!string.IsNullOrEmpty(gridCondi))
            {
                // Any non-empty PresentTypeFlag adds VipClsCardFlag='0'. The values "0" to "3"
                // also require one present flag: for example, "2" adds IntegralFlag='1'. Any other
                // value adds only the VipClsCardFlag condition.
                sql += " and RechargeScheme.VipClsCardFlag ='0' ";
                if (gridCondi == "0") sql += " and RechargeScheme.CashFlag = '1' ";
                if (gridCondi == "1") sql += " and RechargeScheme.GiftTicketFlag = '1' ";
                if (gridCondi == "2") sql += " and RechargeScheme.IntegralFlag = '1' ";
                if (gridCondi == "3") sql += " and RechargeScheme.ItemFlag = '1' ";
            }

            return sql;
        }

        /// <summary>
        /// Doubles each single quote so that the value stays inside its quoted SQL literal. A null
        /// input returns null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 方案终止
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public object Stop(string id)
        {
            ObjResult result = new ObjResult();
            result.Status = 0;

            // A scheme whose EffectFlag is already "0" is reported as not in effect and is not
            // stopped.
            if (RechargeSchemeManageBiz.Proxy.Load(id).EffectFlag == "0")
            {
                result.Msg = "当前方案已不生效，无需终止";
                return result;
            }

            if (RechargeSchemeManageBiz.Proxy.StopScheme(id))   result.Status = 1;
            else { result.Msg = "终止方案失败"; return result; }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 方案延期
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public object Delaydate(dynamic obj)
        {
            ObjResult result = new ObjResult();
            result.Status = 0;

            string id = (string)obj.id;
            DateTime CancelDate = (DateTime)BaseUtil.VarToDate(obj.CancelDate);
            string msg = "";
            bool deferred = RechargeSchemeManageBiz.Proxy.DeferScheme(id, CancelDate, out msg);
            // Any message from DeferScheme returns Status 0, even if the deferral reported
            // success.
            if (msg != "")
            {
                result.Msg = msg;
                return result;
            }
            if (deferred)
            {
                result.Status = 1;
                // The log is written only when the deferral succeeds with no message.
                Share.Log("充值计划方案管理", Sess.User.Name + "对充值方案进行延期操作");
            }
            return result;
        }
    }
}
