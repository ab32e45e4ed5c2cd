/*
 * Request body for a transfer confirm. It names the applied transfer by apply_id together with the
 * caller's trade numbers, partner and shop.
 */
namespace PelmeRa.Model.EvtatixLedger
{
    public class EvtatixLedgerTransferConfirmBody :EvtatixLedgerSetInfoParentBody
    {
        public string partner_id { get; set; }
        public string apply_id { get; set; }
        public string out_trade_no { get; set; }
        public string out_biz_trade_no { get; set; }
        
        public string shop_id { get; set; }
    }
}
