/*
 * Approves combine/split sheets in one transaction: it flags the sheet approved, sets its highest
 * stage through BizShare.SetMaxStage, then runs ApproveCombineSplit on the same sheet id.
 */
using LanteTec.Bll;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 组合拆分单 业务逻辑
    /// </summary>
    public partial class CombineSplitBiz : EntityBiz<CombineSplitBiz, CombineSplit>
    {
        /// <summary>
        /// 审核: 置审核标志与审批阶段, 再由 ApproveCombineSplit 过账
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<CombineSplit>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveCombineSplit proc = new ApproveCombineSplit();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }
    }
}
