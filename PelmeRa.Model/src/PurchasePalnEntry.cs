using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 采购计划单子表
    /// </summary>
    [DescAttribute("采购计划单子表")]
    [TableAttribute("PurchasePalnEntry")]		
    [JoinTablesAttribute(" left join Item b on b.Id = a.ItemId \r\n                   left join Unit c on c.Id = a.UnitId\r\n                   left join ItemCls d on d.Id = b.ItemClsId\r\n                   left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode\r\n                   left join Supplier s on s.Id = a.SupplierId\r\n                   ")]
	public class PurchasePalnEntry : LanteTec.Model.Entity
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
		public int Sequence {get; set;}
		#endregion
		#region 商品编码
        /// <summary>
	    /// 商品编码
	    /// </summary>
        [DescAttribute("商品编码")]			
		public string ItemId {get; set;}
		#endregion
		#region 国际条码
        /// <summary>
	    /// 国际条码
	    /// </summary>
        [DescAttribute("国际条码")]			
		public string Barcode {get; set;}
		#endregion
		#region 商品名称
        /// <summary>
	    /// 商品名称
	    /// </summary>
        [DeriveAttribute("case when rtrim(e.BarcodeName) is null then b.Name\r\n\t\t\t\t\telse case when rtrim(e.BarcodeName) = ''\r\n\t\t\t\t\t\t\tthen b.Name + '('+c.Name+')'\r\n\t\t\t\t\t\t\telse e.BarcodeName\r\n\t\t\t\t\t\tend\r\n\t\t\t\t  end")]
        [DescAttribute("商品名称")]			
		public string ItemName {get; set;}
        #endregion
        #region 商品类别
        /// <summary>
	    /// 商品类别
	    /// </summary>
        [DeriveAttribute("d.Name")]
        [DescAttribute("商品类别")]			
		public string ItemClsName {get; set;}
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
        #region 采购数量
        /// <summary>
	    /// 采购数量
	    /// </summary>
        [DescAttribute("采购数量")]			
		public double PurchaseQty {get; set;}
		#endregion
		#region 包装因子
        /// <summary>
	    /// 包装因子
	    /// </summary>
        [DescAttribute("包装因子")]			
		public double UnitFactor {get; set;}
		#endregion
		#region 库存单位数量
        /// <summary>
	    /// 库存单位数量
	    /// </summary>
        [DescAttribute("库存单位数量")]			
		public double ActualQty {get; set;}
		#endregion
		#region 在途数量
        /// <summary>
	    /// 在途数量
	    /// </summary>
        [DescAttribute("在途数量")]			
		public double InTransitInQty {get; set;}
		#endregion
		#region 参考库存
        /// <summary>
	    /// 参考库存
	    /// </summary>
        [DescAttribute("参考库存")]			
		public double ReferenceStock {get; set;}
		#endregion
		#region 采购因子
        /// <summary>
	    /// 采购因子
	    /// </summary>
        [DeriveAttribute("case when rtrim(e.Barcode) is null then 1\r\n\t\t\t\t\telse  1\r\n\t\t\t\t  end")]
        [DescAttribute("采购因子")]			
		public double PurchaseFactor {get; set;}
        #endregion
        #region 件数
        /// <summary>
	    /// 件数
	    /// </summary>
        [DeriveAttribute("case when rtrim(e.Barcode) is null then a.PurchaseQty\r\n\t\t\t\t\telse  a.PurchaseQty\r\n\t\t\t\t  end")]
        [DescAttribute("件数")]			
		public double PurchaseUnitSum {get; set;}
        #endregion
        #region 进货价
        /// <summary>
	    /// 进货价
	    /// </summary>
        [DescAttribute("进货价")]			
		public double ActualPrice {get; set;}
		#endregion
		#region 金额
        /// <summary>
	    /// 金额
	    /// </summary>
        [DescAttribute("金额")]			
		public double SubAmt {get; set;}
		#endregion
		#region 税率
        /// <summary>
	    /// 税率
	    /// </summary>
        [DescAttribute("税率")]			
		public double TaxRate {get; set;}
		#endregion
		#region 备注
        /// <summary>
	    /// 备注
	    /// </summary>
        [DescAttribute("备注")]			
		public string Memo {get; set;}
		#endregion
		#region 未税单价
        /// <summary>
	    /// 未税单价
	    /// </summary>
        [CalcAttribute]
        [DescAttribute("未税单价")]			
		public double UnTaxActualPrice {get { return ActualPrice / (1 + TaxRate); } }
		#endregion
		#region 未税金额
        /// <summary>
	    /// 未税金额
	    /// </summary>
        [CalcAttribute]
        [DescAttribute("未税金额")]			
		public double UnTaxAmt {get { return SubAmt / (1 + TaxRate); } }
		#endregion
		#region 主供应商
        /// <summary>
	    /// 主供应商
	    /// </summary>
        [DescAttribute("主供应商")]			
		public string SupplierId {get; set;}
		#endregion
		#region 主供应商
        /// <summary>
	    /// 主供应商
	    /// </summary>
        [DeriveAttribute("s.Name")]
        [DescAttribute("主供应商")]			
		public string SupplierName {get; set;}
        #endregion
    }
}
