/*
 * Backs the list page for branch yearly sales plans in the same way as the monthly one, except
 * that MonthYear here holds only a year. OnSqlFilter builds the WHERE fragment from a JSON filter
 * object, OnNewEntity fills in the current year, and OnValidate blocks a second plan for the same
 * flow, branch and year.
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
    /// 机构年度销售计划
    /// </summary>
    public class BranchYearSalesPlanController : ListPageController<BranchYearSalesPlan>
    {
        /// <summary>
        /// 功能编码
        /// </summary>
        protected override string GetFuncId()
        {
            return "1002";
        }

        /// <summary>
        /// 加载查询条件
        /// </summary>
        protected override string OnSqlFilter(object obj)
        {
            string sql = " 1 = 1 ";
            foreach (KeyValuePair<string, JToken> par in (JObject)(dynamic)obj)
            {
                if (par.Value == null || par.Value.ToString() == "")
                {
                    continue;
                }

                if (par.Key == "Branch")
                {
                    string branch = par.Value.ToString().Trim().Replace("'", "''");
                    // Covers the branch and every branch that the child-branch function returns
                    // for it.
                    sql += string.Format("and ( a.branchId in(select * from dbo.Bi_Fn_Get_ChildBranch('{0}')) or branchId='{0}')", branch);
                }
                if (par.Key == "MonthYear")
                {
                    // Matches a single year exactly rather than a range. Quotes are doubled to
                    // keep the value inside the literal.
                    sql = sql + " AND a.MonthYear = '" + par.Value.ToString().Trim().Replace("'", "''")+"'";
                }
            }
            return sql;
        }
        /// <summary>
        /// 实体初始化
        /// </summary>
        protected override void OnNewEntity(BranchYearSalesPlan entity)
        {
            entity.MonthYear = DateTime.Now.Year.ToString();
        }

        /// <summary>
        /// 新增数据重复性验证。
        /// </summary>
        protected override ObjResult OnValidate(BranchYearSalesPlan entity)
        {
            // Unlike the monthly check, MonthYear is passed as it is, with no hyphen removal.
            bool planExists = EntityBiz<BranchYearSalesPlanBiz, BranchYearSalesPlan>.Proxy.IsExistPlan(entity.FlowId, StrUtil.DelBracket(entity.BranchId),entity.MonthYear);
            if (planExists)
            {
                return new ObjResult { Code = "0", Msg = "该机构已经存在" + entity.MonthYear + "年的年销售目标！" };
            }
            return base.OnValidate(entity);
        }
    }
}
