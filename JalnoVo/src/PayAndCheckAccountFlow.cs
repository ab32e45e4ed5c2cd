/*
 * Records one hand-in for a branch, operator, pay way and currency, with a double amount, an int
 * card count and a string Datetime.
 */
namespace JalnoVo
{
    public class PayAndCheckAccountFlow
    {
        public double FlowId { get; set; }

        public string BranchId { get; set; }

        public string OperId { get; set; }

        public string Datetime { get; set; }

        public string PayWay { get; set; }

        public string CoinId { get; set; }

        public double HandInAmt { get; set; }

        public int CardNumber { get; set; }
    }
}
