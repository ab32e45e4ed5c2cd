using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// VipLimitCashFlowEntity
    /// </summary>
    [DataContract]
    public class VipLimitCashFlowEntity
    {
         /// <summary>
        /// 线上信用钱款流水流水ID
        /// </summary>
        [DataMember]
        public double FlowId { get; set; }
        /// <summary>
        /// The sheet this credit flow belongs to. PayAmount is positive for a deduction and
        /// negative for a receipt, per its comment. CashType, typed recharge or pay, lacks
        /// DataMember, so it is never serialized and always arrives null at the other end. Members
        /// here carry Chinese comments: flow id, summary flow id, member, amount before the
        /// operation, operation date, memo.
        /// </summary>
        [DataMember]
        public string SheetId { get; set; }
        /// <summary>
        /// 对应线上信用钱款流水汇总流水ID
        /// </summary>
        [DataMember]
        public double RechargeLimitSummaryFlowId { get; set; }
         /// <summary>
        /// 会员
        /// </summary>
        [DataMember]
        public string VipId { get; set; }
        /// <summary>
        /// 消费金额 正为扣款负为收款
        /// </summary>
        [DataMember]
        public double PayAmount { get; set; }
        /// <summary>
        /// 操作前信用金额
        /// </summary>
        [DataMember]
        public double LastLimitAmount { get; set; }
        /// <summary>
        /// 操作日期
        /// </summary>
        [DataMember]
        public System.DateTime OperDate { get; set; }
        /// <summary>
        /// 类型 ：recharge，pay
        /// </summary>
        public string CashType { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Memo { get; set; }

    }
}
