using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Bll.BaseInfo
{
    /// <summary>
    /// 商品类别 业务逻辑
    /// </summary>
    public partial class ItemClsManageScopeBiz : EntityBiz<ItemClsManageScopeBiz, ItemClsManageScope>
    {
    }
}
