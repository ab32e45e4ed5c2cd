/*
 * Data contract for one non-business flow record: an item id, a double Amount, an int IOFlag, the
 * pay way and coin id, a memo, and the operator, branch, date and duty time as strings.
 */
using System.Runtime.Serialization;

namespace ElleRio
{
    [DataContract]
    public class NonBusinessFlowEntity
    {
        [DataMember]
        public string FlowId { get; set; }
        [DataMember]
        public string BusinessItemId { get; set; }
        [DataMember]
        public double Amount { get; set; }
        /// <summary>
        /// An int, unlike the string IOFlag in StockAdjust. It reads as 0 when not supplied.
        /// </summary>
        [DataMember]
        public int IOFlag { get; set; }
        [DataMember]
        public string PayWay { get; set; }
        [DataMember]
        public string CoinId { get; set; }
        [DataMember]
        public string Memo { get; set; }
        [DataMember]
        public string OperId { get; set; }
        [DataMember]
        public string BranchId { get; set; }
        [DataMember]
        public string OperDate { get; set; }
        [DataMember]
        public string DutyTime { get; set; }
    }
}
