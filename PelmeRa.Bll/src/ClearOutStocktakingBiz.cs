/*
 * Approves clear-out stocktaking sheets in one transaction: it marks the sheet approved, records
 * its highest stage through BizShare.SetMaxStage, then runs ApproveClearOutStocktaking for the
 * same sheet id.
 */
using LanteTec.Bll;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 清库盘点 业务逻辑
    /// </summary>
    public partial class ClearOutStocktakingBiz : EntityBiz<ClearOutStocktakingBiz, ClearOutStocktaking>
    {
        /// <summary>
        /// 审核: 置审核标志与审批阶段, 再由 ApproveClearOutStocktaking 过账
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<ClearOutStocktaking>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveClearOutStocktaking proc = new ApproveClearOutStocktaking();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }
    }
}
