/*
 * Business logic for points-reset plan sheets: issuing sheet numbers, approving, checking service
 * and plan state, and stopping an approved plan. Most members forward to IntegralResetPlanDao.
 * GetSheetNo runs a stored procedure through the session, and the two [Transaction] methods
 * combine session writes with DAO calls.
 */
using System;
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll {
    /// <summary>
    ///积分清零计划单数据操作类
    /// </summary>
    public class IntegralResetPlanBiz : EntityBiz<IntegralResetPlanBiz, IntegralResetPlan>
    {
        public virtual string GetSheetNo(string sheetType, string OperBranchId)
        {
            // Inputs are set on the procedure object before ExecProc, and SheetNo is read from the
            // same object afterwards, so the call must sit between them.
            PGetSheetNo key = new PGetSheetNo();
            key.SheetType = sheetType;
            key.OperBranchId = OperBranchId;
            Session.ExecProc(key);
            return key.SheetNo;
        }
        /// <summary>
        /// 审核清零计划
        /// </summary>
        /// <param name="sheetNo">单号</param>
        /// <param name="isApprove">是审核else反审核</param>
        /// <param name="userNo">用户编码</param>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            // Order matters inside the transaction: the sheet is approved through the session
            // first, then BizShare.SetMaxStage runs, then the DAO's IntegralApprove is called for
            // the same sheet number.
            Session.Approve<IntegralResetPlan>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            base.Get<IntegralResetPlanDao>().IntegralApprove(sheetNo);
        }

        public virtual object IntegralResetApproveBiz(string Id)
        {
            return base.Get<IntegralResetPlanDao>().IntegralResetApproveDao(Id);
        }

        /// <summary>
        /// 判断是否有有效的清零计划单
        /// </summary>
        /// <returns></returns>
        public virtual object IsExistsValidPlan()
        {
            return base.Get<IntegralResetPlanDao>().IsExistsValidPlan();
        }
        /// <summary>
        /// 判断是否开通积分清零服务
        /// </summary>
        /// <returns></returns>
        public virtual object IsOpenService()
        {
            return base.Get<IntegralResetPlanDao>().IsOpenServiceDao();
        }
        public virtual void IsOpenResetRemind()
        {
            base.Get<IntegralResetPlanDao>().IsOpenResetRemindDao();
        }
        public virtual void IsOpenIntegralReset()
        {
            base.Get<IntegralResetPlanDao>().IsOpenIntegralResetDao();
        }
        /// <summary>
        /// 根据主键终止积分清零计划
        /// </summary>
        [Transaction]
        public virtual void IntegralResetPlanStop(string sheetNo, string userNo, string CancelReason, out string Message)
        {
            // The checks run in order and the first that fails sets Message and returns without
            // writing: sheet missing, not approved, already stopped (EffectFlag false), then a
            // reset date already in the past.
            IntegralResetPlan m = Session.Load<IntegralResetPlan>(sheetNo);
            if (m == null)
            {
                Message = "单据不存在！";
                return;
            }
            if (!m.ApproveFlag)
            {
                Message = "单据未审核，无需终止删除即可！";
                return;
            }
            if (!m.EffectFlag)
            {
                Message = "单据已是终止状态，无需终止！";
                return;
            }
            if (m.EffectFlag && m.ResetDate < DateTime.Now)
            {
                Message = "单据已执行清零计划，无需终止！";
                return;
            }

            // On success the plan is marked stopped with the current time and operator, Message
            // becomes empty, and only then is the DAO's StopIntegralPlanDao called.
            m.EffectFlag = false;
            m.CancelDate = DateTime.Now;
            m.CancelOper = userNo;
            // The length is measured on BaseUtil.VarToStr(CancelReason); a 25-character reason
            // keeps its first 20 characters, while one of 20 or fewer is stored as given.
            m.CancelReason = BaseUtil.VarToStr(CancelReason).Length > 20 ? CancelReason.Substring(0, 20) : CancelReason;
            Session.Update(m);
            Message = "";
            base.Get<IntegralResetPlanDao>().StopIntegralPlanDao();
        }
    }
}
