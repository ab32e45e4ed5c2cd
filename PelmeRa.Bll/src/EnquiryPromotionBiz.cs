/*
 * Approves enquiry promotions and stops them again. Approval records the approver, sets the stage,
 * then loads the sheet and marks it effective. Stopping is left to the StopEnquiryPromotion
 * procedure, whose message is handed back, empty meaning success.
 */
using System;
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 要货促销单 业务逻辑
    /// </summary>
    public partial class EnquiryPromotionBiz : EntityBiz<EnquiryPromotionBiz, EnquiryPromotion>
    {
        /// <summary>
        /// 审核: 审核后促销生效
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<EnquiryPromotion>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            EnquiryPromotion sheet = Session.Load<EnquiryPromotion>(sheetNo);
            sheet.EffectFlag = true;
            Session.Update(sheet);
        }

        /// <summary>
        /// 终止生效中的要货促销; message 为空表示成功
        /// </summary>
        [Transaction]
        public virtual void OrderStop(string sheetNo, string userNo, string cancelReason, ref string message)
        {
            StopEnquiryPromotion proc = new StopEnquiryPromotion();
            proc.SheetId = sheetNo;
            proc.CancelOper = userNo;
            // The cancel date is sent as text in year-month-day hour:minute form, with seconds
            // dropped.
            proc.CancelDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            proc.CancelReason = cancelReason;
            Session.ExecProc(proc);
            // The result text comes from the procedure's output after it has run.
            message = BaseUtil.VarToStr(proc.Message);
        }
    }
}
