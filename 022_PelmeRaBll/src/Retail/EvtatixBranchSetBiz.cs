using PelmeRa.Model.Retail;

namespace PelmeRa.Bll.Retail
{
    /// <summary>
    /// EvtatixBranchSet 业务逻辑
    /// </summary>
    public partial class EvtatixBranchSetBiz : EntityBiz<EvtatixBranchSetBiz, EvtatixBranchSet>
    {
    }
}
