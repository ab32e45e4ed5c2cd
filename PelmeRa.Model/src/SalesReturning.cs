/*
 * Maps the header of a sales return sheet onto the SalesReturning table, aliased a, and the join
 * clause feeds the Derive columns: operator, approver, salesman, branch and customer names,
 * dictionary names, settlement and red-reversal labels, and SheetQty. SheetQty sums ReturnQty and
 * PresentQty over the sheet's SalesReturningEntry rows, with nulls counted as 0. The
 * approval-stage join matches a template step with StatusFlag '1' whose SeqNum equals StageId and
 * whose SheetType equals Type. That step must belong to the sheet's branch or, when the branch's
 * Property is '9', to its ParentId. StageName shows '已审核' once ApproveFlag is 1.
 */
using System;

using System.Collections.Generic;

using System.Linq;




using LanteTec.Model;



namespace PelmeRa.Model

{
    /// <summary>

    /// 销售退货单主表

    /// </summary>

    [Table("SalesReturning")]

    [UserFilter("a.BranchId;a.BranchId:a.ApproveFlag='1'")]

    [Desc("销售退货单主表")]

    [JoinTables(

            @" left join Operator b on b.Id = a.OperId 
                   left join Operator c on c.Id = a.ApproveOper 
                   left join Branch d on d.Id = a.BranchId 
                   left join Customer e on e.Id = a.CustomerId
                   left join Operator f on f.Id = a.SalesMan 
                   left join Dict:SheetType z on z.Id = a.Type  
                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId
                   left join CustSheetStatus cs ON cs.SheetId = a.Id 
                   left join (SELECT SheetId,SUM(isnull(ReturnQty,0))+SUM(isnull(PresentQty,0)) as SheetQty FROM SalesReturningEntry  GROUP BY SheetId) t on t.SheetId = a.Id
                   left join (
                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                  from MultipleApproveFlow mf 
                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( 
                                                                                                                            select case when Property = '9' then ParentId else Id end 
                                                                                                                              from Branch 
                                                                                                                             where Id = a.BranchId 
                                                                                                                            )"
        )]

    [OrderBy(" a.OperDate desc ")]

    public class SalesReturning : Entity

    {

        /// <summary>

        /// 单据编号

        /// </summary>

        [PK]

        [Desc("单据编号")]

        public String Id { get; set; }



        /// <summary>

        /// 单据类型

        /// </summary>

        [Desc("单据类型")]

        public String Type { get; set; }



        /// <summary>

        /// 单据类型

        /// </summary>

        [Derive("z.Name")]

        [Desc("单据类型")]

        public String TypeName { get; set; }



        /// <summary>

        /// 机构编码

        /// </summary>

        [Desc("机构编码")]

        public String BranchId { get; set; }



        /// <summary>

        /// 仓库

        /// </summary>

        [Derive("d.Name")]

        [Desc("仓库")]

        public String BranchName { get; set; }



        /// <summary>

        /// 客户编码

        /// </summary>

        [Desc("客户编码")]

        public String CustomerId { get; set; }



        /// <summary>

        /// 客户

        /// </summary>

        [Derive("e.Name")]

        [Desc("客户")]

        public String CustomerName { get; set; }



        /// <summary>

        /// 业务员

        /// </summary>

        [Desc("业务员")]

        public String SalesMan { get; set; }



        /// <summary>

        /// 业务员

        /// </summary>

        [Derive("f.Name")]

        [Desc("业务员")]

        public String SalesManName { get; set; }

        /// <summary>

        /// 原始单号

        /// </summary>

        [Desc("原始单号")]

        public String VoucherId { get; set; }



        /// <summary>

        /// 单据金额

        /// </summary>

        [Desc("单据金额")]

        public Double Amount { get; set; }



        /// <summary>

        /// 单据行费

        /// </summary>

        [Desc("单据行费")]

        public Double IndustryAmt { get; set; }



        /// <summary>

        /// 税额

        /// </summary>

        [Desc("税额")]

        public Double TaxAmt { get; set; }



        /// <summary>

        /// 付款日期

        /// </summary>

        [Desc("付款日期")]

        public DateTime PayDate { get; set; }







        /// <summary>

        /// 制单人

        /// </summary>

        [Desc("制单人")]

        public String OperId { get; set; }



        /// <summary>

        /// 制单人

        /// </summary>

        [Derive("b.Name")]

        [Desc("制单人")]

        public String OperName { get; set; }



        /// <summary>

        /// 制单日期

        /// </summary>

        [Desc("制单日期")]

        public DateTime OperDate { get; set; }



        /// <summary>

        /// 制单机构

        /// </summary>

        [Desc("制单机构")]

        public String OperBranchId { get; set; }





        /// <summary>

        /// 审核人

        /// </summary>

        [Desc("审核人")]

        public String ApproveOper { get; set; }



        /// <summary>

        /// 审核人

        /// </summary>

        [Derive("c.Name")]

        [Desc("审核人")]

        public String ApproveOperName { get; set; }



        /// <summary>

        /// 审核日期

        /// </summary>

        [Desc("审核日期")]

        public DateTime ApproveDate { get; set; }



        /// <summary>

        /// 审核状态

        /// </summary>

        [CharBool]

        [Desc("审核状态")]

        public Boolean ApproveFlag { get; set; }



        /// <summary>

        /// 备注

        /// </summary>

        [Desc("备注")]

        public String Memo { get; set; }





        /// <summary>

        /// 多级审核

        /// </summary>

        [Desc("多级审核")]

        public String StageId { get; set; }



        /// <summary>

        /// 多级审核

        /// </summary>

        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]

        [Desc("多级审核")]

        public String StageName { get; set; }



        /// <summary>

        /// 单据摘要编码

        /// </summary>

        [Desc("单据摘要编码")]

        public String DocumentSummaryId { get; set; }



        /// <summary>

        /// 单据摘要

        /// </summary>

        [Derive("ds.Name")]

        [Desc("单据摘要")]

        public String DocumentSummaryName { get; set; }





        /// <summary>

        /// 结算状态

        /// </summary>

        [Derive("CASE cs.PayStatus WHEN 0 THEN '未结算' WHEN 1 THEN '部分结算' WHEN 2 THEN '已结算' ELSE '未结算' END")]

        [Desc("结算状态")]

        public String PayStatusName { get; set; }



        /// <summary>

        /// 红冲状态

        /// </summary>

        [Desc("红冲状态")]

        public String RedState { get; set; }



        /// <summary>

        /// 红冲状态

        /// </summary>

        [Derive("case a.RedState when '0' then '未红冲' when '1' then '已红冲' else '红冲' end")]

        [Desc("红冲状态")]

        public String RedStateName { get; set; }



        /// <summary>

        /// 红冲单据

        /// </summary>

        [Desc("红冲单据")]

        public String RedSheetId { get; set; }



        // Child rows are SalesReturningEntry records whose SheetId matches this sheet's Id. Each
        // entry's own join reaches back to this table through f.id = a.SheetId and uses f.BranchId
        // to look up ItemBranch and Stock. An entry whose SheetId has no matching header therefore
        // loads StockQty from no stock row, and CRetailPrice falls back to the item's
        // b.RetailPrice. SheetQty comes from a separate SQL aggregate over the same table, and
        // nothing here recomputes it from this list. Example: rows with ReturnQty 5 and PresentQty
        // null, and ReturnQty 3 and PresentQty 1, load SheetQty as 5 + 3 + 0 + 1 = 9.
        [OneToMany("SheetId")]

        public List<SalesReturningEntry> Details {

            // The list is held by the Entity base under the key "Details", and the setter passes
            // the same literal. The two strings must stay identical, or a read will not see what
            // was written, so renaming one means renaming both.
            get { return GetChildren<SalesReturningEntry>("Details"); }

            // Replacing the rows leaves Amount, IndustryAmt and TaxAmt unchanged, because they are
            // stored header values. Nothing in this class derives them from Details. After editing
            // entries in memory, those totals and SheetQty still hold their loaded numbers until
            // something else sets them.
            set { SetChildren("Details", value); }

        }



        /// <summary>

        /// 单据数量

        /// </summary>

        [Derive("t.SheetQty")]

        [Desc("单据数量")]

        public Double SheetQty { get; set; }



        /// <summary>

        /// 18位重量单价码

        /// </summary>

        [Desc("18位重量单价码")]

        [Calc]

        public String TextItemNo { get; set; }



        /// <summary>

        /// 原单类型

        /// </summary>

        [Derive("case when a.VoucherId like 'SI%' then '0' else '1' end")]

        [Desc("原单类型")]

        public String VoucherSheetType { get; set; }

    }

}
