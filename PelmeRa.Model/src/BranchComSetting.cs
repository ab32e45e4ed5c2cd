/*
 * Maps one header row of the BranchComSetting table, with its line items loaded as
 * BranchdeductSettingEntry children linked through SheetId. The class-level join adds the names of
 * the creator and the approver, and the name of the branch-range flag. It also adds the current
 * step name of a multi-level approval flow, matched on sheet type, stage number and the creator's
 * branch. Rows are ordered newest OperDate first, and the UserFilter attribute names a.BranchId as
 * its column.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 机构抽点实体
    /// </summary>
    [Table("BranchComSetting")]
    [Desc("机构提出设置")]
    [JoinTables(
    " left join Operator b on b.Id = a.OperId \r\n" +
    "                   left join Operator c on c.Id = a.ApproveOper \r\n" +
    "                   left join Dict:BranchFlag e on e.Id = a.BranchFlag \r\n" +
    "                   left join (\r\n" +
    "                                select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag \r\n" +
    "                                  from MultipleApproveFlow mf \r\n" +
    "                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID\r\n" +
    "                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID \r\n" +
    "                              ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( \r\n" +
    "                                                                                                                            select case when Property = '9' then ParentId else Id end \r\n" +
    "                                                                                                                              from Branch \r\n" +
    "                                                                                                                             where Id = a.OperBranchId \r\n" +
    "                                                                                                                            )")]
    [OrderBy(" a.OperDate desc ")]
    [UserFilter("a.BranchId")]
    public class BranchComSetting : Entity
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号")]
        [PK]
        public string Id
        {
            get;
            set;
        }

        /// <summary>
        /// 类别
        /// </summary>
        [Desc("单据类型")]
        public string Type
        {
            // Matched against m.SheetType in the join, so it decides which approval template
            // supplies StageName.
            get;
            set;
        }

        /// <summary>
        /// 机构范围状态
        /// </summary>
        [Desc("机构范围状态")]
        public string BranchFlag
        {
            // Joined to the BranchFlag dictionary as alias e; a code with no dictionary entry
            // leaves BranchFlagName null, because the join is a left join.
            get;
            set;
        }

        /// <summary>
        /// 机构范围状态名称
        /// </summary>
        [Desc("机构范围状态")]
        [Derive("e.Name")]
        public string BranchFlagName
        {
            get;
            set;
        }

        /// <summary>
        /// 机构Id(BranchFlag = 1)
        /// </summary>
        [Desc("机构")]
        public string BranchId
        {
            get;
            set;
        }

        /// <summary>
        /// 起始日期
        /// </summary>
        [Desc("起始日期")]
        public DateTime BeginDate
        {
            get;
            set;
        }

        /// <summary>
        /// 结束日期
        /// </summary>
        [Desc("结束日期")]
        public DateTime EndDate
        {
            get;
            set;
        }

        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        public string OperId
        {
            get;
            set;
        }

        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        [Derive("b.Name")]
        public string OperName
        {
            // Filled from alias b, the Operator row whose Id equals OperId; null when no operator
            // matches.
            get;
            set;
        }

        /// <summary>
        /// 制单机构
        /// </summary>
        [Desc("制单机构")]
        public string OperBranchId
        {
            // Picks the branch used to match approval templates: the subquery looks this Id up in
            // Branch and takes its ParentId when Property is '9', or else the Id itself. For
            // example, a branch 0102 with Property '9' and ParentId 01 matches templates assigned
            // to 01.
            get;
            set;
        }

        /// <summary>
        /// 制单日期
        /// </summary>
        [Desc("制单日期")]
        public DateTime OperDate
        {
            // Sort key of the class-level OrderBy, descending, so the latest sheets come first.
            get;
            set;
        }

        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人")]
        public string ApproveOper
        {
            get;
            set;
        }

        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人")]
        [Derive("c.Name")]
        public string ApproveOperName
        {
            get;
            set;
        }

        /// <summary>
        /// 审核日期
        /// </summary>
        [Desc("审核日期")]
        public DateTime ApproveDate
        {
            get;
            set;
        }

        /// <summary>
        /// 审核状态
        /// </summary>
        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 多级审核
        /// </summary>
        [Desc("多级审核")]
        public string StageId
        {
            // Compared with m.SeqNum, so it holds the sequence number of the approval step the
            // sheet is at; only templates whose StatusFlag is '1' take part.
            get;
            set;
        }

        /// <summary>
        /// 多级审核
        /// </summary>
        [Desc("多级审核")]
        [Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName
        {
            // When a.ApproveFlag equals 1, the derived text is the fixed approved label, whatever
            // StageId holds. Otherwise it is the step name from m, or null when no active template
            // step matches Type, StageId and the resolved branch.
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo
        {
            get;
            set;
        }

        /// <summary>
        /// 子表集
        /// </summary>
        [OneToMany("SheetId")]
        public List<BranchdeductSettingEntry> Details
        {
            // Read-only; the list comes from the base class under the key "Details", and the
            // OneToMany attribute ties it to the children's SheetId column.
            get { return this.GetChildren<BranchdeductSettingEntry>("Details"); }
        }
    }
}
