/*
 * Approves sales return sheets in one transaction, with an optional red reversal. The red sheet is
 * inserted, and the original gets RedState "1" and a link to it. The red sheet, not sheetNo, then
 * goes through approval, stage setting and ApproveSalesReturning.
 */
using LanteTec.Bll;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 销售退货单 业务逻辑
    /// </summary>
    public partial class SalesReturningBiz : EntityBiz<SalesReturningBiz, SalesReturning>
    {
        /// <summary>
        /// 审核; 给出红冲单与原单时, 先存红冲单并把原单标为已红冲, 再审核红冲单
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, string userNo, SalesReturning redSheet = null, SalesReturning old = null)
        {
            string sheetId = sheetNo;
            // If only one of the two sheets is given, no reversal happens.
            if (redSheet != null && old != null)
            {
                sheetId = redSheet.Id;
                Session.Insert(redSheet);
                old.RedState = "1";
                old.RedSheetId = redSheet.Id;
                Session.Update(old);
            }
            Session.Approve<SalesReturning>(sheetId, userNo);
            BizShare.SetMaxStage(this, sheetId);
            ApproveSalesReturning proc = new ApproveSalesReturning();
            proc.SheetId = sheetId;
            Session.ExecProc(proc);
        }
    }
}
