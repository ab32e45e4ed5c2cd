using LanteTec.Model;

namespace PelmeRa.Model.BaseInfo
{
    /// <summary>
    /// 一品多包装
    /// </summary>
    [Desc("一品多包装")]
    [Table("ItemBarcodeUnit")]
    [JoinTables("left join Unit b on b.Id = a.UnitId left join Item c on a.ItemId=c.Id   ")]
    public class ItemBarcodeUnit : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("FlowId")]
        public int FlowId { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// 原包装名称
        /// </summary>
        [Derive("c.Name")]
        [Desc("原包装名称")]
        public string ItemName { get; set; }

        /// <summary>
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        public string Barcode { get; set; }

        /// <summary>
        /// 条码名称
        /// </summary>
        [Desc("条码名称")]
        public string BarcodeName { get; set; }

        /// <summary>
        /// 包装单位编码
        /// </summary>
        [Desc("包装单位")]
        public string UnitId { get; set; }

        /// <summary>
        /// 包装单位名称
        /// </summary>
        [Desc("包装单位名称")]
        [Derive("b.Name")]
        public string UnitName { get; set; }

        /// <summary>
        /// 包装因子
        /// </summary>
        [Desc("包装因子")]
        public double UnitFactor { get; set; }

        /// <summary>
        /// 进货价
        /// </summary>
        [Desc("进货价")]
        public double PurchasePrice { get; set; }

        /// <summary>
        /// 批售价
        /// </summary>
        [Desc("批发价")]
        public double SalesPrice { get; set; }

        /// <summary>
        /// 最后一次进货价
        /// </summary>
        [Desc("最后一次进货价")]
        public double LastPurchasePrice { get; set; }

        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("零售价")]
        public double RetailPrice { get; set; }

        /// <summary>
        /// 会员价 
        /// </summary>
        [Desc("会员价")]
        public double VipPrice { get; set; }

        /// <summary>
        /// 会员价一
        /// </summary>
        [Desc("会员价一")]
        public double VipPrice2 { get; set; }

        /// <summary>
        /// 会员价二
        /// </summary>
        [Desc("会员价二")]
        public double VipPrice3 { get; set; }

        /// <summary>
        /// 会员价三 
        /// </summary>
        [Desc("会员价三")]
        public double VipPrice4 { get; set; }

        /// <summary>
        /// 会员价四 
        /// </summary>
        [Desc("会员价四")]
        public double VipPrice5 { get; set; }

        /// <summary>
        /// 最低售价 
        /// </summary>
        [Desc("最低售价")]
        public double MinRetailPrice { get; set; }

        /// <summary>
        /// 配送价
        /// </summary>
        [Desc("配送价")]
        public double DeliveryPrice { get; set; }

        /// <summary>
        /// 基准价格
        /// </summary>
        [Desc("基准价")]
        [Calc]
        public double JZPrice { get; set; }

        /// <summary>
        /// Size is read from the joined Item row through alias c. The join is a left join, so Size
        /// is null when the ItemId matches no Item.
        /// </summary>
        [Desc("规格")]
        [Derive("c.Size")]
        public string Size { get; set; }
    }
}
