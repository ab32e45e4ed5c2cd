using PelmeRa.Model.Retail;

namespace PelmeRa.Bll.Retail
{
    /// <summary>
    /// 维修单 业务逻辑
    /// </summary>
    public partial class MaintainBiz : EntityBiz<MaintainBiz, Maintain>
    {
    }
}
