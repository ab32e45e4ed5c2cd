/*
 * Back-office top-up for stored-value member cards: it loads page settings, checks the operator's
 * password, validates a card, previews a recharge scheme and posts deposits or reversals.
 * ChangeIOId and ChangeDepositWay return a VipCardDepositModel filled with card and scheme data,
 * and Deposit reads that model back. Deposit re-reads the card, compares the submitted balance
 * with the decrypted stored balance, and refuses stale data. Card balances are kept encrypted and
 * decrypted with CryptKey. After a successful deposit an introducer reward may be credited, the
 * action is logged, and the refreshed card, recharge sheet id and gifted items are returned.
 */
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Bll.Vip;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Vip
{
    /// <summary>
    /// Derives from ListPageController and overrides GetFuncId to return this page's fixed function
    /// code.
    /// </summary>
    public class VipCardDepositController : ListPageController
    {
        /// <summary>
        /// Every decryption in this class uses this key: the card balances and the IC card
        /// initial-password setting. It has to match the key the stored values were encrypted with.
        /// </summary>
        private const string CryptKey = "12345679";

        protected override string GetFuncId()
        {
            return "0617";
        }

        /// <summary>
        /// Reads four settings scoped to the logged-in user's organisation and returns them as the
        /// page's initial state. AccountType is fixed at "4" and ISopen_ICCardFlag at false,
        /// whatever the settings hold. The print and by-scheme flags are true only when the setting
        /// value is exactly "1".
        /// </summary>
        public object GetLoadData()
        {
            string password = SysSettingBiz.Proxy.LoadByKey("Vip_DischargeCard_Area", Sess.User.OrganNo).Value;
            // The IC card initial password is stored encrypted and is decrypted here before it is
            // returned to the page.
            string pwd2 = StreamUtil.Decrypt(SysSettingBiz.Proxy.LoadByKey("Vip_ICCard_InitPassword", Sess.User.OrganNo).Value, CryptKey);
            string radio = "4"; //1现金，2转账，3赊账，4自定义
            bool ICH_radio = false;
            bool depositPrintFlag = SysSettingBiz.Proxy.LoadByKey("Vip_DepositPrint_Flag", Sess.User.OrganNo).Value == "1" ? true : false;
            bool BySchemeFlag_radio = SysSettingBiz.Proxy.LoadByKey("Vip_Deposit_AllowByRechargeScheme", Sess.User.OrganNo).Value == "1";
            return new
            {
                PassWord = password,
                Password2 = pwd2,
                AccountType = radio,
                ISopen_ICCardFlag = ICH_radio,
                ISPrintReport = depositPrintFlag,
                BySchemeFlag= BySchemeFlag_radio
            };
        }

        [HttpGet]
        public object DoPassWord(string PassWord)
        {
            // Status starts at 0 (failure) and becomes 1 only when the encrypted input matches the
            // operator's stored password.
            ObjResult re = new ObjResult { Status = 0, Msg = "" };
            // The password comes URL-encoded in the query string. It is decoded, trimmed and
            // encrypted with its own key literal, so the check compares encrypted strings; the
            // stored value is trimmed as well.
            PassWord = HttpUtility.UrlDecode(PassWord);
            PassWord = StreamUtil.Encrypt(PassWord.Trim(), "CHANGEME");
            Operator o = new Operator();
            // Loads the operator of the current session, which replaces the empty Operator created
            // on the line above.
            o = OperatorBiz.Proxy.Load(Sess.User.ID);
            if (PassWord != o.Password.Trim())
            {
                re.Msg = "密码输入错误，请重新输入。";
                return new { data = re };
            }

            re.Status = 1;
            return new { data = re };
        }

        /// <summary>
        /// Looks the card up by IOId and refuses it for an unusable status, the IC card-balance
        /// rule, expiry, a class with no saving function, or cross-store use. Otherwise it fills
        /// cardModel with display data. Each refusal returns Status 0 together with the model as
        /// submitted.
        /// </summary>
        [HttpPost]
        public object ChangeIOId(VipCardDepositModel cardModel)
        {
            ObjResult re = new ObjResult { Status = 0, Msg = "" };
            string ioid = cardModel.IOId;
            string ICCardID = cardModel.ICCardID;
            VipM vip = new VipM();
            vip = VipMBiz.Proxy.GetVipInfo(ioid, false);
            // A missing card is recognised by a null Id, not by a null result.
            if (vip.Id == null)
            {
                re.Msg = "此储值卡不存在，请重刷。";
                return new { data = re, entity = cardModel };
            }

            string Msg = "";
            // Only statuses 0, 1, 3, 4 and 5 are mapped; "2" and any other value pass. For
            // example, status "4" sets the reported-lost message, which is returned at the check
            // below.
            switch (vip.Status)
            { //通过状态显示
                case "0":
                    Msg = "此储值卡未制卡，不能使用。";
                    break;
                case "1":
                    Msg = "此储值卡未发卡，不能使用。";
                    break;
                case "3":
                    Msg = "此储值卡无效，不能使用。";
                    break;
                case "4":
                    Msg = "此储值卡已挂失，不能使用。";
                    break;
                case "5":
                    Msg = "此储值卡已收回，不能使用。";
                    break;
            }
            cardModel.VipClsId = vip.VipClsId;
            // This is a global setting read with Load, not one scoped to the organisation.
            string ICBalance_Flag = SysSettingBiz.Proxy.Load("Vip_ICBalance_Flag").Value;//0-按卡余额为准，1-账户余额为准
            // CardFlag "2" marks IC cards, and Deposit handles them separately. An IC card
            // submitted without an ICCardID while the setting is "0" is refused, and this message
            // replaces any status message.
            if (vip.CardFlag == "2" && ICCardID == "" && ICBalance_Flag == "0")
            {
                Msg = "IC卡储值按卡余额为准时，暂不支持充值。";
            }

            // The status and IC messages are gathered first so that one return covers both.
            if (Msg != "")
            {
                re.Msg = Msg;
                return new { data = re, entity = cardModel };
            }
            //判断有效期
            if (vip.EndDate.ToString("yyyy-MM-dd") == "0001-01-01") //无限期  不处理
            { }
            else
            {
                //有效期判断
                if (vip.EndDate.ToString("yyyy-MM-dd") != "1999-01-01")
                {
                    //有效期判断
                    if (vip.EndDate < DateTime.Now)
                    {
                        // Reached only when EndDate is neither 0001-01-01 (the DateTime default,
                        // treated as unlimited) nor 1999-01-01 and is already past. The comparison
                        // uses local time, including the time of day.
                        re.Msg = "此储值卡已过期。";
                        return new { data = re, entity = cardModel };
                    }
                }
            }
            //该卡有储值功能处理
            if (!VipClsBiz.Proxy.Load(vip.VipClsId).SavingFlag)
            {
                // The class is checked for a saving function here and then loaded again below to
                // read its card flag.
                re.Msg = "此储值卡没有储值功能。";
                return new { data = re, entity = cardModel };
            }
            // Cross-store use counts as off when Vip_OpenCarStride is missing for the organisation
            // or its value is "0".
            var hqSet = SysSettingBiz.Proxy.LoadByKey("Vip_OpenCarStride", Sess.User.OrganNo);
            var vipCls = VipClsBiz.Proxy.Load(vip.VipClsId);
            // Only classes whose VipClsCardFlag isn't "0" are restricted to one branch. For
            // example, a card in branch "002 " (trimmed to "002") is refused for an operator in
            // branch "001".
            if (vipCls.VipClsCardFlag!="0")
            {
                if (hqSet == null || hqSet.Value == "0")
                {
                    if (!vip.BranchId.Trim().Equals(Sess.User.OperBranchId))
                    {
                        re.Msg = "当前卡不允许跨店使用。";
                        return new { data = re, entity = cardModel };
                    }
                }
            }



            // Default dates become empty strings and amounts get two decimals. PreBalance carries
            // the present (gift) balance, not the main balance.
            cardModel.Id = vip.Id;
            cardModel.BeginDate = vip.BeginDate.ToString("yyyy-MM-dd") == "0001-01-01" ? "" : vip.BeginDate.ToString("yyyy-MM-dd");
            cardModel.EndDate = vip.EndDate.ToString("yyyy-MM-dd") == "0001-01-01" ? "" : vip.EndDate.ToString("yyyy-MM-dd");
            cardModel.Name = vip.Name;
            cardModel.Mobile = vip.Mobile;
            cardModel.TotalConsAmt = vip.TotalConsAmt.ToString("f2");
            cardModel.Integral = vip.Integral.ToString("f2");
            cardModel.PreBalance = vip.PresentBalance.ToString("f2");
            // Balance_after and Staging are cleared, so nothing from an earlier card carries over.
            cardModel.Balance_after = "";
            cardModel.Staging = "";
            //非IC卡（储值卡）处理
            if (ICCardID == "")
            {
                // Only lookups with an empty ICCardID get a Balance: the decrypted stored balance,
                // normalised through VarToFloat to two decimals. Deposit later compares this
                // Balance with the stored value.
                cardModel.Balance = StreamUtil.Decrypt(vip.EncryptBalance, CryptKey);
                cardModel.Balance = BaseUtil.VarToFloat(cardModel.Balance).ToString("f2");
            }

            // Amounts are locked for classes whose card flag isn't "0". ChangeDepositWay bases the
            // same flag on the scheme's card flag, and there "0" locks them.
            if (vipCls.VipClsCardFlag != "0")
            {
                cardModel.Amtdisabled = true;
            }
            else
            {
                cardModel.Amtdisabled = false;
            }
            re.Status = 1;
            return new { data = re, entity = cardModel };
        }

        /// <summary>
        /// Checks the deposit type, scheme limits, a stale balance and the reversal rules, then
        /// calls Deposit_VipCard and returns the refreshed card. The whole body is in a try block,
        /// and any exception's message becomes re.Msg. If the exception comes after the success
        /// branch has run, Status stays 1.
        /// </summary>
        [HttpPost]
        public object Deposit(VipCardDepositModel entity)
        {
            ObjResult re = new ObjResult { Status = 0, Msg = "" };



            try
            {
                // Set to "1" only for balance deposits whose scheme has card flag "0" and
                // IsGeneralSendJCorXq. It later decides whether gifted items are queried.
                string DepositCouponFlowId = "0";
                VipM vip = new VipM();
                vip = VipMBiz.Proxy.GetVipInfo(entity.IOId, true);
                var vip_Cls = VipClsBiz.Proxy.Load(vip.VipClsId);
                // Any DepositType other than "0" must name a scheme. The card must also belong to
                // the operator's branch unless cross-store use is on. The check at the
                // negative-amount branch treats "2" as the count type.
                if (entity.DepositType != "0")
                {
                    if (entity.RechargeSchemeId == "")
                    {
                        re.Msg = "限期、计次必须选择充值方案才能充值。";
                        return new { data = re };
                    }
                    //跨门店
                    var hqSet = SysSettingBiz.Proxy.LoadByKey("Vip_OpenCarStride", Sess.User.OrganNo);
                    if ((hqSet == null || hqSet.Value == "0") && !vip.BranchId.Trim().Equals(Sess.User.OperBranchId))
                    {
                        re.Msg = "限期、计次不允许跨门店使用。";
                        return new { data = re };
                    }
                }
                else if (!vip_Cls.SavingFlag)
                {
                    re.Msg = string.Format("此会员类别【{0}】无储值功能。", vip_Cls.Id);
                    return new { data = re };
                }

                if (!string.IsNullOrEmpty(entity.RechargeSchemeId))
                {
                    // Scheme limits apply only to forward deposits. A RechargeAmt of 500 with
                    // ActualAmt 300 is refused. A LimitTimes of 0 means no limit; with LimitTimes
                    // 2 and 2 earlier uses, the deposit is refused.
                    var scheme = RechargeSchemeBiz.Proxy.Load(BaseUtil.VarToStr(entity.RechargeSchemeId));
                    if (scheme != null && !entity.ReturnDepositFlag)
                    {
                        if (BaseUtil.VarToFloat(scheme.RechargeAmt)>0 && BaseUtil.VarToFloat(entity.ActualAmt) < BaseUtil.VarToFloat(scheme.RechargeAmt))
                        {
                            re.Msg = string.Format("充值金额不能小于套餐金额:{0}。", scheme.RechargeAmt.ToString());
                            return new { data = re };
                        }

                        var times = RechargeSchemeBiz.Proxy.GetTimesVipOnRechargeScheme(BaseUtil.VarToStr(entity.IOId), BaseUtil.VarToStr(entity.RechargeSchemeId));
                        if (BaseUtil.VarToInt(scheme.LimitTimes) != 0 && times >= BaseUtil.VarToInt(scheme.LimitTimes))
                        {
                            re.Msg = "会员参加此充值活动已达上限，不能充值。";
                            return new { data = re };
                        }
                    }
                }

                // Stale-data check: the submitted Balance and the decrypted stored balance, both
                // rounded to two decimals, must be equal within Dequal's precision. On a mismatch
                // Balance is updated on entity, but only data is returned, so the client receives
                // just the message.
                double vipbalance = BaseUtil.VarToFloat(StreamUtil.Decrypt(vip.EncryptBalance, CryptKey));
                if (!BaseUtil.Dequal(BaseUtil.VarToFloat(entity.Balance, 2), BaseUtil.VarToFloat(vipbalance, 2), 4))  //原余额与充值界面余额比较
                {
                    entity.Balance = vipbalance.ToString("f2");
                    re.Msg = "余额发生变化，请确认。";
                    return new { data = re };
                }


                // ActualAmt and ICRechargeAmt hold the same value. presentLimitAmt, the
                // special-purpose gift, stays 0 unless the scheme below is flagged Islimit.
                double ActualAmt = BaseUtil.VarToFloat(entity.ActualAmt);
                double ICRechargeAmt = BaseUtil.VarToFloat(entity.ActualAmt);
                double ICCardAmt = BaseUtil.VarToFloat(entity.ICCardAmt);
                double PresentAmt = BaseUtil.VarToFloat(entity.PresentAmt, 2);
                double presentLimitAmt = 0;
                //如果选择了充值方案，在充值是改为根据充值方案获取充值的类型
                if (entity.DepositType == "0" && !string.IsNullOrEmpty(entity.RechargeSchemeId))
                {
                    string rechargeShemeId = BaseUtil.VarToStr(entity.RechargeSchemeId);
                    // The scheme is loaded again here because the earlier load lives in its own
                    // scope.
                    var def = RechargeSchemeBiz.Proxy.Load(rechargeShemeId);
                    if (def != null && def.VipClsCardFlag == "0")
                    {
                        DepositCouponFlowId = def.IsGeneralSendJCorXq ? "1" : "0";
                    }
                    // 进行反充的时候就不再进行赠送时间处理
                    if (entity.ReturnDepositFlag && def != null)
                    {
                        // A reversal is refused when the scheme uses staged gifts, special-purpose
                        // gifts, or has any count (RechargeType "2") or period (RechargeType "1")
                        // detail.
                        if (def.IsStaging)
                        {
                            re.Msg = "启用分期赠送的套餐不允许反冲。";
                            return new { data = re };
                        }

                        if (def.Islimit)
                        {
                            re.Msg = "启用专项赠送的套餐不允许反冲。";
                            return new { data = re };
                        }

                        if (def.Details != null && def.Details.Count > 0)
                        {
                            var counterEntitys = def.Details.Where(x => x.RechargeType == "2").ToList();
                            var dateEntitys = def.Details.Where(x => x.RechargeType == "1").ToList();
                            if (counterEntitys != null && counterEntitys.Count > 0)
                            {
                                re.Msg = "存在赠送计次服务的套餐不允许反冲。";
                                return new { data = re };
                            }

                            if (dateEntitys != null && dateEntitys.Count > 0)
                            {
                                re.Msg = "存在赠送限期服务的套餐不允许反冲。";
                                return new { data = re };
                            }
                        }

                    }
                    else if (PresentAmt > 0 && def != null)
                    {
                        // The gift is split only when staging is above 0; otherwise PresentAmt
                        // keeps the submitted value. Islimit moves the gift into presentLimitAmt,
                        // and IsStaging divides it by the number of periods. For example, a gift
                        // of 300 over 3 periods without Islimit gives PresentAmt 100 for this
                        // deposit.
                        int staging = def.Staging;  //赠送期数
                        if (staging > 0 && PresentAmt > 0)
                        {
                            if (def.Islimit)
                            {
                                if (def.IsStaging)
                                {
                                    PresentAmt = 0;
                                    presentLimitAmt = BaseUtil.VarToInt(BaseUtil.VarToFloat(entity.PresentAmt) / staging, 2);  //专项额处理
                                }
                                else
                                {
                                    PresentAmt = 0;
                                    // The whole special gift goes through VarToInt, while the
                                    // plain gift branch below keeps it as a float.
                                    presentLimitAmt = BaseUtil.VarToInt(entity.PresentAmt);  //专项额处理
                                }
                            }
                            else
                            {
                                if (def.IsStaging)
                                {
                                    PresentAmt = BaseUtil.VarToFloat(BaseUtil.VarToFloat(entity.PresentAmt) / staging, 2);   //分期赠送额
                                    presentLimitAmt = 0;
                                }
                                else
                                {
                                    PresentAmt = BaseUtil.VarToFloat(entity.PresentAmt);   //赠送额
                                    presentLimitAmt = 0;
                                }
                            }
                        }
                        // The display label is built whenever PresentAmt was positive, even when
                        // staging is 0.
                        entity.Staging = (def.IsStaging ? "(分" + staging + "期)" : "") + (def.Islimit ? "(专项)" : ""); //页面上显示的本次赠送额
                    }
                }


                // A negative total marks a reversal. For example, ActualAmt -200 plus PresentAmt
                // -20 gives -220.
                double Amt = ActualAmt + PresentAmt;
                string memo = BaseUtil.VarToStr(entity.Memo);
                if (Amt < 0)
                {
                    if (entity.DepositType == "2")
                    {
                        re.Msg = "计次不允许反充，请到前台退计次。";
                        return new { data = re };
                    }
                    Model.VipM v = VipMBiz.Proxy.Load(entity.IOId);
                    VipClsBiz.Proxy.Load(vip.VipClsId);

                    // Reversible amount = Balance − PresentBalance, rounded through an "N2"
                    // string. With Balance 500 and PresentBalance 80 it is 420, so a reversal of
                    // 450 is refused below.
                    double balance1 = Convert.ToDouble((v.Balance - v.PresentBalance).ToString("N2"));   //可反冲金额(不含赠区)

                    //增加赠区额也不能反充的判断
                    if (entity.ReturnDepositFlag && entity.DepositType=="0" && balance1 < Math.Abs(ActualAmt))
                    {
                        re.Msg = "反充金额不能大于卡内余额(不包含赠送余额)。";
                        return new { data = re };
                    }

                    // A gift reversal can't exceed the card's present balance.
                    if (entity.ReturnDepositFlag && entity.DepositType == "0" && v.PresentBalance < Math.Abs(PresentAmt))
                    {
                        re.Msg = "反充赠送金额不能大于赠送余额。";
                        return new { data = re };
                    }
                    // As the message states, the scheme must match the card's last deposit flow
                    // before a reversal is allowed.
                    if (!string.IsNullOrEmpty(entity.RechargeSchemeId) && !VipMBiz.Proxy.IsCanUnDeposit(entity.Id, entity.RechargeSchemeId))
                    {
                        re.Msg = "当前方案与会员最后一次充值流水不匹配，不能反充。";
                        return new { data = re };
                    }
                }
                VipCashFlow cash = new VipCashFlow();
                string FlowId = "";
                bool issuc = false;

                string balance = "";
                // Only balance deposits compute Balance_after: submitted balance + ActualAmt + the
                // adjusted PresentAmt (the special gift is left out). For example, 100 + 500 + 50
                // gives "650.00". Other types keep the Balance_after the client sent.
                if (entity.DepositType == "0")
                {
                    //无论是ic还是普通卡，充值后余额都要传递此值
                    entity.Balance_after = (BaseUtil.VarToFloat(entity.Balance) + BaseUtil.VarToFloat(entity.ActualAmt) + PresentAmt).ToString("f2");
                }

                balance = BaseUtil.VarToFloat(entity.Balance_after).ToString();
                // "1" means a forward deposit and "0" a reversal. The log below also uses it to
                // choose the sign of the amount.
                string DepositCouponFlag = entity.ReturnDepositFlag ? "0" : "1";
                // IC cards (CardFlag "2") pass true as the tenth argument and an empty scheme id.
                // Other cards pass the chosen scheme.
                if (vip.CardFlag != "2")
                {
                    issuc = VipMBiz.Proxy.Deposit_VipCard(entity.IOId, ICRechargeAmt, PresentAmt, presentLimitAmt, ICCardAmt, ActualAmt, BaseUtil.VarToFloat(balance),
                     Sess.User.ID, Sess.User.OperBranchId, false, false, entity.RechargeSchemeId, entity.OperatorId, false, DepositCouponFlag, memo);
                }
                else
                {
                    issuc = VipMBiz.Proxy.Deposit_VipCard(entity.IOId, ICRechargeAmt, PresentAmt, presentLimitAmt, ICCardAmt, ActualAmt, BaseUtil.VarToFloat(balance),
                       Sess.User.ID, Sess.User.OperBranchId, true, false, "", entity.OperatorId, false, DepositCouponFlag, memo);
                }

                if (issuc)
                {
                    re.Status = 1; //成功

                    // The card is reloaded after the deposit so the introducer reward works on the
                    // updated record.
                    vip = VipMBiz.Proxy.Load(entity.IOId);
                    //介绍卡的发放赠送金额的处理
                    DepostRewardAmtToIntroducerVipCard(vip, ActualAmt);
                    // For a reversal the logged amount is -ActualAmt, so a -200 reversal is logged
                    // as 200.00. Placeholder {5} is the special-purpose gift.
                    Share.LogAction(
                    "后台会员充值",
                    string.Format("对会员充值，会员:{0}，充值金额:{1}元，赠送金额:{2}元，专项赠送:{5}，充值前余额:{3}元，充值后余额:{4}元",
                    entity.IOId, DepositCouponFlag == "1" ? ActualAmt.ToString("f2") : (-ActualAmt).ToString("f2"), PresentAmt.ToString("f2"), entity.Balance, entity.Balance_after, presentLimitAmt.ToString("f2")));
                    re.Msg = "充值成功。";
                }
                else
                {
                    // On failure only data is returned, without entity.
                    re.Msg = "充值失败。";
                    return new { data = re };
                }

                //返回客户基本信息和账户基本信息
                vip = VipMBiz.Proxy.Load(entity.IOId);
                entity.BeginDate = vip.BeginDate.ToString("yyyy-MM-dd") == "0001-01-01" ? "" : vip.BeginDate.ToString("yyyy-MM-dd");
                entity.EndDate = vip.EndDate.ToString("yyyy-MM-dd") == "0001-01-01" ? "" : vip.EndDate.ToString("yyyy-MM-dd");
                entity.Name = vip.Name;
                entity.Mobile = vip.Mobile;
                entity.TotalConsAmt = vip.TotalConsAmt.ToString("f2");
                entity.Integral = vip.Integral.ToString("f2");
                entity.Amt = ICRechargeAmt.ToString("f2");
                entity.Balance_after = BaseUtil.VarToFloat(balance).ToString("f2");
                entity.PreBalance = vip.PresentBalance.ToString("f2");
                if (!string.IsNullOrEmpty(entity.OperatorId))
                {
                    var oper = OperatorBiz.Proxy.Load(entity.OperatorId);
                    entity.OperatorName = oper != null ? oper.Name : "";

                }
                // cash is reset so that it stays an empty VipCashFlow when no flow row is found.
                cash = new VipCashFlow();

                DataTable dta = new DataTable();
                // The first column of the first returned row is used as the flow id, and that
                // flow's recharge sheet id is returned in re.Data.
                dta = VipCashFlowBiz.Proxy.SelectFlowIdByVipId(entity.IOId);
                if (dta != null && dta.Rows.Count > 0)
                {
                    FlowId = dta.Rows[0][0].ToString();
                    cash = VipCashFlowBiz.Proxy.Load(FlowId);

                    if (cash != null)
                    {
                        var rechargeSheetId = VipRechargeBiz.Proxy.GetVipRechargeIdFlowId(cash.FlowId.ToString());
                        re.Data = rechargeSheetId;
                    }
                }
                else
                {
                    FlowId = "";
                }
                //买赠的查询
                List<VipConsumeItem> sendItems = new List<VipConsumeItem>();

                // Gifted items are read for flagged scheme deposits and for types "1" and "2",
                // keyed by cash.SheetId. When no flow row was found, that is the SheetId of the
                // empty object.
                if (DepositCouponFlowId == "1" || entity.DepositType == "1" || entity.DepositType == "2")
                {
                    System.Data.DataTable dt = new DataTable();
                    dt = VipMBiz.Proxy.GetVipConsumeItemById(cash.SheetId, entity.IOId);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        for (int j = 0; j < dt.Rows.Count; j++)
                        {
                            VipConsumeItem item = new VipConsumeItem();
                            item.ItemId = dt.Rows[j]["ItemId"].ToString().Trim();
                            item.ItemName = dt.Rows[j]["ItemName"].ToString().Trim();
                            item.RemainCounter = dt.Rows[j]["RemainCounter"].ToString();
                            item.EndDate = dt.Rows[j]["EndDate"].ToString().Trim();
                            sendItems.Add(item);
                        }
                    }

                }
                // Always assigned, so the client receives an empty list when nothing was gifted.
                entity.ConsumeItemList = sendItems;
            }
            catch (Exception ex)
            {
                re.Msg = ex.Message;
            }

            return new { data = re, entity = entity };
        }

        /// <summary>
        /// Credits a reward to the card named in IntroduceCard. The card must be non-IC, this must
        /// be its first deposit, both settings must be above 0, and actualAmt must reach the
        /// threshold. For example, with threshold 1000 and reward 50, a first deposit of 1200 gives
        /// the introducer a flow of 50 with PayAmt 0.
        /// </summary>
        public void DepostRewardAmtToIntroducerVipCard(VipM vip, double actualAmt)
        {
            // Both values are global settings, and VarToFloat converts their text to numbers.
            double introduceVipRechargeAmt = BaseUtil.VarToFloat(SysSettingBiz.Proxy.Load("Vip_IntroduceVipRechargeAmt").Value);
            double introducerRewardAmt = BaseUtil.VarToFloat(SysSettingBiz.Proxy.Load("Vip_IntroducerRewardAmt").Value);

            // 是 普通卡 并且 是 第一次充值 并且 充值金额比设定的开卡标准金额要大 并且 介绍的会员卡号不为空 时进行介绍会员卡的赠送金额的增加
            bool isFirstDepsit = VipMBiz.Proxy.isFirstDeposit(vip.Id);
            VipM introducerVipM  = new VipM();
            if ((vip.CardFlag != "2") & isFirstDepsit && introduceVipRechargeAmt > 0 && introducerRewardAmt > 0 && actualAmt >= introduceVipRechargeAmt && !string.IsNullOrEmpty(vip.IntroduceCard))
            {
                //获取介绍人的基本信息
                introducerVipM = VipMBiz.Proxy.GetVipInfo(vip.IntroduceCard, true);
                //创建 会员储值 流水模型进行流水的添加
                VipCashFlow flow = new VipCashFlow();
                flow.VipId = introducerVipM.Id;
                flow.AcqtualAmt = introducerRewardAmt;
                flow.PayAmt = 0;      // 付款金额为0
                // BalanceAmt is computed from the introducer's balance as loaded just above, and
                // the reward is recorded as both AcqtualAmt and PresentAmt.
                flow.BalanceAmt = introducerVipM.Balance + introducerRewardAmt;
                flow.Type = "0";
                flow.OperId = Sess.User.ID;
                flow.BranchId = Sess.User.OperBranchId;
                flow.Memo = "介绍会员["+vip.Id+"]" + vip.Name + "开卡达到" + introduceVipRechargeAmt.ToString() + "奖励的金额";
                flow.PresentAmt = introducerRewardAmt;
                flow.SheetId = "";
                VipCashFlowBiz.Proxy.InsertAndUpdateVipInfo(flow);
            }
        }

        /// <summary>
        /// Builds a preview model from the chosen scheme plus fields echoed from the request,
        /// without touching the card. Schemes with gift-goods details (RechargeType "0") are
        /// refused with Status 0, and the scheme id and amounts are cleared.
        /// </summary>
        [HttpPost]
        public object ChangeDepositWay(dynamic param)
        {
            ObjResult re = new ObjResult { Status = 1, Msg = "" };
            VipCardDepositModel entity = new VipCardDepositModel();
            // 根据充值方案获取相关信息
            string rechargeSchemeId = BaseUtil.VarToStr(param.RechargeSchemeId);
            var rechargeScheme = RechargeSchemeBiz.Proxy.Load(rechargeSchemeId);
            if (rechargeScheme.Details != null)
            {
                // 充值支持计次金额配置时候不允许使用
                var items = rechargeScheme.Details.Where(x => x.RechargeType == "0").ToList();
                if (items != null && items.Count > 0)
                {
                    re.Msg = "充值套餐中包含了赠送商品，仅支持门店POS操作，后台不支持。";
                    re.Status = 0;
                    //这样置空，是充值方案切换的时候，还原所有的赠送信息
                    entity.RechargeSchemeId = "";
                    entity.ActualAmt = 0;
                    entity.PresentAmt = 0;
                    return new { entity = entity, data = re };
                }
            }

            entity.RechargeSchemeId = rechargeSchemeId;
            // The scheme supplies the deposit and gift amounts, replacing whatever the page held.
            entity.ActualAmt = rechargeScheme.RechargeAmt;
            entity.PresentAmt = rechargeScheme.PresentAmt;
            // Id and IOId both come from param.cardId.
            entity.Id = BaseUtil.VarToStr(param.cardId);
            entity.IOId = BaseUtil.VarToStr(param.cardId);
            entity.Name = BaseUtil.VarToStr(param.Name);
            entity.BeginDate = BaseUtil.VarToStr(param.BeginDate);
            entity.EndDate = BaseUtil.VarToStr(param.EndDate);
            entity.Mobile = BaseUtil.VarToStr(param.Mobile);
            entity.TotalConsAmt = BaseUtil.VarToStr(param.TotalConsAmt);
            entity.Integral = BaseUtil.VarToStr(param.Integral);
            entity.Balance = BaseUtil.VarToStr(param.Balance);
            entity.PreBalance = BaseUtil.VarToStr(param.PreBalance);
            entity.DepositType = BaseUtil.VarToStr(param.DepositType);
            // For schemes with card flag "0", the staging label appears only when there is a gift
            // and staging is on, and the amounts are locked.
            if (rechargeScheme.VipClsCardFlag == "0")
            {
                if (rechargeScheme.PresentAmt > 0 && rechargeScheme.IsStaging)
                {
                    entity.Staging = string.Format("分{0}期返还", rechargeScheme.Staging);
                }
                else
                {
                    entity.Staging = "";
                }
                entity.Amtdisabled = true;
            }
            else
            {
                entity.Staging = "";
                entity.Amtdisabled = false;
            }
            re.Status = 1;
            return new { entity = entity, data = re };
        }

        /// <summary>
        /// Request and response model shared by ChangeIOId, ChangeDepositWay and Deposit.
        /// ActualAmt, PresentAmt and ICCardAmt are doubles, while balances and totals are strings
        /// formatted to two decimals that Deposit parses with VarToFloat.
        /// </summary>
        public class VipCardDepositModel
        {
            public string IOId { get; set; }
            public string OperatorId { get; set; }
            public string OperatorName { get; set; }
            public double ActualAmt { get; set; }
            public double PresentAmt { get; set; }
            /// <summary>
            /// True for a reversal. Deposit then skips the scheme minimum and limit checks and
            /// applies the reversal limits.
            /// </summary>
            public bool ReturnDepositFlag { get; set; }
            public string Id { get; set; }
            public string Name { get; set; }
            public string BeginDate { get; set; }
            public string EndDate { get; set; }
            public string Mobile { get; set; }
            public string TotalConsAmt { get; set; }
            public string Integral { get; set; }
            /// <summary>
            /// Main balance as the page last saw it. Deposit refuses the request if it differs from
            /// the stored balance.
            /// </summary>
            public string Balance { get; set; }
            public string PreBalance { get; set; }
            public string Staging { get; set; }
            public string Amt { get; set; }
            public string Balance_after { get; set; }
            public string ICCardID { get; set; }
            public bool Amtdisabled { get; set; }
            public double ICCardAmt { get; set; }
            public bool ISsucce { get; set; }
            public string VipClsId { get; set; }
            public string RechargeSchemeId { get; set; }
            public string Memo { get; set; }
            /// <summary>
            /// "0" is a plain balance deposit; any other value requires a recharge scheme.
            /// </summary>
            public string DepositType { get; set; }
            public List<VipConsumeItem> ConsumeItemList { get; set; }
        }

        /// <summary>
        /// One gifted item read from the consume-item table. All values are copied as strings,
        /// trimmed except RemainCounter.
        /// </summary>
        public class VipConsumeItem
        {
            public string ItemId { get; set; }
            public string ItemName { get; set; }
            public string RemainCounter { get; set; }
            public string EndDate { get; set; }
        }
    }
}
