using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// StocktakingEntry 业务逻辑
    /// </summary>
    public partial class StocktakingEntryBiz : EntityBiz<StocktakingEntryBiz, StocktakingEntry>
    {
    }
}
