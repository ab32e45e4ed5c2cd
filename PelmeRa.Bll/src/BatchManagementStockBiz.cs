/*
 * Reads batch stock for one item at one branch, with production and expiry dates, through
 * BatchStocktakingDao, and converts the rows into a DataTable with DbUtil.ConvertTable.
 */
using System.Data;
using ZalvoRa.Core;
using PelmeRa.Dal;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 批次库存 业务逻辑
    /// </summary>
    public partial class BatchManagementStockBiz : EntityBiz<BatchManagementStockBiz, BatchManagementStock>
    {
        /// <summary>
        /// 机构商品的批次、库存与生产/有效日期
        /// </summary>
        public virtual DataTable GetBatchManagementStockTwoDate(string branchId, string itemId)
        {
            return DbUtil.ConvertTable(Get<BatchStocktakingDao>().GetBatchManagementStockTwoDate(branchId, itemId));
        }
    }
}
