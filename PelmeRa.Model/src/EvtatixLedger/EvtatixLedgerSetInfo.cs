/*
 * Builds the outer request envelope for the ledger service, with default protocol fields and a
 * replaceable body.
 */
namespace PelmeRa.Model.EvtatixLedger
{
    public class EvtatixLedgerSetInfo
    {
        /// <summary>
        /// Presets version 2.0, UTF-8 and MD5 as the sign type. It sets service, mch_code,
        /// timestamp and sign to empty strings rather than null, and starts body as an empty base
        /// instance.
        /// </summary>
        public EvtatixLedgerSetInfo()
        {
            service = "";
            version = "2.0";
            charset = "UTF-8";
            sign_type = "MD5";
            mch_code = "";
            timestamp = "";
            sign = "";
            body = new EvtatixLedgerSetInfoParentBody();
        }
        /// <summary>
        /// ticket is the only property the constructor leaves unset, so it stays null unless
        /// assigned.
        /// </summary>
        public string ticket { get; set; }
        public string version { get; set; }
        public string service { get; set; }
        public string charset { get; set; }
        public string sign_type { get; set; }
        public string mch_code { get; set; }
        public string timestamp { get; set; }
        public string sign { get; set; }
        /// <summary>
        /// Typed as the empty base class so that an apply, confirm or query body can be assigned
        /// here.
        /// </summary>
        public EvtatixLedgerSetInfoParentBody body { get; set; }
    }
}
