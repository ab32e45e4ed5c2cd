/*
 * Approves allied-shop settlement sheets, with an optional red reversal (红冲). When both a red
 * sheet and the original are passed, the red sheet is inserted and the original is linked to it
 * before approval. From that point every step uses the red sheet's Id instead of sheetNo.
 */
using LanteTec.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Account;
using ZalvoRa.Core;

namespace PelmeRa.Bll.Account
{
    /// <summary>
    /// 联营门店结算单 业务逻辑
    /// </summary>
    public partial class AlliedShopSettleBiz : EntityBiz<AlliedShopSettleBiz, AlliedShopSettle>
    {
        /// <summary>
        /// 审核；传入红冲单与原单时先保存红冲单、把原单标为已红冲(RedState "1")，审核的是红冲单
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, string userNo, AlliedShopSettle redSheet = null, AlliedShopSettle old = null)
        {
            string sheetId = sheetNo;
            // Both objects must be non-null. If only one is passed, no reversal happens and
            // sheetNo is approved as given.
            if (redSheet != null && old != null)
            {
                sheetId = redSheet.Id;
                Session.Insert(redSheet);
                old.RedState = "1";
                old.RedSheetId = redSheet.Id;
                Session.Update(old);
            }
            // sheetId is either sheetNo or, in the reversal case, redSheet.Id. The approval, the
            // stage and the procedure all use it.
            Session.Approve<AlliedShopSettle>(sheetId, userNo);
            BizShare.SetMaxStage(this, sheetId);
            ApproveAlliedShopSettle proc = new ApproveAlliedShopSettle();
            proc.SheetId = sheetId;
            Session.ExecProc(proc);
        }
    }
}
