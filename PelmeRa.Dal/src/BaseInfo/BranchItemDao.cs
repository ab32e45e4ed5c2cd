/*
 * Reads one store-specific retail price for an item from ItemBranch. Both ids are placed into the
 * query text through SqlUtil.GetSQLValue, and the scalar that comes back is turned into a double
 * by BaseUtil.VarToFloat.
 */
using System.Data.SqlClient;

using LanteTec.Bll;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.BaseInfo
{
    /// <summary>
    /// 通过分店设置基础数据Dao
    /// </summary>
    public class BranchItemDao :BaseDao
    {
        /// <summary>
        /// 获取分店对应商品零售价
        /// </summary>
        /// <param name="itemId">商品Id</param>
        /// <param name="branchId">分店Id</param>
        /// <returns>零售价</returns>
        public double GetItemBranchRetailPrice(string itemId, string branchId)
        {
            // top 1 keeps the result to a single row even if the same item and store pair appears
            // more than once.
            string sql = @"select top 1 RetailPrice from ItemBranch t where t.ItemId = "
                         +SqlUtil.GetSQLValue(itemId)+" and t.BranchId = "+SqlUtil.GetSQLValue(branchId);
            return BaseUtil.VarToFloat(Context.GetScalar(sql));
        }
    }
}
