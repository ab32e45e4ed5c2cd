/*
 * Approves supply adjustment sheets and counts their prints. Approval first records the approval
 * by userNo with Session.Approve, then sets the stage through BizShare.SetMaxStage, and last runs
 * the ApproveSupplyAdjust procedure on the sheet number. AddPrintCount returns the int from
 * SupplyAdjustDao.
 */
using LanteTec.Bll;
using PelmeRa.Dal.Purchase;
using PelmeRa.Model.Purchase;

namespace PelmeRa.Bll.Purchase
{
    /// <summary>
    /// 供货调整单 业务逻辑
    /// </summary>
    public partial class SupplyAdjustBiz : EntityBiz<SupplyAdjustBiz, SupplyAdjust>
    {
        /// <summary>
        /// 审核: 置审核标志与审批阶段, 再执行审核过程
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<SupplyAdjust>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveSupplyAdjust proc = new ApproveSupplyAdjust();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 打印次数加一
        /// </summary>
        public virtual int AddPrintCount(string sheetId)
        {
            return Get<SupplyAdjustDao>().AddPrintCount(sheetId);
        }
    }
}
