/*
 * Approves transfer-difference sheets and increments their print count. Approval marks the sheet
 * approved by the user, updates its approval stage, and then runs the ApproveTransferDiff
 * procedure on the sheet id.
 */
using LanteTec.Bll;
using PelmeRa.Dal.Delivery;
using PelmeRa.Model.Delivery;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 调拨差异单 业务逻辑
    /// </summary>
    public partial class TransferDiffBiz : EntityBiz<TransferDiffBiz, TransferDiff>
    {
        /// <summary>
        /// 审核: 置审核标志与审批阶段, 再执行审核过程
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<TransferDiff>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveTransferDiff proc = new ApproveTransferDiff();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 打印次数加一
        /// </summary>
        public virtual int AddPrintCount(string sheetId)
        {
            // The table name "TransferDiff" tells the shared DeliverySheetDao which sheet table to
            // update.
            return Get<DeliverySheetDao>().AddPrintCount("TransferDiff", sheetId);
        }
    }
}
