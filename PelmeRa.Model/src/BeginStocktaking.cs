/*
 * Maps one stocktaking sheet header to the BeginStocktaking table. Its join clause fills the
 * read-only display fields: the operator and approver names, the branch name, the current approval
 * stage name, and a BalanceAmount total summed from the sheet's BeginStocktakingEntry rows. A
 * stage row matches when its StatusFlag is '1', its SeqNum equals StageId and its SheetType equals
 * Type. Its branch must be the sheet's own branch, or that branch's ParentId when the branch's
 * Property is '9'. Once ApproveFlag is 1, a fixed approved label replaces the stage name. Rows are
 * filtered per user on BranchId and listed with the newest OperDate first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 快速盘点单实体
    /// </summary>
    [Desc("快速盘点单")]
    [Table("BeginStocktaking")]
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
                   left join (select SheetId,isnull(SUM(BalanceAmount),0) as BalanceAmount from BeginStocktakingEntry group by SheetId) as T on T.SheetId = a.Id ")]
    [OrderBy(@" a.OperDate desc ")]
    public class BeginStocktaking : Entity
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [PK, Desc("单据编号")]
        public String Id { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        public String Type { get; set; }
        /// <summary>
        /// 盘点仓库
        /// </summary>
        [Desc("盘点仓库")]
        public String BranchId { get; set; }
        /// <summary>
        /// 盘点仓库
        /// </summary>
        [Desc("盘点仓库")]
        [Derive("d.Name")]
        public String BranchName { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        public String OperId { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        [Derive("b.Name")]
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
        [Desc("审核人")]
        [Derive("c.Name")]
        public String ApproveOperName { get; set; }
        /// <summary>
        /// 审核日期
        /// </summary>
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        [Desc("审核状态")]
        [CharBool]
        public Boolean ApproveFlag { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public String Memo { get; set; }
        /// <summary>
        /// 成本金额
        /// </summary>
        [Desc("成本金额")]
        [Derive("T.BalanceAmount")]
        public Double BalanceAmount { get; set; }
        /// <summary>
        /// 多级审核
        /// </summary>
        [Desc("多级审核")]
        public String StageId { get; set; }
        /// <summary>
        /// 多级审核
        /// </summary>
        [Desc("多级审核")]
        [Derive(@"case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }
        /// <summary>
        /// 单据明细
        /// </summary>
        [OneToMany("SheetId")]
        public List<BeginStocktakingEntry> Details
        {
            // Details has only this getter, so the entry list is read through GetChildren and
            // never assigned. The OneToMany attribute names SheetId as the entries' link column,
            // and the T subquery groups by that same column to total BalanceAmount. An entry's
            // SheetId holds the header's Id, which is the condition T.SheetId = a.Id in the join.
            get
            {
                // The name passed is this property's own name, and the type argument is the list's
                // element type. For the header total, two entries with BalanceAmount 12.5 and -4
                // give 8.5. The isnull in T turns only an all-null group sum into 0. A sheet with
                // no entry rows has no T row at all, so the left join leaves T.BalanceAmount null
                // for it.
                return this.GetChildren<BeginStocktakingEntry>("Details");
            }
        }
    }
}
