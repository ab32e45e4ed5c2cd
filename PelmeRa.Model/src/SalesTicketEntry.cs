/*
 * Models one line of a sales ticket over the SalesTicketEntry table, ordered by Sequence. Stored
 * columns hold quantities, prices and amounts, and Derive properties read item, unit,
 * barcode-unit, brand and stock data from the joins. Calc properties compute the total, original,
 * discount, pre-tax and retail amounts in code. UnitBarcodeFlag, set by whether the line's barcode
 * has an ItemBarcodeUnit row, decides how OriginSubAmt scales the price. The retail getters fall
 * back to item data when their stored column is zero.
 */
using System;
using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    /// <summary>
    /// 销售单子表模型
    /// </summary>
    [Desc("销售单子表")]
    [Table("SalesTicketEntry")]
    [OrderBy("a.Sequence")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId 
                   left join Unit c on c.Id = a.UnitId
                   left join Unit f on f.Id = b.UnitId
                   left join ItemBarcodeUnit e on e.ItemId=a.ItemId and e.Barcode=a.Barcode 
                   left join SalesTicket d on a.SheetId=d.Id
                   left join (select distinct b.ItemId,a.ParentItemId 
                                from ItemCombine a
                           left join ItemCombineEntry b on a.ParentItemId = b.CombineId
                               where a.CombineSplitFlag = '2') sx on sx.ItemId = a.ItemId
                   left join Stock s on s.ItemId=isnull(sx.ParentItemId,a.ItemId) and s.BranchId = d.BranchId
                   left join ItemBrand ib on b.ItemBrandId = ib.Id
    ")]
    public class SalesTicketEntry : Entity
    {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }
        
        [Desc("单据编号")]
        public string SheetId { get; set; }

        [Desc("序号")]
        public int Sequence { get; set; }

        [Desc("商品编码")]
        public string ItemId { get; set; }

        [Desc("国际条码")]
        public string Barcode { get; set; }

        /// <summary>
        /// Name resolution: no barcode-unit name (or no barcode row at all) gives the item name. A
        /// name that is blank after rtrim gives item name plus sales unit, e.g. Cola and Box give
        /// "Cola(Box)". Any other barcode name is used as it stands.
        /// </summary>
        [Desc("商品名称")]
        [Derive(@"case when rtrim(e.BarcodeName) is null then b.Name
					else case when rtrim(e.BarcodeName) = ''
							then b.Name + '('+c.Name+')'
							else e.BarcodeName
						end
				  end")]
        public string ItemName { get; set; }

        /// <summary>
        /// Sales unit, joined as c. The stock unit comes instead from the item and is joined as f.
        /// </summary>
        [Desc("销售单位")]
        public string UnitId { get; set; }

        [Desc("销售单位")]
        [Derive("c.Name")]
        public string UnitName { get; set; }

        [Desc("库存单位")]
        [Derive("b.UnitId")]
        public string StockUnitId { get; set; }

        [Desc("库存单位")]
        [Derive("f.Name")]
        public string StockUnitName { get; set; }
				
        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }

        [Desc("批发规格")]
        public double UnitFactor { get; set; }

        [Desc("销售数量")]
        public double SalesQty { get; set; }

        [Desc("库存单位数量")]
        public double ActualQty { get; set; }

        [Desc("件数")]
        public double PieceQty { get; set; }

        [Desc("参考批发价")]
        public double JzSalesPrice { get; set; }

        [Desc("原价")]
        public double OriginPrice { get; set; }

        [Desc("单价")]
        public double ActualPrice { get; set; }

        [Desc("件价")]
        public double PiecePrice { get; set; }

        [Desc("折扣")]
        public string ItemDiscount { get; set; }
        
        [Desc("金额")]
        public double SubAmt { get; set; }

        [Desc("行费")]
        public double IndustryAmt { get; set; }

        [Desc("合计")]
        [Calc]
        public double TotalAmt
        {
            // Line amount plus the industry fee, e.g. 60 + 1.5 = 61.5.
            get { return SubAmt + IndustryAmt; }
        }

        [Desc("原价金额")]
        [Calc]
        public double OriginSubAmt
        {
            get 
            {
                // UnitBarcodeFlag "1" means the barcode has its own unit row, so OriginPrice
                // already fits the sales unit. Otherwise it is scaled by UnitFactor: SalesQty 2,
                // OriginPrice 3, UnitFactor 12 gives 72 with flag "0" but 6 with flag "1". A null
                // flag takes the scaled branch.
                if (UnitBarcodeFlag == "1")
                    return SalesQty * OriginPrice;
                else
                    return SalesQty * OriginPrice * UnitFactor;
            }
        }

        [Desc("折扣金额")]
        [Calc]
        public double DiscountSubAmt
        {
            // Original amount minus the actual line amount; with OriginSubAmt 72 and SubAmt 60
            // this is 12.
            get { return OriginSubAmt - SubAmt; }
        }

        [Desc("税率")]
        public double TaxRate { get; set; }

        [Desc("进项税率")]
        public double InTaxRate { get; set; }

        /// <summary>
        /// Items that appear in ItemCombineEntry under a combine whose CombineSplitFlag is '2' take
        /// their stock from the parent combine item. Every other item uses its own stock, in both
        /// cases at the ticket's branch.
        /// </summary>
        [Desc("库存数量")]
        [Derive("s.StockQty")]
        public double StockQty { get; set; }

        /// <summary>
        /// Stock expressed in the barcode's unit: StockQty 120 with e.UnitFactor 12 gives 10. Null
        /// when no barcode-unit price exists.
        /// </summary>
        [Desc("大包装库存数量")]
        [Derive(@"case when e.PurchasePrice is null then null
                    else s.StockQty/e.UnitFactor end")]
        public double BigStockQty { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }   

        [Desc("生产日期")]
        public DateTime ProductionDate { get; set; }

        [Desc("保质天数")]
        [Derive("b.ShelfLife")]
        public int ShelfLife { get; set; }

        [Desc("保质期")]
        public DateTime ValidDate { get; set; }

        /// <summary>
        /// Uses the barcode unit's purchase price when present, otherwise the item's.
        /// </summary>
        [Desc("成本价")]
        [Derive(@" case when e.PurchasePrice is null then b.PurchasePrice 
                    else e.PurchasePrice end
                ")]
        public double PurchasePrice { get; set; }
        
        [Desc("批次号")]
        public string BatchNo { get; set; }

        [Desc("序列号")]
        public string SerialNumber { get; set; }

        [Derive("b.RetailPrice")]
        public double ItemRetailPrice { get; set; }

        [Column("RetailPrice")]
        public double TempRetailPrice { get; set; }

        [Desc("零售价")]
        [Calc]
        public double RetailPrice
        {
            get
            {
                // A stored retail price is used unless BaseUtil.Dequal reports it equal to 0, in
                // which case the item's retail price is returned.
                if (!BaseUtil.Dequal(TempRetailPrice, 0))
                {
                    return TempRetailPrice;
                }
                else
                {
                    return ItemRetailPrice;
                }
            }
            // Writes the stored column, so setting 0 brings back the item-price fallback.
            set { TempRetailPrice = value; }
        }

        [Desc("零售金额")]
        [Column("CRetailSubAmt")]
        public double TempCRetailSubAmt { get; set; }

        [Desc("零售金额")]
        [Calc]
        public double CRetailSubAmt
        {
            get 
            {
                // A stored retail amount is used unless it compares equal to 0 through
                // BaseUtil.Dequal.
                if(!BaseUtil.Dequal(TempCRetailSubAmt,0))
                {
                    return TempCRetailSubAmt;
                }
                else
                {
                    // Fallback multiplies by ActualQty, the stock-unit quantity, not SalesQty:
                    // RetailPrice 5 and ActualQty 24 give 120.
                    return RetailPrice*ActualQty;
                }
            }
            set { TempCRetailSubAmt = value; }
        }

        [Desc("成本价")]
        public double CostPrice { get; set; }

        [Desc("成本金额")]
        public double CostAmt { get; set; }

        [Desc("未税金额")]
        [Calc]
        public double UnTaxAmt
        {
            // Treats TaxRate as a fraction: SubAmt 113 at 0.13 gives 100.
            get { return SubAmt / (1 + TaxRate); }
        }

        /// <summary>
        /// "0" when the line's item and barcode have no ItemBarcodeUnit row, "1" when they do;
        /// OriginSubAmt branches on this.
        /// </summary>
        [Derive("case when e.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag { get; set; }

        [Desc("批次管理标识")]
        [Derive("b.BatchMGTFlag")]
        public string BatchMGTFlag { get; set; }
        
        [Desc("批次号")]
        public string BatchId { get; set; }

        [Desc("货架编码")]
        public string ItemShelfId { get; set; }

        [Desc("产地")]
        [Derive("b.ProductPlace")]
        public string ProductPlace { get; set; }

        [Desc("商品品牌")]
        [Derive("ib.Name")]
        public string ItemBrand { get; set; }

        [Desc("赠送数量")]
        public double PresentQty { get; set; }
    }
}
