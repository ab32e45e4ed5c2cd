/*
 * Models one price adjustment sheet for a league branch as an entity. Stored columns map to the
 * LeagueBranchAdjustPrice table, and each Derive column names an expression over the join aliases
 * declared above. OperName and ApproveOperName come from the two Operator aliases b and c, and
 * DocumentSummaryName comes from the DocumentSummary dictionary. The stage name comes from a
 * subquery over the multiple-approval flow, template and branch tables. That subquery keeps rows
 * with StatusFlag '1', SeqNum equal to StageId and SheetType equal to Type, and its branch is the
 * operating branch's ParentId when that branch's Property is '9', or the branch's own Id
 * otherwise. Once ApproveFlag is 1, StageName shows the fixed approved text instead of a stage.
 * Sheets list newest OperDate first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 加盟商品价格调整单
    /// </summary>
    [Desc("加盟商品价格调价单")]
    [Table("LeagueBranchAdjustPrice")]
    [JoinTables(@" left join Operator b on b.Id = a.OperId 
                   left join Operator c on c.Id = a.ApproveOper 
                   left join Dict:DocumentSummary ds on ds.Id=a.DocumentSummaryId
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
    public class LeagueBranchAdjustPrice : Entity
    {
        /// <summary>
        /// 单据编号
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
        /// 机构编号
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { get; set; }
        /// <summary>
        /// 机构名称
        /// </summary>
        [Desc("机构名称")]
        [Calc]
        public string BranchName { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        public string OperId { get; set; }
        /// <summary>
        /// 制单人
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
        /// 审核人
        /// </summary>
        [Desc("审核人")]
        public string ApproveOper { get; set; }
        /// <summary>
        /// 审核人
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
        /// 审核标志
        /// </summary>
        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }
        /// <summary>
        /// 多级审核
        /// </summary>
        [Desc("多级审核")]
        public string StageId { get; set; }
        /// <summary>
        /// 多级审核
        /// </summary>
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
        /// <summary>
        /// 单据摘要
        /// </summary>
        [Desc("单据摘要编码")]
        public string DocumentSummaryId { get; set; }
        /// <summary>
        /// 单据摘要
        /// </summary>
        [Desc("单据摘要")]
        [Derive("ds.Name")]
        public string DocumentSummaryName { get; set; }
        /// <summary>
        /// 明细
        /// </summary>
        [OneToMany("SheetId")]
        public List<LeagueBranchAdjustPriceEntry> Details
        {
            // Returns whatever the base Entity holds under the key "Details", which is the
            // property's own name. The OneToMany attribute names SheetId as the link column, and
            // LeagueBranchAdjustPriceEntry carries a SheetId property. So a line belongs to this
            // sheet when its SheetId equals this sheet's Id: for a sheet with Id S, the lines are
            // the entry rows whose SheetId is S. The getter takes no sheet Id of its own, so it
            // only has meaning on an instance whose Id is set.
            get { return GetChildren<LeagueBranchAdjustPriceEntry>("Details"); }
        }
    }
}
