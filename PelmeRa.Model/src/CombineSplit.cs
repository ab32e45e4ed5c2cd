/*
 * Models the combine/split sheet as a CombineSplit header and CombineSplitEntry lines, each over
 * its own table. Each property either maps to one of its table's columns or, through Derive, to an
 * SQL expression over the aliases set up in JoinTables. The header joins operators, branch, a flag
 * dictionary, the parent item and the document summary for display names, plus a multi-level
 * approval subquery that names the current stage. Details returns the entry rows linked to the
 * header through SheetId. Each entry reads item, unit and stock data, with stock taken at the
 * branch of its parent sheet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 组合拆分单模型
    /// </summary>
    [Desc("组合拆分单主表")]
    [Table("CombineSplit")]
    [UserFilter("a.BranchId")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Operator c on c.Id = a.ApproveOper 
                   left join Branch d on d.Id = a.BranchId 
                   left join Dict:CombineSplitFlag e on e.Id = a.CombineSplitFlag 
                   left join Item f on f.Id=a.ItemId 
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
    public class CombineSplit : Entity
    {
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }

        [Desc("单据类型")]
        public string Type { get; set; }

        [Desc("机构")]
        public string BranchId { get; set; }

        // Read from the branch joined as d rather than stored on this table; every Derive property
        // here reads a joined column the same way.
        [Desc("机构名称")]
        [Derive("d.Name")]
        public string BranchName { get; set; }

        [Desc("组拆标志")]
        public string CombineSplitFlag { get; set; }

        [Desc("组拆标志")]
        [Derive("e.Name")]
        public string CombineSplitFlagName { get; set; }

        // Parent item of the sheet; ItemName and Barcode come from the Item row joined as f on
        // this id.
        [Desc("父商品编码")]
        public string ItemId { get; set; }

        [Desc("父商品名称")]
        [Derive("f.Name")]
        public string ItemName { get; set; }

        [Desc("父商品国际条码")]
        [Derive("f.Barcode")]
        public string Barcode { get; set; }

        [Desc("数量")]
        public double ActualQty { get; set; }

        [Desc("单价")]
        public double ActualPrice { get; set; }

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

        // StageName's expression tests this flag as a.ApproveFlag=1.
        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }

        [Desc("税率")]
        public double TaxRate { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        // Current approval step number, matched against MultipleApproveFlow.SeqNum when StageName
        // is derived.
        [Desc("多级审核")]
        public string StageId { get; set; }

        // Once ApproveFlag is 1 this is the fixed text '已审核'. Otherwise it is the SeqName of the
        // step whose SeqNum equals StageId, taken from a template with StatusFlag '1' and
        // SheetType equal to this sheet's Type. The template's branch must be the sheet's
        // BranchId, or that branch's ParentId when the branch has Property '9'. With no matching
        // step the joined name is null.
        [Desc("多级审核")]
        [Derive(@"case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        [Desc("单据摘要编码")]
        public string DocumentSummaryId { get; set; }

        [Desc("单据摘要")]
        [Derive("ds.Name")]
        public string DocumentSummaryName { get; set; }

        // Entry rows whose SheetId equals this Id, fetched through the entity base's GetChildren
        // under the key "Details".
        [OneToMany("SheetId")]
        public List<CombineSplitEntry> Details
        {
            get { return GetChildren<CombineSplitEntry>("Details"); }
        }
    }

    /// <summary>
    /// 组合拆分单子表模型
    /// </summary>
    [Desc("组合拆分单子表")]
    [Table("CombineSplitEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId
                   left join Unit c on c.Id = b.UnitId
                   left join CombineSplit d on d.id= a.SheetId
                   left join Stock s on s.ItemId=a.ItemId and s.BranchId=d.BranchId")]
    public class CombineSplitEntry : Entity
    {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// Reads the entry's own SheetId column; this is the column the header's Details relation
        /// matches on.
        /// </summary>
        [Desc("单据编号")]
        [Derive("a.SheetId")]
        public string SheetId { get; set; }

        [Desc("序号")]
        public int Sequence { get; set; }

        [Desc("子商品编码")]
        public string ItemId { get; set; }

        [Desc("子商品名称")]
        [Derive("b.Name")]
        public string ItemName { get; set; }

        [Desc("子商品国际条码")]
        [Derive("b.Barcode")]
        public string Barcode { get; set; }

        /// <summary>
        /// Stock unit of the child item, reached through Item b's UnitId and the Unit row c.
        /// </summary>
        [Desc("单位")]
        [Derive("c.Id")]
        public string UnitId { get; set; }

        [Desc("单位")]
        [Derive("c.Name")]
        public string UnitName { get; set; }

        [Desc("规格")]
        [Derive("b.Size")]
        public string Size { get; set; }

        [Desc("数量")]
        public double ActualQty { get; set; }

        [Desc("比例系数")]
        public double Factor { get; set; }

        [Desc("单价")]
        public double ActualPrice { get; set; }

        [Desc("金额")]
        public double SubAmt { get; set; }

        [Desc("税率")]
        public double TaxRate { get; set; }

        [Desc("保质天数")]
        [Derive("b.ShelfLife")]
        public int ShelfLife { get; set; }


        [Desc("生产日期")]
        public DateTime ProductionDate { get; set; }

        [Desc("保质期")]
        public DateTime ValidDate { get; set; }

        /// <summary>
        /// Stock of this child item at the branch of its parent sheet: the header is joined as d
        /// and Stock s is matched on both item and d.BranchId. With no Stock row the joined value
        /// is null.
        /// </summary>
        [Desc("库存数量")]
        [Derive("s.StockQty")]
        public double StockQty { get; set; }
        
        [Desc("备注")]
        public string Memo { get; set; }
    }
}
