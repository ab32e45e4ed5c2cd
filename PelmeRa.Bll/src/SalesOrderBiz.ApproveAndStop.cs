/*
 * Approves and stops sales orders, each in one transaction, by setting values through the session
 * and running a stored procedure object.
 */
using System;
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    public partial class SalesOrderBiz
    {
        /// <summary>
        /// 审核销售订单
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            // isApprove is not read; the approval flag and stage are always set before
            // ApproveSalesOrder runs.
            Session.Approve<SalesOrder>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveSalesOrder proc = new ApproveSalesOrder();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 终止已审核的销售订单; message 为空表示成功
        /// </summary>
        [Transaction]
        public virtual void OrderStop(string sheetNo, string userNo, string cancelReason, out string message)
        {
            StopSalesOrder proc = new StopSalesOrder();
            proc.SheetId = sheetNo;
            proc.CancelOper = userNo;
            // The cancel time is the local clock formatted to the minute as yyyy-MM-dd HH:mm.
            proc.CancelDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            proc.CancelReason = cancelReason;
            Session.ExecProc(proc);
            // The procedure's message is copied out through VarToStr; an empty message means the
            // stop succeeded.
            message = BaseUtil.VarToStr(proc.Message);
        }
    }
}
