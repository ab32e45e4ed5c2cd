/*
 * Adjusts a member's points. VipNext loads the member, refuses members whose class has
 * IntegralFlag false, and fills the model with display fields and two-decimal point values.
 * GiftAward reloads the member, checks the deduction against the stored available points through
 * OnValidate, and passes the net change to GiftAwardGift. Both actions return Status 1 on success
 * and Status 0 with Msg on failure.
 */
using System;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Web.Models;
using LanteTec;
using ZalvoRa.Core;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Vip
{
    public class GiftAwardListController : BasePageController
    {

        protected override string GetFuncId()
        {
            return "0615";
        }
        [HttpPost]
        public object VipNext(GiftAwardModel entity)
        {
  
            var result = new ObjResult() {Status=0,Msg="" };
            var vip = EntityBiz<VipMBiz, VipM>.Proxy.Load(entity.VipId);
            if (vip == null)
            {
                result.Msg = "会员不存在。";
                return result;
            }
            var viptype = EntityBiz<VipClsBiz, VipCls>.Proxy.Load(vip.VipClsId);
            // The member's class is loaded by VipClsId, and only classes with IntegralFlag set may
            // have points changed.
            if (!viptype.IntegralFlag)
            {
                result.Msg = "输入的会员没有积分功能，不能做积分增减操作。";
                      return result;
            }
            entity.VipId = vip.Id;
            entity.CardFlagName = vip.CardFlagName;
            entity.VipState = vip.StatusName;
            entity.VipClsName = vip.VipClsName;
            entity.VipName = vip.Name;
            entity.IdentityCardId = vip.IdentityCardId;
            // Points are sent as two-decimal strings, so 12.5 becomes "12.50".
            entity.Integral = vip.Integral.ToString("f2");
            entity.TotalIntegral = vip.TotalIntegral.ToString("f2");
            result.Data = entity;
            result.Status = 1;

            return result;
        }
        [HttpPost]
        public object GiftAward(GiftAwardModel entity)
        {
            var result = new ObjResult() {Status=0,Msg="" };
            try
            {
                var vip = EntityBiz<VipMBiz, VipM>.Proxy.Load(entity.VipId);
                if (vip == null)
                {
                    result.Msg = "会员不存在。";
                    return result;
                }
                // Integral is overwritten with the stored balance, so OnValidate compares against
                // the loaded value rather than anything the request carried.
                entity.Integral = vip.Integral.ToString("f2");
                var validate = OnValidate(entity);
                if (validate.Status != 1)
                {
                    return validate;
                }

                // The sent value is the addition minus the deduction. For example, 10 and 3 give
                // 7, and 0 and 5 give -5.
                entity.IntegralNow = entity.IntegralNow - entity.IntegralNow_Cut;
                EntityBiz<GiftBiz, Gift>.Proxy.GiftAwardGift(entity.VipId, entity.IntegralNow, Sess.User.ID,Sess.User.OperBranchId,entity.Memo);
            }
            catch (Exception ex)
            {
                result.Msg = ex.Message;
                return result;
            }
            // Logging happens only after GiftAwardGift returns; exceptions return before reaching
            // it.
            Share.Log("积分增减", "[" + entity.VipId + "]" + entity.VipName + "积分增减成功");
            result.Status = 1;
            return result;
        }
        /// <summary>
        /// A deduction equal to zero by BaseUtil.Dequal(…, 4) skips the check. A nonzero deduction
        /// above Integral fails. For example, with Integral "20.00", a cut of 25 fails and a cut of
        /// 20 passes.
        /// </summary>
        protected ObjResult OnValidate(GiftAwardModel entity) {
            var result = new ObjResult();
            result.Status = 0;
            if (!BaseUtil.Dequal(BaseUtil.VarToFloat(entity.IntegralNow_Cut), 0d, 4))
            {
                if (BaseUtil.VarToFloat(entity.IntegralNow_Cut) > BaseUtil.VarToFloat(entity.Integral))
                {
                    result.Msg = "本次减少积分不能超过可用积分。";
                    return result;
                }
            }
            result.Status = 1;
            return result;
        }
    }

    /// <summary>
    /// Carries both the request amounts and the member details filled by VipNext. Integral and
    /// TotalIntegral are formatted strings.
    /// </summary>
    public class GiftAwardModel
    {
        public string VipId { get; set; }
        public double IntegralNow { get; set; }
        public double IntegralNow_Cut { get; set; }
        public string Memo { get; set; }
        public string VipClsName { get; set; }
        public string CardFlagName { get; set; }
        public string VipState { get; set; }
        public string VipName { get; set; }
        public string IdentityCardId { get; set; }
        public string TotalIntegral { get; set; }
        public string Integral { get; set; }
    }
  
}
