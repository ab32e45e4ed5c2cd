using PelmeRa.Model;

namespace PelmeRa.Bll.Retail
{
    /// <summary>
    /// 零售单 业务逻辑
    /// </summary>
    public partial class RetailMBiz : EntityBiz<RetailMBiz, RetailM>
    {
    }
}
