/*
 * Data contract for one online payment record. FlowId and PayAmt are Double, while OnlineTradeNo,
 * PayTime, FundBills and TransFlag are kept as raw text.
 */
using System;
using System.Runtime.Serialization;

namespace ElleRio
{
    [DataContract]
    public class EvtatixRefundQuestionEntity
    {
        [DataMember]
        public Double FlowId { get; set; }
        [DataMember]
        public string OnlineTradeNo { get; set; }
        [DataMember]
        public string PayTime { get; set; }
        [DataMember]
        public string FundBills { get; set; }
        [DataMember]
        public Double PayAmt { get; set; }
        [DataMember]
        public string TransFlag { get; set; }
    }
}
