/*
 * Card return request with the card id, then deposit, balance, amount paid back, integral and
 * total consumption as doubles, plus operator, operator branch and duty time as strings.
 */
using System;
using System.Xml.Serialization;

namespace ElleRio.Api
{
    /// <summary>
    /// 退卡
    /// </summary>
    public class ReturnCardRequest
    {
        public string VipId { get; set; }
        public Double Deposit { get; set; }
        public Double BalanceAmt { get; set; }
        public Double ReturnPayAmt { get; set; }
        public Double Integral { get; set; }
        public Double TotalConsAmt { get; set; }

        public string OperId { get; set; }

        public string OperBranchId { get; set; }
        /// <summary>
        /// 值班时间
        /// </summary>
        public string DutyTime { get; set; }
    }
}
