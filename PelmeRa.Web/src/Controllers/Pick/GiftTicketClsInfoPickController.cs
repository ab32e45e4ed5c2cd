/*
 * Builds the SQL WHERE fragment that filters a pick list of gift ticket types, using an optional
 * dynamic parameter object. The fragment starts as " 1=1 " and each parameter that is present
 * appends an AND clause on alias a.
 */
using System.Web.Mvc;
using ZalvoRa;
using ZalvoRa.Core;
using PelmeRa.Model.Promotion;

namespace PelmeRa.Web.Controllers.Pick
{
    public class GiftTicketClsInfoPickController : PelmeRa.Web.Controllers.Page.PickController<GiftTicketClsInfoM>
    {
        protected override string OnSqlFilter(object queryParam, dynamic param)
        {
            string sSql = " 1=1  ";
            // With no parameters, the always-true " 1=1 " is returned on its own.
            if (param == null)
            {
                return sSql;
            }

            // This branch replaces the base fragment instead of appending to it.
            if (param.CanSend != null)
            {
                //可以发送的礼品券类型
                sSql = " a.IsEnable = '1' and a.OperBranchId in (select * from Sys_Fn_Select_OperatorBranch('" + Sess.User.ID + "')) ";
                //没有发放完的
                sSql += " and a.Id in (select GiftTicketClsId from GiftTicket {where} Status='0')";
            }

            string isEnable = param.IsEnable;
            if (!string.IsNullOrEmpty(isEnable))
            {
                sSql += string.Format(" AND a.IsEnable = '{0}'", EscapeSql(isEnable));
            }


            // For "VD", plans match when their BranchId equals the given one or '*', PlanFlag is
            // '1', and today lies between BeginDate and EndDate as yyyy-mm-dd strings (convert
            // style 120).
            if (param.SheetType != null&&param.SheetType=="VD")
            {
                string branchId=ZalvoRa.Core.BaseUtil.VarToStr( param.BranchId);
                // A plan's VipClsId matches if it contains the given value anywhere (CHARINDEX),
                // so 'A1' matches 'A1,B2'. Without a value, only empty or null VipClsId plans
                // match.
                if (param.VipClsId != null && param.VipClsId != "")
                {
                    string vipClsId = ZalvoRa.Core.BaseUtil.VarToStr(param.VipClsId);
                    sSql +=
                        "  AND a.OperBranchId in (select * from Sys_Fn_Select_OperatorBranch('" + Sess.User.ID + "'))     and a.Id in (select ItemId from GiftExChangePlanManage {where} (BranchId='"+ EscapeSql(branchId) + "' or BranchId='*') AND PlanFlag='1'    AND (len(VipClsId)=0 or VipClsId is null"+"  or CHARINDEX('"+EscapeSql(vipClsId)+ "',VipClsId,0)>0 )  " + "  AND  BeginDate<=convert(varchar(10),getdate(),120) and EndDate>=convert(varchar(10),getdate(),120) ) ";
                }
                else
                {
                    sSql = sSql + "  AND a.OperBranchId in (select * from Sys_Fn_Select_OperatorBranch('" + Sess.User.ID + "'))     and a.Id in (select ItemId from GiftExChangePlanManage {where} (BranchId='"+ EscapeSql(branchId) + "' or BranchId='*') AND PlanFlag='1'    AND (len(VipClsId)=0 or VipClsId is null )    AND  BeginDate<=convert(varchar(10),getdate(),120) and EndDate>=convert(varchar(10),getdate(),120) ) ";
                }
            }
           


            return sSql;
        }

        private static string EscapeSql(string value)
        {
            // Doubling quotes turns ab'c into ab''c, which keeps the value inside the SQL literal.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
