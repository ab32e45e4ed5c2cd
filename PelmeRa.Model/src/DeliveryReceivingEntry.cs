/*
 * Models one line of a delivery receiving sheet over the DeliveryReceivingEntry table, linked to
 * its header through SheetId. It stores received quantities, prices and dates. It derives names,
 * item settings and stock from the joined item, unit, barcode-unit and stock rows, and its getters
 * compute the total and the untaxed amount.
 */
namespace PelmeRa.Model
{
	using System;

    using LanteTec.Model;
    
    /// <summary>
    /// Stock is read only at the receiving branch (d.BranchId), unlike the delivery line, which
    /// also reads the delivery centre. No OrderBy is declared, so this class does not set row
    /// order.
    /// </summary>
    [Desc("配送收货单子表")]
    [LanteTec.Model.Table("DeliveryReceivingEntry")]
	[LanteTec.Model.JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = a.UnitId
                   left join DeliveryReceiving d on d.id= a.SheetId
                   left join itemBarcodeUnit e on e.itemid =a.itemId and e.Barcode = a.Barcode
                   left join Stock s on s.ItemId=a.ItemId and s.BranchId=d.BranchId")]
    public class DeliveryReceivingEntry : LanteTec.Model.Entity
	{
        public DeliveryReceivingEntry()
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
        /// Same fallback as the delivery line. It gives the item name when no barcode-unit name
        /// exists, the item name plus the unit in brackets when that name is blank, and the barcode
        /// name otherwise.
        /// </summary>
        [Desc("商品名称"), Derive(@"case when rtrim(e.BarcodeName) is null then b.Name
					    else case when rtrim(e.BarcodeName) = ''
							    then b.Name + '('+c.Name+')'
							    else e.BarcodeName
						    end
				    end")]
		public string ItemName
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

		[Desc("收货数量")]
		public double ReceiveQty
		{ get; set; }

		[Desc("配送规格")]
		public double UnitFactor
		{ get; set; }

		[Desc("数量")]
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

        [Desc("零售金额")]
        public double CRetailSubAmt
        { get; set; }

        [Desc("税率")]
        public double TaxRate
        { get; set; }

        [Desc("进项税率")]
        public double InTaxRate
        { get; set; }

		[Desc("保质天数"),Derive("b.ShelfLife")]
		public int ShelfLife
		{ get; set; }

		[Desc("生产日期")]
		public DateTime ProductionDate
		{ get; set; }

		[Desc("保质期")]
		public DateTime ValidDate
		{ get; set; }

		[Desc("库存数量"), Derive("s.StockQty")]
		public double StockQty
		{ get; set; }

		[Desc("备注")]
		public string Memo
		{ get; set; }

		/// <summary>
		/// TaxRate is a fraction, not a percentage: SubAmt 106 with TaxRate 0.06 gives 100.
		/// </summary>
		[Desc("未税金额"), Calc]
		public double UnTaxSubAmt
		{ get { return SubAmt / (1 + TaxRate); } }

        [Desc("经营方式"), Derive("b.SellWay")]
        public string SellWay
        { get; set; }

        [Desc("批次管理标识"), Derive("b.BatchMGTFlag")]
        public string BatchMGTFlag { get; set; }

        [Desc("批次号")]
        public string BatchId { get; set; }

        /// <summary>
        /// The string 0 or 1, depending on whether a barcode-unit row matched ItemId and Barcode.
        /// </summary>
        [Derive("case when e.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag { get; set; }

        /// <summary>
        /// Marked Calc but only an auto-property: it carries whatever value the caller sets.
        /// </summary>
        [Desc("配送数量"), Calc]
        public double DeliveryQty
        { get; set; }

		#endregion persist property

		#region children navigate property

		#endregion children navigate property
	}

}
