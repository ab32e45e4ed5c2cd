/*
 * Approves batch stocktaking sheets in one transaction and checks whether batch stock suffices.
 * Posting is handed to a stored-procedure object and the stock check to BatchStocktakingDao.
 */
using LanteTec.Bll;
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 批次盘点 业务逻辑
    /// </summary>
    public partial class BatchStocktakingBiz : EntityBiz<BatchStocktakingBiz, BatchStocktaking>
    {
        /// <summary>
        /// 审核: 置审核标志与审批阶段, 再由 ApproveBatchStockingBatch 过账
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            // The sheet is flagged approved and its stage updated before the posting procedure
            // runs, all inside the transaction, so a failing procedure call also undoes the
            // approval.
            Session.Approve<BatchStocktaking>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveBatchStockingBatch proc = new ApproveBatchStockingBatch();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 批次库存是否不足以出 actualQty
        /// </summary>
        public virtual bool CheckBatchStock(string batchId, string branchId, string itemId, double actualQty)
        {
            return Get<BatchStocktakingDao>().CheckBatchStock(batchId, branchId, itemId, actualQty);
        }
    }
}
