/*
 * Approves brief stocktaking sheets in one transaction: it marks the sheet approved, records its
 * highest approval stage through BizShare.SetMaxStage, then executes the posting procedure for the
 * same sheet id.
 */
using LanteTec.Bll;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 简易盘点 业务逻辑
    /// </summary>
    public partial class BriefStocktakingBiz : EntityBiz<BriefStocktakingBiz, BriefStocktaking>
    {
        /// <summary>
        /// 审核: 置审核标志与审批阶段, 再由 ApproveBriefStockingBatch 过账
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<BriefStocktaking>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveBriefStockingBatch proc = new ApproveBriefStockingBatch();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }
    }
}
