/*
 * Carries an item together with the figures a document line may need. These include codes and
 * names, unit ids paired with unit names, pack factors, price tiers, tax rates, stock and
 * in-transit quantities, period in/out totals and exchange limits. Only PK and Desc attributes are
 * set, with no Table, JoinTables or Derive. Nothing is filled by the class itself, and every value
 * is a plain settable property. MultipleRowsItemProc extends it with search fields.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    [Desc("商品")]
    public class ItemProc : LanteTec.Model.Entity
    {
        [PK, Desc("商品编码")]
        public string Id { get; set; }
        [Desc("国际条码")]
        public string Barcode { get; set; }
        [Desc("商品名称")]
        public string Name { get; set; }
        [Desc("商品简称")]
        public string SubName { get; set; }
        [Desc("产地")]
        public string ProductPlace { get; set; }
        [Desc("规格")]
        public string Size { get; set; }
        [Desc("单位")]
        public string UnitId { get; set; }
        [Desc("单位名称")]
        public string UnitName { get; set; }
        [Desc("类别")]
        public string ItemCls { get; set; }
        [Desc("类别名称")]
        public string ItemClsName { get; set; }
        [Desc("品牌名称")]
        public string ItemBrandName { get; set; }
        /// <summary>
        /// This is the purchasing pack factor; DeliveryUnitFactor below is a separate factor for
        /// distribution, so the two can differ for one item.
        /// </summary>
        [Desc("采购规格")]
        public double UnitFactor { get; set; }
        [Desc("配送规格")]
        public double DeliveryUnitFactor { get; set; }
        [Desc("进价")]
        public double PurchasePrice { get; set; }
        [Desc("批发价")]
        public double SalesPrice { get; set; }
        [Desc("零售价")]
        public double RetailPrice { get; set; }
        [Desc("最低售价")]
        public double MinRetailPrice { get; set; }
        [Desc("配送价")]
        public double DeliveryPrice { get; set; }
        /// <summary>
        /// VipPrice is the base member price and VipPrice2 to VipPrice5 are separate tiers. Each is
        /// a plain double with no fallback to VipPrice when left at 0.
        /// </summary>
        [Desc("会员价")]
        public double VipPrice { get; set; }
        //扩展会员价
        [Desc("会员价2")]
        public double VipPrice2 { get; set; }
        [Desc("会员价3")]
        public double VipPrice3 { get; set; }
        [Desc("会员价4")]
        public double VipPrice4 { get; set; }
        [Desc("会员价5")]
        public double VipPrice5 { get; set; }
        [Desc("零售特价")]
        public double PromotionRetailPrice { get; set; }
        [Desc("成本价")]
        public double CostPrice { get; set; }
        [Desc("业务价格")]
        public double ActualPrice { get; set; }
        [Desc("进项税率")]
        public double PurchaseTaxRate { get; set; }
        [Desc("销项税率")]
        public double SalesTaxRate { get; set; }
        [Desc("保质天数")]
        public int ShelfLife { get; set; }
        /// <summary>
        /// Each unit role has an id property and a name property with the same Desc. They are set
        /// independently, and nothing here keeps them in step.
        /// </summary>
        [Desc("库存单位")]
        public string StockUnitId { get; set; }
        [Desc("库存单位")]
        public string StockUnitName { get; set; }
        [Desc("采购单位")]
        public string PurchaseUnit { get; set; }
        [Desc("采购单位")]
        public string PurchaseUnitName { get; set; }
        [Desc("配送单位")]
        public string DeliveryUnit { get; set; }
        [Desc("配送单位")]
        public string DeliveryUnitName { get; set; }
        [Desc("批发单位")]
        public string SalesUnit { get; set; }
        [Desc("批发单位")]
        public string SalesUnitName { get; set; }
        [Desc("单品所需积分")]
        public int TotalIntegral { get; set; }
        /// <summary>
        /// Per their Desc labels, StockQty is the distribution centre's stock and EnquiryStockQty
        /// is the requesting branch's stock.
        /// </summary>
        [Desc("配送中心商品库存数量")]
        public double StockQty { get; set; }
        [Desc("要货机构商品库存数量")]
        public double EnquiryStockQty { get; set; }
        [Desc("助记码")]
        public string MnemonicCode { get; set; }
        [Desc("商品状态")]
        public string ItemStatus { get; set; }
        [Desc("计价方式")]
        public string ValuationFlag { get; set; }
        [Desc("商品积分")]
        public string Integral { get; set; }
        [Desc("金额")]
        public double SubAmt { get; set; }
        [Desc("未税金额")]
        public double UnTaxSubAmt { get; set; }
        [Desc("备注")]
        public string Memo { get; set; }
        [Desc("日均销量")]
        public double DMS { get; set; }
        /// <summary>
        /// There are three in-transit figures (overall, on requisition and on delivery), and none
        /// is derived from the others here.
        /// </summary>
        [Desc("在途数量")]
        public double InTransitInQty { get; set; }
        [Desc("要货在途")]
        public double InTransferQty { get; set; }
        [Desc("配送在途")]
        public double InDeliveryQty { get; set; }
        /// <summary>
        /// The minimum order quantity is held as text, unlike the numeric quantity fields, so
        /// callers must parse it.
        /// </summary>
        [Desc("起订数量")]
        public string MinPurchaseNum { get; set; }
        [Desc("货架编码")]
        public string ItemShelfId { get; set; }
        [Desc("货架名称")]
        public string ItemShelfName { get; set; }
        [Desc("净料率")]
        public double NetRate { get; set; }
        [Desc("配方单位")]
        public string FormulaUnit { get; set; }
        [Desc("换算系数")]
        public double ConFactor { get; set; }
        [Desc("批发价基准价")]
        public double JZPrice { get; set; }
        [Desc("预设毛利率")]
        public double DefaultRetailPriceRate { get; set; }
        [Desc("大小包装标志")]
        public string UnitBarcodeFlag { get; set; }
        [Desc("经营方式")]
        public string SellWay { get; set; }
        [Desc("批次管理标识")]
        public string BatchMGTFlag { get; set; }
        [Desc("批次号")]
        public string BatchId { get; set; }
        [Desc("散装标识")]
        public string BulkItemFlag { get; set; }
        /// <summary>
        /// These five fields hold period figures: the quantity at the last count, then inbound and
        /// outbound quantity and amount for the current period.
        /// </summary>
        [Desc("上次盘点数量")]
        public double LastQty { get; set; }
        [Desc("本期入数量")]
        public double InQty { get; set; }
        [Desc("本期出数量")]
        public double OutQty { get; set; }
        [Desc("本期入金额")]
        public double InAmt { get; set; }
        [Desc("本期出金额")]
        public double OutAmt { get; set; }
        [Desc("上次进价")]
        public double LastPurchasePrice { get; set; }
        [Desc("配送数量")]
        public double DeliveryQty { get; set; }
        [Desc("配送中心可订数量")]
        public double MaxEnquiryQty { get; set; }
        [Desc("入库单原单数量")]
        public double InReceiveQty { get; set; }
        /// <summary>
        /// ItemQty and LimitQty concern exchange items; TotalIntegral above gives the points one
        /// item needs.
        /// </summary>
        [Desc("兑换商品数量")]
        public double ItemQty { get; set; }
        [Desc("兑换上限数量")]
        public double LimitQty { get; set; }
        /// <summary>
        /// Kept as a string code, like the PromotionFlag of EnquiryPromotion.
        /// </summary>
        [Desc("促销标识")]
        public string PromotionFlag { get; set; }
    }
}
