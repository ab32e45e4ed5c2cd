/*
 * Approves supplier advance payments in one transaction: the approval record, then the maximum
 * stage, then the ApproveSupAdvPayment procedure on the same sheet number.
 */
using LanteTec.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Account;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// 供应商预付款单 业务逻辑
    /// </summary>
    public partial class SupAdvPaymentBiz : EntityBiz<SupAdvPaymentBiz, SupAdvPayment>
    {
        /// <summary>
        /// 审核：写审核人与审核阶段，再由过程 ApproveSupAdvPayment 记账
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<SupAdvPayment>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveSupAdvPayment proc = new ApproveSupAdvPayment();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }
    }
}
