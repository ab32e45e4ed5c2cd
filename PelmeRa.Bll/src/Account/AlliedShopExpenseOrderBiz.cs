/*
 * Approves allied-shop expense orders and reports their approval state. Approve runs under the
 * Transaction attribute and writes the approval, then the stage, then calls the
 * ApproveAlliedShopExpenseOrder procedure. Allied_Approve reads the sheet back and turns its
 * ApproveFlag into a string flag.
 */
using LanteTec.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Account;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// 联营门店费用单 业务逻辑
    /// </summary>
    public partial class AlliedShopExpenseOrderBiz : EntityBiz<AlliedShopExpenseOrderBiz, AlliedShopExpenseOrder>
    {
        /// <summary>
        /// 审核：写审核人与审核阶段，再由过程 ApproveAlliedShopExpenseOrder 记账
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            // The approval record and the stage are written before the procedure runs.
            Session.Approve<AlliedShopExpenseOrder>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveAlliedShopExpenseOrder proc = new ApproveAlliedShopExpenseOrder();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 单据当前是否已审核："1" 已审核，"0" 未审核(或单据不存在)
        /// </summary>
        public virtual string Allied_Approve(string sheetNo)
        {
            AlliedShopExpenseOrder sheet = Session.Find<AlliedShopExpenseOrder>(sheetNo);
            // && is evaluated before ?:, so a missing sheet yields "0" instead of a null
            // dereference.
            return sheet != null && sheet.ApproveFlag ? "1" : "0";
        }
    }
}
