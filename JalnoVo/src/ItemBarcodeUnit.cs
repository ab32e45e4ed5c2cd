namespace JalnoVo
{
    /// <summary>
    /// Per-barcode unit data; UnitFactor converts this barcode's unit to the item's base unit.
    /// </summary>
    public class ItemBarcodeUnit
    {

        /// <summary>
        /// 商品ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 商品条码
        /// </summary>
        public string BarCode { get; set; }

        /// <summary>
        /// 商品条码名称
        /// </summary>
        public string BarCodeName { get; set; }
        /// <summary>
        /// Public fields mixed with properties; the serializer includes both.
        /// </summary>
        public double UnitFactor;
        public string UnitId;
        public string UnitName;
        public string ItemStatus;
        public double ItemSellprice;
        public double ItemQty;
        public double ItemAmt;
        public double MinRetailPrice;
        public double PurchasePrice;
        public string Memo;


        /// <summary>
        /// 分店价
        /// </summary>
        public double BranchPrice { get; set; }
       
        /// <summary>
        /// 零售价
        /// </summary>
        public double RetailPrice { get; set; }
        /// <summary>
        /// Vip商品价
        /// </summary>
        public double VipPrice { get; set; }

        /// <summary>
        /// Vip商品价
        /// </summary>
        public double VipPrice2 { get; set; }
        /// <summary>
        /// Vip商品价
        /// </summary>
        public double VipPrice3 { get; set; }
        /// <summary>
        /// Vip商品价
        /// </summary>
        public double VipPrice4 { get; set; }
        /// <summary>
        /// Vip商品价
        /// </summary>
        public double VipPrice5 { get; set; }
    }
}
