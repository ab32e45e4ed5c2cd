/*
 * Describes one line of a delivery sheet as a LanteTec entity over the DeliveryEntry table, tied
 * to its sheet through SheetId. Stored columns hold the line's quantities, prices and amounts.
 * Derive expressions pull names, stock and item settings from the aliases declared in JoinTables.
 * Calc getters work out totals, untaxed amounts and margin in memory from the loaded values, so
 * the properties they read must be filled first.
 */
namespace PelmeRa.Model
{
	using System;

	using LanteTec.Model;

	/// <summary>
	/// Every Derive expression below relies on the aliases b, c, cl, br, d, e, s and t, so renaming
	/// one here means changing each Derive that uses it. Stock is joined twice for the same item: s
	/// on the sheet's DCBranchId and t on its BranchId.
	/// </summary>
	[Desc("配送单子表"), LanteTec.Model.Table("DeliveryEntry")]
	[JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = a.UnitId   
                   left join ItemCls cl on cl.Id = b.ItemClsId
                   left join ItemBrand br on br.Id = b.ItemBrandId 
                   left join Delivery d on d.Id =a.SheetId 
                   left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode 
                   left join Stock s on s.BranchId = d.DCBranchId and s.ItemId = a.ItemId
                   left join Stock t on t.BranchId = d.BranchId and t.ItemId = a.ItemId
                    ")]
	[OrderBy("a.Sequence")]
    public class DeliveryEntry : LanteTec.Model.Entity
	{
        public DeliveryEntry()
        { }


		#region persist property

		[PK]
        [Desc("流水号")]
		public double FlowId
		{ get; set; }

		[Desc("单据编号"), Derive("a.SheetId")]
		public string SheetId
		{ get; set; }
		
		[Desc("序号")]
		public int Sequence
		{ get; set; }
		
		[Desc("商品编码")]
		public string ItemId
		{ get; set; }

        [Desc("国际条码")]
        public string Barcode
        { get; set; }

        /// <summary>
        /// The name falls back in three steps. With no matched barcode-unit row or a null
        /// BarcodeName, it is the item name. With a blank BarcodeName, it is the item name plus the
        /// unit in brackets, so item Cola with unit Box gives Cola(Box). Otherwise it is the
        /// barcode name.
        /// </summary>
        [Desc("商品名称"), Derive(@"case when rtrim(e.BarcodeName) is null then b.Name
					    else case when rtrim(e.BarcodeName) = ''
							    then b.Name + '('+c.Name+')'
							    else e.BarcodeName
						    end
				    end")]
		public string ItemName
		{ get; set; }

        [Desc("商品类别"), Derive("cl.Name")]
        public string ItemClsName
        { get; set; }

        [Desc("商品品牌"), Derive("br.Name")]
        public string ItemBrandName
        { get; set; }

		[Desc("单位")]
		public string UnitId
		{ get; set; }

		[Desc("单位"), Derive("c.Name")]
		public string UnitName
		{ get; set; }

		[Desc("规格"), Derive("b.Size")]
		public string Size
		{ get; set; }

		[Desc("配送数量")]
		public double DeliveryQty
		{ get; set; }

		[Desc("配送规格")]
		public double UnitFactor
		{ get; set; }

		[Desc("库存单位数量")]
		public double ActualQty
		{ get; set; }

		[Desc("件数")]
		public double PieceQty
		{ get; set; }

		[Desc("单价")]
		public double ActualPrice
		{ get; set; }

		[Desc("件价")]
		public double PiecePrice
		{ get; set; }

		[Desc("零售价")]
		public double RetailPrice
		{ get; set; }

		[Desc("金额")]
		public double SubAmt
		{ get; set; }

		[Desc("行费")]
		public double IndustryAmt
		{ get; set; }

		[Desc("合计"), Calc]
		public double TotalAmt
		{ get { return this.SubAmt + this.IndustryAmt; } }

		/// <summary>
		/// TaxRate is applied as a fraction: SubAmt 113 with TaxRate 0.13 gives 113 / 1.13 = 100.
		/// </summary>
		[Desc("未税金额"), Calc]
		public double SubTaxAmt
		{ get { return SubAmt / (1 + TaxRate); } }

        [Desc("零售金额")]
        public double CRetailSubAmt
        { get; set; }

        [Desc("税率")]
        public double TaxRate
        { get; set; }

        [Desc("进项税率")]
        public double InTaxRate
        { get; set; }

        [Desc("零售未税金额"), Calc]
        public double RetailUnTaxAmt
        { get { return this.CRetailSubAmt / (1 + TaxRate); } }

		[Desc("备注")]
		public string Memo
		{ get; set; }

        /// <summary>
        /// Uses the matched barcode-unit row's price when a row matched, otherwise the item's
        /// price.
        /// </summary>
        [Desc("进价"), Derive(@"   case when e.itemId  is null  then  b.PurchasePrice  else  e.PurchasePrice   end")]
        public double PurchasePrice
        { get; set; }

        [Desc("成本价")]
        public double CostPrice
        { get; set; }

        [Desc("成本金额")]
        public double CostAmt
        { get; set; }

        [Desc("配送毛利"), Calc]
        public double DeliveryProfit
        {
            get
            {
                // UnitBarcodeFlag is "0" when no barcode-unit row matched the line's ItemId and
                // Barcode, and then margin uses ActualQty, the stock-unit quantity. Any other
                // value, null included, uses DeliveryQty. Example: ActualPrice 12, CostPrice 10
                // and ActualQty 24 give (12 - 10) * 24 = 48.
                if (this.UnitBarcodeFlag == "0")
                {
                    return (ActualPrice - this.CostPrice) * this.ActualQty;
                }
                else
                {
                    return (ActualPrice - this.CostPrice) * this.DeliveryQty;
                }
            }
        }

        [Desc("配送中心库存数量"), Derive("s.StockQty")]
        public double StockQty { get; set;}
        [Desc("要货机构库存数量"), Derive("t.StockQty")]
        public double EnquiryStockQty { get; set; }
        
        [Desc("生产日期")]
        public DateTime ProductionDate { get; set; }

        [Desc("保质天数"), Derive("b.ShelfLife")]
        public int ShelfLife { get; set; }

        [Desc("保质期")]
        public DateTime ValidDate { get; set; }

        [Desc("批次管理标识"), Derive("b.BatchMGTFlag")]
        public string BatchMGTFlag { get; set; }

        [Desc("批次号")]
        public string BatchId { get; set; }
        [Desc("强配标志")]
        public string RecommendFlag { get; set; }

        [Desc("经营方式"), Derive("b.SellWay")]
        public string SellWay { get; set; }

        [Desc("货架编码")]
        public string ItemShelfId { get; set; }

        /// <summary>
        /// Joins the names of the delivery centre's shelves that hold this item. Each name gets a
        /// leading ';', FOR XML PATH('') concatenates them, and STUFF removes the first character,
        /// so shelves A and B give A;B.
        /// </summary>
        [Desc("货架名称"), Derive(@" stuff(( select   ';' + ishelf.Name
							   from     dbo.ItemShelf ishelf
										left join dbo.ItemShelfEntry ise on ishelf.UniquenessStr = ise.UniquenessStr
							   where    ishelf.BranchId = d.DCBranchId
										and ise.ItemId =a.ItemId
							 for
							   xml path('')
							 ), 1, 1, '') ")]
        public string ItemShelfName { get; set; }

        [Desc("要货数量")]
        public double EnquiryQty { get; set; }

        [Desc("计价方式"), Derive("b.ValuationFlag")]
        public string ValuationFlag { get; set; }

        /// <summary>
        /// Derived as 0 or 1 but typed as string, which is why DeliveryProfit compares it with "0".
        /// </summary>
        [Derive("case when e.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag { get; set; }

        [Desc("赠送标志"), CharBool]
        public bool GiveFlag { get; set; }

        [Desc("商品档案的配送规格"), Derive("b.DeliveryUnitFactor")]
        public double ItemUnitFactor { get; set; }

        /// <summary>
        /// Marked Calc yet a plain auto-property: it holds whatever the caller assigns and computes
        /// nothing here.
        /// </summary>
        [Desc("要货数量的库存单位数量"), Calc]
        public double EnquiryActualQty { get; set; }
		#endregion persist property

		#region children navigate property

		#endregion children navigate property
	}

}
