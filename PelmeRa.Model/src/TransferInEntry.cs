/*
 * Maps one line of a transfer-in sheet in table TransferInEntry. It joins item b, unit c, header
 * d, ItemBranch e, barcode unit f and stock s, and e and s are matched on the header's BranchId,
 * the receiving branch. ItemName is the item name when there is no barcode name, the item name
 * plus the unit in parentheses when the barcode name is blank, and the barcode name otherwise. The
 * calculated properties chain: RetailPrice picks a stored or catalog price, RetailSubAmt
 * multiplies it by the quantity that UnitBarcodeFlag selects, and the untaxed values divide by 1 +
 * TaxRate.
 */
using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    /// <summary>
    /// 调拨出库单子表 
    /// </summary>
    [Desc("调拨出库单子表"), Table("TransferInEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = a.UnitId
                   left join TransferIn d on d.id= a.SheetId
                   left join ItemBranch e on e.ItemId=a.itemId and e.BranchId=d.BranchId
                   left join ItemBarcodeUnit f on f.ItemId=a.ItemId and f.Barcode=a.Barcode 
                   left join Stock s on s.ItemId=a.ItemId and s.BranchId=d.BranchId")]
    public class TransferInEntry : Entity
    {
        #region Model
        /// <summary>
        /// 流动号
        /// </summary>
        [PK, Desc("流水号")]
        public double FlowId { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号"), Derive("a.SheetId")]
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
        [Desc("商品名称"), Derive(@"case when rtrim(f.BarcodeName) is null then b.Name
					    else case when rtrim(f.BarcodeName) = ''
							    then b.Name + '('+c.Name+')'
							    else f.BarcodeName
						    end
				    end")]
        public string ItemName { get; set; }
        /// <summary>
        /// 单位编码
        /// </summary>
        [Desc("单位")]
        public string UnitId { get; set; }
        /// <summary>
        /// 单位名称
        /// </summary>
        [Desc("单位"), Derive("c.Name")]
        public string UnitName { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        [Desc("规格"), Derive("b.Size")]
        public string Size { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        [Desc("调拨入库数量")]
        public double TransferInQty { get; set; }
        /// <summary>
        /// 折合标准单位比率
        /// </summary>
        [Desc("配送规格")]
        public double UnitFactor { get; set; }
        /// <summary>
        /// 标准单位数量
        /// </summary>
        [Desc("库存单位数量")]
        public double ActualQty { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        [Desc("件数")]
        public double PieceQty { get; set; }
        /// <summary>
        /// 批发价
        /// </summary>
        [Desc("单价")]
        public double ActualPrice { get; set; }
        /// <summary>
        /// 批发价
        /// </summary>
        [Desc("件价")]
        public double PiecePrice { get; set; }
        /// <summary>
        /// 批发金额
        /// </summary>
        [Desc("金额")]
        public double SubAmt { get; set; }
        /// <summary>
        /// 行费
        /// </summary>
        [Desc("行费")]
        public double IndustryAmt { get; set; }
        /// <summary>
        /// 合计金额
        /// </summary>
        [Desc("合计"), Calc]
        public double TotalAmt {
            // Adds the wholesale amount and the line fee with no rounding; for example, SubAmt 100
            // and IndustryAmt 5 give 105.
            get { return SubAmt + IndustryAmt; }
        }
        /// <summary>
        /// 批发税率
        /// </summary>
        [Desc("税率")]
        public double TaxRate { get; set; }
        /// <summary>
        /// 成本税率
        /// </summary>
        [Desc("进项税率")]
        public double InTaxRate { get; set; }
        /// <summary>
        /// 保质期
        /// </summary>
        [Desc("保质天数"), Derive("b.ShelfLife")]
        public int ShelfLife { get; set; }
        /// <summary>
        /// 调入机构库存数量
        /// </summary>
        [Desc("调入机构库存数量"), Derive("s.StockQty")]
        public double StockQty { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("零售价"), Derive(@"isnull(e.RetailPrice,b.RetailPrice)")]
        public double CRetailPrice { get; set; }
        /// <summary>
        /// 零售金额
        /// </summary>
        [Desc("零售金额"), Derive("isnull(e.RetailPrice,b.RetailPrice)*ActualQty")]
        public double CRetailSubAmt { get; set; }
        /// <summary>
        /// 临时零售价
        /// </summary>
        [Column("RetailPrice")]
        public double TempRetailPrice { get; set; }
        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("零售价"), Calc]
        public double RetailPrice {
            // Column RetailPrice is read into TempRetailPrice. This property returns that stored
            // price when it is set. Otherwise it returns CRetailPrice, which is the receiving
            // branch's ItemBranch retail price, or the item's own retail price when the branch
            // price is null.
            get {
                // A stored value that BaseUtil.Dequal matches to 0 counts as no stored price. A
                // line whose retail price really is 0 therefore shows the catalog price: stored 0
                // with a catalog price of 3.5 gives 3.5.
                if (!BaseUtil.Dequal(TempRetailPrice, 0)) {
                    return TempRetailPrice;
                } else {
                    return CRetailPrice;
                }
            }
            // Writes only the stored column; assigning 0 clears the override, and the getter falls
            // back to CRetailPrice again.
            set { TempRetailPrice = value; }
        }
        /// <summary>
        /// 零售金额
        /// </summary>
        [Desc("零售金额"), Calc]
        public double RetailSubAmt {
            // UnitBarcodeFlag is "0" when ItemBarcodeUnit has no row for this item and barcode, so
            // the price multiplies the stock-unit ActualQty. Any other value, null included,
            // multiplies TransferInQty. Example: price 2.5, ActualQty 12 and TransferInQty 1 give
            // 30 with flag "0" and 2.5 with flag "1". The derived CRetailSubAmt always uses
            // ActualQty, so the two can differ.
            get { return (UnitBarcodeFlag == "0") ? RetailPrice * ActualQty : RetailPrice * TransferInQty; }
        }
        /// <summary>
        /// 未税成本
        /// </summary>
        [Desc("未税成本"), Calc]
        public double UnTaxActualPrice {
            // TaxRate is used as a fraction: ActualPrice 11.3 at TaxRate 0.13 gives 10. With
            // TaxRate -1, the double division yields infinity or NaN rather than throwing.
            get { return ActualPrice / (1 + TaxRate); }
        }
        /// <summary>
        /// 未税金额
        /// </summary>
        [Desc("未税金额"), Calc]
        public double UnTaxAmt {
            // Applies the same tax removal to the line amount: SubAmt 113 at 0.13 gives 100. The
            // header has no TaxRate, so untaxed totals have to be built from these per-line
            // values.
            get { return SubAmt / (1 + TaxRate); }
        }
        /// <summary>
        /// 零售未税金额
        /// </summary>
        [Desc("零售未税金额"), Calc]
        public double RetailUnTaxAmt {
            // Untaxes the retail amount with the wholesale TaxRate, not InTaxRate; RetailSubAmt 30
            // at 0.13 gives about 26.55.
            get { return RetailSubAmt / (1 + TaxRate); }
        }
        /// <summary>
        /// 经营方式
        /// </summary>
        [Desc("经营方式"), Derive("b.SellWay")]
        public string SellWay { get; set; }
        /// <summary>
        /// 批次管理标识
        /// </summary>
        [Desc("批次管理标识"), Derive("b.BatchMGTFlag")]
        public string BatchMGTFlag { get; set; }
        /// <summary>
        /// 批次号
        /// </summary>
        [Desc("批次号")]
        public string BatchId { get; set; }
        /// <summary>
        /// 是否有辅单位标识
        /// </summary>
        [Derive(@"case when f.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag { get; set; }
        #endregion Model
    }
}
