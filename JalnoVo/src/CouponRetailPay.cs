/*
 * Holds one payment line of a sheet, keyed by SheetId and Sequence, with card, currency, exchange
 * rate, amount and sell way.
 */
namespace JalnoVo
{
    public class CouponRetailPay
    {
        public string SheetId { get; set; }
        public int Sequence { get; set; }
        public string PayWay { get; set; }
        public string CardId { get; set; }
        public string CoinId { get; set; }
        public double ExchangeRate { get; set; }
        public double PayAmt { get; set; }
        public string SellWay { get; set; }
    }
}
