using System;
using System.Linq;

using ZalvoRa.Core;
using LanteTec.Model;
namespace PelmeRa.Model
{
    /// <summary>
    /// 销售退货单子表
    /// </summary>
    [Table("SalesReturningEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = a.UnitId
                   left join ItemCls cl on cl.Id = b.ItemClsId
                   left join ItemBrand br on br.Id = b.ItemBrandId 
                   left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode
                   left join SalesReturning f on f.id= a.SheetId
                   left join ItemBranch g on g.ItemId=a.itemId and g.BranchId=f.BranchId
                   left join (select distinct b.ItemId,a.ParentItemId 
                                from ItemCombine a
                           left join ItemCombineEntry b on a.ParentItemId = b.CombineId
                               where a.CombineSplitFlag = '2') sx on sx.ItemId = a.ItemId
                   left join Stock h on h.ItemId=isnull(sx.ParentItemId,a.ItemId) and h.BranchId = f.BranchId
    ")]
    [Desc("销售退货单子表")]
    public class SalesReturningEntry : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public Double FlowId { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号")]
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
        /// 国际条码
        /// </summary>
        [Desc("国际条码")]
        public String Barcode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Derive(@"case when rtrim(e.BarcodeName) is null then b.Name
					else case when rtrim(e.BarcodeName) = ''
							then b.Name + '('+c.Name+')'
							else e.BarcodeName
						end
				  end")]
        [Desc("商品名称")]
        public String ItemName { get; set; }
        /// <summary>
        /// 商品类别
        /// </summary>
        [Derive("cl.Name")]
        [Desc("商品类别")]
        public String ItemClsName { get; set; }

        /// <summary>
        /// 商品品牌
        /// </summary>
        [Derive("br.Name")]
        [Desc("商品品牌")]
        public String ItemBrandName { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [Desc("单位")]
        public String UnitId { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [Derive("c.Name")]
        [Desc("单位")]
        public String UnitName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [Derive("b.Size")]
        [Desc("规格")]
        public String Size { get; set; }

        /// <summary>
        /// 批发规格
        /// </summary>
        [Desc("批发规格")]
        public Double UnitFactor { get; set; }

        /// <summary>
        /// 退货数量
        /// </summary>
        [Desc("退货数量")]
        public Double ReturnQty { get; set; }

        /// <summary>
        /// 库存单位数量
        /// </summary>
        [Desc("库存单位数量")]
        public Double ActualQty { get; set; }

        /// <summary>
        /// 件数
        /// </summary>
        [Desc("件数")]
        public Double PieceQty { get; set; }

        /// <summary>
        /// 参考批发价
        /// </summary>
        [Desc("参考批发价")]
        public Double JzSalesPrice { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        [Desc("单价")]
        public Double ActualPrice { get; set; }

        /// <summary>
        /// 件价
        /// </summary>
        [Desc("件价")]
        public Double PiecePrice { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        [Desc("金额")]
        public Double SubAmt { get; set; }

        /// <summary>
        /// 行费
        /// </summary>
        [Desc("行费")]
        public Double IndustryAmt { get; set; }

        /// <summary>
        /// 原价
        /// </summary>
        [Desc("原价")]
        public Double OriginPrice { get; set; }
        /// <summary>
        /// 原价金额
        /// </summary>
        [Calc]
        [Desc("原价金额")]
        public Double OriginSubAmt
        {
            // Amount at the original price for the returned quantity. When the barcode matched an
            // ItemBarcodeUnit row (UnitBarcodeFlag "1"), ReturnQty is multiplied by OriginPrice
            // directly. Otherwise it is also scaled by UnitFactor. Example: ReturnQty 2 and
            // OriginPrice 5 give 10 with the flag set. With UnitFactor 12 and no flag they give
            // 120.
            get
            {
                if (UnitBarcodeFlag == "1")
                {
                    return ReturnQty * OriginPrice ;
                }
                else
                {
                    // A UnitFactor of 0 makes this branch return 0 whatever the quantity.
                    return ReturnQty * OriginPrice * UnitFactor;
                }
            }
        }

        /// <summary>
        /// 折扣
        /// </summary>
        [Desc("折扣")]
        public String ItemDiscount { get; set; }

        
        
        /// <summary>
        /// 合计
        /// </summary>
        [Calc]
        [Desc("合计")]
        public Double TotalAmt { get { return SubAmt + IndustryAmt;} }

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
        /// 保质天数
        /// </summary>
        [Derive("b.ShelfLife")]
        [Desc("保质天数")]
        public Int32 ShelfLife { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        [Desc("生产日期")]
        public DateTime ProductionDate { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        [Desc("有效期")]
        public DateTime ValidDate { get; set; }

        /// <summary>
        /// 库存数量
        /// </summary>
        [Derive("h.StockQty")]
        [Desc("库存数量")]
        public Double StockQty { get; set; }


        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public String Memo { get; set; }

        /// <summary>
        /// 进价
        /// </summary>
        [Derive("b.PurchasePrice")]
        [Desc("进价")]
        public Double PurchasePrice { get; set; }

        /// <summary>
        /// 临时零售价
        /// </summary>
        [Column("RetailPrice")]
        public Double TempRetailPrice { get; set; }

        /// <summary>
        /// 零售金额
        /// </summary>
        [Calc]
        [Desc("零售金额")]
        public Double RetailSubAmt
        {
            // Retail amount at the effective RetailPrice, including the CRetailPrice
            // fallback. With the barcode flag set, gift quantity is added to the returned
            // quantity. For example, (3 + 1) × 2.5 gives 10. Otherwise the stock-unit ActualQty is
            // used. A row that falls back to CRetailPrice is priced at CRetailPrice here.
            get
            {
                if (UnitBarcodeFlag == "1")
                {
                    return (ReturnQty+PresentQty) * RetailPrice;
                }
                else
                {
                    return ActualQty * RetailPrice;
                }
            }
        }
        /// <summary>
        /// 参考零售价格
        /// </summary>
        [Desc("参考零售价")]
        [Derive("isnull(g.RetailPrice,b.RetailPrice)")]
        public Double CRetailPrice { get; set; }
       /// <summary>
       /// 零售价格
       /// </summary>
        [Desc("零售价")]
        [Calc]
        public Double RetailPrice {
            // The stored RetailPrice column is used when it is non-zero, compared with 0 at
            // 4-digit precision by BaseUtil.Dequal. Otherwise the branch retail price is used, and
            // failing that the item's own price (isnull(g.RetailPrice, b.RetailPrice)). Because of
            // this, an explicit zero price cannot be shown. It always reads as the reference
            // price.
            get {
                if (!BaseUtil.Dequal(TempRetailPrice,0d,4))
                {
                    return TempRetailPrice;
                }
                else
                { 
                    return CRetailPrice;
                }             
            }
            // Setting this writes TempRetailPrice, which maps to the RetailPrice column. Assigning
            // 0 stores 0, but the getter then returns CRetailPrice.
            set {
                TempRetailPrice = value;
            }
        }

        /// <summary>
        /// 未税金额
        /// </summary>
        [Calc]
        [Desc("未税金额")]
        public Double UnTaxAmt
        {
            // Removes tax from SubAmt, with TaxRate taken as a fraction. For example, SubAmt 113
            // with TaxRate 0.13 gives 100. With TaxRate 0 the result equals SubAmt.
            get
            {
                return SubAmt / (1+TaxRate);
            }
        }
        /// <summary>
        /// 成本价
        /// </summary>
        [Desc("成本价")]
        public Double CostPrice { get; set; }
        /// <summary>
        /// 成本金额
        /// </summary>
        [Desc("成本金额")]
        public Double CostAmt { get; set; }

        /// <summary>
        /// 计量标识
        /// </summary>
        [Derive("case when e.Barcode is null then 0 else 1 end")]
        public String UnitBarcodeFlag { get; set; }

        /// <summary>
        /// 批次管理标识
        /// </summary>
        [Derive("b.BatchMGTFlag")]
        [Desc("批次管理标识")]
        public String BatchMGTFlag { get; set; }

        /// <summary>
        /// 批次号
        /// </summary>
        [Desc("批次号")]
        public String BatchId { get; set; }

        /// <summary>
        /// 赠送数量
        /// </summary>
        [Desc("赠送数量")]
        public Double PresentQty { get; set; }

    }
}
