/*
 * Holds one member settlement record: a list of VipSettlePay entries plus public string fields for
 * member, amount, operator, date, pay way, branch and duty time, with no logic.
 */
using System.Collections.Generic;

namespace JalnoVo
{
    /// <summary>
    /// 结算类别
    /// </summary>
    public class VipSettleModel
    {
        /// <summary>
        /// VipSettlePayList
        /// </summary>
        public List<VipSettlePay> VipSettlePayList { get; set; }

        public string UniquenessStr;
        public string vipId;
        /// <summary>
        /// The amount is kept as a string, so callers must convert it before arithmetic.
        /// </summary>
        public string SettleAmt;
        public string OperId;
        public string OperDate;
        public string PayWay;
        public string BranchId;
        /// <summary>
        /// DutyTime
        /// </summary>
        public string DutyTime;
    }
}
