/*
 * Line item of a direct-delivery order from table SupplierDeliveryEntry (alias a): one item,
 * barcode and unit for one store, with purchase quantity, factor, stock-unit quantity, prices,
 * amount, received quantity and tax rate. Joins bring in item b, the row's own unit c, item class
 * d, store e, barcode unit f, and the Stock row h matched on both store and item, so StockQty is
 * that item's stock at the row's store. ItemName follows the same barcode-name rule as
 * ReceivingCostAdjustEntry, with the unit taken from UnitId: item "Milk", unit "Box", blank
 * barcode name gives "Milk(Box)". UnitBarcodeFlag is 1 when a barcode unit row exists, else 0.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 直配订单子表
    /// </summary>
    [DescAttribute("直配订单子表")]
    [TableAttribute("SupplierDeliveryEntry")]
    [JoinTablesAttribute(" left join Item b on b.Id = a.ItemId \r\n                   left join Unit c on c.Id = a.UnitId\r\n                   left join ItemCls d on d.Id = b.ItemClsId\r\n                   left join Branch e on e.Id = a.BranchId\r\n                   left join ItemBarcodeUnit f on f.ItemId=a.ItemId and f.Barcode=a.Barcode\r\n                   left join Stock h on h.BranchId = a.BranchId and h.ItemId = a.ItemId")]
    public class SupplierDeliveryEntry : LanteTec.Model.Entity
    {
        #region 流水号
        /// <summary>
	    /// 流水号
	    /// </summary>
        [PKAttribute]
        [DescAttribute("流水号")]			
		public double FlowId {get; set;}
		#endregion
		#region 单据编号
        /// <summary>
	    /// 单据编号
	    /// </summary>
        [DeriveAttribute("a.SheetId")]
        [DescAttribute("单据编号")]		
		public string SheetId {get; set;}
        #endregion
        #region 序号
        /// <summary>
        /// 序号
        /// </summary>
        [DescAttribute("序号")]
        public int Sequence { get; set; }
        #endregion
        #region 商品
        /// <summary>
	    /// 商品
	    /// </summary>
        [DescAttribute("商品编码")]			
		public string ItemId {get; set;}
		#endregion
		#region 国际条码
        /// <summary>
        /// 国际条码
        /// </summary>
        [DescAttribute("国际条码")]
        public string Barcode { get; set; }
        #endregion
        #region 商品
        /// <summary>
        /// 商品
        /// </summary>
        [DeriveAttribute("case when rtrim(f.BarcodeName) is null then b.Name\r\n\t\t\t\t\telse case when rtrim(f.BarcodeName) = ''\r\n\t\t\t\t\t\t\tthen b.Name + '('+c.Name+')'\r\n\t\t\t\t\t\t\telse f.BarcodeName\r\n\t\t\t\t\t\tend\r\n\t\t\t\t  end")]
		[DescAttribute("商品名称")]		
		public string ItemName {get; set;}
		#endregion
        #region 商品简称
        /// <summary>
        /// 商品简称
        /// </summary>
        [DeriveAttribute("b.SubName")]
        [DescAttribute("商品简称")]
        public string ItemSubName { get; set; }
        #endregion
        #region 商品类别
        /// <summary>
        /// 商品类别
        /// </summary>
        [DeriveAttribute("d.Name")]
        [DescAttribute("商品类别")]
        public string ItemClsName { get; set; }
        #endregion
        #region 单位
        /// <summary>
	    /// 单位
	    /// </summary>
        [DescAttribute("单位")]			
		public string UnitId {get; set;}
		#endregion
		#region 单位
        /// <summary>
	    /// 单位
	    /// </summary>
        [DeriveAttribute("c.Name")]	
        [DescAttribute("单位")]		
		public string UnitName {get; set;}
		#endregion
		#region 规格
        /// <summary>
        /// 规格
        /// </summary>
        [DeriveAttribute("b.Size")]
        [DescAttribute("规格")]			
		public string Size {get; set;}
        #endregion
        #region 门店编码
        /// <summary>
        /// 门店编码
        /// </summary>
        [DescAttribute("门店编码")]
        public string BranchId { get; set; }
        #endregion
        #region 门店名称
        /// <summary>
        /// 门店名称
        /// </summary>
        [DeriveAttribute("e.Name")]
        [DescAttribute("门店名称")]
        public string BranchName { get; set; }
        #endregion
        #region 采购数量
        /// <summary>
        /// 采购数量
        /// </summary>
        [DescAttribute("采购数量")]
        public double PurchaseQty { get; set; }
        #endregion
        #region 采购规格
        /// <summary>
	    /// 采购规格
	    /// </summary>
        [DescAttribute("采购规格")]			
		public double UnitFactor {get; set;}
        #endregion
        #region 库存单位数量
        /// <summary>
        /// 库存单位数量
        /// </summary>
        [DescAttribute("库存单位数量")]
        public double ActualQty { get; set; }
        #endregion
        #region 进货价
        /// <summary>
        /// 进货价
        /// </summary>
        [DescAttribute("进货价")]
        public double ActualPrice { get; set; }
        
        #endregion
        #region 进货价
        /// <summary>
        /// 进货价
        /// </summary>
        [DescAttribute("进货价")]
        public double HidActualPrice { get; set; }

        #endregion
        #region 金额
        /// <summary>
	    /// 金额
	    /// </summary>
        [DescAttribute("金额")]			
		public double SubAmt {get; set;}
        #endregion
        #region 收货数量
        /// <summary>
	    /// 收货数量
	    /// </summary>
        [DescAttribute("收货数量")]			
		public double ReceivedQty {get; set;}
        #endregion
        #region 税率
        /// <summary>
	    /// 税率
	    /// </summary>
        [DescAttribute("税率")]			
		public double TaxRate {get; set;}
        #endregion
        #region 库存数量
        /// <summary>
        /// 库存数量
        /// </summary>
        [DeriveAttribute("h.StockQty")]
        [DescAttribute("库存数量")]
        public double StockQty { get; set; }
        #endregion
        #region 备注
        /// <summary>
	    /// 备注
	    /// </summary>
        [DescAttribute("备注")]			
		public string Memo {get; set;}
        #endregion
        #region 日均销量
        /// <summary>
        /// 日均销量
        /// </summary>
        [DescAttribute("日均销量")]
        public double DMS { get; set; }
        #endregion
        #region 在途数量
        /// <summary>
        /// 在途数量
        /// </summary>
        [DescAttribute("在途数量")]
        public double InTransitInQty { get; set; }
        #endregion

        #region 最小订购数量
        /// <summary>
        /// Read from the item's Property1 column through alias b and typed as text, with no
        /// DescAttribute; nothing in this class converts it or checks PurchaseQty against it, so
        /// any comparison with the numeric quantities has to parse it first. ValuationFlag and
        /// UnitBarcodeFlag below are likewise drawn from the item and barcode-unit joins rather
        /// than stored on the row.
        /// </summary>
        [DeriveAttribute("b.Property1")]
        public string MinPurchaseNum { get; set;}
        #endregion

        #region 商品规格单位条码类型
        /// <summary>
        /// 商品规格单位条码类型
        /// </summary>
        [DeriveAttribute("case when f.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag { get; set; }
        #endregion
        #region 计价方式
        /// <summary>
        /// 计价方式
        /// </summary>
        [DeriveAttribute("b.ValuationFlag")]
        [DescAttribute("计价方式")]
        public string ValuationFlag { get; set; }
        #endregion
    }
}
