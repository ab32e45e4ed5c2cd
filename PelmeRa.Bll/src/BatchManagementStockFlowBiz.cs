/*
 * Tells whether a sheet already has batch stock flow rows by loading them from
 * BatchStocktakingDao's reader into a table and checking that it holds at least one row.
 */
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 批次库存流水 业务逻辑
    /// </summary>
    public partial class BatchManagementStockFlowBiz : EntityBiz<BatchManagementStockFlowBiz, BatchManagementStockFlow>
    {
        /// <summary>
        /// 单据是否已产生批次库存流水(有效期商品)
        /// </summary>
        public virtual bool IsExist(string sheetId)
        {
            return DbUtil.ConvertTableFromReader(Get<BatchStocktakingDao>().GetBatchManagementStockFlowBySheetId(sheetId)).Rows.Count > 0;
        }
    }
}
