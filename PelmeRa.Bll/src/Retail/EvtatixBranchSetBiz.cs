using PelmeRa.Model.Retail;

namespace PelmeRa.Bll.Retail
{
    /// <summary>
    /// 门店享钱设置 业务逻辑
    /// </summary>
    public partial class EvtatixBranchSetBiz : EntityBiz<EvtatixBranchSetBiz, EvtatixBranchSet>
    {
    }
}
