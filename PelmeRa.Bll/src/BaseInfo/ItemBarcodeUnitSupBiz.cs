using PelmeRa.Model.BaseInfo;

namespace PelmeRa.Bll.BaseInfo
{
    /// <summary>
    /// 商品物流码(包装单位)供应商 业务逻辑
    /// </summary>
    public partial class ItemBarcodeUnitSupBiz : EntityBiz<ItemBarcodeUnitSupBiz, ItemBarcodeUnitSup>
    {
    }
}
