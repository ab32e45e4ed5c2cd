/*
 * Approval and termination of delivery return request sheets. Approve marks the sheet effective
 * after approval. OrderStop checks a sheet's state before running the stop procedure and reports
 * the outcome through its Message output.
 */
using System;
using PelmeRa.Model;

using ZalvoRa.Core;
using LanteTec.Dal;
using LanteTec.Bll;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 配送申请单Biz类
    /// </summary>	
    public class DeliveryReturnRequestBiz : EntityBiz<DeliveryReturnRequestBiz, DeliveryReturnRequest>
    {
        [Transaction]
        public virtual void Approve(String sheetNo, bool isApprove, String userNo)
        {
            Session.Approve<DeliveryReturnRequest>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);

            // The sheet is loaded again after Session.Approve and SetMaxStage, then flagged
            // effective and saved.
            DeliveryReturnRequest dn = Session.Load<DeliveryReturnRequest>(sheetNo);
            dn.EffectFlag = true;
            Session.Update(dn);
        }

        [Transaction]
        public virtual void OrderStop(String sheetNo, String userNo, String CancelReason, out String Message)
        {
            DeliveryReturnRequest d = Session.Load<DeliveryReturnRequest>(sheetNo);
            if (d == null)
            {
                Message = "终止的单据不存在！";
                return;
            }

            if (d.ApproveFlag == false)
            {
                Message = "终止的单据未审核，无需终止删除即可！";
                return;
            }

            if (d.EffectFlag == false)
            {
                Message = "终止的单据已是终止状态，无需终止！";
                return;
            }
            // The checks run in order and stop at the first failure: the sheet must exist, must be
            // approved and must still be effective, and no delivery return sheet may reference it
            // through VoucherId. Embedded quotes in sheetNo are doubled in the filter.
            EntityParams Param = new EntityParams();
            Param.SqlFilter = " a.VoucherId ='" + (sheetNo ?? string.Empty).Replace("'", "''") + "'";
            if (DeliveryReturningBiz.Proxy.ListByParams(Param).Count > 0)
            {
                Message = "终止的单据被配退单引用，不可以被终止！";
                return;
            }
            StopDeliveryRequest proc = new StopDeliveryRequest();
            proc.SheetId = sheetNo;
            proc.CancelOper = userNo;

            proc.CancelDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            proc.CancelReason = CancelReason;
            Session.ExecProc (proc);
            // On success the message is whatever the stop procedure returns.
            Message = proc.Message;
        }
    }
}
