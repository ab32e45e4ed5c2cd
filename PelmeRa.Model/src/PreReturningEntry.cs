/*
 * Describes one line of a purchase pre-return sheet, stored in PreReturningEntry and tied to its
 * header by SheetId. Besides the stored quantities and prices it pulls in names, Size, SellWay,
 * ValuationFlag, stock and retail price through the item, unit, item-branch, barcode-unit and
 * stock joins. It derives the tax-free price and amount in code from ActualPrice, SubAmt and
 * TaxRate.
 */
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// The header is joined twice, as d and g, both on SheetId: d's BranchId picks the ItemBranch
    /// row e and g's picks the Stock row h. StockQty is therefore the item's stock at the sheet's
    /// return warehouse. CRetailPrice prefers e.RetailPrice and falls back to b.RetailPrice when it
    /// is null, and CRetailSubAmt multiplies it by ActualQty, for example 3.5 × 4 = 14. ItemName
    /// follows the same BarcodeName rules as the inquiry line, using f, while UnitName here is
    /// always c.Name.
    /// </summary>
    [Table("PreReturningEntry")]
    [Desc("采购预退单子表")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = a.UnitId
                   left join PreReturning d on d.id= a.SheetId
                   left join ItemBranch e on e.ItemId=a.itemId and e.BranchId=d.BranchId
                   left join ItemBarcodeUnit f on f.ItemId=a.ItemId and f.Barcode=a.Barcode
                   left join PreReturning g on g.Id=a.SheetId
                   left join Stock h on h.BranchId = g.BranchId and h.ItemId = a.ItemId")]
    public class PreReturningEntry : Entity
    {
        #region Model
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        [Desc("单据编码")]
        public string SheetId { get; set; }
        /// <summary>
        ///国际条码
        /// </summary>
        [Desc("国际条码")]
        public string Barcode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [Derive(@"case when rtrim(f.BarcodeName) is null then b.Name
					else case when rtrim(f.BarcodeName) = ''
							then b.Name + '('+c.Name+')'
							else f.BarcodeName
						end
				  end")]
        [Desc("商品名称")]
        public string ItemName { get; set; }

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
        /// 单位
        /// </summary>
        [Desc("单位")]
        public string UnitId { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [Derive("c.Name")]
        [Desc("单位")]
        public string UnitName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [Derive("b.Size")]
        [Desc("规格")]
        public string Size { get; set; }
        /// <summary>
        /// 采购规格
        /// </summary>
        [Desc("采购规格")]
        public double UnitFactor { get; set; }
        /// <summary>
        /// 退货数量
        /// </summary>
        [Desc("退货数量")]
        public double ReturnQty { get; set; }
        /// <summary>
        /// 库存单位数量
        /// </summary>
        [Desc("库存单位数量")]
        public double ActualQty { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        [Desc("单价")]
        public double ActualPrice { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        [Desc("单价")]
        public double HidActualPrice { get; set; }
        /// <summary>
        /// 金额	
        /// </summary>
        [Desc("金额	")]
        public double SubAmt { get; set; }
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
        /// 库存数量
        /// </summary>
        [Derive("h.StockQty")]
        [Desc("库存数量")]
        public double StockQty { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
        /// <summary>
        /// 零售价
        /// </summary>
        [Derive("isnull(e.RetailPrice,b.RetailPrice)")]
        [Desc("零售价")]
        public double CRetailPrice { get; set; }
        /// <summary>
        /// 零售金额
        /// </summary>
        [Derive("isnull(e.RetailPrice,b.RetailPrice)*ActualQty")]
        [Desc("零售金额")]
        public double CRetailSubAmt { get; set; }
        /// <summary>
        /// 经营方式
        /// </summary>
        [Derive("b.SellWay")]
        [Desc("经营方式")]
        public string SellWay { get; set; }

        /// <summary>
        /// 未税单价
        /// </summary>
        [Calc]
        [Desc("未税单价")]
        public double UnTaxActualPrice
        {
            // Treats TaxRate as a fraction added to one: ActualPrice 11.3 with TaxRate 0.13 gives
            // 11.3 / 1.13 = 10. Nothing is rounded, and a TaxRate of 0 returns ActualPrice
            // unchanged.
            get { return ActualPrice / (1.0 + TaxRate); }
        }

        /// <summary>
        /// 未税金额
        /// </summary>
        [Calc]
        [Desc("未税金额")]
        public double UnTaxAmt
        {
            // Applies the same division to the line amount: SubAmt 113 at TaxRate 0.13 gives 100.
            // It reads SubAmt as stored and does not rebuild it from price and quantity.
            get { return SubAmt / (1.0 + TaxRate); }
        }

        /// <summary>
        /// Yields 1 when an ItemBarcodeUnit row exists for this item and barcode and 0 otherwise,
        /// though the property type is string.
        /// </summary>
        [Derive("case when f.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag { get; set; }

        /// <summary>
        /// 计价方式
        /// </summary>
        [Derive(@"b.ValuationFlag")]
        [Desc("计价方式")]
        public string ValuationFlag { get; set; }

        /// <summary>
        /// 批次号
        /// </summary>
        [Desc("批次号")]
        public string BatchId { get; set; }
        #endregion
    }
}
