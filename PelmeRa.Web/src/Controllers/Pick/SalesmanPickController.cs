/*
 * Two pick controllers build the SQL WHERE fragments that their generic PickController base uses
 * when listing entities for selection. The recharge scheme plan picker returns a fixed filter. The
 * salesman picker combines the current operator's stored permissions with the Branch and
 * _SheetType values passed in as a dynamic parameter.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using ZalvoRa.Core;
using PelmeRa.Bll.SysManagement;

namespace PelmeRa.Web.Controllers.Pick
{
    public class RechargeSchemePlanPickController : PelmeRa.Web.Controllers.Page.PickController<PelmeRa.Model.Vip.RechargeSchemePlan>
    {
        #region 虚拟储蓄方案 二次销售过滤启用的方案，过滤已经入账的方案

        protected override string OnSqlFilter(object queryParam, object param)
        {
            // Keeps approved plans. It drops plans that have an unapproved cancel record, and
            // plans with an approved cancel whose entries are all approved. It then requires at
            // least one entry whose EndDate plus one day is still ahead of now, so a plan ending
            // today remains pickable all day.
            string filter = " 1=1  And a.ApproveFlag='1'  and a.Id not in " +
                            "(SELECT RechargeSchemePlanId FROM RechargeSchemeCancel WHERE ApproveFlag = '0'  " +
                            "union " +
                            "SELECT distinct a.RechargeSchemePlanId    " +
                            "FROM  RechargeSchemePlanEntry b " +
                            "INNER JOIN RechargeSchemeCancel a ON b.SheetId = a.RechargeSchemePlanId" +
                            "   WHERE a.ApproveFlag = '1' " +
                            "AND b.ApproveFlag = '1' " +
                            "AND a.ApproveFlag = '1' " +
                            "  and not exists(select SheetId from RechargeSchemePlanEntry where ApproveFlag = '0'  and SheetId = a.RechargeSchemePlanId) ) " +
                            "   and (a.id IN (SELECT SheetId FROM RechargeSchemePlanEntry WHERE EndDate+1>=GETDATE())) " ;

            return filter;
        }
        #endregion

        protected override object OnGetData(EntityParams pm)
        {
            return base.OnGetData(pm);
        }
    }

    /// <summary>
    /// 营业员|导购的选取页面
    /// </summary>
    public class SalesmanPickController : PelmeRa.Web.Controllers.Page.PickController<PelmeRa.Model.Operator>
    {
        protected override string OnSqlFilter(object queryParam, object param)
        {            
            string strWhere = " a.Status=1";

            // Re-reads the logged-in operator by session ID to get its current browse flag and
            // grant list.
            PelmeRa.Model.Operator loginUser = EntityBiz<OperatorBiz, PelmeRa.Model.Operator>.Proxy.SearchByKey(Sess.User.ID);
            if (loginUser.BrowserAllSaleMansFlag == false)
            {
                // Turns the semicolon-separated grant list into an IN list, e.g. "3;7;" becomes
                // "3,7". A null or empty list adds no restriction.
                string GrantSaleMans = (loginUser.GrantSaleMans ?? string.Empty).Replace(";", ",").TrimEnd(',');
                if (!string.IsNullOrEmpty(GrantSaleMans))
                {
                    strWhere += " and  a.Id in (" + GrantSaleMans + ") ";
                }
            }
            dynamic dynParam = param;
            if (dynParam != null)
            {
                string branch = dynParam.Branch;
                string _SheetType = dynParam._SheetType;
                // Defaults to the session user's organ number and is overridden by a non-empty
                // Branch value.
                string branchId = Sess.User.OrganNo;
                if (!string.IsNullOrEmpty(branch))
                {
                    branchId = branch;
                }
                if (_SheetType == "YH" || _SheetType == "PO" || _SheetType == "YWY")
                {
                    strWhere += " AND A.SalesmanFlag=1 ";
                }
                /*添加售卡门店员工权限过滤*/
                if (_SheetType == "SR" || _SheetType == "RI")
                {
                    strWhere += " AND A.SalesmanFlag=1 and a.branchid ='" + SqlQuote(branchId) + "' ";
                }
                // For YH, the branch filter comes from sys_fn_select_operatorbranch for the
                // current user. branchId only has to be non-empty here and is not inserted into
                // the clause.
                if (_SheetType == "YH" && !string.IsNullOrEmpty(branchId))
                {
                    strWhere += "  and a.branchid in   (select *  from sys_fn_select_operatorbranch('" + SqlQuote(Sess.User.ID) + "'))";
                }
            }
            return strWhere;
        }

        private static string SqlQuote(string value)
        {
            // Doubles single quotes so the value fits inside a SQL string literal, e.g. a'b
            // becomes a''b. Null is returned as null.
            return value == null ? null : value.Replace("'", "''");
        }
    }

}
