/*
 * Handles transfer-out sheets: approving them, optionally through a red-reversal sheet; checking
 * whether a transfer-in already references one; and reading an item's requested quantity on the
 * source transfer request.
 */
using LanteTec.Bll;
using PelmeRa.Dal.Delivery;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 调出单 业务逻辑
    /// </summary>
    public partial class TransferOutBiz : EntityBiz<TransferOutBiz, TransferOut>
    {
        /// <summary>
        /// 审核; 给出红冲单与原单时, 先存红冲单并把原单标为已红冲, 再审核红冲单
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, string userNo, TransferOut redSheet = null, TransferOut old = null)
        {
            string sheetId = sheetNo;
            // Both the red sheet and the original must be given. With only one of them, the plain
            // sheetNo is approved and neither is saved.
            if (redSheet != null && old != null)
            {
                sheetId = redSheet.Id;
                Session.Insert(redSheet);
                old.RedState = "1";
                old.RedSheetId = redSheet.Id;
                Session.Update(old);
            }
            // From here on, sheetId is the red sheet's id when reversing, so approval, stage and
            // procedure all act on the red sheet rather than on sheetNo.
            Session.Approve<TransferOut>(sheetId, userNo);
            BizShare.SetMaxStage(this, sheetId);
            ApproveTransferOut proc = new ApproveTransferOut();
            proc.SheetId = sheetId;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 是否已有调入单引用此调出单
        /// </summary>
        public virtual bool IsQuoted(string sheetId)
        {
            return Get<DeliverySheetDao>().IsVoucherUsed("TransferIn", sheetId);
        }

        /// <summary>
        /// 来源调拨申请单上商品的申请数量
        /// </summary>
        public virtual double getOrderQty(string voucherId, string itemId)
        {
            return Get<DeliverySheetDao>().SumEntryQty("TransferRequestEntry", voucherId, itemId);
        }
    }
}
