/*
 * Maps a stock adjustment sheet header and its line items onto the StockAdjust and
 * StockAdjustEntry tables. Plain properties hold stored columns. Properties with a derived SQL
 * expression read from the left joins declared on each class, where a is the class's own table and
 * the other aliases are the joined tables. The header reaches its lines through Details, linked by
 * SheetId, and each line joins back to its header to look up branch and stock data for that
 * header's branch. Untaxed amounts on the lines are computed in C# from stored amounts and
 * TaxRate.
 */
using LanteTec.Model;
using System;
using System.Collections.Generic;

using System.Linq;

namespace PelmeRa.Model
{
    //库存调整单主表
    [DescAttribute("库存调整单主表")]
    [TableAttribute("StockAdjust")]
    [UserFilterAttribute("a.BranchId")]
    [JoinTablesAttribute(@" left join Operator b on b.Id = a.OperId 
                   left join Operator c on c.Id = a.ApproveOper 
                   left join Branch d on d.Id = a.BranchId 
                   left join Dict:IOFlag e on e.Id = a.IOFlag 
                   left join Dict:Reason f on f.Id = a.Reason
                   left join Dict:StockAdjustReason g on g.Id=a.IOReason
                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId
                   left join (SELECT SheetId,SUM(isnull(RetailAmt,0)) as SumCRetailSubAmt FROM StockAdjustEntry GROUP BY SheetId) t on t.SheetId = a.Id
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
    public class StockAdjust : Entity
    {
        // Sheet number; lines point back to it through their SheetId column.
        [PKAttribute]
        [DescAttribute("单据编号")]
        public string Id { get; set; }

        [DescAttribute("单据类型")]
        public string Type { get; set; }

        [DescAttribute("机构")]
        public string BranchId { get; set; }

        // Joined names like this come from left joins, so a missing related row leaves the name
        // null instead of dropping the sheet from the result.
        [DescAttribute("机构名称")]
        [DeriveAttribute("d.Name")]
        public string BranchName { get; set; }

        [DescAttribute("出入库标志")]
        public string IOFlag { get; set; }

        [DescAttribute("出入库标志")]
        [DeriveAttribute("e.Name")]
        public string IOFlagName { get; set; }

        [DescAttribute("调整类型")]
        public string Reason { get; set; }

        [DescAttribute("调整类型")]
        [DeriveAttribute("f.Name")]
        public string ReasonName { get; set; }

        [DescAttribute("调整原因")]
        public string IOReason { get; set; }

        [DescAttribute("调整原因")]
        [DeriveAttribute("g.Name")]
        public string IOReasonName { get; set; }


        [DescAttribute("单据金额")]
        public double Amount { get; set; }

        // Summed per sheet by the t subquery over StockAdjustEntry, counting a null line RetailAmt
        // as 0, so lines of 12.5, null and 7.5 give 20. A sheet with no lines has no t row, so
        // this comes back null rather than 0.
        [DescAttribute("零售金额")]
        [DeriveAttribute("t.SumCRetailSubAmt")]
        public double SumCRetailSubAmt { get; set; }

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


        // Current step in multiple approval, matched against MultipleApproveFlow.SeqNum by the m
        // join.
        [DescAttribute("多级审核")]
        public string StageId { get; set; }

        // Once ApproveFlag is 1 this shows the approved label. Otherwise it is the name of the
        // step whose SeqNum equals StageId, in an active (StatusFlag '1') template for this sheet
        // Type. The template's branch is the sheet's own branch, or that branch's ParentId when
        // its Property is '9', so such branches use their parent's approval flow. With no matching
        // step the name is null.
        [DescAttribute("多级审核")]
        [DeriveAttribute(@"case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        [DescAttribute("单据摘要编码")]
        public string DocumentSummaryId { get; set; }

        [DescAttribute("单据摘要")]
        [DeriveAttribute("ds.Name")]
        public string DocumentSummaryName { get; set; }


        [DescAttribute("红冲状态")]
        public string RedState { get; set; }

        // '0' and '1' map to the not-reversed and reversed labels; any other value, null included,
        // falls to the else label.
        [DescAttribute("红冲状态")]
        [DeriveAttribute("case a.RedState when '0' then '未红冲' when '1' then '已红冲' else '红冲' end")]
        public string RedStateName { get; set; }

        [DescAttribute("红冲单据")]
        public string RedSheetId { get; set; }

        [DescAttribute("是否门店创建")]
        public string IsPosCreate { get; set; }

        // Child lines are read and written through the base Entity under the key "Details" and are
        // linked to this sheet by their SheetId column.
        [OneToManyAttribute("SheetId")]
        public List<StockAdjustEntry> Details
        {
            get { return GetChildren<StockAdjustEntry>("Details"); }
            set { SetChildren("Details", value); }
        }
    }

    //库存调整单子表
    [DescAttribute("库存调整单子表")]
    [TableAttribute("StockAdjustEntry")]
    [JoinTablesAttribute(@" left join Item b on b.Id = a.ItemId
                   left join Unit c on c.Id = b.UnitId
                   left join StockAdjust d on d.Id= a.SheetId
                   left join ItemBranch e on e.ItemId=a.ItemId and e.BranchId=d.BranchId
                   left join Stock s on s.ItemId=a.ItemId and s.BranchId=d.BranchId")]
    public class StockAdjustEntry : Entity
    {

        [PKAttribute]
        [DescAttribute("流水号")]
        public double FlowId { get; set; }

        [DescAttribute("单据编号")]
        [DeriveAttribute("a.SheetId")]
        public string SheetId { get; set; }

        [DescAttribute("序号")]
        public int Sequence { get; set; }

        [DescAttribute("商品编码")]
        public string ItemId { get; set; }

        [DescAttribute("商品名称")]
        [DeriveAttribute("b.Name")]
        public string ItemName { get; set; }

        [DescAttribute("国际条码")]
        [DeriveAttribute("b.Barcode")]
        public string Barcode { get; set; }

        [DescAttribute("单位")]
        [DeriveAttribute("c.Id")]
        public string UnitId { get; set; }

        [DescAttribute("单位")]
        [DeriveAttribute("c.Name")]
        public string UnitName { get; set; }

        [DescAttribute("规格")]
        [DeriveAttribute("b.Size")]
        public string Size { get; set; }

        [DescAttribute("数量")]
        public double ActualQty { get; set; }

        [DescAttribute("件数")]
        public double PieceQty { get; set; }

        [DescAttribute("成本价")]
        public double ActualPrice { get; set; }

        [DescAttribute("成本金额")]
        public double SubAmt { get; set; }

        /// <summary>
        /// Removes tax from the cost amount, treating TaxRate as a fraction: SubAmt 113 with
        /// TaxRate 0.13 gives 113 / 1.13 = 100, and a TaxRate of 0 returns SubAmt unchanged.
        /// </summary>
        [DescAttribute("成本未税金额")]
        [CalcAttribute()]
        public double SubTaxAmt { get { return this.SubAmt / (1 + this.TaxRate); } }

        [DescAttribute("零售价")]
        public double RetailPrice { get; set; }

        [DescAttribute("零售金额")]
        public double RetailAmt { get; set; }

        /// <summary>
        /// Same untaxing as SubTaxAmt applied to the retail amount, e.g. RetailAmt 56.5 at 0.13
        /// gives 50.
        /// </summary>
        [DescAttribute("零售未税金额")]
        [CalcAttribute()]
        public double RetailUnTaxAmt { get { return this.RetailAmt / (1 + this.TaxRate); } }

        [DescAttribute("税率")]
        public double TaxRate { get; set; }

        [DescAttribute("进项税率")]
        public double InTaxRate { get; set; }


        [DescAttribute("保质天数")]
        [DeriveAttribute("b.ShelfLife")]
        public int ShelfLife { get; set; }

        [DescAttribute("生产日期")]
        public DateTime ProductionDate { get; set; }

        [DescAttribute("保质期")]
        public DateTime ValidDate { get; set; }

        /// <summary>
        /// Read from the Stock row for this line's item at the header's branch, which is reached
        /// through the d join on SheetId, so it reflects the adjusting branch rather than a value
        /// stored on the line.
        /// </summary>
        [DescAttribute("库存数量")]
        [DeriveAttribute("s.StockQty")]
        public double StockQty { get; set; }

        [DescAttribute("备注")]
        public string Memo { get; set; }
    }
}
