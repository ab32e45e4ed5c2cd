/*
 * Item checks for stocktaking batches: whether an item has a stock target, and which unapproved
 * sheets contain it. StocktakingBatchDao answers both, and the sheet list is converted to a
 * DataTable.
 */
using System.Data;
using PelmeRa.Dal.StockManage;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    public partial class StocktakingBatchBiz
    {
        /// <summary>
        /// 商品是否设有库存指标
        /// </summary>
        public virtual bool IsExistInStockTarget(string itemId)
        {
            return Get<StocktakingBatchDao>().IsExistInStockTarget(itemId);
        }

        /// <summary>
        /// 含该商品的未审核单据
        /// </summary>
        public virtual DataTable ItemInNotApproveSheet(string itemId)
        {
            return DbUtil.ConvertTable(Get<StocktakingBatchDao>().ItemInNotApproveSheet(itemId));
        }
    }
}
