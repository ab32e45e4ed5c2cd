/*
 * Describes an enquiry request sheet header as serializable data. It carries validity, salesman,
 * two amounts, a receive status, and separate approve, effect and cancel fields, with every date
 * kept as a string.
 */
using System;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class EnquiryRequest
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Type { get; set; }
        [DataMember]
        public string BranchId { get; set; }
        [DataMember]
        public string DCBranchId { get; set; }
        [DataMember]
        public string ValidityDate { get; set; }
        [DataMember]
        public string SalesMan { get; set; }
        /// <summary>
        /// Amount and OrderAmount are independent values; nothing here derives one from the other
        /// or from any lines.
        /// </summary>
        [DataMember]
        public double Amount { get; set; }
        [DataMember]
        public double OrderAmount { get; set; }
        [DataMember]
        public string ReceiveStatus { get; set; }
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
        /// ApproveFlag, EffectFlag and ReceiveStatus are free strings, so this class enforces no
        /// order among approving, taking effect and cancelling.
        /// </summary>
        [DataMember]
        public string EffectFlag { get; set; }
        [DataMember]
        public string CancelOper { get; set; }
        [DataMember]
        public string CancelDate { get; set; }
        [DataMember]
        public string CancelReason { get; set; }
        [DataMember]
        public string StageId { get; set; }
        [DataMember]
        public string Memo { get; set; }
        /// <summary>
        /// IsPosCreate is a string marker shaped like the one on DeliveryReturning.
        /// </summary>
        [DataMember]
        public string IsPosCreate { get; set; }
    }
}
