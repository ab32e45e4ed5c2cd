/*
 * Fills a new supplier statement from a purchase return sheet, using the sheet's supplier and
 * branch and one line per entry built from its item, actual quantity, actual price and subtotal.
 */
using System.Linq;
using PelmeRa.Bll.Account;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    public partial class ReturningBiz
    {
        /// <summary>
        /// 由采购退货单填新的供应商对账单(抬头与明细)
        /// </summary>
        public virtual void SetSupStatementBySheetId(SupStatement entity, string sheetId)
        {
            Returning sheet = Session.Load<Returning>(sheetId);
            SupStatementFill.Fill(entity, sheetId, sheet.SupplierId, sheet.BranchId,
                Session.ListBy<ReturningEntry>("SheetId", sheetId).Select(e => SupStatementFill.Entry(e.ItemId, e.ActualQty, e.ActualPrice, e.SubAmt)));
        }
    }
}
