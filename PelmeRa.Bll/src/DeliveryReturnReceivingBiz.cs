/*
 * Approves delivery return receiving sheets in one transaction: it records the approver, sets the
 * stage, and runs ApproveDeliveryReturnReceiving. It also reads the returned quantity of an item
 * on the source return sheet.
 */
using LanteTec.Bll;
using PelmeRa.Dal.Delivery;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 配退验收单 业务逻辑
    /// </summary>
    public partial class DeliveryReturnReceivingBiz : EntityBiz<DeliveryReturnReceivingBiz, DeliveryReturnReceiving>
    {
        /// <summary>
        /// 审核: 置审核标志与审批阶段, 再执行审核过程
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<DeliveryReturnReceiving>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveDeliveryReturnReceiving proc = new ApproveDeliveryReturnReceiving();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 来源配退单上商品的退货数量
        /// </summary>
        public virtual double getOrderQty(string voucherId, string itemId)
        {
            // Sums the DeliveryReturningEntry rows that match this voucher and item. Several lines
            // of the same item add together.
            return Get<DeliverySheetDao>().SumEntryQty("DeliveryReturningEntry", voucherId, itemId);
        }
    }
}
