using System.Data;
using PelmeRa.Bll.StockManage;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 成本调整单: an item's stock and cost price at a branch, which the cost-adjust import checks.
    /// </summary>
    public partial class CostPriceAdjustBiz
    {
        public virtual DataTable getItemEntry(string itemId, string branchId)
        {
            return Get<CostPriceAdjustDao>().getItemEntry(itemId, branchId);
        }
    }
}
