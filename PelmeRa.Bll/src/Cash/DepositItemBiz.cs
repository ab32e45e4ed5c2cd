using PelmeRa.Model;

namespace PelmeRa.Bll.Cash
{
    /// <summary>
    /// 存款项目表 业务逻辑
    /// </summary>
    public partial class DepositItemBiz : EntityBiz<DepositItemBiz, DepositItem>
    {
    }
}
