/*
 * Approves a present receipt sheet in one transaction. When a reversing sheet is supplied, it is
 * handled first, before the approval and posting steps.
 */
using LanteTec.Bll;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 赠品入库单 业务逻辑
    /// </summary>
    public partial class PresentEntryBiz : EntityBiz<PresentEntryBiz, PresentEntry>
    {
        /// <summary>
        /// 审核; 给出红冲单与原单时, 先存红冲单并把原单标为已红冲, 再审核红冲单
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, string userNo, PresentEntry redSheet = null, PresentEntry old = null)
        {
            string sheetId = sheetNo;
            // A reversing sheet is used only when both redSheet and old are given; with either
            // missing, sheetNo is approved.
            if (redSheet != null && old != null)
            {
                sheetId = redSheet.Id;
                Session.Insert(redSheet);
                old.RedState = "1";
                old.RedSheetId = redSheet.Id;
                Session.Update(old);
            }
            // The order is fixed: set the approval flag, record the final stage, then run the
            // ApprovePresentEntry procedure on the same sheet id.
            Session.Approve<PresentEntry>(sheetId, userNo);
            BizShare.SetMaxStage(this, sheetId);
            ApprovePresentEntry proc = new ApprovePresentEntry();
            proc.SheetId = sheetId;
            Session.ExecProc(proc);
        }
    }
}
