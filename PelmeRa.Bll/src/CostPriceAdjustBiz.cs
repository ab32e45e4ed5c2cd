/*
 * Approves cost-price adjustment sheets in one transaction: it marks the sheet approved, records
 * its highest stage through BizShare.SetMaxStage, then executes ApproveCostPriceAdjust for that
 * sheet id.
 */
using LanteTec.Bll;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 成本价调整单 业务逻辑
    /// </summary>
    public partial class CostPriceAdjustBiz : EntityBiz<CostPriceAdjustBiz, CostPriceAdjust>
    {
        /// <summary>
        /// 审核: 置审核标志与审批阶段, 再由 ApproveCostPriceAdjust 过账
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<CostPriceAdjust>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveCostPriceAdjust proc = new ApproveCostPriceAdjust();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }
    }
}
