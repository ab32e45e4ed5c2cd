/*
 * Maps a price-adjustment sheet for a whole customer grade to the CustomerGradeAdjustPrice table,
 * with its line items reached through Details. The joins fill the derived names: Operator b gives
 * OperName, Operator c gives ApproveOperName and CustomerGrade d gives CustomerGradeName. Subquery
 * m matches an active approval template ('1') on three things: StageId against SeqNum, Type
 * against SheetType, and the operating branch, or its ParentId when that branch's Property is '9'.
 * An approved sheet (ApproveFlag 1) shows '已审核' as StageName, and any other sheet shows m's
 * SeqName. When no row of m matches, the left join leaves that name null. Results sort by OperDate
 * descending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 客户等级价格调价单
    /// </summary>
    [Desc("客户等级价格调价单")]
    [Table("CustomerGradeAdjustPrice")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join CustomerGrade d on d.Id=a.CustomerGradeId
                   left join Operator c on c.Id = a.ApproveOper 
                   left join (
                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                                  from MultipleApproveFlow mf 
                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( 
                                                                                                                            select case when Property = '9' then ParentId else Id end 
                                                                                                                              from Branch 
                                                                                                                             where Id = a.OperBranchId 
                                                                                                                            )")]
    [OrderBy(" a.OperDate desc ")]
    public class CustomerGradeAdjustPrice : Entity
    {
        /// <summary>
        /// 单据编码
        /// </summary>
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        public string Type { get; set; }
        /// <summary>
        /// 客户等级编码
        /// </summary>
        [Desc("客户等级编码")]
        public string CustomerGradeId { get; set; }
        /// <summary>
        /// 客户等级名称
        /// </summary>
        [Derive("d.Name")]
        [Desc("客户等级名称")]
        public string CustomerGradeName { get; set; }
        /// <summary>
        /// 制单人ID
        /// </summary>
        [Desc("制单人")]
        public string OperId { get; set; }
        /// <summary>
        /// 制单人名称
        /// </summary>
        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName { get; set; }
        /// <summary>
        /// 制单日期
        /// </summary>
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }
        /// <summary>
        /// 制单机构
        /// </summary>
        [Desc("制单机构")]
        public string OperBranchId { get; set; }
        /// <summary>
        /// 审核人ID
        /// </summary>
        [Desc("审核人")]
        public string ApproveOper { get; set; }
        /// <summary>
        /// 审核人名称
        /// </summary>
        [Desc("审核人")]
        [Derive("c.Name")]
        public string ApproveOperName { get; set; }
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
        public bool ApproveFlag { get; set; }
        /// <summary>
        /// 多级审核ID
        /// </summary>
        [Desc("多级审核")]
        public string StageId { get; set; }
        /// <summary>
        /// 多级审核名称
        /// </summary>
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
        #region 客户等级价格调价单子表
        /// <summary>
        /// 客户等级价格调价单子表
        /// </summary>
        [OneToMany("SheetId")]
        public List<CustomerGradeAdjustPriceEntry> Details
        {
            // Loads the line items through the base class's GetChildren, keyed by the literal
            // "Details". That literal must stay the same as this property's name.
            // OneToMany("SheetId") ties each CustomerGradeAdjustPriceEntry row to this header,
            // because the child's SheetId equals this sheet's Id. The property is read-only, so
            // code that adds lines must work on the returned list. For example, a grade sheet with
            // Id G010 should list the entries whose SheetId is G010. Each of those entries carries
            // its own item and price values for the grade named by CustomerGradeId.
            get { return GetChildren<CustomerGradeAdjustPriceEntry>("Details"); }
        }
        #endregion
    }
}
