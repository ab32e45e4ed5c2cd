/*
 * Holds one coupon sale header: branch, member, amount and paid amount, operator, salesman, shift
 * and memo. OperDate is a DateTime, while BusinessDate stays a string.
 */
using System;

namespace JalnoVo
{
    public class CouponRetail
    {
        public string Id { get; set; }

        public string BranchId { get; set; }

        public string VipId { get; set; }

        public double Amount { get; set; }

        public double PayAmt { get; set; }

        public string BusinessDate { get; set; }

        public string OperId { get; set; }

        /// <summary>
        /// OperDate is a value type, so it defaults to DateTime.MinValue rather than null when
        /// unset.
        /// </summary>
        public DateTime OperDate { get; set; }

        public string OperBranchId { get; set; }

        public string SalesMan { get; set; }

        public string DutyTime { get; set; }

        public string Memo { get; set; }
    }
}
