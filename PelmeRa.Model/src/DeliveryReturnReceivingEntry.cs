/*
 * Maps one line of a delivery-return receiving sheet, tied to its header by SheetId and the d
 * join. Item and Supplier supply the name, size, shelf life, sell way, batch flag and main
 * supplier. ItemBranch at the header's BranchId supplies the branch retail price, and Stock at the
 * header's DCBranchId supplies StockQty. ItemName uses the barcode-unit name when it is non-blank.
 * It falls back to the item name when that name is null or no barcode-unit row matched, and turns
 * a blank one into item plus unit, e.g. "Milk" and "Box" give "Milk(Box)". TotalAmt adds SubAmt
 * and IndustryAmt, e.g. 100 + 2.5 = 102.5.
 */
using System;
using ZalvoRa.Core;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 配退收货单子表
    /// </summary>
	[Desc("配退收货单子表"), Table("DeliveryReturnReceivingEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId
                   left join Supplier p on b.SupplierId=p.Id
                   left join Unit c on c.Id = a.UnitId
                   left join DeliveryReturnReceiving d on d.id= a.SheetId
                   left join ItemBranch e on e.ItemId=a.itemId and e.BranchId=d.BranchId
                   left join ItemBarcodeUnit f on f.ItemId=a.ItemId and f.Barcode=a.Barcode 
                   left join Stock s on s.ItemId=a.ItemId and s.BranchId=d.DCBranchId")]
    public class DeliveryReturnReceivingEntry : Entity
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
        /// 收货数量
        /// </summary>	
        [Desc("收货数量")]
        public double ReceiveQty { get; set; }
        /// <summary>
        /// 配送规格
        /// </summary>	
        [Desc("配送规格")]
        public double UnitFactor { get; set; }
        /// <summary>
        /// 数量
        /// </summary>	
        [Desc("数量")]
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
        /// 保质天数
        /// </summary>	
        [Desc("保质天数")]
        [Derive("b.ShelfLife")]
        public int ShelfLife { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>	
        [Desc("生产日期")]
        public DateTime ProductionDate { get; set; }
        /// <summary>
        /// 保质期
        /// </summary>	
        [Desc("保质期")]
        public DateTime ValidDate { get; set; }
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
            // Returns the value stored in the RetailPrice column unless BaseUtil.Dequal, called
            // with 0 and 4, matches it to 0; in that case the reference price CRetailPrice is
            // used.
            get
            {
                // Any stored price that Dequal does not match to 0 is returned as is, even when it
                // is lower than the reference price or negative.
                if (!BaseUtil.Dequal(TempRetailPrice, 0, 4))
                    return TempRetailPrice;
                // Example: stored price 0, no ItemBranch price, item price 5.5;
                // isnull(e.RetailPrice, b.RetailPrice) makes CRetailPrice 5.5, so 5.5 is returned.
                // A branch price of 6 would take precedence over the item price.
                return CRetailPrice;
            }
            // Writes only the stored column, so setting 0 brings the CRetailPrice fallback back on
            // the next read.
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
            // Follows the same stored-or-computed rule as RetailPrice, but its fallback multiplies
            // RetailPrice, so it can chain all the way down to CRetailPrice.
            get
            {
                // Example: stored amount 0, stored price 0, CRetailPrice 5.5, ActualQty 4 gives
                // 5.5 × 4 = 22. A nonzero stored amount is returned unchanged even after ActualQty
                // or RetailPrice change.
                if (!BaseUtil.Dequal(TempRetailSubAmt, 0, 4))
                    return TempRetailSubAmt;
                else
                    return RetailPrice * ActualQty;
            }
            // Writes only the stored RetailSubAmt column that the header's t join sums; a line
            // left at 0 there is summed as 0, not as the computed fallback.
            set { TempRetailSubAmt = value; }
        }
        /// <summary>
        /// 经营方式
        /// </summary>
        [Desc("经营方式")]
        [Derive("b.SellWay")]
        public string SellWay { get; set; }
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
        /// 货架编码
        /// </summary>
        [Desc("货架编码")]
        public string ItemShelfId { get; set; }
        /// <summary>
        /// 商品国际条码绑定单位条码标志
        /// </summary>
        [Derive("case when f.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag { get; set; }
        /// <summary>
        /// 主供应商
        /// </summary>
        [Desc("主供应商")]
        [Derive("p.Name")]
        public string SupplierName { get; set; }
        /// <summary>
        /// 原单配退数量
        /// </summary>
        [Desc("原单配退数量")]
        [Calc]
        public double ReturnQty { get; set; }
        #endregion
    }
}
