/*
 * Request body for a transfer query. It identifies the transfer by apply_id and the trade numbers,
 * along with partner and shop.
 */
namespace PelmeRa.Model.EvtatixLedger
{
   public class EvtatixLedgerTransferQueryBody : EvtatixLedgerSetInfoParentBody
    {
        public string partner_id { get; set; }
        public string apply_id { get; set; }
        public string out_trade_no { get; set; }
        public string shop_id { get; set; }
        public string out_biz_trade_no { get; set; }
    }
}
