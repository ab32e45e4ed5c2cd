/*
 * Approves allied-shop advance receipts in one transaction: the approval is written first, then
 * the maximum stage is set, and then the ApproveAlliedShopAdvReceipt procedure runs for the same
 * sheet number.
 */
using LanteTec.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Account;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// 联营门店预收款单 业务逻辑
    /// </summary>
    public partial class AlliedShopAdvReceiptBiz : EntityBiz<AlliedShopAdvReceiptBiz, AlliedShopAdvReceipt>
    {
        /// <summary>
        /// 审核：写审核人与审核阶段，再由过程 ApproveAlliedShopAdvReceipt 记账
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<AlliedShopAdvReceipt>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            // The procedure runs last and receives only the sheet number.
            ApproveAlliedShopAdvReceipt proc = new ApproveAlliedShopAdvReceipt();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }
    }
}
