/*
 * Approves customer advance receipts in one transaction: the approval record first, then the
 * maximum stage, then the ApproveCustAdvReceipt procedure on the same sheet number.
 */
using LanteTec.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Account;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// 客户预收款单 业务逻辑
    /// </summary>
    public partial class CustAdvReceiptBiz : EntityBiz<CustAdvReceiptBiz, CustAdvReceipt>
    {
        /// <summary>
        /// 审核：写审核人与审核阶段，再由过程 ApproveCustAdvReceipt 记账
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<CustAdvReceipt>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            // The procedure runs last and receives only the sheet number.
            ApproveCustAdvReceipt proc = new ApproveCustAdvReceipt();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }
    }
}
