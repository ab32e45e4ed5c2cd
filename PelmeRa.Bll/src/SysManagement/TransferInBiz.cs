/*
 * Approves incoming transfer sheets and reads the dispatched quantity of an item from the source
 * transfer-out sheet. Approval flags the sheet, sets its stage, then runs the ApproveTransferIn
 * procedure.
 */
using LanteTec.Bll;
using PelmeRa.Dal.Delivery;
using PelmeRa.Model;

namespace PelmeRa.Bll.SysManagement
{
    /// <summary>
    /// 调入单 业务逻辑
    /// </summary>
    public partial class TransferInBiz : EntityBiz<TransferInBiz, TransferIn>
    {
        /// <summary>
        /// 审核: 置审核标志与审批阶段, 再执行审核过程
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            // The approval flag and stage are set before the procedure runs, all under the
            // method's [Transaction] attribute.
            Session.Approve<TransferIn>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveTransferIn proc = new ApproveTransferIn();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 来源调出单上商品的调出数量
        /// </summary>
        public virtual double getOrderQty(string voucherId, string itemId)
        {
            // Sums TransferOutEntry quantities for the given voucher and item.
            return Get<DeliverySheetDao>().SumEntryQty("TransferOutEntry", voucherId, itemId);
        }
    }
}
