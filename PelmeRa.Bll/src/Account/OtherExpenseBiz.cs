/*
 * Approves other-expense sheets in one transaction: the approval first, then the maximum stage,
 * then the ApproveOtherExpense procedure. Sup_Approve reports the approval state as "1" or "0".
 */
using LanteTec.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Account;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// 其他费用单 业务逻辑
    /// </summary>
    public partial class OtherExpenseBiz : EntityBiz<OtherExpenseBiz, OtherExpense>
    {
        /// <summary>
        /// 审核：写审核人与审核阶段，再由过程 ApproveOtherExpense 记账
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<OtherExpense>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveOtherExpense proc = new ApproveOtherExpense();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 单据当前是否已审核："1" 已审核，"0" 未审核(或单据不存在)
        /// </summary>
        public virtual string Sup_Approve(string sheetNo)
        {
            OtherExpense sheet = Session.Find<OtherExpense>(sheetNo);
            // Reads the OtherExpense sheet. A missing sheet gives "0", the same as an unapproved
            // one.
            return sheet != null && sheet.ApproveFlag ? "1" : "0";
        }
    }
}
