/*
 * Holds one line of a simplified stocktaking sheet, listed in ascending Sequence order. The line
 * is joined to ItemBarcodeUnit on both its own Barcode and its ItemId, so a line recorded under a
 * unit barcode takes that barcode's name, unit and retail price. Otherwise it falls back to the
 * item's base unit and the branch price or the item price. ItemName uses the item name when
 * BarcodeName is null or no barcode row matched. It appends the unit name in brackets when
 * BarcodeName is blank, for example Cola(Case), and otherwise uses BarcodeName itself.
 * UnitBarcodeFlag is '1' exactly when a unit-barcode row matched, and UnitName picks the unit the
 * same way.
 */
using System;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 简化快速盘点单子表实体
    /// </summary>
    [Desc("快速盘点单子表")]
    [Table("BriefStocktakingEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId
                   left join Unit c on c.Id = b.UnitId 
                   left join BriefStocktaking d on d.id= a.SheetId
                   left join ItemBranch e on e.ItemId=a.itemId and e.BranchId=d.BranchId
                   left join ItemBarcodeUnit f on a.Barcode=f.Barcode and a.ItemId=f.ItemId
                   left join Unit g on g.Id = f.UnitId")]
    [OrderBy(@" a.Sequence asc ")]
    public class BriefStocktakingEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK, Desc("流水号")]
        public Double FlowId { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号")]
        [Derive("a.SheetId")]
        public String SheetId { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        [Desc("序号")]
        public Int32 Sequence { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        [Desc("商品编码")]
        public String ItemId { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [Desc("商品名称")]
        [Derive(@"case when rtrim(f.BarcodeName) is null then b.Name
					    else case when rtrim(f.BarcodeName) = ''
							    then b.Name + '('+g.Name+')'
							    else f.BarcodeName
						    end
				    end")]
        public String ItemName { get; set; }
        /// <summary>
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        public String Barcode { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        public String UnitId { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        [Derive(@"case when f.itemId is null then  c.Name else g.Name end")]
        public String UnitName { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        [Desc("规格")]
        [Derive("b.Size")]
        public String Size { get; set; }
        /// <summary>
        /// 采购规格
        /// </summary>
        [Desc("采购规格")]
        public Double UnitFactor { get; set; }
        /// <summary>
        /// 盘点数量
        /// </summary>
        [Desc("盘点数量")]
        public Double StocktakingQty { get; set; }
        /// <summary>
        /// 盘点件数
        /// </summary>
        [Desc("盘点件数")]
        public Double PieceQty { get; set; }
        /// <summary>
        /// 库存单位数量
        /// </summary>
        [Desc("库存单位数量")]
        public Double ActualQty { get; set; }
        /// <summary>
        /// 系统库存
        /// </summary>
        [Desc("系统库存")]
        public Double SystemQty { get; set; }
        /// <summary>
        /// 盈亏数量
        /// </summary>
        [Desc("盈亏数量")]
        public Double BalanceQty { get; set; }
        /// <summary>
        /// 成本价
        /// </summary>
        [Desc("成本价")]
        public Double CostPrice { get; set; }
        /// <summary>
        /// 成本金额
        /// </summary>
        [Desc("成本金额")]
        [Derive("ActualQty * CostPrice")]
        public Double SumPrice { get; set; }
        /// <summary>
        /// 盈亏金额
        /// </summary>
        [Desc("盈亏金额")]
        public Double BalanceAmount { get; set; }
        /// <summary>
        /// 零售价
        /// </summary>
        [Desc("零售价")]
        [Derive("isnull(f.RetailPrice,isnull(e.RetailPrice,b.RetailPrice))")]
        public Double CRetailPrice { get; set; }
        /// <summary>
        /// 零售金额
        /// </summary>
        [Desc("零售金额")]
        [Derive("isnull(f.RetailPrice,isnull(e.RetailPrice,b.RetailPrice)*a.UnitFactor)*StocktakingQty")]
        public Double CRetailSubAmt { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        [Desc("税率")]
        public Double TaxRate { get; set; }
        /// <summary>
        /// 进项税率
        /// </summary>
        [Desc("进项税率")]
        public Double InTaxRate { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public String Memo { get; set; }

        /// <summary>
        /// 成本金额
        /// </summary>
        [Desc("成本金额")]
        [Calc]
        public Double CostAmt
        {
            // CostAmt is marked Calc and computed in memory from the current CostPrice and
            // ActualQty. It therefore reflects edits to either property before saving, while
            // SumPrice carries the same product as read by the query. For example, CostPrice 2.5
            // and ActualQty 12 give 30. CRetailSubAmt, by contrast, comes only from the query. It
            // uses the unit-barcode price times StocktakingQty when a barcode row matched,
            // otherwise the branch price or the item price times UnitFactor times StocktakingQty.
            get { return CostPrice * ActualQty; }
        }
        /// <summary>
        /// 经营方式
        /// </summary>
        [Desc("经营方式")]
        [Derive("b.SellWay")]
        public String SellWay { get; set; }

        /// <summary>
        /// 单位条码标识
        /// </summary>
        [Derive("case when f.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag { get; set; }
    }
}
