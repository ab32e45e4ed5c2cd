/*
 * Maps a RechargeSchemeManage plan row that schedules a recharge scheme for a branch over a begin
 * and end date. Most scheme-level values, such as name, limit times, validity, recharge and
 * present amounts and present points, are derived from the joined RechargeScheme row, so they
 * follow the scheme's current data. Amounts and validity are surfaced here as strings.
 * RechargeGiftTicket lists, comma-separated, the name of every GiftTicketCls whose Id occurs
 * within the stored GiftTicketClsId text. RechargeItems lists item names, separated by semicolons,
 * only when the scheme's VipClsCardFlag is '0', and is empty otherwise.
 */
using LanteTec.Model;
using System;

namespace PelmeRa.Model.Vip
{
    /// <summary>
    /// 会员充值计划Model
    /// </summary>
    [Desc("充值计划方案管理")]
    [Table("RechargeSchemeManage")]
    [JoinTables(@"  left join RechargeScheme on a.SchemeId=RechargeScheme.Id 
                    left join DictTable on RechargeScheme.PresentType = DictTable.OptionId and DictTable.DictType = 'PresentType'
                    left join DictTable B on RechargeScheme.VipClsCardFlag = B.OptionId and B.DictType= 'VipClsCardFlag'
                    left join GiftTicketCls on a.GiftTicketClsId=GiftTicketCls.Id 
                    left join Branch on Branch.Id=a.BranchId
                    left join VipCls on RechargeScheme.VipClsId =VipCls.Id 
                    ")]
    public class RechargeSchemeManage : Entity
    {
        /// <summary>
        /// Backing field for BranchName, which is filled from the derived SQL: a BranchId of '*'
        /// yields '所有机构' (all branches) instead of a Branch lookup.
        /// </summary>
        private string _BranchName;

        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        [Derive("a.FlowId")]
        public string FlowId { get; set; }

        /// <summary>
        /// 机构Id
        /// </summary>
        [Desc("机构编码")]
        public string BranchId { get; set; }

        /// <summary>
        /// 机构名称
        /// </summary>
        [Desc("机构名称")]
        [Derive("case a.BranchId when '*' then '所有机构' else Branch.Name end")]
        public string BranchName
        {
            // Plain pass-through with no logic; the '*' handling exists only in the derived SQL,
            // so a value set in code is not recomputed.
            get { return _BranchName; }
            set { _BranchName = value; }
        }

        /// <summary>
        /// 会员类别
        /// </summary>
        [Desc("会员类别")]
        public string VipClsIdStr { get; set; }

        /// <summary>
        /// 充值套餐编码
        /// </summary>
        [Desc("方案编码")]
        public string SchemeId { get; set; }

        /// <summary>
        /// 充值套餐名称
        /// </summary>
        [Desc("方案名称")]
        [Derive("RechargeScheme.Name")]
        public string SchemeName { get; set; }

        /// <summary>
        /// 方案开始日期
        /// </summary>
        [Desc("方案开始日期")]
        public DateTime BeginDate { get; set; }

        /// <summary>
        /// 方案结束日期
        /// </summary>
        [Desc("方案结束日期")]
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 状态生效
        /// </summary>
        [Desc("生效状态")]
        public string EffectFlag { get; set; }

        /// <summary>
        /// 状态生效名称
        /// </summary>
        [Desc("生效状态")]
        [Derive("(case  a.EffectFlag when 1 then '生效' else '终止' end )")]
        public string EffectFlagName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Desc("备注")]
        public string Memo { get; set; }

        /// <summary>
        /// 礼券张数
        /// </summary>
        [Desc("礼券张数")]
        public int GiftNumber { get; set; }

        /// <summary>
        /// 礼券类别编码
        /// </summary>
        [Desc("礼券类别编码")]
        public string GiftTicketClsId { get; set; }

        /// <summary>
        /// 会员限充次数
        /// </summary>
        [Desc("会员限充次数")]
        [Derive("RechargeScheme.LimitTimes")]
        public int LimitTimes { get; set; }

        /// <summary>
        /// 礼券有效期类型
        /// </summary>
        [Desc("礼券有效期标识")]
        public string GiftValidPeriodFlag { get; set; }

        /// <summary>
        /// 开始有效期
        /// </summary>
        [Desc("礼券开始有效期")]
        public DateTime GiftBeginDate
        {
            // Gift validity dates are stored on the plan row itself, next to GiftValidPeriodFlag,
            // rather than derived from the scheme's gift rows.
            get;
            set;
        }

        /// <summary>
        /// 结束有效期
        /// </summary>
        [Desc("礼券结束有效期")]
        public DateTime GiftEndDate
        {
            get;
            set;
        }

        /// <summary>
        /// 天数
        /// </summary>
        [Desc("礼券有效期开始天数")]
        public int GiftBeginValidDays
        {
            get;
            set;
        }

        /// <summary>
        /// 天数
        /// </summary>
        [Desc("礼券有效期天数")]
        public double GiftValidDays
        {
            get;
            set;
        }

        /// <summary>
        /// 消息内容
        /// </summary>
        [Desc("礼券消息模板")]
        public string MessageTemplate
        {
            get;
            set;
        }

        /// <summary>
        /// 赠送积分
        /// </summary>
        [Desc("赠送积分")]
        [Derive("RechargeScheme.PresentIntegral")]
        public double PresentIntegral
        {
            // Comes from the joined scheme's PresentIntegral, like the amounts below, not from a
            // column of the plan row.
            get;
            set;
        }

        /// <summary>
        /// 赠送类型
        /// </summary>
        [Desc("赠送类型")]
        public string PresentType
        {
            // Stored on the plan row with no Derive; PresentTypeName is built from the scheme's
            // flags, not from this value.
            get;
            set;
        }

        /// <summary>
        /// 赠送类型名称
        /// </summary>
        [Desc("赠送类型")]
        [Derive(@" stuff(((case when RechargeScheme.CashFlag = '1' then ',金额' else '' end) + (case when RechargeScheme.IntegralFlag = '1' then ',积分' else '' end) + (case when RechargeScheme.GiftTicketFlag = '1' then ',礼券' else '' end) + (case when RechargeScheme.ItemFlag = '1' then ' 商品' else '' end)),1,1,'') ")]
        public string PresentTypeName
        {
            // Each scheme flag equal to '1' adds one part, and stuff then removes the first
            // character. For example, CashFlag '1' and GiftTicketFlag '1' give ',金额,礼券', shown as
            // '金额,礼券' (amount, gift ticket). The item part begins with a space rather than a
            // comma. With only ItemFlag set the result is '商品'; combined with others it is joined
            // by a space.
            get;
            set;
        }

        /// <summary>
        /// 卡类型
        /// </summary>
        [Desc("卡类型")]
        public string VipClsCardFlag
        {
            // Stored on the plan row; VipClsCardFlagName is looked up by the scheme's
            // VipClsCardFlag instead.
            get;
            set;
        }

        /// <summary>
        /// 卡类型名称
        /// </summary>
        [Desc("卡类型名称")]
        [Derive("B.OptionName")]
        public string VipClsCardFlagName
        {
            // From dictionary alias B, with DictType 'VipClsCardFlag' and OptionId equal to
            // RechargeScheme.VipClsCardFlag.
            get;
            set;
        }

        /// <summary>
        /// 类别名称
        /// </summary>
        [Desc("会员类别")]
        [Derive("VipCls.Name")]
        public string VipClsName
        {
            // Joined through the scheme's VipClsId, not through VipClsIdStr stored on this row, so
            // the two can name different categories.
            get;
            set;
        }

        #region  有效期计赠
        /// <summary>
        /// 充值有效期
        /// </summary>
        [Desc("有效期")]
        [Derive("RechargeScheme.Validate")]
        public string Validate { get; set; }

        #endregion

        #region  金额计赠
        /// <summary>
        /// 充值金额
        /// </summary>
        [Desc("充值金额")]
        [Derive("RechargeScheme.RechargeAmt")]
        public string RechargeAmt { get; set; }

        /// <summary>
        /// 赠送金额
        /// </summary>
        [Desc("赠送金额")]
        [Derive("RechargeScheme.PresentAmt")]
        public string PresentAmt { get; set; }

        /// <summary>
        /// 赠送礼券
        /// </summary>
        [Desc("赠送礼券")]
        [Derive("(select stuff((select ','+name {from} GiftTicketCls {where} charindex(Id,a.GiftTicketClsId) >0 for xml path('')),1,1,'')) ")]
        public string RechargeGiftTicket { get; set; }

        /// <summary>
        /// 赠送商品
        /// </summary>
        [Desc("赠送商品")]
        [Derive(@"(case RechargeScheme.VipClsCardFlag when '0' then STUFF((SELECT ';' + Item.Name {from} Item inner join RechargeSchemeEntry on Item.Id = RechargeSchemeEntry.ItemId {WHERE} RechargeSchemeEntry.SheetId = RechargeScheme.Id FOR XML PATH('')),1,1,'') else '' end)")]
        public string RechargeItems { get; set; }

        #endregion

        /// <summary>
        /// 充值方案计划单
        /// </summary>
        [Desc("充值计划单号")]
        public string PlanId { get; set; }

    }
}
