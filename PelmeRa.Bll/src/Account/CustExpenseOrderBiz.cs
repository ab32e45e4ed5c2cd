/*
 * Approves customer expense orders and reports whether one is approved. Approve follows the
 * red-reversal pattern. When both redSheet and old are given, the red sheet is inserted, the
 * original is marked RedState "1" and pointed at the red sheet, and approval then applies to the
 * red sheet. Otherwise sheetNo is approved directly.
 */
using LanteTec.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Account;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// 客户费用单 业务逻辑
    /// </summary>
    public partial class CustExpenseOrderBiz : EntityBiz<CustExpenseOrderBiz, CustExpenseOrder>
    {
        /// <summary>
        /// 审核；传入红冲单与原单时先保存红冲单、把原单标为已红冲(RedState "1")，审核的是红冲单
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo, CustExpenseOrder redSheet = null, CustExpenseOrder old = null)
        {
            string sheetId = sheetNo;
            if (redSheet != null && old != null)
            {
                sheetId = redSheet.Id;
                Session.Insert(redSheet);
                old.RedState = "1";
                old.RedSheetId = redSheet.Id;
                Session.Update(old);
            }
            // The approval, the stage and the procedure all use sheetId, which is the red sheet's
            // Id when reversing.
            Session.Approve<CustExpenseOrder>(sheetId, userNo);
            BizShare.SetMaxStage(this, sheetId);
            ApproveCustExpenseOrder proc = new ApproveCustExpenseOrder();
            proc.SheetId = sheetId;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 单据当前是否已审核："1" 已审核，"0" 未审核(或单据不存在)
        /// </summary>
        public virtual string Cus_Approve(string sheetNo)
        {
            CustExpenseOrder sheet = Session.Find<CustExpenseOrder>(sheetNo);
            // A missing sheet gives "0", the same as an unapproved one.
            return sheet != null && sheet.ApproveFlag ? "1" : "0";
        }
    }
}
