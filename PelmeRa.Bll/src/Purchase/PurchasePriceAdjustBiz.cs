/*
 * Approves purchase price adjustment sheets in a fixed order: Session.Approve records the approval
 * by userNo, BizShare.SetMaxStage sets the stage, and only then does the
 * ApprovePurchasePriceAdjust procedure run for the same sheet number.
 */
using LanteTec.Bll;
using PelmeRa.Model.Purchase;

namespace PelmeRa.Bll.Purchase
{
    /// <summary>
    /// 进价调整单 业务逻辑
    /// </summary>
    public partial class PurchasePriceAdjustBiz : EntityBiz<PurchasePriceAdjustBiz, PurchasePriceAdjust>
    {
        /// <summary>
        /// 审核: 置审核标志与审批阶段, 再执行审核过程
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<PurchasePriceAdjust>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApprovePurchasePriceAdjust proc = new ApprovePurchasePriceAdjust();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }
    }
}
