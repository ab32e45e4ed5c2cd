/*
 * Flat record of one retail payment: sheet id, offline, online and other trade numbers, buyer
 * login, pay time, fund bills, pay type, amount and completion type, with no logic.
 */
namespace JalnoVo
{
    public class ZFBRetailEntry
    {
        public string SheetId { get; set; }
        public string OfflineTradeNo { get; set; }
        /// <summary>
        /// OnlineTradeNo, TradeNo, BuyerLogonID, PayTime and FundBills share their names with the
        /// Result-rooted pay reply's properties.
        /// </summary>
        public string OnlineTradeNo { get; set; }
        public string TradeNo { get; set; }
        public string BuyerLogonID { get; set; }
        public string PayTime { get; set; }
        public string FundBills { get; set; }
        public string PayType { get; set; }
        public double PayAmt { get; set; }
        public string PayCompletedType { get; set; } //支付方式
    }
}
