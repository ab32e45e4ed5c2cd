using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 预盘单 业务逻辑
    /// </summary>
    public partial class StockPretakingBiz : EntityBiz<StockPretakingBiz, StockPretaking>
    {
    }
}
