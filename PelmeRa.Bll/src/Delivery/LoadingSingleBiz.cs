/*
 * Approves a loading sheet in one transaction. It records the approver, then sets the stage, and
 * then loads the sheet and marks it effective.
 */
using LanteTec.Bll;
using PelmeRa.Model.Delivery;

namespace PelmeRa.Bll.Delivery
{
    /// <summary>
    /// 装车单 业务逻辑
    /// </summary>
    public partial class LoadingSingleBiz : EntityBiz<LoadingSingleBiz, LoadingSingle>
    {
        /// <summary>
        /// 审核装车单: 置审核标志与审批阶段, 装车单生效; voucherIds 为其装载的配送单(';'分隔),
        /// 引用检查在保存时已做
        /// </summary>
        [Transaction]
        public virtual void Approve(string voucherIds, string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<LoadingSingle>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            LoadingSingle sheet = Session.Load<LoadingSingle>(sheetNo);
            // The sheet becomes effective only after approval and stage have been recorded; a
            // failure in any step rolls back the others.
            sheet.EffectFlag = true;
            Session.Update(sheet);
        }
    }
}
