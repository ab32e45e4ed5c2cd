/*
 * Serves the monthly sales plan page for operators, built on a tree-page base controller that
 * calls these overrides. The tree lists plans grouped by month. Selecting a tree node narrows the
 * list to that month. The grid filter turns posted JSON fields into an SQL WHERE fragment. New
 * plans default to the current month, and saving is rejected when the same flow, operator and
 * month already has a plan.
 */
using PelmeRa.Bll;
using PelmeRa.Bll.Analysis;
using PelmeRa.Model.Analysis;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Text.RegularExpressions;

namespace PelmeRa.Web.Controllers.Analysis
{
    public class OperatorMonthSalesPlanController : TreePageController<OperatorMonthSalesPlan>
    {
        override protected string GetFuncId()
        {
            return "1005";
        }
        public override DataTable GetTreeData(Object obj)
        {
            return OperatorMonthSalesPlanBiz.Proxy.ListForTree("");
        }
        /// <summary>
        /// Only the "Id" key matters here: its value becomes an exact MonthYear match, with single
        /// quotes doubled. If no such key is posted, the result is an empty string and nothing is
        /// added.
        /// </summary>
        override protected string OnTreeFilter(Object obj)
        {
            string sqlOption = "";
            foreach (var item in (JObject)obj)
            {
                if (item.Key == "Id")
                {
                    sqlOption = string.Format(" AND MonthYear ='{0}' ", Convert.ToString(item.Value).Replace("'", "''"));
                }
            }
            return sqlOption;
        }
        override protected string OnSqlFilter(Object obj)
        {
            // The string starts with "1 = 1" so that each clause added below can begin with AND.
            string sqlOption = " 1 = 1 ";
            string MonthYearFrom = string.Empty;
            string MonthYearTo = string.Empty;
            foreach (var item in (JObject)obj)
            {
                // Null or empty values are skipped, so blank filter fields add no condition.
                if (item.Value != null && item.Value.ToString() != "")
                {
                    if (item.Key == "Branch")
                    {
                        SqlUtil.AndQDoubleLike(ref sqlOption, "b.BranchId", BaseUtil.VarToStr(item.Value));
                    }
                    else if (item.Key == "MonthYearFrom")
                    {
                        MonthYearFrom = item.Value.ToString().Trim();
                    }
                    else if (item.Key == "MonthYearTo")
                    {
                        MonthYearTo = item.Value.ToString().Trim();
                    }
                    else if (Regex.IsMatch(item.Key, "^[A-Za-z_][A-Za-z0-9_]*$"))
                    {
                        SqlUtil.AndQDoubleLike(ref sqlOption, "a." + item.Key, BaseUtil.VarToStr(item.Value));
                    }
                }
            }
            // The month range is applied only when both ends are given. For example, From "202401"
            // and To "202403" add " AND MonthYear BETWEEN '202401' AND '202403' ". If only one end
            // is given, no month condition is added.
            if (!string.IsNullOrEmpty(MonthYearFrom)
             && !string.IsNullOrEmpty(MonthYearTo))
            {
                sqlOption += " AND MonthYear BETWEEN '" + MonthYearFrom.Replace("'", "''") + "' AND '" + MonthYearTo.Replace("'", "''") + "' ";
            }
            return sqlOption;
        }
        override protected void OnNewEntity(OperatorMonthSalesPlan entity)
        {
            // The default is a six-digit year-month string with no separator.
            entity.MonthYear = DateTime.Now.ToString("yyyyMM");
        }
        override protected ObjResult OnValidate(OperatorMonthSalesPlan entity)
        {
            // Hyphens are removed from MonthYear before the check, so a hyphenated year-month is
            // matched in its plain form. OperatorId is passed through StrUtil.DelBracket first. A
            // match returns Code "0" with a message and skips the base validation.
            if (OperatorMonthSalesPlanBiz.Proxy.IsExistPlan(entity.FlowId, StrUtil.DelBracket(entity.OperatorId), entity.MonthYear.Replace("-","")))
            {
                return new ObjResult()
                {
                    Code = "0",
                    Msg = "该业务员已经存在" + entity.MonthYear + "月的月销售目标！"
                };
            }
            return base.OnValidate(entity);
        }
    }
}
