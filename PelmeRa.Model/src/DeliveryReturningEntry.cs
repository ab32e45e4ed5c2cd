/*
 * Maps one line of a delivery-return sheet, tied to its header by SheetId and the d join. StockQty
 * comes from Stock at the header's BranchId, while the receiving line joins Stock at DCBranchId.
 * The item name, size, shelf life, sell way, valuation and batch flags, and ItemUnitFactor (from
 * the item's DeliveryUnitFactor) all come from Item. UnTaxSubAmt divides SubAmt by 1 + TaxRate, so
 * the tax rate is taken as a fraction, e.g. 113 / 1.13 = 100. ReceiveQty and ApplyReturnQty are
 * Calc values with no Derive expression, so only code that sets them fills them.
 */
using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 配退单子表
    /// </summary>
	[Desc("配退单子表"), Table("DeliveryReturningEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = a.UnitId
                   left join DeliveryReturning d on d.id= a.SheetId
                   left join ItemBranch e on e.ItemId=a.itemId and e.BranchId=d.BranchId
                   left join ItemBarcodeUnit f on f.ItemId=a.ItemId and f.Barcode=a.Barcode 
                   left join Stock s on s.ItemId=a.ItemId and s.BranchId=d.BranchId")]
    public class DeliveryReturningEntry : Entity
    {
        #region 表字段
        /// <summary>
        /// 流水号
        /// </summary>	
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>	
        [Desc("单据编号")]
        [Derive("a.SheetId")]
        public string SheetId { get; set; }
        /// <summary>
        /// 序号
        /// </summary>	
        [Desc("序号")]
        public int Sequence { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>	
        [Desc("商品编码")]
        public string ItemId { get; set; }
        /// <summary>
        /// 国际条码
        /// </summary>	
        [Desc("国际条码")]
        public string Barcode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>	
        [Desc("商品名称")]
        [Derive(@"case when rtrim(f.BarcodeName) is null then b.Name
					    else case when rtrim(f.BarcodeName) = ''
							    then b.Name + '('+c.Name+')'
							    else f.BarcodeName
						    end
				    end")]
        public string ItemName { get; set; }
        /// <summary>
        /// 单位
        /// </summary>	
        [Desc("单位")]
        public string UnitId { get; set; }
        /// <summary>
        /// 单位
        /// </summary>	
        [Desc("单位")]
        [Derive("c.Name")]
        public string UnitName { get; set; }
        /// <summary>
        /// 规格
        /// </summary>	
        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }
        /// <summary>
        /// 配退数量
        /// </summary>	
        [Desc("配退数量")]
        public double ReturnQty { get; set; }
        /// <summary>
        /// 配送规格
        /// </summary>	
        [Desc("配送规格")]
        public double UnitFactor { get; set; }
        /// <summary>
        /// 库存单位数量
        /// </summary>	
        [Desc("库存单位数量")]
        public double ActualQty { get; set; }
        /// <summary>
        /// 件数
        /// </summary>	
        [Desc("件数")]
        public double PieceQty { get; set; }
        /// <summary>
        /// 单价
        /// </summary>	
        [Desc("单价")]
        public double ActualPrice { get; set; }
        /// <summary>
        /// 件价
        /// </summary>	
        [Desc("件价")]
        public double PiecePrice { get; set; }
        /// <summary>
        /// 金额
        /// </summary>	
        [Desc("金额")]
        public double SubAmt { get; set; }
        /// <summary>
        /// 行费
        /// </summary>	
        [Desc("行费")]
        public double IndustryAmt { get; set; }
        /// <summary>
        /// 合计
        /// </summary>	
        [Desc("合计")]
        [Calc]
        public double TotalAmt { get { return SubAmt + IndustryAmt; } }
        /// <summary>
        /// 税率
        /// </summary>	
        [Desc("税率")]
        public double TaxRate { get; set; }
        /// <summary>
        /// 进项税率
        /// </summary>	
        [Desc("进项税率")]
        public double InTaxRate { get; set; }
        /// <summary>
        /// 未税金额
        /// </summary>	
        [Desc("未税金额")]
        [Calc]
        public double UnTaxSubAmt { get { return SubAmt / (1 + TaxRate); } }
        /// <summary>
        /// 库存数量
        /// </summary>	
        [Desc("库存数量")]
        [Derive("s.StockQty")]
        public double StockQty { get; set; }
        /// <summary>
        /// 备注
        /// </summary>	
        [Desc("备注")]
        public string Memo { get; set; }
        /// <summary>
        /// 参考零售价
        /// </summary>
        [Desc("参考零售价")]
        [Derive("isnull(e.RetailPrice,b.RetailPrice)")]
        public double CRetailPrice { get; set; }
        /// <summary>
        /// 零售价
        /// </summary>
        [Column("RetailPrice")]
        public double TempRetailPrice { get; set; }
        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("零售价")]
        [Calc]
        public double RetailPrice
        {
            // Gives the stored RetailPrice column unless BaseUtil.Dequal, called with 0 and 4,
            // matches it to 0; in that case it uses CRetailPrice.
            get
            {
                // A stored price that is not matched to 0 wins outright, whatever CRetailPrice
                // holds, including a negative value.
                if (!BaseUtil.Dequal(TempRetailPrice, 0, 4))
                    return TempRetailPrice;
                // CRetailPrice is isnull(e.RetailPrice, b.RetailPrice). For example, with no
                // ItemBranch row for the header's branch and an item price of 3.2, this returns
                // 3.2.
                return CRetailPrice;
            }
            // Writes only the stored column; setting 0 makes later reads fall back to CRetailPrice
            // again.
            set { TempRetailPrice = value; }
        }
        /// <summary>
        /// 零售金额
        /// </summary>
        [Desc("零售金额")]
        [Column("RetailSubAmt")]
        public double TempRetailSubAmt { get; set; }
        /// <summary>
        /// 零售金额
        /// </summary>
        [Desc("零售金额")]
        [Calc]
        public double RetailSubAmt
        {
            // Uses the stored-or-computed rule, and its fallback reads RetailPrice, which may
            // itself fall back to CRetailPrice.
            get
            {
                // Example: stored amount 0, stored price 0, CRetailPrice 3.2, ActualQty 5 gives
                // 3.2 × 5 = 16. It multiplies ActualQty, not ReturnQty, so the two quantities give
                // different results whenever they differ.
                if (!BaseUtil.Dequal(TempRetailSubAmt, 0, 4))
                    return TempRetailSubAmt;
                else
                    return RetailPrice * ActualQty;
            }
            // Writes only the stored RetailSubAmt column, which the header's t join sums with
            // nulls as 0. A line left at 0 therefore adds 0 to SumCRetailSubAmt rather than its
            // computed fallback.
            set { TempRetailSubAmt = value; }
        }
        /// <summary>
        /// 经营方式
        /// </summary>
        [Desc("经营方式")]
        [Derive("b.SellWay")]
        public string SellWay { get; set; }
        /// <summary>
        /// 保质天数
        /// </summary>	
        [Desc("保质天数")]
        [Derive("b.ShelfLife")]
        public int ShelfLife { get; set; }
        /// <summary>
        /// 计价方式
        /// </summary>
        [Desc("计价方式")]
        [Derive("b.ValuationFlag")]
        public string ValuationFlag { get; set; }
        /// <summary>
        /// 批次管理标识
        /// </summary>
        [Desc("批次管理标识")]
        [Derive("b.BatchMGTFlag")]
        public string BatchMGTFlag { get; set; }
        /// <summary>
        /// 批次号
        /// </summary>
        [Desc("批次号")]
        public string BatchId { get; set; }
        /// <summary>
        /// 商品国际条码绑定单位条码标志
        /// </summary>
        [Derive("case when f.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag { get; set; }
        /// <summary>
        /// 配送收货单时为收货数量
        /// </summary>
        [Desc("配送收货单时为收货数量")]
        [Calc]
        public double ReceiveQty { get; set; }
        /// <summary>
        /// 配退申请单时为申请退货数量
        /// </summary>
        [Desc("配退申请单时为申请退货数量")]
        [Calc]
        public double ApplyReturnQty { get; set; }
        /// <summary>
        /// 商品档案的配送规格
        /// </summary>
        [Desc("商品档案的配送规格")]
        [Derive("b.DeliveryUnitFactor")]
        public double ItemUnitFactor { get; set; }
        #endregion
    }
}
