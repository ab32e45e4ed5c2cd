/*
 * Approves a supplier return sheet in one transaction, optionally through a red reversal, then
 * sets the approval stage and runs ApproveReturning on whichever sheet was approved.
 */
using LanteTec.Bll;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    public partial class ReturningBiz
    {
        /// <summary>
        /// 审核退货单; 给出红冲单与原单时, 先存红冲单并把原单标为已红冲, 再审核红冲单
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, string userNo, Returning redSheet = null, Returning old = null)
        {
            string sheetId = sheetNo;
            // Reversal needs both sheets; if only one is given, sheetNo is approved as is.
            if (redSheet != null && old != null)
            {
                sheetId = redSheet.Id;
                Session.Insert(redSheet);
                old.RedState = "1";
                old.RedSheetId = redSheet.Id;
                Session.Update(old);
            }
            Session.Approve<Returning>(sheetId, userNo);
            BizShare.SetMaxStage(this, sheetId);
            ApproveReturning proc = new ApproveReturning();
            proc.SheetId = sheetId;
            Session.ExecProc(proc);
        }
    }
}
