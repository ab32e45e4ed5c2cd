using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;

namespace PelmeRa.Web.Controllers.Purchase
{
    /// <summary>
    /// The business objects the purchase-order page calls, each its registered proxy (so the
    /// [Transaction] wrappers apply), under short names.
    /// </summary>
    internal static class MF
    {
        public static OperatorBiz OperatorBiz { get { return PelmeRa.Bll.SysManagement.OperatorBiz.Proxy; } }
        public static SupplierBiz SupplierBiz { get { return PelmeRa.Bll.SupplierBiz.Proxy; } }
        public static BranchBiz BranchBiz { get { return PelmeRa.Bll.BranchBiz.Proxy; } }
        public static MiscBiz MiscBiz { get { return DataBiz<MiscBiz>.Proxy; } }
        public static SysSettingBiz SysSettingBiz { get { return PelmeRa.Bll.SysSettingBiz.Proxy; } }
        public static PurchaseOrderBiz PurchaseOrderBiz { get { return PelmeRa.Bll.PurchaseOrderBiz.Proxy; } }
        public static ItemBiz ItemBiz { get { return PelmeRa.Bll.ItemBiz.Proxy; } }
        public static SupSheetStatusBiz SupSheetStatusBiz { get { return PelmeRa.Bll.SupSheetStatusBiz.Proxy; } }
    }
}
