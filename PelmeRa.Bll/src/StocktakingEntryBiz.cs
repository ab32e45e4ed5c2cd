using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 盘点录入单明细 业务逻辑
    /// </summary>
    public partial class StocktakingEntryBiz : EntityBiz<StocktakingEntryBiz, StocktakingEntry>
    {
    }
}
