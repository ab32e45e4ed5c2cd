using PelmeRa.Model;

namespace PelmeRa.Bll.Retail
{
    /// <summary>
    /// RetailM 业务逻辑
    /// </summary>
    public partial class RetailMBiz : EntityBiz<RetailMBiz, RetailM>
    {
    }
}
