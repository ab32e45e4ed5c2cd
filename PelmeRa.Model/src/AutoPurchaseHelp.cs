/*
 * Holds one row of an automatic purchase suggestion for an item at a branch. It carries the
 * current stock, the min and max stock, the estimated and daily sales and the in-transit quantity
 * beside the suggested and the actual purchase quantity. It also holds the supplier, the price,
 * the tax rate and the purchase unit. It derives from Entity and has a key, but unlike most
 * entities here it has no Table, JoinTables or Derive attribute, so every value is a plain
 * property.
 */
using LanteTec.Model;
namespace PelmeRa.Model
{
    public class AutoPurchaseHelp : Entity
    {  
        
        /// <summary>
        /// FlowId is the only key; it is an int here, while sibling entities use double for FlowId.
        /// </summary>
        [PK]
        public int FlowId { get; set; }

        [Desc("机构编码")]
        public string BranchId { get; set; }

        [Desc("仓库")]
        public string BranchName { get; set; }

        [Desc("商品编码")]
        public string ItemId { get; set; }

        [Desc("商品条码")]
        public string Barcode { get; set; }

        [Desc("商品名称")]
        public string ItemName { get; set; }

        [Desc("单位")]
        public string UnitName { get; set; }

        [Desc("当前库存")]
        public double StockQty { get; set; }

        [Desc("建议数量")]
        public double AdviseQty { get; set; }

        /// <summary>
        /// PurchaseQty sits beside AdviseQty, so the suggested amount and the amount actually
        /// ordered are kept as separate values.
        /// </summary>
        [Desc("实际数量")]
        public double PurchaseQty { get; set; }

        [Desc("采购价")]
        public double PurchasePrice { get; set; }

        [Desc("供应商编码")]
        public string SupplierId { get; set; }

        [Desc("商品类别编码")]
        public string ItemClsId { get; set; }

        [Desc("商品类别名称")]
        public string ItemClsName { get; set; }

        [Desc("商品品牌")]
        public string ItemBrandName { get; set; }

        [Desc("参考零售价")]
        public double RetailPrice { get; set; }

        [Desc("供应商")]
        public string SupplierName { get; set; }

        [Desc("最小库存")]
        public double MinQty { get; set; }

        [Desc("最大库存")]
        public double MaxQty { get; set; }

        [Desc("采购单位")]
        public string PurchaseUnit { get; set; }

        /// <summary>
        /// This is a double kept apart from PurchaseUnit and UnitName; nothing in this class
        /// converts between the two units.
        /// </summary>
        [Desc("采购因子")]
        public double PurchaseUnitFactor { get; set; }

        [Desc("预估销量")]
        public double PreSaleNum { get; set; }

        [Desc("日均销量")]
        public double DaySaleNum { get; set; }

        /// <summary>
        /// SendDays is a string, not a number, so any day arithmetic needs a parse first.
        /// </summary>
        [Desc("送货天数")]
        public string SendDays { get; set; }

        [Desc("采购在途")]
        public double InTransitInQty { get; set; }

        [Desc("采购税率")]
        public double PurchaseTaxRate { get; set; }

        /// <summary>
        /// This flag is a string, not a CharBool bool like the flags in other entities.
        /// </summary>
        [Desc("是否一品多包大包装")]
        public string UnitBarcodeFlag { get; set; }
    }
}
