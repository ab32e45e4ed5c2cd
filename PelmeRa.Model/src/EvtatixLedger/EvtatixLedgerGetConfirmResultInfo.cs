/*
 * Holds the reply to a transfer confirm. It uses the same envelope as the apply reply. Its body
 * repeats the apply ids and wallets and adds partner_id and a body-level error_msg.
 */
namespace PelmeRa.Model.EvtatixLedger
{
    public class EvtatixLedgerGetConfirmResultInfo
    {
        public int status { get; set; }
        public string message { get; set; }
        public string result_code { get; set; }
        public string timestamp { get; set; }
        public string err_code { get; set; }
        /// <summary>
        /// err_msg describes an envelope-level failure; a failure reported for the transfer itself
        /// is carried separately in body.error_msg.
        /// </summary>
        public string err_msg { get; set; }
        public string sign { get; set; }
        public EvtatixLedgerGetConfirmResultInfo_Body body { get; set; }
    }

    public class EvtatixLedgerGetConfirmResultInfo_Body {
        /// <summary>
        /// apply_id, out_trade_no and out_biz_trade_no match the field names returned in the apply
        /// reply body, so the two replies can be matched on them.
        /// </summary>
        public string apply_id { get; set; }
        public string out_trade_no { get; set; }
        public string out_biz_trade_no { get; set; }
        public string status { get; set; }
        public string error_msg { get; set; }
        public string partner_id { get; set; }
        public string amount { get; set; }
        public string payer_wallet_id { get; set; }
        public string payee_wallet_id { get; set; }
    }
}
