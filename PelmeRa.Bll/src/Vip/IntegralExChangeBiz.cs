/*
 * Approves integral exchange sheets under one transaction. The sheet is stamped with the approver
 * and stage first, and then ApproveIntegralExChange runs on the sheet id.
 */
using LanteTec.Bll;
using PelmeRa.Model.Vip;

namespace PelmeRa.Bll.Vip
{
    /// <summary>
    /// 积分兑换单 业务逻辑
    /// </summary>
    public partial class IntegralExChangeBiz : EntityBiz<IntegralExChangeBiz, IntegralExChange>
    {
        /// <summary>
        /// 审核：写审核人与审核阶段，再由过程扣积分、出礼品
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<IntegralExChange>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveIntegralExChange proc = new ApproveIntegralExChange();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }
    }
}
