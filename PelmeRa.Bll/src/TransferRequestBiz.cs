/*
 * Approves transfer requests and stops approved ones. Approval stamps the sheet, sets its stage
 * and turns EffectFlag on. OrderStop checks that the sheet exists, is approved and is still
 * effective, and only then hands the stop to the StopTransferRequest procedure.
 */
using System;
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 调拨申请单 业务逻辑
    /// </summary>
    public partial class TransferRequestBiz : EntityBiz<TransferRequestBiz, TransferRequest>
    {
        /// <summary>
        /// 审核: 申请单无库存过账, 审核后即生效可被调出单引用
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<TransferRequest>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            TransferRequest sheet = Session.Load<TransferRequest>(sheetNo);
            sheet.EffectFlag = true;
            Session.Update(sheet);
        }

        /// <summary>
        /// 终止已审核的调拨申请; message 为空表示成功
        /// </summary>
        [Transaction]
        public virtual void OrderStop(string sheetNo, string userNo, string cancelReason, out string message)
        {
            // Each failed check below sets message and returns early, so the procedure runs only
            // for an existing, approved, still-effective sheet.
            TransferRequest sheet = Session.Find<TransferRequest>(sheetNo);
            if (sheet == null)
            {
                message = "终止的单据不存在！";
                return;
            }
            if (!sheet.ApproveFlag)
            {
                message = "终止的单据未审核，无需终止删除即可！";
                return;
            }
            if (!sheet.EffectFlag)
            {
                message = "终止的单据已是终止状态，无需终止！";
                return;
            }
            StopTransferRequest proc = new StopTransferRequest();
            proc.SheetId = sheetNo;
            proc.CancelOper = userNo;
            // The cancel time is passed to the procedure as text in yyyy-MM-dd HH:mm form,
            // accurate to the minute.
            proc.CancelDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            proc.CancelReason = cancelReason;
            Session.ExecProc(proc);
            // The outcome comes from the procedure's Message output, converted to a string, so the
            // procedure itself decides whether the stop succeeded.
            message = BaseUtil.VarToStr(proc.Message);
        }
    }
}
