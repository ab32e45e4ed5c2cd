/*
 * Fills a new supplier statement from a promotion margin sheet using its supplier, branch and
 * entry lines.
 */
using System.Linq;
using PelmeRa.Bll.Account;
using PelmeRa.Model;
using PelmeRa.Model.Promotion;

namespace PelmeRa.Bll.Promotion
{
    public partial class PromotionMarginBiz : EntityBiz<PromotionMarginBiz, PromotionMargin>
    {
        /// <summary>
        /// 由促销补差单填新的供应商对账单；补差明细以补差金额作价格
        /// </summary>
        public virtual void SetSupStatementBySheetId(SupStatement entity, string sheetId)
        {
            PromotionMargin sheet = Session.Load<PromotionMargin>(sheetId);
            // Each line passes ItemId, ActualQty and SubAmt twice, so the margin amount serves as
            // both price and amount.
            SupStatementFill.Fill(entity, sheetId, sheet.SupplierId, sheet.BranchId,
                Session.ListBy<PromotionMarginEntry>("SheetId", sheetId).Select(e => SupStatementFill.Entry(e.ItemId, e.ActualQty, e.SubAmt, e.SubAmt)));
        }
    }
}
