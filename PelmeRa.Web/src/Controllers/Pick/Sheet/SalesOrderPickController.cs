/*
 * Builds the SQL filter for picking sales orders. Orders must be approved, effective, not fully
 * delivered and still valid today. Optional id, customer, branch and validity-date parameters
 * narrow the result, and the current user's salesman and branch scopes limit it further.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Pick.Sheet
{
    /// <summary>
    ///  销售订单 Pick_Controller
    /// </summary>
    public class SalesOrderPickController : PickController<PelmeRa.Model.SalesOrder>
    {
        /// <summary>
        /// SQL过滤条件（子类可以重写此过滤条件）
        /// </summary>
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            string strSql = " a.ApproveFlag = '1' AND a.EffectFlag = '1' AND a.DeliverStatus IN('0','1') ";
            // The date is formatted as yyyy-MM-dd text, so an order whose ValidityDate is today
            // still passes.
            strSql += string.Format(" AND a.ValidityDate >= '{0}' ", DateTime.Now.ToString("yyyy-MM-dd"));//加入有效期判断
            string Id = queryParam.Id;
            string CustomerId = queryParam.CustomerId;
            string BranchId = queryParam.BranchId;
            string ValidityDate = queryParam.ValidityDate;
            //【单据编号】条件过滤
            SqlUtil.AndQDoubleLike(ref strSql, "a.Id", BaseUtil.VarToStr(Id));
            //【客户名称】查询中对于客户组的筛选，如果不为null、不为空
            if (!string.IsNullOrEmpty(CustomerId))
            {
                // Customer and branch keys arrive encoded; they are decoded first, then
                // quote-escaped before being spliced into the SQL.
                strSql += string.Format(" and a.CustomerId = '{0}'", EscapeSql(BaseUtil.DecodeKeyAsStr(CustomerId)));
            }
            if (!string.IsNullOrEmpty(BranchId))
            {
                strSql += string.Format(" and a.BranchId = '{0}'", EscapeSql(BaseUtil.DecodeKeyAsStr(BranchId)));
            }
            if (!string.IsNullOrEmpty(ValidityDate))
            {
                strSql += string.Format(" and a.ValidityDate = '{0}'", EscapeSql(ValidityDate));
            }
            // Both IN clauses use the logged-in user's ID, so the same query returns different
            // orders for different operators.
            strSql += string.Format(" AND (a.SalesMan IN (select * from Sys_Fn_Select_OperatorSaleMan('{0}'))) ", Sess.User.ID);
            strSql += string.Format(" AND (a.BranchId IN (select * from Sys_Fn_Select_OperatorBranch('{0}'))) ", Sess.User.ID);
            return strSql;
        }

        private static string EscapeSql(string value)
        {
            // Doubles each single quote, so a'b becomes a''b; null is returned unchanged.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
