/*
 * Request body for a transfer apply: partner, the caller's trade numbers, amount, payer and payee
 * wallets, shop, memo and operator.
 */
namespace PelmeRa.Model.EvtatixLedger
{
    public class EvtatixLedgerTransferApplyBody :EvtatixLedgerSetInfoParentBody
    {
        public string partner_id { get; set; }
        public string out_trade_no { get; set; }
        public string out_biz_trade_no { get; set; }
        /// <summary>
        /// amount is sent as a string, in the same form the apply reply returns it.
        /// </summary>
        public string amount { get; set; }
        public string payer_wallet_id { get; set; }
        public string payee_wallet_id { get; set; }
        public string shop_id { get; set; }
        public string memo { get; set; }
        /// <summary>
        /// option_user_id is the only numeric field in this body; every other field is a string.
        /// </summary>
        public long option_user_id { get; set; }
        public string option_user_name { get; set; }
    }
}
