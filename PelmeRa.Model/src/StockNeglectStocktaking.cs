/*
 * Describes a quick stocktaking sheet and its lines, stored in ClearOutStocktaking and
 * ClearOutStocktakingEntry. The header's joins derive two values: the profit/loss total summed
 * over its lines, and the name of its current approval stage, taken from the multi-level approval
 * tables. Lines pull item name, barcode, size, unit name, sell way and retail price from joins,
 * and compute cost and retail amounts from their own quantities. Details reads the lines by
 * SheetId through GetChildren.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model
{
    // Subquery m lists every stage of every template, with its sheet type and branches. A sheet
    // matches a stage only when the template's StatusFlag is '1', SeqNum equals StageId, SheetType
    // equals Type, and the template's branch equals the sheet's branch. If the sheet's Branch row
    // has Property '9', its ParentId is used instead. Example: a sheet at branch X whose row has
    // Property '9' and ParentId P is matched against templates bound to P.
    [Desc("快速盘点单"),Table("ClearOutStocktaking")]
    [UserFilter("a.BranchId")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Operator c on c.Id = a.ApproveOper 
                   left join Branch d on d.Id = a.BranchId 
                   left join (
                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                  from MultipleApproveFlow mf 
                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( 
                                                                                                                            select case when Property = '9' then ParentId else Id end 
                                                                                                                              from Branch 
                                                                                                                             where Id = a.BranchId 
                                                                                                                            )
                   left join (select SheetId,isnull(SUM(BalanceAmount),0) as BalanceAmount from ClearOutStocktakingEntry group by SheetId) as T on T.SheetId = a.Id ")]
    [OrderBy(" a.OperDate desc ")]
    public class ClearOutStocktaking : Entity
    {
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }

        [Desc("单据类型")]
        public string Type { get; set; }

        [Desc("盘点仓库")]
        public string BranchId { get; set; }
        [Desc("盘点仓库")]
        [Derive("d.Name")]
        public string BranchName { get; set; } 

        [Desc("制单人")]
        public string OperId { get; set; }
        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        [Desc("审核人")]
        public string ApproveOper { get; set; }

        [Desc("审核人")]
        [Derive("c.Name")]
        public string ApproveOperName { get; set; }

        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        [Desc("审核状态")]
        [CharBool]
        public Boolean ApproveFlag { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        // BalanceAmount reads T.BalanceAmount, the per-SheetId sum of line amounts, with isnull
        // turning a null sum into 0. A sheet with no lines has no T row at all, so the left join
        // leaves it without a value.
        [Desc("盈亏金额")]
        [Derive("T.BalanceAmount")]
        public double BalanceAmount { get; set; }

        // StageId is a string, and the join compares it with the int SeqNum of an approval stage.
        [Desc("多级审核")]
        public string StageId { get; set; }

        // Once ApproveFlag is 1, StageName is fixed text meaning approved. Otherwise it is the
        // matched stage's name, which has no value when no stage matched.
        [Desc("多级审核")]
        [Derive(@"case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        // Per its description, items being cleared out that are missed in the count get their
        // stock set to zero. This class only stores the flag.
        [Desc("出清商品漏盘，库存自动清零")]
        [CharBool]
        public bool ClearOutZeroFlag { get; set; }

        [OneToMany("SheetId")]
        public List<ClearOutStocktakingEntry> Details
        {
            get { return GetChildren<ClearOutStocktakingEntry>("Details"); }
        }
    }
    /// <summary>
    /// Lines of a quick stocktaking sheet. The join to d uses the ClearOutStocktaking header
    /// table, so the branch price in e depends on a row in that table.
    /// </summary>
    [Desc("快速盘点单子表"),Table("ClearOutStocktakingEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId
                   left join Unit c on c.Id = b.UnitId 
                   left join ClearOutStocktaking d on d.id= a.SheetId
                   left join ItemBranch e on e.ItemId=a.itemId and e.BranchId=d.BranchId")]
    public class ClearOutStocktakingEntry:Entity
    {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        [Desc("单据编号")]
        [Derive("a.SheetId")]
        public string SheetId { get; set; }

        [Desc("序号")]
        public int Sequence { get; set; }
        [Desc("商品编码")]
        public string ItemId { get; set; }
        [Desc("商品名称")]
        [Derive("b.Name")]
        public string ItemName { get; set; }

        [Desc("国际条码")]
        [Derive("b.Barcode")]
        public string Barcode { get; set; }

        [Desc("单位")]
        public string UnitId { get; set; }

        [Desc("单位")]
        [Derive("c.Name")]
        public string UnitName { get; set; }

        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }

        /// <summary>
        /// UnitFactor scales the counted quantity in CRetailSubAmt. Example: 3 counted at factor 12
        /// with a retail price of 2.5 gives 3 × 12 × 2.5 = 90.
        /// </summary>
        [Desc("采购规格")]
        public double UnitFactor { get; set; }

        [Desc("盘点数量")]
        public double StocktakingQty { get; set; }

        /// <summary>
        /// SumPrice (computed in SQL) and CostAmt (computed in C#) both multiply ActualQty by
        /// CostPrice, so they give the same figure. Example: 36 × 1.5 = 54.
        /// </summary>
        [Desc("库存单位数量")]
        public double ActualQty { get; set; }

        [Desc("系统库存")]
        public double SystemQty { get; set; }

        /// <summary>
        /// BalanceQty and BalanceAmount are stored values; nothing here derives them from SystemQty
        /// and ActualQty.
        /// </summary>
        [Desc("盈亏数量")]
        public double BalanceQty { get; set; }

        [Desc("成本价")]
        public double CostPrice { get; set; }

        [Desc("成本金额")]
        [Derive("ActualQty * CostPrice")]
        public double SumPrice { get; set; }

        [Desc("盈亏金额")]
        public double BalanceAmount { get; set; }

        /// <summary>
        /// The price prefers ItemBranch e for the sheet's branch. It falls back to the item's own
        /// RetailPrice when there is no branch row or the branch price is null.
        /// </summary>
        [Desc("零售价")]
        [Derive("isnull(e.RetailPrice,b.RetailPrice)")]
        public double CRetailPrice { get; set; }

        [Desc("零售金额")]
        [Derive("isnull(e.RetailPrice,b.RetailPrice)*StocktakingQty*UnitFactor")]
        public double CRetailSubAmt { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("成本金额")]
        [Calc]
        public double CostAmt { get { return this.CostPrice * this.ActualQty; } }

        [Desc("经营方式")]
        [Derive("b.SellWay")]
        public string SellWay { get; set; }

        [Desc("漏盘标志")]
        public string NeglectFlag { get; set; }
    }

}
