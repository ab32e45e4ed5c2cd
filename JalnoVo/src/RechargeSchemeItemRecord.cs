/*
 * Records a given quantity of one item under a scheme and plan at a branch, with the operator and
 * a DateTime.
 */
using System;

namespace JalnoVo
{
    /// <summary>
    /// 赠送数量的
    /// </summary>
    public class RechargeSchemeItemRecord
    {
        public string SchemeId { get; set; }
        public string PlanId { get; set; }
        public string BranchId { get; set; }
        public string ItemId { get; set; }
        /// <summary>
        /// GiveQty is a double, so fractional quantities are not rejected here.
        /// </summary>
        public Double GiveQty { get; set; }
        public string OperId { get; set; }
        public DateTime OperDate { get; set; }
    }
}
