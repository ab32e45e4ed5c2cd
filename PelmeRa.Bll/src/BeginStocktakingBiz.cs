/*
 * Approves an opening stocktake sheet and runs the opening-stock posting procedure. Any message
 * the procedure returns becomes a BizException.
 */
using LanteTec.Bll;
using ZalvoRa.Core;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 期初盘点 业务逻辑
    /// </summary>
    public partial class BeginStocktakingBiz : EntityBiz<BeginStocktakingBiz, BeginStocktaking>
    {
        /// <summary>
        /// 审核: 置审核标志与审批阶段, 再由期初过账; 过程返回的消息即失败原因, 整单回滚
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<BeginStocktaking>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveBeginStockingBatch proc = new ApproveBeginStockingBatch();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
            // A message of only whitespace counts as success, because the text is trimmed before
            // the emptiness check. Any other text aborts the approval.
            if (!string.IsNullOrEmpty(BaseUtil.VarToStr(proc.ReturnMsg).Trim()))
            {
                throw new BizException(proc.ReturnMsg);
            }
        }
    }
}
