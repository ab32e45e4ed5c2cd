/*
 * Describes a precision-marketing campaign and the gift lines attached to it as attribute-mapped
 * entities. In the campaign's JoinTables clause, its own table is aliased a. That clause also
 * joins a template-type dictionary as b, and two Operator rows: c for the creator and d for the
 * approver. Each Derive expression reads a column from one of these aliases. Gift lines live in
 * their own table and point back through SheetId.
 */
using System;
using LanteTec.Model;
using ZalvoRa.Core;

namespace PelmeRa.Model
{
    /// <summary>
    /// 精准营销
    /// </summary>
    [Table("PrecisionMarketing")]
    [Desc("精准营销")]
    [JoinTables(@" left join Dict:PrecisionMarketingType b on b.Id = a.TemplateId 
                   left join Operator c on a.OperId=c.Id
                   left join Operator d on a.ApproveOper=d.Id
                   ")]
    [OrderBy(" a.OperDate desc ")]
    public class PrecisionMarketing : Entity
    {
        /// <summary>
        /// 编号
        /// </summary>
        [PK]
        [Desc("单据编号")]
        public string Id { get; set; }
        [Desc("活动名称")]
        public string Name { get; set; }
        [Desc("营销模板")]
        public string TemplateId { get; set; }
        [Desc("营销模板")]
        [Derive("b.Name")]
        public string TemplateName { get; set; }
        /// <summary>
        /// Filled from the creator's Operator row (alias c, matched on OperId). Because that join
        /// is a left join, a missing operator does not drop the campaign row.
        /// </summary>
        [Derive("c.Name")]
        public string OperName { get; set; }
        [Desc("制单人")]
        public string OperId { get; set; }
        [Desc("制单人机构")]
        public string OperBranchId { get; set; }
        [Desc("制单日期")]
        public DateTime OperDate { get; set; }
        [Desc("审核状态")]
        [CharBool]
        public bool ApproveFlag { get; set; }
        [Desc("审核人")]
        public string ApproveOper { get; set; }
        [Desc("审核人")]
        [Derive("d.name")]
        public string ApproveOperName { get; set; }
        [Desc("审核日期")]
        public string ApproveDate { get; set; }
        [Desc("生效状态")]
        [CharBool]
        public bool EffectFlag { get; set; }
        [Desc("机构范围标识")]
        public string BranchFlag { get; set; }
        [Calc]
        [Desc("指定机构")]
        public string BranchIds { get; set; }
        [Calc]
        [Desc("指定机构")]
        public string BranchNames { get; set; }
        [Desc("消费群体标识")]
        public string VipClsFlag { get; set; }
        [Calc]
        [Desc("会员类别")]
        public string VipClsIds { get; set; }
        [Calc]
        [Desc("会员类别")]
        public string VipClsNames { get; set; }
        [Desc("赠送积分标识")]
        [CharBool]
        public bool PresentIntegralFlag { get; set; }
        [Desc("赠送积分")]
        public double PresentIntegral { get; set; }
        [Desc("赠送计次项目")]
        [CharBool]
        public bool PresentCounter { get; set; }
        [Desc("赠送礼券")]
        [CharBool]
        public bool PresentGiftTicket { get; set; }
        [Desc("短信通知")]
        [CharBool]
        public bool SendMsgFlag { get; set; }
        [Desc("短信模板")]
        public string MsgTemplate { get; set; }
        /// <summary>
        /// Computed in SQL from the stored effect flag. The value '1' yields 已生效 (effective);
        /// anything else, including null, falls to the else branch and yields 未生效 (not effective).
        /// </summary>
        [Desc("单据状态")]
        [Derive("case effectFlag when '1' then '已生效' else '未生效' end")]
        public string Status { get; set; }

        /// <summary>
        /// Read-only: the getter always returns the fixed label 点击查看 (click to view), whatever the
        /// record holds.
        /// </summary>
        [Calc]
        [Desc("点击查看")]
        public string QueryVip
        {
            get
            {
                return "点击查看";
            }
        }
    }


    /// <summary>
    /// One gift line of a campaign. Its ticket class is joined from GiftTicketCls (alias b) through
    /// GiftTicketClsId. FlowId is the key, so SheetId alone does not identify a line.
    /// </summary>
    [Table("PrecisionMarketingGift")]
    [Desc("精准营销赠送")]
    [JoinTables(" left join GiftTicketCls b on a.GiftTicketClsId=b.Id")]
    public class PrecisionMarketingGift : Entity
    {
        [PK]
        [Desc("FlowId")]
        public double FlowId { get; set; }

        [Desc("单据编号")]
        public string SheetId { get; set; }

        public string Type { get; set; }
        public string CounterSchemeId { get; set; }
        public string GiftTicketClsId { get; set; }
        public string GiftNumber { get; set; }
        /// <summary>
        /// The gift period and validity fields are all plain strings, so any date or day-count
        /// arithmetic needs a conversion first.
        /// </summary>
        public string GiftPeriodFlag { get; set; }
        public string GiftBeginDate { get; set; }
        public string GiftEndDate { get; set; }
        public string GiftBeginValidDays { get; set; }
        public string GiftValidDays { get; set; }
    }
}
