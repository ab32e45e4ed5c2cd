using LanteTec.Model;

namespace PelmeRa.Model.BaseInfo
{
    /// <summary>
    /// This is a flattened lookup row in which every price, factor and flag is a string. Callers
    /// must parse these values themselves, and an empty or non-numeric value is not rejected here.
    /// </summary>
    public class ItemBarcodeUnitInfo : Entity
    {
        /// <summary>
        /// 商品编码
        /// </summary>
        [PK]
        [Desc("商品编码")]
        public string FlowId { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string Id { get; set; }
        
        /// <summary>
        /// 国际条码
        /// </summary>
        public string Barcode { get; set; }

        /// <summary>
        /// 最基本单位名称
        /// </summary>
public string Name { get; set; }

        /// <summary>
        /// 包装单位编码
        /// </summary>
        public string UnitId { get; set; }

        /// <summary>
        /// 包装单位名称
        /// </summary>
        public string UnitName { get; set; }

        /// <summary>
        /// 包装因子
        /// </summary>
        public string UnitFactor { get; set; }

        /// <summary>
        /// 商品分类编码
        /// </summary>
        public string ItemClsId { get; set; }

        /// <summary>
        /// 商品分类名称
        /// </summary>
        public string ItemClaName { get; set; }

        /// <summary>
        /// 品牌编码
        /// </summary>
        public string ItemBrandId { get; set; }

        /// <summary>
        /// 品牌名称
        /// </summary>
        public string ItemBrandName { get; set; }

        /// <summary>
        /// 供应商编码
        /// </summary>
        public string SupplierId { get; set; }

        /// <summary>
        /// 供应商名称
        /// </summary>
        public string SupplierName { get; set; }

        /// <summary>
        /// 进货价
        /// </summary>
        public string PurchasePrice { get; set; }

        /// <summary>
        /// 零售价
        /// </summary>
        public string RetailPrice { get; set; }
        /// <summary>
        /// This flag is held as a string and its values are not interpreted by this class.
        /// </summary>
        public string ItemBarcodeUnitFlag { get; set; }
    }
}
