/*
 * Plain class, without DataContract attributes, for one payment flow record. It has an int FlowId,
 * serial and ticket numbers including OrignalTicketNo, the sell way, card, operator, POS and
 * branch ids, decimal PayAmt and TotalAmt, a memo and a DateTime PayDate.
 */
using System;

namespace ElleRio.UnionPay
{
   public class UnionPayFlow
    {
       public int FlowId { get; set; }
       public string Serial{ get; set; }
       public string TicketNo { get; set; }
       public string OrignalTicketNo { get; set; }
       public string SellWay { get; set; }
       public string CardId { get; set; }
       public string OperId { get; set; }
       public string PosId { get; set; }
       public string BranchId { get; set; }
       public decimal PayAmt { get; set; }
       public decimal TotalAmt { get; set; }
       public string Memo { get; set; }
       public DateTime PayDate { get; set; }
    }
}
