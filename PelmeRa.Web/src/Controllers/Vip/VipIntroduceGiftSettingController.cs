/*
 * Web API controller that reads and saves the referral reward settings for the current user's
 * organization. GetLoadData fills a VipIntroduceGiftSetting with the integral divide flag and with
 * gift rows split by Type code, plus the referral commission rows. DoSaveEntity takes the same
 * shape back. It first runs OnValidate and returns early on any failure. It then saves the divide
 * flag if it changed and rewrites all gift and commission rows in one transaction. Only after that
 * commit does it write one SysLog entry per gift row and one entry for the commission settings.
 */
using TellaVan.Model;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Bll.Vip;
using PelmeRa.Model;
using PelmeRa.Model.SysManagement;
using PelmeRa.Model.Vip;
using PelmeRa.Web.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Transactions;
using System.Web;
using System.Web.Configuration;
using System.Web.Http;
using ZalvoRa.Core;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Vip
{
    public class VipIntroduceGiftSettingController : BasePageController
    {
        protected override string GetFuncId()
        {
            return "0610";
        }

        [HttpGet]
        public object GetLoadData()
        {
            VipIntroduceGiftSetting mod = new VipIntroduceGiftSetting();
            SysSetting ss = null;
            // The flag is looked up by key and organization; when no row exists the mode defaults
            // to "0", the same default DoSaveEntity uses when comparing.
            ss = SysSettingBiz.Proxy.LoadByKey("Vip_Integral_Divide_Calc", user.OrganNo);
            if (ss != null)
            {
                mod.Vip_Integral_Divide_Calc = ss.Value;
            }
            else
            {
                mod.Vip_Integral_Divide_Calc = "0";
            }

            // Type codes match what DoSaveEntity stamps: "0" cash back, "1" coupons, "2" points;
            // ListAll is called once per list.
            mod.VipIntroduceGiftAmtList = VipIntroduceGiftBiz.Proxy.ListAll().Where(a => a.Type == "0").ToList();
            mod.VipIntroduceGiftIntegralList = VipIntroduceGiftBiz.Proxy.ListAll().Where(a => a.Type == "2").ToList();
            mod.VipIntroduceGiftTicktList = VipIntroduceGiftBiz.Proxy.ListAll().Where(a => a.Type == "1").ToList();
            mod.VipReferComSettingList = VipReferComSettingBiz.Proxy.ListAll2();
            return mod;
        }

        /// <summary>
        /// Returns the OnValidate result unchanged when it fails, otherwise a result with Status 1.
        /// </summary>
        [AcceptVerbs("Post")]
        public ObjResult DoSaveEntity(VipIntroduceGiftSetting entity)
        {
            ObjResult objR = this.OnValidate(entity);
            if (objR.Status != 1)
            {
                return objR;
            }
            // The posted lists are copied before the save so that the log loops below iterate the
            // same items, which by then carry the Type and flags set during insert.
            List<VipIntroduceGift> AmtList = new List<VipIntroduceGift>();
            AmtList.AddRange(entity.VipIntroduceGiftAmtList);//介绍开卡返现金额
            List<VipIntroduceGift> TicktList = new List<VipIntroduceGift>();
            TicktList.AddRange(entity.VipIntroduceGiftTicktList);//介绍开卡赠券
            List<VipIntroduceGift> IntegralList = new List<VipIntroduceGift>();
            IntegralList.AddRange(entity.VipIntroduceGiftIntegralList);//介绍开卡返积分
            List<VipReferComSetting> ReferComSettingList = new List<VipReferComSetting>();
            ReferComSettingList.AddRange(entity.VipReferComSettingList);

            try
            {
                SysSetting sModel = new SysSetting();
                sModel.Id = "Vip_Integral_Divide_Calc";
                sModel.Name = "介绍人积分采用分成计算";
                sModel.Value = entity.Vip_Integral_Divide_Calc;
                SysSetting sOModel = null;
                sOModel = SysSettingBiz.Proxy.LoadByKey("Vip_Integral_Divide_Calc", user.OrganNo);
                // A missing stored row counts as "0", so posting "0" with no stored row writes
                // nothing and logs nothing.
                string sValue = sOModel != null ? sOModel.Value : "0";
                if (sValue != sModel.Value)
                {
                    // This save runs before and outside the TransactionScope, so it stays in place
                    // even if the gift rewrite below rolls back.
                    SysSettingBiz.Proxy.SaveSet(sModel);
                    // The log gets the new setting and the previous value, or "0" when there was
                    // none.
                    Share.InsertLog(sModel, sOModel != null ? sOModel.Value : "0", "介绍有礼");
                }

                // The delete and all inserts share this ambient transaction; if any call throws,
                // disposal without Complete rolls them all back.
                using (var scope = new TransactionScope())
                {
                // Runs before the inserts in the same scope, so the posted lists become the stored
                // set as one unit.
                VipIntroduceGiftBiz.Proxy.DeleteVipIntroduceGift();

                foreach (var item in AmtList)
                {
                    // Only cash-back rows keep a BranchFlag the client already sent; it is derived
                    // from BranchId only when missing, while the other two lists always derive it.
                    if (item.BranchFlag == null)
                    {
                        if (!String.IsNullOrEmpty(item.BranchId))
                            item.BranchFlag = "1"; //部分门店
                        else
                            item.BranchFlag = "0"; //所有门店
                    }
                    // VipClsFlag is always recomputed: a non-empty VipClsId means a subset of
                    // member classes ("1"), empty or null means all ("0").
                    if (!String.IsNullOrEmpty(item.VipClsId))
                        item.VipClsFlag = "1"; //部分会员类型
                    else
                        item.VipClsFlag = "0"; //所有会员类型
                    // Type is set on the server whatever the client posted, so a row's list
                    // decides its stored type.
                    item.Type = "0";//介绍金额
                    VipIntroduceGiftBiz.Proxy.Insert(item);
                }
                foreach (var item in TicktList)
                {
                    if (!String.IsNullOrEmpty(item.BranchId))
                        item.BranchFlag = "1"; //部分门店
                    else
                        item.BranchFlag = "0"; //所有门店
                    if (!String.IsNullOrEmpty(item.VipClsId))
                        item.VipClsFlag = "1"; //部分会员类型
                    else
                        item.VipClsFlag = "0"; //所有会员类型
                    item.Type = "1";//赠送礼券
                    VipIntroduceGiftBiz.Proxy.Insert(item);
                }
                foreach (var item in IntegralList)
                {
                    if (!String.IsNullOrEmpty(item.BranchId))
                        item.BranchFlag = "1"; //部分门店
                    else
                        item.BranchFlag = "0"; //所有门店
                    if (!String.IsNullOrEmpty(item.VipClsId))
                        item.VipClsFlag = "1"; //部分会员类型
                    else
                        item.VipClsFlag = "0"; //所有会员类型
                    item.Type = "2";//赠送积分
                    VipIntroduceGiftBiz.Proxy.Insert(item);
                }

                // Commission rows are replaced the same way as gift rows, inside the same
                // transaction.
                VipReferComSettingBiz.Proxy.DeleteReferCom();
                foreach (VipReferComSetting a in ReferComSettingList)
                {
                    VipReferComSettingBiz.Proxy.Insert(a);
                }
                // Without Complete, leaving the using block rolls back every delete and insert
                // above.
                scope.Complete();
                }
            }
            catch (Exception ex)
            {
                // The exception propagates, so a failed save writes none of the logs below.
                throw ex;
            }
            objR.Status = 1;
            if (objR.Status == 1)
            {
                //插入日志:介绍开卡返现、介绍开卡赠券、介绍开卡返积分
                foreach (var item in AmtList)
                {
                    // Each row gets its own SysLog entry, using the Type stamped during the insert
                    // loop.
                    InsertLog(item.Type, item.GiftTicketClsId, item.SendAmt, item.PresentIntegral, item.GiftNumber, item.VipClsId, item.BranchId);
                }
                foreach (var item in TicktList)
                {
                    InsertLog(item.Type, item.GiftTicketClsId, item.SendAmt, item.PresentIntegral, item.GiftNumber, item.VipClsId, item.BranchId);
                }
                foreach (var item in IntegralList)
                {
                    InsertLog(item.Type, item.GiftTicketClsId, item.SendAmt, item.PresentIntegral, item.GiftNumber, item.VipClsId, item.BranchId);
                }

                //介绍消费返积分
                if (ReferComSettingList != null && ReferComSettingList.Count > 0)
                {
                    // A list whose Count is 0 writes no commission log entry.
                    var referSeries = from c in ReferComSettingList
                                      select c.ReferSeries;
                    string referSeriesStr = string.Join("、", referSeries);
                    var integralComRate = from b in ReferComSettingList
                                          select b.IntegralComRate;
                    // Rates are joined with "、"; for example, rates 5 and 3 give "5、3".
                    string integralComRateStr = string.Join("、", integralComRate);
                    // The second argument is the number of commission rows as text, not the joined
                    // series values.
                    InsertReferComSettingLog(entity.Vip_Integral_Divide_Calc, ReferComSettingList.Count.ToString(), integralComRateStr);
                }

            }
            return objR;
        }
        /// <summary>
        /// Builds one SysLog entry for a gift row, filling operator, IP and branch from the
        /// session, each with the literal "null" when missing. FuncName and Description are chosen
        /// by Type. Any Type other than "1" or "2" falls into the cash-back description, and
        /// FuncName stays unset unless Type is "0", "1" or "2".
        /// </summary>
        private void InsertLog(string Type, string GiftTicketClsId, double SendAmt, double PresentIntegral, int GiftNumber, string VipClsId, string BranchId)
        {
            SysLog sysLog = new SysLog();
            sysLog.OperId = Sess.User.ID ?? "null";
            sysLog.OperName = Sess.User.Name ?? "null";
            sysLog.LoginIp = Sess.User.LoginIP ?? "null"; ;
            sysLog.BranchId = Sess.User.OrganNo ?? "null"; ;
            sysLog.LogType = "0";
            if (Type == "0")
                sysLog.FuncName = "介绍有礼-介绍开卡返现";
            else if (Type == "1")
                sysLog.FuncName = "介绍有礼-介绍开卡赠券";
            else if (Type == "2")
                sysLog.FuncName = "介绍有礼-介绍开卡返积分";
            sysLog.OperDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            // Only an exact empty string becomes the all-organizations label; the same rule
            // applies to the member class on the next line.
            string Branch = BranchId == "" ? "所有机构" : BranchId;
            string VipCls = VipClsId == "" ? "所有类别" : VipClsId;
            // The coupon description puts SendAmt in the count slot, not GiftNumber.
            if (Type == "1")
                sysLog.Description = "介绍开卡赠券：机构：" + Branch + "，会员类别：" + VipCls + "，礼券类别" + GiftTicketClsId + "，赠送张数：" + SendAmt.ToString() + ",保存时间：" + DateTime.Now.ToString();
            else if (Type == "2")
                sysLog.Description = "介绍开卡返积分：机构：" + Branch + "，开卡会员类别：" + VipCls + "，金额：" + SendAmt.ToString() + "，\t给介绍人积分：" + PresentIntegral.ToString() + ",保存时间：" + DateTime.Now.ToString();
            else
                sysLog.Description = "介绍开卡返现：机构：" + Branch + "，\t开卡会员类别：" + VipCls + "，\t给介绍人返现：" + SendAmt.ToString() + "，积分：" + PresentIntegral.ToString() + ",保存时间：" + DateTime.Now.ToString();
            SysLogBiz.Proxy.Insert(sysLog);
        }

        /// <summary>
        /// Writes the single commission log entry: "0" maps to the increase/decrease label and any
        /// other value to the divide label. Empty or null count and rate strings are logged as "0".
        /// </summary>
        private void InsertReferComSettingLog(string vipIntegralDivide, string referSeriesStr, string integralComRateStr)
        {
            vipIntegralDivide = vipIntegralDivide == "0" ? "增减方式" : "分成方式";
            referSeriesStr = string.IsNullOrEmpty(referSeriesStr) ? "0" : referSeriesStr;
            integralComRateStr = string.IsNullOrEmpty(integralComRateStr) ? "0" : integralComRateStr;
            SysLog sysLog = new SysLog();
            sysLog.OperId = Sess.User.ID ?? "null";
            sysLog.OperName = Sess.User.Name ?? "null";
            sysLog.LoginIp = Sess.User.LoginIP ?? "null"; ;
            sysLog.BranchId = Sess.User.OrganNo ?? "null"; ;
            sysLog.LogType = "0";
            sysLog.FuncName = "介绍有礼-介绍消费返积分";
            sysLog.OperDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            sysLog.Description = string.Format("计算方式:{0},介绍人级数:{1},提成比例(%):{2}", vipIntegralDivide, referSeriesStr, integralComRateStr);
            SysLogBiz.Proxy.Insert(sysLog);
        }

        /// <summary>
        /// Runs the checks in order and returns at the first failure with Status 0 and that
        /// message. Status 1 is returned only when every check passes. Each of the three gift lists
        /// must have a distinct (VipClsId, BranchId) pair per row. Amounts, coupon class, coupon
        /// count and points must be non-zero, then non-negative. Each commission rate must be at
        /// most 100.
        /// </summary>
        protected ObjResult OnValidate(VipIntroduceGiftSetting entity)
        {
            ObjResult objR = new ObjResult();
            objR.Status = 0;

            // Anonymous types compare by value, so two rows with VipClsId "A" and BranchId "" give
            // Count 2 against 1 distinct pair and are rejected.
            if (entity.VipIntroduceGiftAmtList.Count > entity.VipIntroduceGiftAmtList.Select(x => new { x.VipClsId, x.BranchId }).Distinct().Count())
            {
                objR.Msg = "介绍开卡返现不能重复设置。";
                return objR;
            }
            if (entity.VipIntroduceGiftTicktList.Count > entity.VipIntroduceGiftTicktList.Select(x => new { x.VipClsId, x.BranchId }).Distinct().Count())
            {
                objR.Msg = "介绍开卡赠券不能重复设置。";
                return objR;
            }
            if (entity.VipIntroduceGiftIntegralList.Count > entity.VipIntroduceGiftIntegralList.Select(x => new { x.VipClsId, x.BranchId }).Distinct().Count())
            {
                objR.Msg = "介绍开卡返积分不能重复设置。";
                return objR;
            }
            // Zero is tested before negatives, so a zero amount gets the "cannot be 0" message
            // rather than the "enter a correct value" one.
            if (entity.VipIntroduceGiftAmtList.Exists(p => p.SendAmt.VarToFloat().Dequal(0)))
            {
                objR.Msg = "介绍开卡返现金额不能为0。";
                return objR;
            }
            if (entity.VipIntroduceGiftTicktList.Exists(p => p.GiftTicketClsId.VarToStr() == ""))
            {
                objR.Msg = "介绍开卡赠券，礼券类别不能为空。";
                return objR;
            }
            if (entity.VipIntroduceGiftTicktList.Exists(p => p.GiftNumber.VarToInt() == 0))
            {
                objR.Msg = "介绍开卡赠券赠送张数不能为0。";
                return objR;
            }
            if (entity.VipIntroduceGiftIntegralList.Exists(p => p.PresentIntegral.VarToInt() == 0))
            {
                objR.Msg = "介绍开卡返积分积分不能为0。";
                return objR;
            }
            if (entity.VipIntroduceGiftAmtList.Exists(p => p.SendAmt.VarToFloat() < 0))
            {
                objR.Msg = "介绍开卡返现，请填写正确的返现金额。";
                return objR;
            }
            if (entity.VipIntroduceGiftTicktList.Exists(p => p.GiftNumber.VarToInt() < 0))
            {
                objR.Msg = "介绍开卡赠券，请填写正确的赠送张数。";
                return objR;
            }
            if (entity.VipIntroduceGiftIntegralList.Exists(p => p.PresentIntegral.VarToInt() < 0))
            {
                objR.Msg = "介绍开卡返积分，请填写正确的积分值。";
                return objR;
            }
            if (entity.VipReferComSettingList.Exists(p => p.IntegralComRate.VarToFloat() > 100))
            {
                objR.Msg = "提成比例不能大于100。";
                return objR;
            }
            // In divide mode the rates must also total at most 100. For example, rates 60 and 50
            // pass the per-row check but sum to 110 and are rejected. Under mode "0" the same rows
            // pass.
            if (entity.Vip_Integral_Divide_Calc == "1")
            {
                if (entity.VipReferComSettingList.Sum(p => p.IntegralComRate.VarToFloat()) > 100)
                {
                    objR.Msg = "提成比例不能大于100。";
                    return objR;
                }
            }
            objR.Status = 1;
            return objR;
        }

        /// <summary>
        /// Shared shape returned by GetLoadData and posted to DoSaveEntity: the three gift lists,
        /// the commission rows and the divide flag, where "1" turns on the rate-sum check.
        /// </summary>
        public class VipIntroduceGiftSetting
        {
            public List<VipIntroduceGift> VipIntroduceGiftAmtList { get; set; }
            public List<VipIntroduceGift> VipIntroduceGiftTicktList { get; set; }
            public List<VipIntroduceGift> VipIntroduceGiftIntegralList { get; set; }
            public List<VipReferComSetting> VipReferComSettingList { get; set; }

            public string Vip_Integral_Divide_Calc { get; set; }
            public int Levels { get; set; }
        }
    }
}
