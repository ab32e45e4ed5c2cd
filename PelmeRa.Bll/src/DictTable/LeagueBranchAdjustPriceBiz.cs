/*
 * Approves a franchise-store price adjustment in one transaction and then writes each line's price
 * into the store's item prices. A line's item gets its price row updated if one exists for the
 * sheet's branch, and inserted otherwise. Every line is written, so the last line for an item sets
 * its final price.
 */
using System.Linq;
using LanteTec.Bll;
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll.DictTable
{
    /// <summary>
    /// 加盟店调价单 业务逻辑
    /// </summary>
    public partial class LeagueBranchAdjustPriceBiz : EntityBiz<LeagueBranchAdjustPriceBiz, LeagueBranchAdjustPrice>
    {
        /// <summary>
        /// 审核: 置审核标志与审批阶段, 再把各行价格写入加盟店商品价格(有则改, 无则增)
        /// </summary>
        [Transaction]
        public virtual void Approve(string sheetNo, bool isApprove, string userNo)
        {
            Session.Approve<LeagueBranchAdjustPrice>(sheetNo, userNo);
            BizShare.SetMaxStage(this, sheetNo);
            LeagueBranchAdjustPrice sheet = Session.Load<LeagueBranchAdjustPrice>(sheetNo);
            foreach (LeagueBranchAdjustPriceEntry entry in sheet.Details)
            {
                // The preferential price is passed to the DAO as text.
                string price = entry.PreferentialPrice.ToString();
                // Existence is keyed on the sheet's branch plus the line's item. For example,
                // branch B1 with item I9 already priced goes to update; any other pair is
                // inserted.
                if (Session.ListBy<LeagueBranchItemPrice>("BranchId;ItemId", sheet.BranchId, entry.ItemId).Any())
                {
                    Get<LeagueBranchItemPriceDao>().UpdatePrice(sheet.BranchId, entry.ItemId, entry.PriceFlag, entry.Discount, price);
                }
                else
                {
                    Get<LeagueBranchItemPriceDao>().InsertPrice(sheet.BranchId, entry.ItemId, entry.PriceFlag, entry.Discount, price);
                }
            }
        }
    }
}
