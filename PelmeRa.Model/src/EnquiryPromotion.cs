/*
 * Describes one requisition gift-promotion header row of the EnquiryPromotion table, listed newest
 * OperDate first. The joins add Operator three times (d for the creator, h for the approver, f for
 * the canceller) and Branch e for the creating branch, and the Derive columns read their names
 * from these. Subquery m supplies the current approval stage. It comes from an active template
 * (StatusFlag '1') whose SheetType equals Type and whose branch is the promotion's branch, or that
 * branch's ParentId when its Property is '9'. Status is derived twice: as a code in SQL
 * (TsStatusId) and as text in C# (TsStatus).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    /// <summary>
    /// 要货赠送促销表头
    /// </summary>
    [Desc("要货赠送促销主表")]
    [Table("EnquiryPromotion")]
    [OrderBy(" a.OperDate desc ")]
    [JoinTables(@" left join Operator d on d.Id = a.OperId 
                   left join Operator h on h.Id = a.ApproveOper
                   left join Operator f on f.Id = a.CancelOper 
                   left join Branch e on e.Id = a.OperBranchId 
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
    public class EnquiryPromotion : Entity
    {
        /// <summary>
        /// 编号
        /// </summary>
        [PK, Desc("单据编码")]
        public string Id { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [Desc("单据类型")]
        public string Type { get; set; }
        /// <summary>
        /// 活动名称
        /// </summary>
        [Desc("活动名称")]
        public string Name { get; set; }
        /// <summary>
        /// 机构范围状态
        /// </summary>
        [Desc("机构范围状态")]
        public string BranchFlag { get; set; }
        /// <summary>
        /// 机构编码
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { get; set; }
        /// <summary>
        /// 促销类型
        /// </summary>
        [Desc("促销类型")]
        public string PromotionFlag { get; set; }
        /// <summary>
        /// 生效日期
        /// </summary>
        [Desc("起始日期")]
        public DateTime BeginDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        [Desc("结束日期")]
        public DateTime EndDate { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人")]
        public string OperId { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        [Desc("制单人"), Derive("d.Name")]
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
        /// 制单机构
        /// </summary>
        [Desc("制单机构"), Derive("e.Name")]
        public string OperBranchName { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人")]
        public string ApproveOper { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        [Desc("审核人"), Derive("h.Name")]
        public string ApproveOperName { get; set; }
        /// <summary>
        /// 审核日期
        /// </summary>
        [Desc("审核日期")]
        public DateTime ApproveDate { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        [Desc("审核状态"), CharBool]
        public bool ApproveFlag { get; set; }
        /// <summary>
        /// 生效状态
        /// </summary>
        [Desc("生效状态"), CharBool]
        public bool EffectFlag { get; set; }
        /// <summary>
        /// 终止人
        /// </summary>
        [Desc("终止人")]
        public string CancelOper { get; set; }
        /// <summary>
        /// 终止人
        /// </summary>
        [Desc("终止人"), Derive("f.Name")]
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
        /// 生效状态
        /// </summary>
        [Desc("生效状态"), Derive(@"(case a.ApproveFlag when '0' then '0' when '1' then 
                                 (case when isnull(a.CancelOper,'')!='' and a.CancelDate is not null then '1' 
                                else (case when a.BeginDate is not null and convert(char(10), a.BeginDate, 120) > convert(char(10), getdate(), 120) then '2' 
                                when a.EndDate is not null and convert(char(10), a.EndDate, 120) < convert(char(10), getdate(), 120) then '3' else '4' end) end) end)")]
        public string TsStatusId { get; set; }
        /// <summary>
        /// 生效状态
        /// </summary>
        [Calc, Desc("生效状态")]
        public string TsStatus
        {
            // Gives the TsStatusId codes in text: unapproved is 未生效 (0), cancelled is 已终止 (1), not
            // yet begun is 未生效 (2), past its end is 已过期 (3) and otherwise 已生效 (4). The SQL form
            // needs both CancelOper and CancelDate for code 1 and compares dates as yyyy-mm-dd
            // text. This getter tests CancelOper alone and compares full DateTime values.
            get
            {
                // This default covers the not-approved case; only an approved sheet reaches the
                // branches below.
                string strRetValue = "未生效";
                if (BaseUtil.VarToBool(ApproveFlag))
                {
                    // Cancellation is checked before the dates, so a terminated promotion reads
                    // 已终止 even inside its date range.
                    if (!string.IsNullOrEmpty(CancelOper))
                    {
                        strRetValue = "已终止";
                    }
                    else if (BeginDate > DateTime.Today)
                    {
                        // DateTime.Today is midnight, so the time of day counts: a BeginDate of
                        // today at 09:00 is later than today and still gives 未生效, while today at
                        // 00:00 falls through.
                        strRetValue = "未生效";
                    }
                    else if (EndDate < DateTime.Today)
                    {
                        // An EndDate of today at any hour is not before midnight, so the promotion
                        // stays in effect all day; an EndDate of yesterday at 23:59 gives 已过期.
                        strRetValue = "已过期";
                    }
                    else
                    {
                        strRetValue = "已生效";
                    }
                }
                return strRetValue;
            }
            // Assignments are discarded; every read recomputes the text from ApproveFlag,
            // CancelOper and the two dates.
            set { }
        }

        /// <summary>
        /// Holds the approval step number, which the join matches against m.SeqNum to find the
        /// stage name.
        /// </summary>
        [Desc("多级审核")]
        public string StageId { get; set; }

        /// <summary>
        /// Once ApproveFlag is 1 this reads 已审核 whatever StageId holds; before that it is the
        /// matched step's SeqName, or null when no active template step matches.
        /// </summary>
        [Desc("多级审核"), Derive("case when(a.ApproveFlag=1) then '已审核' else m.StageName end")]
        public string StageName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }
        /// <summary>
        /// 提供商品信息
        /// </summary>
        [OneToMany("SheetId")]
        public List<PelmeRa.Model.EnquiryPromotionEntry> Details
        {
            get
            {
                // The list comes from the base entity's GetChildren under the key Details and has
                // no setter. OneToMany names SheetId, the EnquiryPromotionEntry column holding the
                // header's Id, as the link.
                return base.GetChildren<EnquiryPromotionEntry>("Details");
            }
        }
    }

}
