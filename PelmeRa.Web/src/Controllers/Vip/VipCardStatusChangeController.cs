/*
 * Exposes HTTP POST endpoints that change a membership card's state: report a loss, lift a loss,
 * swap to a new card, return a card, plus one endpoint that reads a setting. Each card endpoint
 * reads fields from a dynamic request body, validates them, calls VipMBiz.Proxy to do the change,
 * writes a log entry through Share.Log and returns an ObjResult. Status 0 with a Msg means
 * rejected, and Status 1 means done. The session user (Sess.User) supplies the operator id, branch
 * and organ for every business call. Any failed check returns before any business call is made.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Http;
using PelmeRa.Web.Controllers;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using MireLio.BLL.Shop;
using PelmeRa.Bll.Account;
using PelmeRa.Model.Account;


namespace PelmeRa.Web.Controllers.Vip
{
    /// <summary>
    /// 会员卡状态变更 APP接口
    /// </summary>
    public class VipCardStatusChangeController : BasePageController
    {
        protected override String GetFuncId()
        {
            // Fixed function code that this controller returns to its base class.
            return "0609";
        }


        [HttpPost]
        public Object LoadSettings()
        {
            // The setting is looked up for the session user's organ, and its Value is returned as
            // a raw string, so the client has to interpret it.
            String Vip_ReturnAmtIsCardAmt = SysSettingBiz.Proxy.LoadByKey("Vip_ReturnAmtIsCardAmt", Sess.User.OrganNo).Value;
  
            return new { Vip_ReturnAmtIsCardAmt = Vip_ReturnAmtIsCardAmt };
        }


        /// <summary>
        /// 挂失会员卡
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult ReportLoss(dynamic param)
        {
            // Status starts at 0 so that every early return reports failure; only the final
            // success path sets it to 1.
            ObjResult objResult = new ObjResult() { Status = 0, Msg = "" };
            string vipId = param.vipId;
            // A missing reason becomes an empty string, so the Trim call in MakeLost's arguments
            // does not run on null.
            string reason = param.reason != null ? param.reason : "";
            if (string.IsNullOrEmpty(vipId))
            {
                objResult.Msg = "请输入会员卡号。";
                return objResult;
            }
            // The card number is trimmed and its brackets are stripped, and that same normalized
            // form is rebuilt for the log and the reply. This method itself checks nothing about
            // the card's current status.
            VipMBiz.Proxy.MakeLost(StrUtil.DelBracket(vipId.Trim()), Sess.User.ID, Sess.User.OperBranchId, reason.Trim());
            Share.Log("卡状态变更", "会员卡【" + StrUtil.DelBracket(vipId.Trim()) + "】挂失成功。");
            objResult.Msg = "会员卡【" + StrUtil.DelBracket(vipId.Trim()) + "】挂失成功。";
            objResult.Status = 1;
            return objResult;
        }



        /// <summary>
        /// 解挂会员卡
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult StopLoss(dynamic param)
        {
            ObjResult objResult = new ObjResult() { Status = 0, Msg = "" };
            string vipId = param.vipId;
            string reason = param.reason != null ? param.reason : "";
            if (string.IsNullOrEmpty(vipId))
            {
                objResult.Msg = "请输入会员卡号。";
                return objResult;
            }
            // Mirrors ReportLoss, but calls MakeResume to lift the loss.
            VipMBiz.Proxy.MakeResume(StrUtil.DelBracket(vipId.Trim()), Sess.User.ID, Sess.User.OperBranchId, reason.Trim());
            Share.Log("卡状态变更", "会员卡【" + StrUtil.DelBracket(vipId.Trim()) + "】解挂成功。");
            objResult.Msg = "会员卡【" + StrUtil.DelBracket(vipId.Trim()) + "】解挂成功。";
            objResult.Status = 1;
            return objResult;
        }


        /// <summary>
        /// 换卡
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult ChangeCard(dynamic param)
        {
            ObjResult objResult = new ObjResult() { Status = 0, Msg = "" };
            string oldVipId = param.oldVipId;
            if (string.IsNullOrEmpty(oldVipId))
            {
                objResult.Msg = "请输入会员原卡号。";
                return objResult;
            }
            string newVipId = param.newVipId;
            if (string.IsNullOrEmpty(newVipId))
            {
                objResult.Msg = "请输入新卡号。";
                return objResult;
            }

            #region 会员类型业务控制
            var tmpVipM = new VipM();
            // The old card is loaded to get its id and class for the checks below.
            tmpVipM = VipMBiz.Proxy.Load(StrUtil.DelBracket(oldVipId));

            // A card with outstanding credit owed on it cannot be swapped.
            if (BaseInfoServ.IsCredit(tmpVipM.Id, Sess.User.ID))
            {
                objResult.Msg = "会员存在挂账，不可以换卡";
                return objResult;
            }

            var oldVipCls = new VipCls();
            oldVipCls = VipClsBiz.Proxy.Load(tmpVipM.VipClsId);
            // The class and status checks run only when the new card number already has a record;
            // a number with no record goes straight to MakeChange.
            if (VipMBiz.Proxy.IsExistId(StrUtil.DelBracket(newVipId)))
            {
                var newVipM = new VipM();
                newVipM = VipMBiz.Proxy.Load(StrUtil.DelBracket(newVipId));
                var newVipCls = new VipCls();
                newVipCls = VipClsBiz.Proxy.Load(newVipM.VipClsId);
                // The old and new classes must carry the same card flag; the message names both
                // flags.
                if (oldVipCls.VipClsCardFlag != newVipCls.VipClsCardFlag)
                {
                    objResult.Msg = "旧会员卡类型[" + oldVipCls.VipClsCardFlagName + "]不能更换为新会员卡类型[" + newVipCls.VipClsCardFlagName + "]。";
                    return objResult;
                }
                // The new card must have status "1" or "5"; any other status rejects the swap.
                if (newVipM.Status != "1" && newVipM.Status != "5")
                {
                    objResult.Msg = "新会员卡" + newVipM.Id.Trim() + "不是未发卡，请重新录入。";
                    return objResult;
                }
                // If either class is paid, both cards must be in the same class. For example, a
                // paid class with id A can only swap with another card of class A. When neither
                // class is paid, only the card flags need to match.
                if (oldVipCls.PaidFlag == "1" || newVipCls.PaidFlag == "1")
                {
                    if (oldVipCls.Id != newVipCls.Id)
                    {
                        objResult.Msg = "付费会员只能和本类别的卡进行换卡。";
                        return objResult;
                    }
                }
            }
            #endregion

            // The swap runs first, and then the introducer references are moved from the old
            // number to the new one.
            VipMBiz.Proxy.MakeChange(StrUtil.DelBracket(oldVipId.Trim()), StrUtil.DelBracket(newVipId), Sess.User.OperBranchId,Sess.User.ID);
            //推荐卡号更新
            VipMBiz.Proxy.updateIntroduceCard(StrUtil.DelBracket(oldVipId.Trim()), StrUtil.DelBracket(newVipId));
            Share.Log("卡状态变更", "会员卡" + oldVipId.Trim() + "换卡成功。");
            objResult.Msg = "会员卡" + oldVipId.Trim() + "换卡成功。";
            objResult.Status = 1;
            return objResult;
        }


        /// <summary>
        /// 退卡
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult ReturnCard(dynamic param)
        {
            ObjResult objResult = new ObjResult() { Status = 0, Msg = "" };
            string vipId = param.vipId;
            string returnPayAmt = param.returnPayAmt;
            string returnDeposit = param.returnDeposit;
            if (string.IsNullOrEmpty(vipId))
            {
                objResult.Msg = "请输入会员卡号";
                return objResult;
            }
            // The refund amount is required; the deposit refund may be left empty.
            if (string.IsNullOrEmpty(returnPayAmt))
            {
                objResult.Msg = "请输入退卡金额";
                return objResult;
            }
            vipId = StrUtil.DelBracket(vipId);
            VipM vipM = VipMBiz.Proxy.Load(vipId);          //获取会员信息

            #region 退卡冻结余额购买储值卡业务控制
            // ReturnCardFlag "1" blocks any return. Flag "2" allows only the deposit back, so a
            // positive balance refund is rejected.
            if (vipM.ReturnCardFlag == "1")
            {
                objResult.Msg = "此卡类别不能退卡。";
                return objResult;
            }
            if (vipM.ReturnCardFlag == "2" && BaseUtil.VarToFloat(returnPayAmt.Trim()) > 0)
            {
                objResult.Msg = "此卡类别只能退押金，不能退余额。";
                return objResult;
            }
            #endregion

            /********退卡时把赠送金额扣除****begin*******/
            double moneyTmp = vipM.Balance;        //获取会员余额
            // The refundable balance is the balance minus the present balance, floored at 0.
            // Balance 100 with present balance 30 gives 70; balance 20 with present balance 30
            // gives 0. If there is no present balance or the balance is not positive, the whole
            // balance is refundable.
            if (vipM.PresentBalance > 0 && moneyTmp > 0)
            {
                if (vipM.Balance <= vipM.PresentBalance)
                {
                    moneyTmp = 0;
                }
                else
                {
                    moneyTmp = vipM.Balance - vipM.PresentBalance;
                }
            }
            else
            {
                moneyTmp = vipM.Balance;
            }
            /********退卡时把赠送金额扣除****end*******/
            double money = BaseUtil.VarToFloat(moneyTmp);//会员卡余额
            double returnAmt = BaseUtil.VarToFloat(returnPayAmt.Trim());//退卡金额
            // With 70 refundable, a request for 80 is rejected.
            if (returnAmt > money)
            {
                objResult.Msg = "退卡金额超出卡内余额，请确认。";
                return objResult;
            }
            double deposit = BaseUtil.VarToFloat(vipM.Deposit); //会员卡押金
            double returnDepositAmt = BaseUtil.VarToFloat(returnDeposit); //退卡押金
            // The deposit refund is capped at the card's recorded deposit.
            if (returnDepositAmt > BaseUtil.VarToFloat(deposit))
            {
                objResult.Msg = "退卡押金超出卡的实际押金，请确认。";
                return objResult;
            }
            // Negative amounts are checked after the upper bounds. Either way, invalid input
            // returns before any change is made.
            if (returnAmt < 0)
            {
                objResult.Msg = "退卡金额不能小于0，请确认。";
                return objResult;
            }
            if (returnDepositAmt < 0)
            {
                objResult.Msg = "退卡押金不能小于0，请确认。";
                return objResult;
            }
            #region 存在挂账，不允许退卡
            DataTable vipCreditTable= VipCreditStatusBiz.Proxy.ListByVipId(vipId,Sess.User.ID);
            // Any credit row blocks the return, and a null table counts as no credit.
            if (vipCreditTable != null && vipCreditTable.Rows.Count > 0)
            {
                objResult.Msg = "会员存在挂账，不可以退卡";
                return objResult;
            }
            #endregion
            // MakeReturn receives the deposit refund, the refundable balance computed above and
            // the requested refund amount as separate values.
            VipMBiz.Proxy.MakeReturn(StrUtil.DelBracket(vipId), returnDepositAmt, money,
                              returnAmt, Sess.User.ID, Sess.User.OperBranchId);
            Share.Log("卡状态变更", "会员卡" + vipId.Trim() + "退卡成功。");

            objResult.Msg = "会员卡" + vipId.Trim() + "退卡成功。";
            // Success is reported only after MakeReturn and the log entry have run.
            objResult.Status = 1;
            return objResult;
        }
    }
}
