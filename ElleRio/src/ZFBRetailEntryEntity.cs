/*
 * Data contract for one online payment entry tied to a sheet. FlowId, SheetId, the offline, online
 * and trade numbers, buyer logon, pay time, fund bills, PayType and PayCompletedType are text, and
 * PayAmt is a double. It shares OnlineTradeNo, PayTime, FundBills and PayAmt with
 * EvtatixRefundQuestionEntity, but its FlowId is a string rather than a Double.
 */
using System.Runtime.Serialization;

namespace ElleRio
{
    [DataContract]
    public class ZFBRetailEntryEntity
    {
        [DataMember]
        public string FlowId { get; set; }
        [DataMember]
        public string SheetId { get; set; }
        [DataMember]
        public string OfflineTradeNo { get; set; }
        [DataMember]
        public string OnlineTradeNo { get; set; }
        [DataMember]
        public string TradeNo { get; set; }
        [DataMember]
        public string BuyerLogonID { get; set; }
        [DataMember]
        public string PayTime { get; set; }
        [DataMember]
        public string FundBills { get; set; }
        [DataMember]
        public string PayType { get; set; }
        [DataMember]
        public double PayAmt { get; set; }
        [DataMember]
        public string PayCompletedType { get; set; }
    }
}
