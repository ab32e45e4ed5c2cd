using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Bll.BaseInfo
{
    /// <summary>
    /// 商品物流码(包装单位)适用机构 业务逻辑
    /// </summary>
    public partial class ItemBarcodeUnitBranchBiz : EntityBiz<ItemBarcodeUnitBranchBiz, ItemBarcodeUnitBranch>
    {
    }
}
