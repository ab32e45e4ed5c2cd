/*
 * Approves delivery receiving sheets in one transaction: it records the approver, sets the stage,
 * and runs ApproveDeliveryReceiving. It also reads the delivered quantity of an item on the source
 * delivery sheet.
 */
using LanteTec.Bll;
using PelmeRa.Dal.Delivery;
using PelmeRa.Model;

namespace PelmeRa.Bll.DictTable
{
    /// <summary>
    /// 配送验收单 业务逻辑
    /// </summary>
    public partial class DeliveryReceivingBiz : EntityBiz<DeliveryReceivingBiz, DeliveryReceiving>
    {
        /// <summary>
        /// 审核: 置审核标志与审批阶段, 再执行审核过程
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<DeliveryReceiving>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveDeliveryReceiving proc = new ApproveDeliveryReceiving();
            proc.SheetId = sheetNo;
            // The procedure runs after approval and stage are set, so all three commit or roll
            // back together.
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 来源配送单上商品的实配数量
        /// </summary>
        public virtual double getOrderQty(string voucherId, string itemId)
        {
            // The quantity comes from DeliveryReceivingDao, keyed by source voucher and item.
            return Get<DeliveryReceivingDao>().getOrderQty(voucherId, itemId);
        }
    }
}
