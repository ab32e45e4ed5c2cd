/*
 * Describes a delivery return sheet header as serializable data. It has the same fields as
 * DeliveryReceiving and adds a reason id, a delivery state and a creation marker.
 */
using System;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class DeliveryReturning
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Type { get; set; }
        [DataMember]
        public string IOFlag { get; set; }
        [DataMember]
        public string BranchId { get; set; }
        [DataMember]
        public string DCBranchId { get; set; }
        [DataMember]
        public string VoucherId { get; set; }
        /// <summary>
        /// This holds an id, while DeliveryReturningEntity carries ReasonName; nothing in these
        /// classes maps one to the other.
        /// </summary>
        [DataMember]
        public string ReasonId { get; set; }
        [DataMember]
        public double Amount { get; set; }
        [DataMember]
        public string OperId { get; set; }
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
        /// <summary>
        /// DeliveryState, like ApproveFlag, is a free string with no values checked here.
        /// </summary>
        [DataMember]
        public string DeliveryState { get; set; }
        [DataMember]
        public string StageId { get; set; }
        [DataMember]
        public string Memo { get; set; }
        /// <summary>
        /// IsPosCreate is a string, not a bool, so any text passes through unchanged.
        /// </summary>
        [DataMember]
        public string IsPosCreate { get; set; }
    }
}
