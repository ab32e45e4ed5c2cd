/*
 * Plain record for one settlement payment line, holding flow id, sequence, sale and pay way, card
 * and coin ids, an exchange rate, the paid amount and the card balance; nothing is computed or
 * checked.
 */
namespace JalnoVo
{
    public class VipSettlePay
    {
        public double FlowId { get; set; }
        public string UniquenessStr { get; set; }
        public int Sequence { get; set; }
        public string SellWay { get; set; }
        public string PayWay { get; set; }
        public string CardId { get; set; }
        public string CoinId { get; set; }
        public double ExchangeRate { get; set; }
        public double PayAmt { get; set; }
        public double CardBalance { get; set; }
        public string Memo { get; set; }
    }
}
