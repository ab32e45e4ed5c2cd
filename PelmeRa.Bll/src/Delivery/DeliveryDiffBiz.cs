/*
 * Approves a delivery difference sheet in one transaction. It records the approving user, then
 * sets the approval stage, and last runs the ApproveDeliveryDiff procedure on the same sheet.
 */
using LanteTec.Bll;
using PelmeRa.Model.Delivery;

namespace PelmeRa.Bll.Delivery
{
    /// <summary>
    /// 配送差异单 业务逻辑
    /// </summary>
    public partial class DeliveryDiffBiz : EntityBiz<DeliveryDiffBiz, DeliveryDiff>
    {
        /// <summary>
        /// 审核: 置审核标志与审批阶段, 再执行审核过程
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<DeliveryDiff>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveDeliveryDiff proc = new ApproveDeliveryDiff();
            proc.SheetId = sheetNo;
            // The procedure runs after the approval flag and stage are set, inside the same
            // transaction.
            Session.ExecProc(proc);
        }
    }
}
