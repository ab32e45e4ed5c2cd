/*
 * Backs the list page for branch monthly sales plans: OnSqlFilter turns a JSON filter object into
 * a SQL WHERE fragment, OnNewEntity defaults a new plan to the current month, and OnValidate
 * refuses a plan that the business layer already holds for the same flow, branch and month.
 * ListPageController calls these overrides.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System;
using ZalvoRa.Core;

namespace PelmeRa.Web.Controllers.Analysis
{
    /// <summary>
    /// 机构月度销售计划
    /// </summary>
    public class BranchMonthSalesPlanController : ListPageController<BranchMonthSalesPlan>
    {
        /// <summary>
        /// 功能编码
        /// </summary>
        protected override string GetFuncId()
        {
            return "1001";
        }

        /// <summary>
        /// 加载查询条件
        /// </summary>
        protected override string OnSqlFilter(object obj)
        {
            // Starts with an always-true clause so that every later condition can be appended with
            // a leading AND.
            string sql = " 1 = 1 ";
            string fromYearMonth=string.Empty,toYearMonth=string.Empty;
            foreach (KeyValuePair<string, JToken> par in (JObject)(dynamic)obj)
            {
                if (par.Value == null || par.Value.ToString() == "")
                {
                    continue;
                }

                if (par.Key == "Branch")
                {
                    string branch = par.Value.ToString().Trim().Replace("'", "''");
                    // Matches the chosen branch itself or any branch that the child-branch
                    // function returns for it. Single quotes were doubled so the value stays
                    // inside its SQL literal.
                    sql += string.Format("and ( a.branchId in(select * from dbo.Bi_Fn_Get_ChildBranch('{0}')) or branchId='{0}')", branch);
                }
                if (par.Key == "MonthYearFrom")
                {
                    fromYearMonth = par.Value.ToString().Trim();
                }
                if (par.Key == "MonthYearTo")
                {
                    toYearMonth = par.Value.ToString().Trim();
                }
            }
            // The month range is added only when both bounds are present, so a single bound on its
            // own is ignored. BETWEEN includes both ends.
            if (!string.IsNullOrEmpty(fromYearMonth) && !string.IsNullOrEmpty(toYearMonth))
            {
                sql = sql + " AND MonthYear BETWEEN '" + fromYearMonth.Replace("'", "''") + "' AND '" + toYearMonth.Replace("'", "''") + "' ";
            }
            return sql;
        }

        /// <summary>
        /// 实体初始化
        /// </summary>
        protected override void OnNewEntity(BranchMonthSalesPlan entity)
        {
            entity.MonthYear = DateTime.Now.ToString("yyyyMM");
        }

        /// <summary>
        /// 新增数据重复性验证。
        /// </summary>
        protected override ObjResult OnValidate(BranchMonthSalesPlan entity)
        {
            // Hyphens are removed so that a year-month entered with a dash matches the six-digit
            // year-then-month form that OnNewEntity sets.
            bool planExists = EntityBiz<BranchMonthSalesPlanBiz, BranchMonthSalesPlan>.Proxy.IsExistPlan(entity.FlowId,StrUtil.DelBracket(entity.BranchId), entity.MonthYear.Replace("-", ""));
            if (planExists)
            {
                return new ObjResult { Code = "0", Msg = "该机构已经存在" + entity.MonthYear + "月的月销售目标！" };
            }
            return base.OnValidate(entity);
        }
    }
}
