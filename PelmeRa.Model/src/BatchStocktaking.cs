/*
 * Maps a batch stocktaking sheet header to the BatchStocktaking table, with display names and a
 * total filled in by SQL joins rather than stored columns. Each Derive attribute reads from an
 * alias in JoinTables: b and c are the maker and approver in Operator, d is the counted branch,
 * and T sums BalanceAmount per SheetId from BatchStocktakingEntry, so entries of 12.5 and -20 give
 * a header value of -7.5. The m subquery finds the current approval stage by matching StageId to
 * SeqNum and Type to SheetType, using the branch's ParentId instead of its Id when its Property is
 * '9'. Rows list newest OperDate first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 批次商品盘点单
    /// </summary>
    [Desc("批次商品盘点单"), Table("BatchStocktaking")]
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
                   left join (select SheetId,isnull(SUM(BalanceAmount),0) as BalanceAmount from BatchStocktakingEntry group by SheetId) as T on T.SheetId = a.Id ")]
    [OrderBy(@" a.OperDate desc ")]
    public class BatchStocktaking : Entity
    {
        /// <summary>
        ///单据编号
        /// </summary>
        [PK,Desc("单据编号")]
        public string Id{get; set;}

        /// <summary>
        ///单据类型
        /// </summary>
        [Desc("单据类型")]
        public string Type { get; set; }

        /// <summary>
        ///盘点仓库
        /// </summary>
        [Desc("盘点仓库")]
        public string BranchId{get; set;}

        /// <summary>
        ///盘点仓库
        /// </summary>
        [Desc("盘点仓库"), Derive("d.Name")]
        public string BranchName{get; set;}

        /// <summary>
        ///制单人
        /// </summary>
        [Desc("制单人")]
        public string OperId{get; set;}

        /// <summary>
        ///制单人
        /// </summary>
        [Desc("制单人"), Derive("b.Name")]
        public string OperName{get; set;}

        /// <summary>
        ///制单日期
        /// </summary>
        [Desc("制单日期")]
        public DateTime OperDate{get; set;}

        /// <summary>
        ///制单机构
        /// </summary>
        [Desc("制单机构")]
        public string OperBranchId{get; set;}
        
        /// <summary>
        ///审核人
        /// </summary>
        [Desc("审核人")]
        public string ApproveOper{get; set;}

        /// <summary>
        ///审核人
        /// </summary>
        [Desc("审核人"), Derive("c.Name")]
        public string ApproveOperName{get; set;}

        /// <summary>
        ///审核日期
        /// </summary>
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }

        /// <summary>
        ///审核状态
        /// </summary>
        [Desc("审核状态"), CharBool]
        public bool ApproveFlag { get; set; }

        /// <summary>
        ///备注
        /// </summary>
        [Desc("备注")]
        public string Memo{get; set;}

        /// <summary>
        ///盈亏金额
        /// </summary>
        [Desc("盈亏金额"), Derive("T.BalanceAmount")]
        public double BalanceAmount { get; set; }

        /// <summary>
        ///多级审核
        /// </summary>
        [Desc("多级审核")]
        public string StageId { get; set; }

        /// <summary>
        ///多级审核
        /// </summary>
        [Desc("多级审核"), Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }

        /// <summary>
        ///明细项
        /// </summary>
        [OneToMany("SheetId")]
        public List<BatchStocktakingEntry> Details
        {
            // Returns the entry rows by passing the literal "Details", which matches this
            // property's name, to the base Entity's GetChildren. The OneToMany attribute names
            // SheetId as the child column, the same column the T join groups on and ties to a.Id
            // when it computes BalanceAmount, so both this list and the header total rely on
            // entries carrying the sheet's Id in SheetId. T is a left join over grouped rows, so a
            // sheet with no entries has no T row at all and its joined T.BalanceAmount is null;
            // the isnull inside the subquery only covers groups that exist.
            get { return GetChildren<BatchStocktakingEntry>("Details"); }
        }
        
    }
}
