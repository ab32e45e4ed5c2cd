using PelmeRa.Model;

namespace PelmeRa.Bll.Vip
{
    /// <summary>
    /// PrecisionMarketingSetting 业务逻辑
    /// </summary>
    public partial class PrecisionMarketingSettingBiz : EntityBiz<PrecisionMarketingSettingBiz, PrecisionMarketingSetting>
    {
    }
}
