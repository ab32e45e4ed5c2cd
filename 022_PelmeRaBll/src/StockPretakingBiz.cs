using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// StockPretaking 业务逻辑
    /// </summary>
    public partial class StockPretakingBiz : EntityBiz<StockPretakingBiz, StockPretaking>
    {
    }
}
