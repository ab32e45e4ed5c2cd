/*
 * Builds the SQL WHERE fragment that narrows the recharge scheme pick list from the values in
 * param. It starts as " 1=1 " so each later condition can be appended with "and". The conditions
 * go in a fixed order: the deposit subquery, the plan sheet's unapproved schemes, member class
 * card flags, branch grants, and last the scheme status.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Transactions;
using Newtonsoft.Json;
using PelmeRa.Model;
using ZalvoRa.Core;
using PelmeRa.Web.Controllers.Page;
using SessionRedis;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Model.Vip;
using ICSharpCode.SharpZipLib.Zip;
using PelmeRa.Bll;
using PelmeRa.Bll.Vip;


namespace PelmeRa.Web.Controllers.Pick
{
    public class RechargeSchemePickController : PickController<RechargeScheme>
    {
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            string strSqlFilter = " 1=1 ";

            //充值类型
            string DepositType = param.DepositType;
            string VipClsId = param.VipClsId;
            string IDRel = param.branchId;
            string type = param.type;
            if (string.IsNullOrWhiteSpace(IDRel))
            {
                // When no branchId is supplied, the operator branch of the session user is used,
                // or an empty string when there is no user.
                IDRel = Sess.User?.OperBranchId ?? "";
            }

            if (type == "Deposit")
            {
                // A scheme qualifies through a manage row with no member class list (or one
                // listing the class id, each id followed by ';') and a matching or '*' branch. The row
                // must be effective, with today's yyyy-mm-dd date between BeginDate and EndDate
                // inclusive.
                strSqlFilter += "  and a.Id in  ( select rm.SchemeId  from  RechargeSchemeManage rm   \r\n                                                                where  (len(rm.VipClsIdStr)=0 or rm.VipClsIdStr is null or  ';' + rm.VipClsIdStr like  '%;{0};%') \r\n                                                                   and  (rm.BranchId='{1}' or rm.BranchId='*') and rm.EffectFlag='1'   \r\n                                                                   and rm.BeginDate<= convert(char(10), GETDATE(), 120) and rm.EndDate>=convert(char(10),  GETDATE(), 120) ";
                // An empty DepositType leaves out the card flag condition, so a manage row then
                // qualifies on class, branch and date alone.
                if (DepositType != "")
                {
                    strSqlFilter += " and  rm.VipClsCardFlag='" + SqlQuote(DepositType) + "'";
                }
                strSqlFilter += ")";
                // The placeholders {0} and {1} occur only in the deposit subquery, so Format runs
                // right after it is closed.
                strSqlFilter = string.Format(strSqlFilter, SqlQuote(BaseUtil.VarToStr(VipClsId)), SqlQuote(BaseUtil.VarToStr(IDRel)));
            }

            string SheetId = param.sheetId;
            string printstatus = "";
            if (!string.IsNullOrEmpty(SheetId))
            {
                // With a sheet id, only schemes that still have an entry with ApproveFlag "0" or
                // null in that plan stay pickable; for example, entries S1 "0" and S2 "1" give "
                // and a.Id in ('S1')".
                RechargeSchemePlan Master = EntityBiz<RechargeSchemePlanBiz, RechargeSchemePlan>.Proxy.Load(SheetId);

                foreach (RechargeSchemePlanEntry dedata in Master.Details)
                {
                    if (dedata.ApproveFlag == "0" || dedata.ApproveFlag == null)
                    {
                        printstatus = printstatus + "'" + dedata.SchemeId + "',";
                    }
                }
                if (!string.IsNullOrEmpty(printstatus))
                {
                    printstatus = printstatus.TrimEnd(new char[] { ',' });
                    strSqlFilter += " and a.Id in (" + printstatus + ")";
                }
                else
                {
                    // When no entry is unapproved, "1=2" returns no rows rather than lifting the
                    // restriction.
                    strSqlFilter += " and 1=2 ";
                }
            }


            if (!String.IsNullOrEmpty(VipClsId))
            {
                VipCls vipcls = new VipCls();
                int count = 0;
                // A trailing ';' is removed before splitting, so "V1;V2;" gives two ids; empty
                // pieces are skipped below.
                string[] strVipClsIdList = BaseUtil.VarToStr(VipClsId).TrimEnd(new char[] { ';' }).Split(';');
                for (int i = 0; i < strVipClsIdList.Length; i++)
                {
                    if (strVipClsIdList[i] != "")
                    {
                        vipcls = EntityBiz<VipClsBiz, VipCls>.Proxy.Load(strVipClsIdList[i]);
                        // A single id adds a plain "and" condition; with several ids, the first
                        // loaded class opens "and (" and later ones add "or", giving " and
                        // (a.VipClsCardFlag='c1' or a.VipClsCardFlag='c2' ) ". Classes that fail
                        // to load add nothing.
                        if (vipcls != null && strVipClsIdList.Length == 1)
                        {
                            strSqlFilter += " and  a.VipClsCardFlag='" + vipcls.VipClsCardFlag + "'";
                            count++;
                        }
                        else if (vipcls != null && count == 0)
                        {
                            strSqlFilter += " and (a.VipClsCardFlag='" + vipcls.VipClsCardFlag + "'";
                            count++;
                        }
                        else if (vipcls != null)
                        {
                            strSqlFilter += " or a.VipClsCardFlag='" + vipcls.VipClsCardFlag + "'";
                            count++;
                        }
                    }
                }
                if (strVipClsIdList.Length > 1)
                {
                    strSqlFilter += " ) ";
                }
            }

            string selectBranchId = param.selectBranchId;
            if (!string.IsNullOrEmpty(selectBranchId))
            {
                // Empty pieces are dropped and each id is quoted, so "B1;;B2" becomes ('B1','B2').
                var branchId = selectBranchId.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                strSqlFilter += " and (g.SuperBranchGrantFlag='0'  or a.VipClsId in (select VipClsId from VipClsBranchGrant where BranchId in ('" + string.Join("','", branchId.Select(SqlQuote)) + "'))) ";
            }
            // This is added unconditionally, so every result is limited to SchemeStatus 0 or 1.
            strSqlFilter += " and  a.SchemeStatus in (0,1)";
            return strSqlFilter;
        }

        protected override object OnGetData(EntityParams pm)
        {
            return base.OnGetData(pm);
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside one SQL string literal, and turns
        /// null into an empty string; for example, a'b becomes a''b.
        /// </summary>
        private static string SqlQuote(string value)
        {
            return (value ?? "").Replace("'", "''");
        }
    }
}
