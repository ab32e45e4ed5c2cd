/*
 * Maps stocktaking count sheets, their count lines and stocktaking batch lines onto their tables.
 * Each class declares left joins with a as its own table. Properties with a derived SQL expression
 * are read from those joins, while calculated properties are worked out in C# from loaded values.
 * The count sheet header totals its lines through an aggregate subquery and reaches them through
 * Details by SheetId. Batch lines carry system, counted and balance quantities from which cost and
 * retail amounts are computed, and retail prices fall back from the line's own price to
 * barcode-unit, branch and item prices.
 */
using LanteTec.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelmeRa.Model
{
    //盘点单
    [DescAttribute("盘点单")]
    [TableAttribute("Stocktaking")]
    [UserFilterAttribute("a.BranchId")]
    [JoinTablesAttribute(@" left join (select i.SheetId,SUM(i.StocktakingQty) SumQty,cast(SUM(CASE WHEN isnull(i.RetailPrice,0)<>0 THEN i.RetailPrice*StocktakingQty ELSE isnull(f.RetailPrice,isnull(e.RetailPrice,b.RetailPrice)*i.UnitFactor)*StocktakingQty END)as decimal(18,2)) SumPrice,COUNT(1) SumCount 
	from [StocktakingEntry] i 
	left join Item b on b.Id = i.ItemId
	left join Stocktaking d on d.id= i.SheetId 
	left join ItemBarcodeUnit f on i.Barcode=f.Barcode and i.ItemId=f.ItemId
	left join ItemBranch e on e.ItemId=i.itemId and e.BranchId=d.BranchId
	group by SheetId
) s on s.SheetId = a.Id 
                left join Operator b on b.Id = a.OperId 
                left join Operator c on c.Id = a.ApproveOper 
                left join Branch d on d.Id = a.BranchId  
                left join ItemShelf t on t.Id=a.ItemShelfId AND t.BranchId = a.BranchId 
                left join StocktakingBatch e on e.Id = a.BatchId 
                left join Dict:RepetFlag f on f.Id = a.RepetFlag 
                left join Dict:RangeFlag h on h.Id = e.RangeFlag  
                left join (
                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                  from MultipleApproveFlow mf 
                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( 
                                                                                                                            select case when Property = '9' then ParentId else Id end 
                                                                                                                              from Branch 
                                                                                                                             where Id = a.BranchId 
                                                                                                                            )")]
    [OrderByAttribute(@" a.OperDate desc ")]
  
    public class Stocktaking : Entity
    {
        [PKAttribute]
        [DescAttribute("单据编码")]
        public string Id { get; set; }

        [DescAttribute("单据类型")]
        public string Type { get; set; }

        
        // Links the sheet to StocktakingBatch through the e join, which supplies RangeFlag and
        // ItemClsId below.
        [DescAttribute("盘点批次")]
        public string BatchId { get; set; }

        [DescAttribute("盘点仓库")]
        public string BranchId { get; set; }

        [DescAttribute("盘点仓库")]
        [DeriveAttribute("d.Name")]
        public string BranchName { get; set; }

        [DescAttribute("盘点标志")]
        public string RepetFlag { get; set; }

        [DescAttribute("制单人")]
        public string OperId { get; set; }

        [DescAttribute("制单人")]
        [DeriveAttribute("b.Name")]
        public string OperName { get; set; }

        [DescAttribute("制单日期")]
        public DateTime OperDate { get; set; }

        [DescAttribute("制单机构")]
        public string OperBranchId { get; set; }

        [DescAttribute("审核人")]
        public string ApproveOper { get; set; }

        [DescAttribute("审核人")]
        [DeriveAttribute("c.Name")]
        public string ApproveOperName { get; set; }

        [DescAttribute("审核日期")]
        public DateTime ApproveDate { get; set; }

        [DescAttribute("审核状态")]
        [CharBoolAttribute()]
        public bool ApproveFlag { get; set; }

        [DescAttribute("备注")]
        public string Memo { get; set; }

        [DescAttribute("货架")]
        public string ItemShelfId { get; set; }

        [DescAttribute("货架名称")]
        [DeriveAttribute("t.Name")]
        public string ItemShelfName { get; set; }

        // Taken from the sheet's batch rather than stored on the sheet; RangeFlagName looks the
        // code up through the h join, and PdTypeTitle switches on it.
        [DescAttribute("盘点范围")]
        [DeriveAttribute("e.RangeFlag")]
        public string RangeFlag { get; set; }

        [DescAttribute("盘点范围")]
        [DeriveAttribute("h.Name")]
        public string RangeFlagName { get; set; }


        [DescAttribute("盘点商品类别")]
        [DeriveAttribute("e.ItemClsId")]
        public string ItemClsId { get; set; }

        // An auto-property with no derived expression, so it holds only what is assigned to it.
        [CalcAttribute()]
        [DescAttribute("盘点商品类别名称")]
        public string ItemClsName { get; set; }



        [DescAttribute("多级审核")]
        public string StageId { get; set; }

        // Resolved as on the stock adjustment header: the approved label once ApproveFlag is 1,
        // else the active template step whose SeqNum equals StageId for this Type. The parent
        // branch's template is used when the sheet's branch has Property '9'.
        [DescAttribute("多级审核")]
        [DeriveAttribute(@"case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        [DescAttribute("预盘单")]
        public string VoucherId { get; set; }

        [DescAttribute("盘点时间")]
        public DateTime LockTime { get; set; }

        // SumQty, SumPrice and SumCount come from the s subquery, one row per sheet: total
        // StocktakingQty, the retail total cast to decimal(18,2), and the line count. Inside s the
        // aliases b, d, e and f name Item, Stocktaking, ItemBranch and ItemBarcodeUnit and are
        // separate from the outer aliases with the same letters. A sheet with no lines has no s
        // row, so all three are null.
        [DescAttribute("盘点数量")]
        [DeriveAttribute("s.SumQty")]
        public string SumQty { get; set; }

        // Each line uses its nonzero RetailPrice times StocktakingQty. Otherwise it uses the
        // barcode-unit price, or failing that the branch or item price times UnitFactor, then
        // times StocktakingQty. Example: line price 0, no barcode-unit row, branch price 5,
        // UnitFactor 12 and quantity 2 give 5 × 12 × 2 = 120. This matches
        // StocktakingEntry.CRetailSubAmt line by line.
        [DescAttribute("零售金额")]
        [DeriveAttribute("s.SumPrice")]
        public string SumPrice { get; set; }

        [DescAttribute("品项数")]
        [DeriveAttribute("s.SumCount")]
        public string SumCount { get; set; }

        // RepetFlag "1" gives the recount label; any other value, null included, gives the count
        // entry label.
        [DescAttribute("盘点标志")]
        [CalcAttribute()]
        public string RepeatState
        {
            get
            {
                string ret = "盘点录入单";
                if (this.RepetFlag == "1")
                {
                    ret = "复盘单";
                }
                return ret;
            }
        }

        // Read-only here: lines are read through the base Entity under the key "Details" and
        // linked by SheetId.
        [OneToManyAttribute("SheetId")]
        public List<StocktakingEntry> Details
        {
            get
            {
                return GetChildren<StocktakingEntry>("Details");
            }
        }

        [DescAttribute("是否门店创建")]
        public string IsPosCreate { get; set; }

        // Heading for the range column: RangeFlag "1" gives the item category label, "2" the
        // supplier label, and any other value or null keeps the default label. The empty setter
        // discards assigned values, so the heading always follows RangeFlag.
        [CalcAttribute()]
        public string PdTypeTitle
        {
            get
            {
                string ret = "盘点类别：";
                switch (RangeFlag)
                {
                    case "1":
                        ret = "商品类别：";
                        break;
                    case "2":
                        ret = "供应商：";
                        break;
                }
                return ret;
            }
            set
            {
            }
        }

        [CalcAttribute()]
        [DescAttribute("标题")]
        public string RepetFlagValue{get;set;}


        [DescAttribute("选择盘点时间")]
        public string LockTimeFlag { get; set; }


        [DescAttribute("锁库时间")]
        [CalcAttribute()]
        public DateTime LockStockTime { get; set; }
    }


    //盘点批次子表
    [DescAttribute("盘点批次子表")]
    [TableAttribute("StocktakingBatchEntry")]
    [JoinTablesAttribute(@" left join Item b on b.Id = a.ItemId
                   left join ItemCls h on h.Id = b.ItemClsId
                   left join ItemBrand i on i.Id = b.ItemBrandId
                   left join Unit c on c.Id = b.UnitId 
                   left join StocktakingBatch d on d.id= a.SheetId
                   left join ItemBranch e on e.ItemId=a.itemId and e.BranchId=d.BranchId")]
    [OrderByAttribute(@" a.ItemId asc ")]
    public class StocktakingBatchEntry : Entity
    {

        [PKAttribute]
        [DescAttribute("流水号")]
        public double FlowId { get; set; }

        [DescAttribute("单据编号")]
        [DeriveAttribute("a.SheetId")]
        public string SheetId { get; set; }

        [DescAttribute("商品编码")]
        public string ItemId { get; set; }

        [DescAttribute("商品名称")]
        [DeriveAttribute("b.Name")]
        public string ItemName { get; set; }

        [DescAttribute("国际条码")]
        [DeriveAttribute("b.Barcode")]
        public string Barcode { get; set; }

        [DescAttribute("商品品牌")]
        [DeriveAttribute("b.ItemBrandId")]
        public string ItemBrandId { get; set; }

        [DescAttribute("商品类别")]
        [DeriveAttribute("b.ItemClsId")]
        public string ItemClsId { get; set; }

        [DescAttribute("商品类别")]
        [DeriveAttribute("h.Name")]
        public string ItemClsName { get; set; }

        [DescAttribute("商品品牌")]
        [DeriveAttribute("i.Name")]
        public string ItemBrandName { get; set; }

        [DescAttribute("单位")]
        [DeriveAttribute("c.Id")]
        public string UnitId { get; set; }

        [DescAttribute("单位")]
        [DeriveAttribute("c.Name")]
        public string UnitName { get; set; }

        [DescAttribute("规格")]
        [DeriveAttribute("b.Size")]
        public string Size { get; set; }

        /// <summary>
        /// The price falls back from the line's own price to the ItemBranch price at the batch's
        /// branch, then to the item price. isnull only skips nulls, so a stored 0 on the line is
        /// kept, unlike the nonzero test in StocktakingEntry.
        /// </summary>
        [DescAttribute("售价")]
        [DeriveAttribute("isnull(a.RetailPrice,isnull(e.RetailPrice,b.RetailPrice))")]
        public double RetailPrice { get; set; }

        /// <summary>
        /// The same fallback price times ActualQty, evaluated in SQL, so a price of 4 with 25
        /// counted gives 100.
        /// </summary>
        [DescAttribute("盘点金额（售价）")]
        [DeriveAttribute("isnull(a.RetailPrice,isnull(e.RetailPrice,b.RetailPrice))*ActualQty")]
        public double RetailAmt { get; set; }

        [DescAttribute("实盘数量")]
        public double ActualQty { get; set; }

        [DescAttribute("实盘件数")]
        public double PieceQty { get; set; }

        [DescAttribute("系统库存")]
        public double SystemQty { get; set; }

        [DescAttribute("业务发生数量")]
        public double BusinessQty { get; set; }

        [DescAttribute("盈亏数量")]
        public double BalanceQty { get; set; }

        [DescAttribute("成本价")]
        public double CostPrice { get; set; }

        [DescAttribute("盈亏金额")]
        public double BalanceAmt { get; set; }

        /// <summary>
        /// Untaxes the balance amount with TaxRate as a fraction: BalanceAmt -22.6 at 0.13 gives
        /// -20.
        /// </summary>
        [DescAttribute("盈亏金额(未税)")]
        [CalcAttribute()]
        public double NoTaxBalanceAmt { get { return this.BalanceAmt / (1 + this.TaxRate); } }
    
        [DescAttribute("税率")]
        public double TaxRate { get; set; }

        [DescAttribute("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// Counted quantity valued at cost, e.g. 10 × 2.5 = 25. The untaxed version below divides
        /// that by 1 + TaxRate, giving about 22.12 at 0.13.
        /// </summary>
        [DescAttribute("盘点金额(成本价)")]
        [CalcAttribute()]
        public double CheckMpney { get { return ActualQty * CostPrice; } }

        [DescAttribute("未税盘点金额(成本价)")]
        [CalcAttribute()]
        public double NoTaxCheckMpney { get { return ActualQty * CostPrice / (1 + this.TaxRate); } }

        [DescAttribute("漏盘标志")]
        [CalcAttribute()]
        public string NeglectFlag { get ; set; }

        [DescAttribute("复盘标志")]
        public string RepetFlag { get; set; }

        /// <summary>
        /// Multiplies BalanceQty by the RetailPrice held on the object: a balance of -3 at price 4
        /// gives -12.
        /// </summary>
        [DescAttribute("盈亏零售金额")]
        [CalcAttribute()]
        public double BalanceRetailAmt { get { return this.BalanceQty * this.RetailPrice; } }
     
    }

    //盘点单子表
    [DescAttribute("盘点单子表")]
    [TableAttribute("StocktakingEntry")]
    [JoinTablesAttribute(@" left join Item b on b.Id = a.ItemId
                   left join ItemCls h on h.Id = b.ItemClsId
                   left join ItemBrand i on i.Id = b.ItemBrandId
                   left join Unit c on c.Id = b.UnitId 
                   left join Stocktaking d on d.id= a.SheetId
                   left join ItemBarcodeUnit f on a.Barcode=f.Barcode and a.ItemId=f.ItemId
                   left join Unit g on g.Id = f.UnitId
                   left join ItemBranch e on e.ItemId=a.itemId and e.BranchId=d.BranchId")]
    [OrderByAttribute(" a.Sequence ")]
    public class StocktakingEntry : Entity
    {

        [PKAttribute]
        [DescAttribute("流水号")]
        public double FlowId { get; set; }

        [DescAttribute("单据编号")]
        public string SheetId { get; set; }

        /// <summary>
        /// Lines are ordered by this value through the class's order-by setting.
        /// </summary>
        [DescAttribute("序号")]
        public int Sequence { get; set; }

        [DescAttribute("商品编码")]
        public string ItemId { get; set; }

        /// <summary>
        /// With no barcode-unit row, or a null name on it, the item name is used. A blank barcode
        /// name gives the item name followed by the barcode unit's name in brackets, so Cola and
        /// Box give Cola(Box). Any other barcode name is shown as is, and rtrim makes a name of
        /// only spaces count as blank.
        /// </summary>
        [DescAttribute("商品名称")]
        [DeriveAttribute(@"case when rtrim(f.BarcodeName) is null then b.Name
					    else case when rtrim(f.BarcodeName) = ''
							    then b.Name + '('+g.Name+')'
							    else f.BarcodeName
						    end
				    end")]
        public string ItemName { get; set; }

        [DescAttribute("国际条码")]
        public string Barcode { get; set; }

        [DescAttribute("单位")]
        public string UnitId { get; set; }

        /// <summary>
        /// A line whose Barcode and ItemId match an ItemBarcodeUnit row shows that row's unit name
        /// from g; otherwise it shows the item's base unit from c.
        /// </summary>
        [DescAttribute("单位")]
        [DeriveAttribute("case when f.itemId is null then  c.Name else g.Name end")]
        public string UnitName { get; set; }

        [DescAttribute("规格")]
        [DeriveAttribute("b.Size")]
        public string Size { get; set; }

        [DescAttribute("商品类别")]
        [DeriveAttribute("h.Name")]
        public string ItemClsName { get; set; }

        [DescAttribute("商品品牌")]
        [DeriveAttribute("i.Name")]
        public string ItemBrandName { get; set; }

        [DescAttribute("采购规格")]
        public double UnitFactor { get; set; }

        [DescAttribute("盘点数量")]
        public double StocktakingQty { get; set; }

        [DescAttribute("初盘数量")]
        public double OldStocktakingQty { get; set; }

        /// <summary>
        /// Recount minus initial count, with a missing initial count taken as 0: 12 counted after
        /// an initial 10 gives 2.
        /// </summary>
        [DescAttribute("初复盘差异")]
        [DeriveAttribute("StocktakingQty - isnull(OldStocktakingQty,0)")]
        public double DiffQty { get; set; }

        [DescAttribute("库存单位数量")]
        public double ActualQty { get; set; }

        [DescAttribute("盘点件数")]
        public double PieceQty { get; set; }

        [DescAttribute("成本价")]
        public double CostPrice { get; set; }

        /// <summary>
        /// Valued on ActualQty, the stock-unit quantity, not on StocktakingQty.
        /// </summary>
        [DescAttribute("成本金额")]
        [DeriveAttribute(@"ActualQty * CostPrice")]
        public double SumPrice { get; set; }

        [DescAttribute("零售价")]
        public double RetailPrice { get; set; }

        /// <summary>
        /// Price shown for the line: a nonzero line price wins, then the barcode-unit price, then
        /// the branch price, then the item price. Unlike CRetailSubAmt, the branch or item fallback
        /// is not multiplied by UnitFactor here.
        /// </summary>
        [DescAttribute("零售价")]
        [DeriveAttribute("CASE WHEN isnull(a.RetailPrice,0)<>0 THEN a.RetailPrice ELSE isnull(f.RetailPrice,isnull(e.RetailPrice,b.RetailPrice)) END")]
        public double CRetailPrice { get; set; }

        /// <summary>
        /// Line retail amount using the same order of prices, with only the branch or item price
        /// scaled by UnitFactor; the header's SumPrice adds these per sheet. For example, line
        /// price 0, barcode-unit price 30 and quantity 2 give 60, with no UnitFactor applied.
        /// </summary>
        [DescAttribute("零售金额")]
        [DeriveAttribute("CASE WHEN isnull(a.RetailPrice,0)<>0 THEN a.RetailPrice*StocktakingQty ELSE isnull(f.RetailPrice,isnull(e.RetailPrice,b.RetailPrice)*a.UnitFactor)*StocktakingQty END")]
        public double CRetailSubAmt { get; set; }

        [DescAttribute("盘点时间")]
        public DateTime CheckDateTime { get; set; }

        [DescAttribute("备注")]
        public string Memo { get; set; }

        [DescAttribute("经营方式")]
        [DeriveAttribute("b.SellWay")]
        public string SellWay { get; set; }

        /// <summary>
        /// 1 when the line's Barcode and ItemId match an ItemBarcodeUnit row, else 0. The same
        /// match drives ItemName and UnitName above.
        /// </summary>
        [DeriveAttribute(@"case when f.Barcode is null then 0 else 1 end")]
        public string UnitBarcodeFlag { get; set; }
    }
}
