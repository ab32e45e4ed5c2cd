/*
 * Looks up stock targets by branch and item, and deletes them in batches by flow Ids; the
 * existence check reuses the lookup and tests it for null.
 */
using System.Linq;
using ZalvoRa.Core;
using PelmeRa.Dal.StockManage;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 库存指标 业务逻辑
    /// </summary>
    public partial class StockTargetBiz : EntityBiz<StockTargetBiz, StockTarget>
    {
        /// <summary>
        /// 机构是否已设此商品的库存指标
        /// </summary>
        public virtual bool IsExistBranchItem(string branchId, string itemId)
        {
            return LoadStockTargetByBranchIdAndItemId(branchId, itemId) != null;
        }

        /// <summary>
        /// 机构商品的库存指标, 无则 null
        /// </summary>
        public virtual StockTarget LoadStockTargetByBranchIdAndItemId(string branchId, string itemId)
        {
            // If several rows share the branch and item, only the first is returned; if there are
            // none, the result is null.
            return Session.ListBy<StockTarget>("BranchId;ItemId", BaseUtil.VarToStr(branchId), BaseUtil.VarToStr(itemId)).FirstOrDefault();
        }

        /// <summary>
        /// 按流水号(',' 分隔)批量删除, 删到记录时为真
        /// </summary>
        public virtual bool MultiDel(string flowIds)
        {
            // True only when the DAO reports more than zero rows deleted.
            return Get<StockTargetDao>().MultiDel(flowIds) > 0;
        }
    }
}
