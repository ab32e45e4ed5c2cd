/*
 * Fills a new supplier statement from one receiving note. The note supplies the supplier and
 * branch, and each of its entries becomes a statement line built from item, actual quantity,
 * actual price and subtotal.
 */
using System.Linq;
using PelmeRa.Bll.Account;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    public partial class ReceivingNoteBiz
    {
        /// <summary>
        /// 由验收单填新的供应商对账单(抬头与明细)
        /// </summary>
        public virtual void SetSupStatementBySheetId(SupStatement entity, string sheetId)
        {
            ReceivingNote note = Session.Load<ReceivingNote>(sheetId);
            SupStatementFill.Fill(entity, sheetId, note.SupplierId, note.BranchId,
                Session.ListBy<ReceivingNoteEntry>("SheetId", sheetId).Select(e => SupStatementFill.Entry(e.ItemId, e.ActualQty, e.ActualPrice, e.SubAmt)));
        }
    }
}
