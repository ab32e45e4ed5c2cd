/*
 * Builds the SQL WHERE fragment that limits which member cards a VipM pick list shows, by
 * overriding the pick controller's filter hook. Conditions from param come from the calling
 * context: sheet type, allowed statuses, card class flags, branch visibility settings and the
 * operator's session branch. Conditions from queryParam come from the user's search fields.
 * Free-text values go through EscapeSql, and BuildInList rewrites a status list as a quoted IN
 * list. The query receiving this fragment must expose the aliases a, b and c used here.
 */
using ZalvoRa.Core;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Web.Controllers.Page;
using BelneFen;

namespace PelmeRa.Web.Controllers.Pick
{
    public class VipPickController : PickController<VipM>
    {

        /// <summary>
        /// Either argument may be null, in which case its whole block is skipped and only the other
        /// block's conditions remain.
        /// </summary>
        protected override string OnSqlFilter(dynamic queryParam, dynamic param)
        {
            // Starting with an always-true condition lets every step append " and ..." without
            // checking whether it is first; with both arguments null the result is just " 1=1 ".
            string strFilter = " 1=1 ";
            if (param != null)
            {
                // 查询条件

                // 状态
                string statusIn = param.statusIn;
                // 积分卡类型
                string IsIntegral = param.IsIntegral;

                string Ismag = param.Ismag;
                // 业务类型
                string sheetType = param.SheetType;
                // RemoveIC only matters when it equals "0"; any other value, including null, adds
                // nothing.
                string RemoveIC = param.RemoveIC;

                // 按短信营销过滤
                if (!string.IsNullOrEmpty(sheetType) && sheetType == "SM")
                {
                    // For SMS marketing, isnull maps a null Mobile to '', so both null and empty
                    // numbers are excluded.
                    strFilter += " and isnull(a.Mobile,'')<>'' ";
                }

                // 积分兑换
                else if (sheetType == "BT")
                {
                    // For points redemption, cards with CardFlag '2' are excluded, and the card
                    // class (b) must allow either saving or points.
                    strFilter += " and a.CardFlag <> '2' and (b.SavingFlag='1' or b.IntegralFlag='1') ";
                }
                // 积分转储
                else if (sheetType == "IntTransfer")
                {
                    // For points transfer, only members with Status '2' and a positive point
                    // balance are kept.
                    strFilter += " and a.Status='2' and a.Integral > 0  ";
                    // Unless the system value Vip_ICBalance_Flag reads "1", cards with CardFlag
                    // '2' are also excluded.
                    if (DataBiz<MiscBiz>.Proxy.GetSystemValue("Vip_ICBalance_Flag", "0") != "1")
                    {
                        strFilter += " and a.CardFlag <> '2' ";
                    }
                }

                // statusIn may arrive as 1,2 or as ('1','2'); BuildInList normalises both to
                // ('1','2').
                if (!string.IsNullOrEmpty(statusIn))
                {
                    strFilter = strFilter + " and a.Status in " + BuildInList(statusIn);
                }

                // 积分卡类型
                if (IsIntegral == "1")
                {
                    strFilter += " and b.IntegralFlag='1' ";
                }
                // RemoveIC 为 0 时只显示储值且未过期的会员卡
                if (RemoveIC == "0")
                {
                    // EndDate is compared with today's date as yyyy-mm-dd text (style 120, 10
                    // chars), so a card ending today still passes, and cards with no EndDate are
                    // kept too.
                    strFilter += " and  b.SavingFlag='1'  and (a.EndDate >= CONVERT(varchar(10),GETDATE(),120) or a.EndDate is null)  ";
                    //只有  IC 余额设置为不可用时才有退卡限制。  
                    if (EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Vip_ICBalance_Flag").Value == "0")
                    {

                        strFilter += "  and a.CardFlag <> '2'  ";

                    }

                }
                //门店查看授权会员功能控制
                if (statusIn != "('1')")
                {
                    //门店查看授权会员设置
                    SysSetting sysBranchViewVip = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Retail_Vip_BrowseVip_CurrentBranch", Sess.User.OrganNo);

                    //会员管理模式设置
                    SysSetting sysVipManager = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Vip_VipManageMode_Type", Sess.User.OrganNo);

                    // These branch rules run only when statusIn is not exactly "('1')"; a null
                    // statusIn still enters. A value of "1" limits members to the branches
                    // Bi_Fn_Get_Branch returns for 'AllChildOrgan' under the operator's branch.
                    if (sysBranchViewVip.Value == "1")
                    {
                        strFilter = strFilter + " and a.BranchId in (select BranchId as BranchId from dbo.Bi_Fn_Get_Branch('AllChildOrgan','" + Sess.User.OperBranchId + "'))";
                    }

                    Branch branch = new Branch();
                    // The Branch created above is replaced by the loaded one; its Property
                    // decides, together with the management mode, whether a scope clause is added.
                    branch = EntityBiz<BranchBiz, Branch>.Proxy.Load(Sess.User.OperBranchId);

                    // Mode "0", or a branch whose Property is "0", skips the scope clause
                    // entirely.
                    if (sysVipManager.Value != "0" && branch.Property != "0")
                    {
                        //会员管理模式控制，本级只能查看本级会员，本级及下级分别管理，只管理本级会员则只能查看本级会员，只管理下级会员只能查看下级会员
                        string vipManager = "1=2 ";

                        // vipManager starts as the always-false "1=2 " so each allowed scope can
                        // be ORed on. With a mode other than "1" or "2", nothing is added and the
                        // final clause matches no member.
                        if (sysVipManager.Value == "1")
                        {
                            vipManager = vipManager + " or a.BranchId ='" + Sess.User.OperBranchId + "'";
                        }

                        if (sysVipManager.Value == "2")
                        {
                            vipManager = vipManager + " or a.BranchId ='" + Sess.User.OperBranchId + "'";

                            // Example: an operator at a Property "8" branch whose parent has
                            // Property "6" sees their own branch, the parent branch, and branches
                            // whose ParentId is the parent.
                            if (Sess.User.OperBranchProperty == "8")
                            {
                                Branch oParentBranch = new Branch();
                                oParentBranch = EntityBiz<BranchBiz, Branch>.Proxy.Load(Sess.User.OperBranchParentId);

                                //当登录对象为加盟店店员，点击角色查询的时候，存在可控制的加盟店管理模式设置为4种，其中包括：1、 只管理本店会员；2、本店和下级分别管理；
                                if (oParentBranch.Property == "6")    {                               //                                                  3、只管理本店会员和下级会员；4、管理本级会员和直属下级会员，管理下级会员；
                                    vipManager = vipManager +
                                 " or c.ParentId='" + Sess.User.OperBranchParentId + "' or a.BranchId='" + Sess.User.OperBranchParentId + "'";
                                }
                            }
                            else if (Sess.User.OperBranchProperty == "6")   //加盟店店长
                            {
                                // Property "6" sees its own branch plus branches whose ParentId
                                // (alias c) is this branch.
                                vipManager = vipManager + " or c.ParentId = '" + Sess.User.OperBranchId + "'";
                            }
                            else
                            {
                                //本级及下级分别管理，包括两种情况：1、登录对象为加盟总店店长；2、登录对象为直营店店长；汇总店店长。其中直营店店长不可进入此步骤；
                                vipManager = vipManager +
                                " or (c.Property !='6' and c.Property !='8')";     //                再调用此服务，当登录对象为直营店店长，此时当前机构属性频道并无“加盟总店”；当登录对象为加盟总

                                //                                                                  店店长时，此时当前机构属性应为“加盟总店”

                            }


                        }





                        // Any other property sees its own branch plus members whose branch (c) has
                        // a Property other than "6" or "8". The ORed scopes are wrapped in
                        // parentheses so they act as one AND condition.
                        strFilter = strFilter + "and (" + vipManager + ")";

                    }

                }
            }

            if (queryParam != null)
            {
                // 查询条件

                // 会员卡类型
                string vipClsId = queryParam.VipClsFieldValue;

                // The entered text matches as a substring of either the class Id or the class name
                // (b.Name).
                if (!string.IsNullOrEmpty(vipClsId))
                {
                    strFilter = strFilter + " and (a.VipClsId like '%" + EscapeSql(vipClsId) + "%' or b.Name like '%" + EscapeSql(vipClsId) + "%')";
                }

                // 起始卡号
                string startCard = queryParam.StartCard;
                // 结束卡号
                string endCard = queryParam.EndCard;
                // Either bound may be given alone. Ids compare as strings, so StartCard "100" with
                // no EndCard yields a.id >= '100', which also includes "99".
                if (string.IsNullOrEmpty(startCard) && !string.IsNullOrEmpty(endCard))
                {
                    strFilter = strFilter + " and a.id  <= '" + EscapeSql(endCard) + "'";
                }
                if (!string.IsNullOrEmpty(startCard) && string.IsNullOrEmpty(endCard))
                {
                    strFilter = strFilter + " and a.id >= '" + EscapeSql(startCard) + "'";
                }
                if (!string.IsNullOrEmpty(startCard) && !string.IsNullOrEmpty(endCard))
                {
                    strFilter = strFilter + " and a.id >= '" + EscapeSql(startCard) + "' and a.id  <= '" + EscapeSql(endCard) + "'";
                }

                // 业务类型
                string sheetType = queryParam.sheetType;
                // queryParam.sheetType is read separately from param.SheetType above. ITB keeps
                // Status '2' saving cards. Id and Name are added through AndQDoubleLike and the
                // class Id through AndQSame.
                if (sheetType == "ITB")
                {
                    strFilter += " and a.Status ='2' and  b.SavingFlag='1' ";

                    #region ID 或姓名

                    SqlUtil.AndQDoubleLike(ref strFilter, "a.Id", BaseUtil.VarToStr(queryParam.Id));
                    SqlUtil.AndQDoubleLike(ref strFilter, "a.Name", BaseUtil.VarToStr(queryParam.Name));

                    #endregion

                    //大卡字段
                    SqlUtil.AndQSame(ref strFilter, "a.VipClsId", BaseUtil.VarToStr(queryParam.VipClsId));

                    #region 消费次数、最近消费天数
                    // 消费次数
                    double vczs = BaseUtil.VarToFloat(BaseUtil.VarToStr(queryParam.Integral));
                    // Only a positive number adds a condition; it sets a minimum for a.Integral.
                    if (vczs > 0)
                    {
                        strFilter = strFilter + " and a.Integral >= " + vczs.ToString();
                    }

                    // 最近消费天数
                    string xfts = BaseUtil.VarToStr(queryParam.Days);
                    if (!BaseUtil.IsEmpty(xfts))
                    {
                        string date;
                        DateTime today = DateTime.Now;
                        // Example: Days "30" subtracts 30 days from now and keeps members with a
                        // Retail row on or after that date. Dates are compared as yyyy-MM-dd text,
                        // so the time of day is ignored.
                        today = today.AddDays(-1 * BaseUtil.VarToInt(xfts));
                        date = today.ToString("yyyy-MM-dd");
                        strFilter = strFilter + " and exists(select 1 from Retail {where} VipId=a.Id and convert(varchar(10), OperDate, 121) >='" + date + "')";
                    }

                    #endregion
                }

                // This can repeat the positive-points condition already added from param; the
                // repeat does not change the result.
                if (sheetType == "IntTransfer")
                {
                    strFilter += " and a.Integral > 0  ";

                }

            }


            return strFilter;
        }

        /// <summary>
        /// Strips one outer pair of parentheses, splits on commas, and trims spaces and single
        /// quotes from each item before escaping and re-quoting it; for example, " ('1', '2') "
        /// becomes ('1','2').
        /// </summary>
        private static string BuildInList(string value)
        {
            string inner = value.Trim();
            if (inner.StartsWith("(") && inner.EndsWith(")"))
            {
                inner = inner.Substring(1, inner.Length - 2);
            }
            var items = inner.Split(',')
                .Select(s => s.Trim().Trim('\''))
                .Select(s => "'" + EscapeSql(s) + "'");
            return "(" + string.Join(",", items) + ")";
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside its SQL string literal; for example,
        /// O'Neil becomes O''Neil. A null value is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            if (value == null)
            {
                return value;
            }
            return value.Replace("'", "''");
        }
    }
}
