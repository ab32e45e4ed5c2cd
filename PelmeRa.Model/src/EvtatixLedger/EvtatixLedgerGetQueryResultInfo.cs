/*
 * Holds the reply to a transfer query. It wraps the same envelope fields around a body that
 * reports the transfer's status, error text, amount, wallets and shop.
 */
namespace PelmeRa.Model.EvtatixLedger
{
    public class EvtatixLedgerGetQueryResultInfo
    {
        public int status { get; set; }
        public string message { get; set; }
        public string result_code { get; set; }
        public string timestamp { get; set; }
        public string err_code { get; set; }
        public string err_msg { get; set; }
        public string sign { get; set; }
        public EvtatixLedgerGetQueryResultInfo_Body body { get; set; }
    }

    public class EvtatixLedgerGetQueryResultInfo_Body
    {
        public string apply_id { get; set; }
        public string out_trade_no { get; set; }
        public string status { get; set; }
        public string error_msg { get; set; }
        public string amount { get; set; }
        public string payer_wallet_id { get; set; }
        public string payee_wallet_id { get; set; }
        /// <summary>
        /// shop_id is a long here, while the request bodies send shop_id as a string; the value
        /// must be numeric for this body to be filled.
        /// </summary>
        public long shop_id { get; set; }
    }
}
