/*
 * Approves supplier expense orders, reports their approval state as "1" or "0", and checks an
 * expense item code. Approve writes the approval and the stage before running the
 * ApproveSupExpenseOrder procedure.
 */
using LanteTec.Bll;
using PelmeRa.Model.Account;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// 供应商费用单 业务逻辑
    /// </summary>
    public partial class SupExpenseOrderBiz : EntityBiz<SupExpenseOrderBiz, SupExpenseOrder>
    {
        /// <summary>
        /// 审核：写审核人与审核阶段，再由过程 ApproveSupExpenseOrder 记账
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<SupExpenseOrder>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            ApproveSupExpenseOrder proc = new ApproveSupExpenseOrder();
            proc.SheetId = sheetNo;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 单据当前是否已审核："1" 已审核，"0" 未审核(或单据不存在)
        /// </summary>
        public virtual string Sup_Approve(string sheetNo)
        {
            SupExpenseOrder sheet = Session.Find<SupExpenseOrder>(sheetNo);
            // A missing sheet gives "0", the same as an unapproved one.
            return sheet != null && sheet.ApproveFlag ? "1" : "0";
        }

        /// <summary>
        /// 费用项目存在时返回其编码，否则返回空串
        /// </summary>
        public virtual string getIdBy_Expence(string expenseId)
        {
            // SearchKeyBy looks for the Expense whose Id equals the code. The key it returns goes
            // through VarToStr to produce the string result.
            return BaseUtil.VarToStr(Session.SearchKeyBy<Expense>("Id", BaseUtil.VarToStr(expenseId)));
        }
    }
}
