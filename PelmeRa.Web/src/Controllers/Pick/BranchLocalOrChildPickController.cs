/*
 * Builds the SQL WHERE fragment that limits which Branch rows the pick list offers, picking one
 * set of conditions from the Type and BranchId in the param object and the session user's grant
 * flags. The fragment starts from " 1=1 " so each case can append clauses beginning with "and",
 * and outside values go through SqlUtil.GetSQLValue before being concatenated.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Pick
{
    public class BranchLocalOrChildPickController : PickController<Branch>
    {
        protected override string OnSqlFilter(object queryParam, object param)
        {
            string s = " 1=1 ";
            string Type = BaseUtil.VarToStr(((dynamic)param).Type);
            string BranchId = ((dynamic)param).BranchId;

            //let's:单位所有下级单位
            if (Type == "AllChildOrgan_9")
            {
                s += "and (a.id in(select * from dbo.Bi_Fn_Get_Branch('AllChildOrgan'," + SqlUtil.GetSQLValue(BranchId) + "))) and a.Property='9' or a.Id =" + SqlUtil.GetSQLValue(BranchId);
            }
            else if (Sess.User.ParticularGrantFlag == "1" || Type == "All")
            {
                //let's:特殊授权或者则全部单位列表
                s += "and a.id in(select * from dbo.Sys_Fn_Select_OperatorBranch(" + SqlUtil.GetSQLValue(Sess.User.ID) + "))";
            }
            //let's:特勤或管理员
            else if (Sess.User.SuperGrantFlag == "1" && Type == "AllChildOrgan")
            {

                // Without a BranchId, a super-grant user gets every branch in use instead of one
                // subtree.
                if (BaseUtil.VarToStr(BranchId) != "")
                {
                    s += "and a.UseFlag='1' and (a.id in(select * from dbo.Bi_Fn_Get_Branch('AllChildOrgan'," + SqlUtil.GetSQLValue(BranchId) + "))) and a.InoutStockFlag = '1' and a.Property not in ( '8','9' ) ";
                }
                else
                {
                    s += "and a.UseFlag='1'";
                }
            }
            else if (Sess.User.SuperGrantFlag == "1" && Type == "AllowIOStock")
            {
                s += "and a.UseFlag='1' and a.InOutStockFlag='1'";
            }
            //let's:：业务允许范围
            else
            {
                // Passes Type itself as the first argument of Bi_Fn_Get_Branch, so the database
                // function decides the scope.
                s += "and  a.id in(select * from dbo.Bi_Fn_Get_Branch(" + SqlUtil.GetSQLValue(Type) + "," + SqlUtil.GetSQLValue(BranchId) + "))";
            }

            // Type "Branch" discards everything built above and keeps only the rows that
            // Sys_Fn_Select_OperatorBranch returns for the current user's ID.
            if (Type == "Branch")
            {
                s = " 1 = 1 and a.id in(select * from dbo.Sys_Fn_Select_OperatorBranch(" + SqlUtil.GetSQLValue(Sess.User.ID) + "))";
            }   

            return s;
        }
    }
}
