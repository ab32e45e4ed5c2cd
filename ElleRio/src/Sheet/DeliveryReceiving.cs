/*
 * Describes a delivery receiving sheet header as serializable data, with a branch pair, voucher,
 * amount, operator and approval fields. It holds no line list; the receiving lines in this
 * namespace sit in DeliveryReceivingEntity.Details.
 */
using System;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class DeliveryReceiving
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Type { get; set; }
        /// <summary>
        /// IOFlag is a free string, and this class defines and checks no allowed values for it.
        /// </summary>
        [DataMember]
        public string IOFlag { get; set; }
        [DataMember]
        public string BranchId { get; set; }
        [DataMember]
        public string DCBranchId { get; set; }
        [DataMember]
        public string VoucherId { get; set; }
        [DataMember]
        public double Amount { get; set; }
        [DataMember]
        public string OperId { get; set; }
        /// <summary>
        /// The operator and approval dates are strings, unlike DeliveryReceivingEntity.DocDate,
        /// which is a DateTime.
        /// </summary>
        [DataMember]
        public string OperDate { get; set; }
        [DataMember]
        public string OperBranchId { get; set; }
        [DataMember]
        public string ApproveOper { get; set; }
        [DataMember]
        public string ApproveDate { get; set; }
        [DataMember]
        public string ApproveFlag { get; set; }
        [DataMember]
        public string StageId { get; set; }
        [DataMember]
        public string Memo { get; set; }
    }
}
