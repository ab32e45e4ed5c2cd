using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    ///	表名称: RechargeLimitSummary
    ///	描述:赠送记录集合
    /// </summary>
    [DataContractAttribute]
    public class RechargeLimitSummaryEntity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [DataMemberAttribute]
        public double FlowId { get; set; }

        /// <summary>
        /// 充值ID
        /// </summary>
        [DataMemberAttribute]
        public string RechargeId { get; set; }

        /// <summary>
        /// 充值方案ID
        /// </summary>
        [DataMemberAttribute]
        public string RechargeSchemeId { get; set; }

        /// <summary>
        /// 会员号
        /// </summary>
        [DataMemberAttribute]
        public string VipId { get; set; }

        /// <summary>
        /// 限额金额
        /// </summary>
        [DataMemberAttribute]
        public double LimitAmount { get; set; }

        /// <summary>
        /// 可用金额
        /// </summary>
        [DataMemberAttribute]
        public double UsableAmount { get; set; }

        /// <summary>
        /// 已使用金额
        /// </summary>
        [DataMemberAttribute]
        public double UsedAmount { get; set; }

        /// <summary>
        /// 操作日期
        /// </summary>
        [DataMemberAttribute]
        public DateTime OperDate { get; set; }

        /// <summary>
        /// 截止日期
        /// </summary>
        [DataMemberAttribute]
        public DateTime CancelDate { get; set; }

        /// <summary>
        /// 使用状态,0:未使用,1:部分使用,2:已使用完,3:已过期
        /// </summary>
        [DataMemberAttribute]
        public string Status { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMemberAttribute]
        public string Memo { get; set; }

        /// <summary>
        /// 		赠送限制记录所属于的限制条件
        /// </summary>
        [DataMemberAttribute]
        public List<RechargeAmountLimitEntity> LimitDetail { get; set; }

        /// <summary>
        /// 可赠送金额
        /// </summary>
        [DataMemberAttribute]
        public double LimitCanUseAmt { get; set; }

        /// <summary>
        /// 本次可消费额度,区分可使用额度集合与当前销费额度字段，此字段用于前端页面显示后端计算的本次可消费额度
        /// </summary>
        [DataMemberAttribute]
        public double NowUseAmt { get; set; }

        /// <summary>
        /// 限制描述(日志信息提示用)
        /// </summary>
        [DataMemberAttribute]
        public string LimitDesc { get; set; }

        /// <summary>
        ///  是否选择
        /// </summary>
        [DataMemberAttribute]
        public string IsSelect { get; set; }
    }
}
