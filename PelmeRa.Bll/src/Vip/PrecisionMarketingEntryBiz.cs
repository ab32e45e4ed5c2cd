using PelmeRa.Model;

namespace PelmeRa.Bll.Vip
{
    /// <summary>
    /// PrecisionMarketingEntry 业务逻辑
    /// </summary>
    public partial class PrecisionMarketingEntryBiz : EntityBiz<PrecisionMarketingEntryBiz, PrecisionMarketingEntry>
    {
    }
}
