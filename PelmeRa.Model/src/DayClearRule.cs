/*
 * Maps the day-clear rule sheet to table DayClearRule, with alias a for that table, and uses the
 * JoinTables SQL to bring in the branch name, the names of the maker, approver and canceller, and
 * the name of the current approval stage. Each Derive expression reads a column from one of those
 * joined aliases, so renaming an alias in JoinTables means changing every Derive that uses it. The
 * stage subquery m matches an active template (StatusFlag '1') by sheet Type and StageId, for the
 * sheet's branch or, when that branch has Property '9', for its ParentId. Lines are
 * DayClearRuleEntry rows linked by SheetId and reached through Details.
 */
using System;
using System.Collections.Generic;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 日清规则单
    /// </summary>
    [Desc("日清规则单")]
    [Table("DayClearRule")]
    [UserFilter("a.BranchId")]
    [JoinTables(@" left join Branch b on b.Id = a.BranchId
                   left join Operator c on c.Id = a.OperId  
                   left join Operator d on d.Id = a.ApproveOper
                   left join Operator g on g.Id = a.CancelOper
                   left join (
                       select mf.SeqNum,mf.SeqName StageName,mt.SheetType,mb.BranchId,mt.StatusFlag 
                       from MultipleApproveFlow mf 
                       left outer join MultipleApproveTemplate mt on mf.TemplateId = mt.ID
                       left outer join MultipleApproveBranch mb on mb.TemplateId = mt.ID 
                  ) m on m.StatusFlag = '1' and m.SeqNum = a.StageId and m.SheetType = a.Type and m.BranchId = ( 
                        select case when Property = '9' then ParentId else Id end from Branch where Id = a.BranchId 
                    )")]
    [OrderBy(" a.OperDate desc ")]

    public class DayClearRule : Entity
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        [Desc("单据编号")]
        [PK]
        public string Id { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        public string Type { get; set; }

        /// <summary>
        /// 打印次数
        /// </summary>
        [Desc("打印次数")]
        public int PrintCount { get; set; }

        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { get; set; }

        /// <summary>
        /// 机构名称
        /// </summary>
        [Desc("机构名称")]
        [Derive("b.Name")]
        public string BranchName { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [Desc("开始时间")]
        public DateTime BeginDate { get; set; }

        /// <summary>
        /// 折扣结束时间
        /// </summary>
        [Desc("折扣结束时间")]
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 日清时间
        /// </summary>
        [Desc("日清时间")]
        public string ClearTime { get; set; }

        /// <summary>
        /// 生效状态
        /// </summary>
        [Desc("生效状态")]
        [CharBool]
        public bool EffectFlag { get; set; }

        /// <summary>
        /// 生效状态
        /// </summary>
        [Desc("生效状态")]
        [Derive(@"case when a.EffectFlag='0' then '2' when (a.ApproveFlag='0' or a.BeginDate>getdate()) then '0' when a.ApproveFlag='1' and a.BeginDate<=getdate() and a.EndDate>=getdate() then '1' else '3' end ")]
        public string TsStatusId { get; set; }

        /// <summary>
        /// 生效状态
        /// </summary>
        [Desc("生效状态")]
        [Calc]
        public string TsStatus
        {
            // Turns the code in TsStatusId into a label; the code itself comes from the SQL CASE,
            // which compares the dates with getdate() on the database side when the row is read.
            // The CASE tests in order: EffectFlag '0' gives '2' even for an unapproved sheet;
            // otherwise unapproved or BeginDate still in the future gives '0'; approved with
            // BeginDate <= now <= EndDate gives '1'; anything left, such as an approved sheet
            // whose EndDate has passed, gives '3'.
            get 
            {
                // Default label for any code not listed below, null included, so an unmatched code
                // reads the same as '0'.
                string ReturnValue = "未生效";
                switch (TsStatusId)
                {
                    case "0": ReturnValue = "未生效"; break;
                    case "1": ReturnValue = "已生效"; break;
                    case "2": ReturnValue = "已终止"; break;
                    // Example: ApproveFlag '1', EffectFlag '1', BeginDate last week and EndDate
                    // yesterday fall through to '3', shown as '已过期'.
                    case "3": ReturnValue = "已过期"; break;
                }
                return ReturnValue;
            }
        }

        /// <summary>
        /// 制单人编码
        /// </summary>
        [Desc("制单人编码")]
        public string OperId { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        [Derive("c.Name")]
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
        /// 审核人编码
        /// </summary>
        [Desc("审核人编码")]
        public string ApproveOper { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人")]
        [Derive("d.Name")]
        public string ApproveOperName { get; set; }

        /// <summary>
        /// 审核日期	
        /// </summary>
        [Desc("审核日期	")]
        public DateTime ApproveDate { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// 多级审批
        /// </summary>
        [Desc("多级审批")]
        public string StageId { get; set; }

        /// <summary>
        /// 多级审批
        /// </summary>
        [Desc("多级审批")]
        [Derive("case when(a.ApproveFlag=1) then '已审批' else m.StageName end")]
        public string StageName { get; set; }

        /// <summary>
        /// 终止人
        /// </summary>
        [Desc("终止人")]
        public string CancelOper { get; set; }

        /// <summary>
        /// 终止人
        /// </summary>
        [Desc("终止人")]
        [Derive("g.Name")]
        public string CancelOperName { get; set; }

        /// <summary>
        /// 终止日期
        /// </summary>
        [Desc("终止日期")]
        public DateTime CancelDate { get; set; }

        /// <summary>
        /// 终止原因
        /// </summary>
        [Desc("终止原因")]
        public string CancelReason { get; set; }

        /// <summary>
        /// 日清规则单子表
        /// </summary>
        [OneToMany("SheetId")]
        public List<DayClearRuleEntry> Details
        {
            // DayClearRuleEntry's own JoinTables joins back on r.Id = a.SheetId and uses
            // r.BranchId to pick the branch retail price before falling back to the item's, so an
            // entry's RetailPrice depends on this sheet's BranchId as well as on the item.
            get
            {
                // Uses the same key literal as the setter below; changing one without the other
                // leaves them using different keys.
                return GetChildren<DayClearRuleEntry>("Details");
            }
            set
            {
                SetChildren("Details", value);
            }
        }
    }
}
