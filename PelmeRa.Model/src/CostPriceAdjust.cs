/*
 * Models a cost price adjustment sheet as a CostPriceAdjust header and CostPriceAdjustEntry lines,
 * each over its own table. Derive properties read columns from the tables joined in each class's
 * JoinTables. The header adds operator and branch names, the document summary name, the current
 * approval stage name and a per-sheet total of the lines' BalanceAmt. Lines carry item and unit
 * data, quantity, new and previous cost price and a stored difference. The header reaches its
 * lines through Details, keyed by SheetId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 成本调价单模型
    /// </summary>
    [Desc("成本调价单主表")]
    [Table("CostPriceAdjust")]
    [UserFilter("a.BranchId")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Operator c on c.Id = a.ApproveOper 
                   left join Branch d on d.Id = a.BranchId
                   left join (
                        select tt.SheetId,Sum(tt.BalanceAmt) SheetAmt from CostPriceAdjustEntry tt 
                        group by tt.SheetId
                    ) ce on a.Id = ce.SheetId
                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId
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
    [OrderBy(" a.OperDate desc ")]
    public class CostPriceAdjust : Entity
    {
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }

        [Desc("单据类型")]
        public string Type { get; set; }

        [Desc("机构")]
        public string BranchId { get; set; }

        [Desc("机构名称")]
        [Derive("d.Name")]
        public string BranchName { get; set; }
        
        // Stored sheet amount, kept in its own column and separate from SheetAmt, which is summed
        // from the entry rows.
        [Desc("单据金额")]
        public double Amount { get; set; }

        [Desc("制单人编码")]
        public string OperId { get; set; }

        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("制单机构")]
        public string OperBranchId { get; set; }

        [Desc("审核人编码")]
        public string ApproveOper { get; set; }

        [Desc("审核人")]
        [Derive("c.Name")]
        public string ApproveOperName { get; set; }

        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("多级审核")]
        public string StageId { get; set; }

        // Same rule as in CombineSplit: the fixed '已审核' once approved; otherwise the step name
        // from the active template for this Type at the sheet's branch or, for a Property '9'
        // branch, its parent.
        [Desc("多级审核")]
        [Derive(@"case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        [Desc("单据摘要编码")]
        public string DocumentSummaryId { get; set; }

        [Desc("单据摘要")]
        [Derive("ds.Name")]
        public string DocumentSummaryName { get; set; }

        // Sum of BalanceAmt over this sheet's entry rows, grouped by SheetId in the ce subquery.
        // Lines of 2.5 and -1.0 give 1.5. A sheet with no lines has no ce row, so the joined value
        // is null.
        [Desc("金额")]
        [Derive("ce.SheetAmt")]
        public double SheetAmt { get; set; }

        [OneToMany("SheetId")]
        public List<CostPriceAdjustEntry> Details
        {
            // Lines whose SheetId equals this Id, loaded through GetChildren with the key
            // "Details".
            get { return GetChildren<CostPriceAdjustEntry>("Details"); } 
        }
    }

    /// <summary>
    /// 成本调价单子表模型
    /// </summary>
    [Desc("成本调价单子表")]
    [Table("CostPriceAdjustEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId
                   left join Unit c on c.Id = b.UnitId ")]
    public class CostPriceAdjustEntry : Entity
    {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// Reads the entry's own SheetId column, the key the header's Details relation joins on.
        /// </summary>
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

        /// <summary>
        /// Taken straight from the item's UnitId; UnitName comes from the Unit row c joined on that
        /// same id.
        /// </summary>
        [Desc("单位")]
        [Derive("b.UnitId")]
        public string UnitId { get; set; }

        [Desc("单位")]
        [Derive("c.Name")]
        public string UnitName { get; set; }

        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }

        [Desc("数量")]
        public double ActualQty { get; set; }
        
        [Desc("新成本价")]
        public double ActualPrice { get; set; }

        /// <summary>
        /// Previous cost price, stored beside the new one in ActualPrice.
        /// </summary>
        [Desc("原成本价")]
        public double OrginalPrice { get; set; }

        /// <summary>
        /// Stored per line rather than computed here; these are the values the header's SheetAmt
        /// adds up.
        /// </summary>
        [Desc("差额")]
        public double BalanceAmt { get; set; }

        [Desc("税率")]
        public double TaxRate { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }
    }
}
