/*
 * Approves internal transfer sheets. The sheet is stamped approved by the user and its approval
 * stage is set, and only then does ApproveTransferInternal run on the sheet id.
 */
using LanteTec.Bll;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 内部调拨单 业务逻辑
    /// </summary>
    public partial class TransferInternalBiz : EntityBiz<TransferInternalBiz, TransferInternal>
    {
        /// <summary>
        /// 审核: 置审核标志与审批阶段, 再执行审核过程
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<TransferInternal>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveTransferInternal proc = new ApproveTransferInternal();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }
    }
}
