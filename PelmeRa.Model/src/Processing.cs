/*
 * Describes a processing sheet header and its lines. The header carries UserFilter on a.BranchId
 * and is ordered by OperDate, newest first. Names for the branch, the BOM recipe, the creator, the
 * approver and the processing person come from joins on Branch, BOM and three aliases of Operator.
 * Details reads lines through GetChildren and replaces them through SetChildren, linked by
 * SheetId. Each line shows stock for its item at the header's branch, which it reaches through the
 * Processing row joined as d.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;
using PelmeRa.Model.StockManage;

namespace PelmeRa.Model
{
    /// <summary>
    /// Operator is joined three times, as f, h and j, so the creator, the approver and the
    /// processing person each resolve to their own name column.
    /// </summary>
    [Desc("加工单"), Table("Processing")]
    [UserFilter("a.BranchId")]
    [JoinTables(@" left join Branch c on a.BranchId=c.Id 
                   left join BOM d on a.BOMId = d.Id
                   left join Operator f on f.Id = a.OperId 
                   left join Operator h on h.Id = a.ApproveOper
                   left join Operator j on j.Id = a.ProcessMan ")]
    [OrderBy(" a.OperDate desc ")]
    public class Processing : Entity
    {
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }

        [Desc("单据类型")]
        public string Type { get; set; }

        [Desc("机构")]
        public string BranchId { get; set; }
        /// <summary>
        /// BranchName is the only property here marked Title.
        /// </summary>
        [Title]
        [Desc("机构名称")]
        [Derive("c.Name")]
        public string BranchName { get; set; }

        [Desc("BOM配方")]
        public string BOMId { get; set; }
        [Desc("BOM配方名称")]
        [Derive("d.Name")]
        public string BOMName { get; set; }

        [Desc("制单人")]
        public string OperId { get; set; }
        [Desc("制单人")]
        [Derive("f.Name")]
        public string OperName { get; set; }

        [Desc("制单日期")]
        public DateTime OperDate { get; set; }

        [Desc("审核人")]
        public string ApproveOper { get; set; }
        [Desc("审核人")]
        [Derive("h.Name")]
        public string ApproveOperName { get; set; }

        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        /// <summary>
        /// ApproveFlag and ReverseFlag are bools marked CharBool, the same way as the approval
        /// flags on the other sheets.
        /// </summary>
        [Desc("审核状态")]
        [CharBool]
        public Boolean ApproveFlag { get; set; }

        [Desc("备注")]
        public string Memo { get; set; }

        [Desc("加工人")]
        public string ProcessMan { get; set; }
        [Desc("加工人")]
        [Derive("j.Name")]
        public string ProcessManName { get; set; }

        [Desc("逆向加工")]
        [CharBool]
        public Boolean ReverseFlag { get; set; }

        [OneToMany("SheetId")]
        public List<ProcessingEntry> Details
        {
            get { return GetChildren<ProcessingEntry>("Details"); }
            // Details has a setter, unlike the other headers in this model, so a caller can
            // replace the whole line list through SetChildren under the name "Details".
            set
            {
                SetChildren("Details", value);
            }
        }
    }

    [Desc("加工单子表"), Table("ProcessingEntry")]
    [JoinTables(@" left join Item b on b.Id = a.ItemId    
                   left join Processing d on d.Id =a.SheetId 
                   left join Stock c on d.branchId=c.BranchId and a.ItemId=c.ItemId
                    ")]
    public class ProcessingEntry : Entity
    {
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// SheetId is a stored column and also carries Derive("a.SheetId"), which reads the line
        /// table's own column.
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

        [Desc("加工数量")]
        public double ProcessingQty { get; set; }

        [Desc("单价")]
        public double RetailPrice { get; set; }

        [Desc("加工进出标志")]
        public string Flag { get; set; }

        [Desc("税率")]
        public double TaxRate { get; set; }

        [Desc("进项税率")]
        public double InTaxRate { get; set; }
        
        /// <summary>
        /// StockQty wraps the join in isnull(c.StockQty,0.00), so an item with no Stock row at the
        /// sheet's branch reads 0. Stock is matched with d.branchId from the header, not with a
        /// column on the line.
        /// </summary>
        [Desc("库存数量")]
        [Derive("isnull(c.StockQty,0.00)")]
        public double StockQty { get; set; }
    }
}
