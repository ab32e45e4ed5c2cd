/*
 * Approves cost adjustment sheets in one method marked [Transaction]. It marks the sheet approved
 * by the user, records its stage through BizShare.SetMaxStage, then runs the
 * ApproveReceivingCostAdjust procedure for the same id.
 */
using LanteTec.Bll;
using PelmeRa.Dal;
using ZalvoRa.Core;
using PelmeRa.Dal.Purchase;

namespace PelmeRa.Bll
{
    /// <summary>进价调整表的业务逻辑类。</summary>
    public class ReceivingCostAdjustBiz : EntityBiz<ReceivingCostAdjustBiz, PelmeRa.Model.ReceivingCostAdjust>
    {
        /// <summary>业务审核方法</summary>
        [Transaction]
        public virtual void Approve(string id, string user, PelmeRa.Model.ReceivingCostAdjust redSheet = null, PelmeRa.Model.ReceivingCostAdjust old = null)
        {
            Session.Approve<PelmeRa.Model.ReceivingCostAdjust>(id, user);
            BizShare.SetMaxStage(this, id);

            ApproveReceivingCostAdjust p = new ApproveReceivingCostAdjust();
            p.SheetId = id;
            Session.ExecProc(p);
        }
    }
}
