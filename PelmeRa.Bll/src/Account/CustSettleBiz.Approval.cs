/*
 * The approval part of CustSettleBiz. It approves customer settlement sheets, using the same
 * red-reversal branch that inserts the red sheet and marks the original. It also checks whether a
 * voucher already appears in any settlement's details.
 */
using LanteTec.Bll;
using PelmeRa.Model.Account;

namespace PelmeRa.Bll.Account
{
    public partial class CustSettleBiz : EntityBiz<CustSettleBiz, CustSettle>
    {
        /// <summary>
        /// 审核；传入红冲单与原单时先保存红冲单、把原单标为已红冲(RedState "1")，审核的是红冲单
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, string userNo, CustSettle redSheet = null, CustSettle old = null)
        {
            string sheetId = sheetNo;
            // If only one of redSheet and old is set, no reversal happens and sheetNo is approved.
            if (redSheet != null && old != null)
            {
                sheetId = redSheet.Id;
                Session.Insert(redSheet);
                old.RedState = "1";
                old.RedSheetId = redSheet.Id;
                Session.Update(old);
            }
            Session.Approve<CustSettle>(sheetId, userNo);
            BizShare.SetMaxStage(this, sheetId);
            ApproveCustSettle proc = new ApproveCustSettle();
            proc.SheetId = sheetId;
            Session.ExecProc(proc);
        }

        /// <summary>
        /// 该单据是否已出现在客户结算单明细中
        /// </summary>
        public virtual bool IsExistsSettled(string voucherId)
        {
            // The search runs over CustSettleEntry by VoucherId. A match in any settlement counts
            // as settled.
            return Session.SearchKeyBy<CustSettleEntry>("VoucherId", voucherId) != null;
        }
    }
}
