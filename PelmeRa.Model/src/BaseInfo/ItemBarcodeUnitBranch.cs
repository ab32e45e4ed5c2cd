using LanteTec.Model;

namespace PelmeRa.Model.BaseInfo
{
    /// <summary>
    /// 门店价格一品多包装
    /// </summary>
    [Desc("门店价格一品多包装")]
    [Table("ItemBarcodeUnitBranch")]
    [JoinTables(" left join ItemBarcodeUnit b on b.ItemId = a.ItemId and a.Barcode=b.Barcode" +
                "\r\n                   left join Branch c on c.Id = a.BranchId" +
                "\r\n                  ")]
    public class ItemBarcodeUnitBranch : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// 门店编码
        /// </summary>
        [Desc("门店编码")]
        public string BranchId { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
          [Derive("rtrim(c.Name)")]
        [Desc("门店名称")]   
        public string BranchName { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Derive("rtrim(b.BarcodeName)")]
        [Desc("商品名称")]
        public string ItemName { get; set; }

        /// <summary>
        /// 国际条码
        /// </summary>
        [Derive("rtrim(b.Barcode)")]
        [Desc("国际条码")]
        public string Barcode { get; set; }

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
    }
}
