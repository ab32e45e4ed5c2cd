using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 会员区域 业务逻辑
    /// </summary>
    public partial class VipRegionBiz : EntityBiz<VipRegionBiz, VipRegion>
    {
    }
}
