/*
 * Holds the reply the ledger service returns for a transfer apply: an outer envelope with result
 * status, message, error code and text, timestamp and sign, and a nested body with the ids, amount
 * and the two wallets of the transfer.
 */
namespace PelmeRa.Model.EvtatixLedger
{
    public class EvtatixLedgerGetApplyResultInfo
    {
        /// <summary>
        /// This envelope status is an int, while the nested body keeps its own status as a string;
        /// the two are read separately.
        /// </summary>
        public int status { get; set; }
        public string message { get; set; }
        public string result_code { get; set; }
        public string timestamp { get; set; }
        public string err_code { get; set; }
        public string err_msg { get; set; }
        public string sign { get; set; }
        public EvtatixLedgerGetApplyResultInfo_Body body { get; set; }

    }

    public class EvtatixLedgerGetApplyResultInfo_Body {
        public string apply_id { get; set; }
        public string out_trade_no { get; set; }
        public string out_biz_trade_no { get; set; }
        public string status { get; set; }
        /// <summary>
        /// The amount arrives as a string, so callers must parse it before doing arithmetic.
        /// </summary>
        public string amount { get; set; }
        public string payer_wallet_id { get; set; }
        public string payee_wallet_id { get; set; }
    }
}
