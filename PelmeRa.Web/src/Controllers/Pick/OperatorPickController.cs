/*
 * Narrows the operator pick list in two stages. OnSqlFilter turns the typed query text into a
 * condition on id and name. OnGetData builds role, mobile, role-name, status and branch conditions
 * and appends whatever filter ps already carries. It then stores the combined string back in ps
 * before calling the base implementation.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;

using ZalvoRa.Core;


namespace PelmeRa.Web.Controllers.Pick
{
    public class OperatorPickController : PickController<Operator>
    {
        #region Sql
        /// <summary>
        /// 过滤一下
        /// </summary>
        /// <param name="queryParam"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            // Starts empty, so blank or missing query text adds no condition; every clause added
            // below begins with "and".
            string s = "";
            string operId = "";
            if (queryParam != null)
            {
                operId = queryParam.FieldValue;
                if (!string.IsNullOrEmpty(operId))
                {
                    // An existing id such as O1 yields "and a.Id = 'O1'"; otherwise a like search
                    // on id or name is used. Quotes are doubled in both cases, so O'B becomes
                    // O''B.
                    if (OperatorBiz.Proxy.Find(operId) != null)
                    {
                        s += " and a.Id = '" + operId.Replace("'", "''") + "'";
                    }
                    else
                    {
                        s += string.Format("and (a.Id like '%{0}%' ", operId.Replace("'", "''"));
                        // Receives s by reference along with the raw text while the parenthesis
                        // opened above is still open, so the name condition is grouped with the id
                        // condition.
                        ZalvoRa.Core.SqlUtil.OrQDoubleLike(ref s, "a.Name", operId);
                        s += ")";
                    }
                }
            }

            return s;

        }
        #endregion

        #region OnGetData
        protected override dynamic OnGetData(EntityParams ps)
        {
            dynamic param = ps.Param;
            string roleFlag = "";
            string roleName = "";
            string sheetTypes = "";
            if (param != null)
            {
                string roleId = BaseUtil.VarToStr(param.RoleId);
                roleFlag = BaseUtil.VarToStr(param.type);
                roleName = BaseUtil.VarToStr(param.RoleName);
                sheetTypes = BaseUtil.VarToStr(param.SheetType);
            }

            // By default only rows with OperatorFlag set are kept. The known type values below
            // replace this, and any other value keeps the default.
            string roleSql = " a.OperatorFlag = '1' ";
            switch (roleFlag)
            {
                case "Auth":
                    roleSql = " RequireValidateMacAddr='1' ";
                    break;
                case "AuthMac":
                    roleSql = " 1=1 ";
                    break;
                case "Cashier":
                    roleSql = " a.CashierFlag = '1' ";
                    break;
                case "Salesman":
                    roleSql = " a.SalesmanFlag = '1' ";
                    break;
                case "Picker":
                    roleSql = " a.PickerFlag = '1' ";
                    break;
                case "WhiteList":
                    roleSql = " 1=1 ";
                    break;
                case "ProcessMan":
                    roleSql = " 1=1 ";
                    break;

                default:
                    break;
            }
            // Only the sheet type "smo" requires a non-empty mobile number.
            if ( !string.IsNullOrEmpty(sheetTypes) && sheetTypes == "smo")
            {
                roleSql += "  and a.Mobile IS NOT NULL AND a.Mobile <>'' ";
            }

            if (!string.IsNullOrEmpty(roleName))
            {
                // Each operator id is formatted through SqlUtil.GetSQLValue and the results are
                // joined with commas for the IN list.
                string roleIds = string.Join(",", OperatorBiz.Proxy.GetOperByRoleName(roleName).Select(SqlUtil.GetSQLValue));
                if (!string.IsNullOrEmpty(roleIds))
                {
                    roleSql += string.Format(" and a.Id IN ({0}) ", roleIds);
                }
                else
                {
                    // When no operator has that role, the whole condition becomes one that matches
                    // nothing instead of an empty IN list. The clauses appended later are and-ed
                    // on, so the result stays false.
                    roleSql = " 1=2 ";
                }
            }

            // Applied in every case: active status, and a branch among those
            // Sys_Fn_Select_OperatorBranch returns for the current user's ID.
            roleSql = roleSql + " and a.Status=1 and a.BranchId in (select * from Sys_Fn_Select_OperatorBranch('" + Sess.User.ID + "')) ";
            // The incoming filter is appended last, and the combined string replaces ps.SqlFilter
            // before base.OnGetData receives ps.
            roleSql += ps.SqlFilter;
            ps.SqlFilter = roleSql;
            return base.OnGetData(ps);
        }
        #endregion
    }
}
