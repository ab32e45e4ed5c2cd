/*
 * Records one money flow entry keyed by a double FlowId, with business item, amount, pay way,
 * currency, memo, operator, branch, shift and transfer flag.
 */
namespace JalnoVo
{
    public class NonBusinessFlow
    {
        public double FlowId { get; set; }

        public string BusinessItemId { get; set; }

        public string BusinessItemName { get; set; }

        public double Amount { get; set; }

        /// <summary>
        /// IOFlag is a plain int with no range check here.
        /// </summary>
        public int IOFlag { get; set; }

        public string PayWay { get; set; }

        public string CoinId { get; set; }

        public string Memo { get; set; }

        public string OperId { get; set; }

        public string BranchId { get; set; }

        /// <summary>
        /// OperDate is a string, so its format is whatever the writer supplies.
        /// </summary>
        public string OperDate { get; set; }

        public string DutyTime { get; set; }

        public string TransFlag { get; set; }
    }
}
