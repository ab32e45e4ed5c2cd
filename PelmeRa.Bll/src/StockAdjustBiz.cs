/*
 * Approves stock adjustment sheets in one transaction. When both the red sheet and the original
 * are given, the red sheet is inserted and the original gets RedState "1" and RedSheetId. The red
 * sheet's Id then replaces sheetNo for approval, stage setting and ApproveStockAdjust.
 */
using LanteTec.Bll;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 库存调整单 业务逻辑
    /// </summary>
    public partial class StockAdjustBiz : EntityBiz<StockAdjustBiz, StockAdjust>
    {
        /// <summary>
        /// 审核; 给出红冲单与原单时, 先存红冲单并把原单标为已红冲, 再审核红冲单
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, string userNo, StockAdjust redSheet = null, StockAdjust old = null)
        {
            string sheetId = sheetNo;
            // Either sheet given alone is ignored.
            if (redSheet != null && old != null)
            {
                sheetId = redSheet.Id;
                Session.Insert(redSheet);
                old.RedState = "1";
                old.RedSheetId = redSheet.Id;
                Session.Update(old);
            }
            Session.Approve<StockAdjust>(sheetId, userNo);
            BizShare.SetMaxStage(this, sheetId);
            ApproveStockAdjust proc = new ApproveStockAdjust();
            proc.SheetId = sheetId;
            Session.ExecProc(proc);
        }
    }
}
