/*
 * Describes an integral exchange sheet header for a VIP, with a total integral and operator,
 * approval and stage fields.
 */
using System;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class IntegralExchangeEntity
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public string BranchId { get; set; }

        [DataMember]
        public string VipId { get; set; }

        [DataMember]
        public double TotalIntegral { get; set; }

        [DataMember]
        public string OperId { get; set; }

        [DataMember]
        public DateTime OperDate { get; set; }

        [DataMember]
        public string OperBranchId { get; set; }

        [DataMember]
        public string ApproveOper { get; set; }

        /// <summary>
        /// OperDate and ApproveDate are DateTime values, and ApproveDate stays DateTime.MinValue
        /// until it is set.
        /// </summary>
        [DataMember]
        public DateTime ApproveDate { get; set; }

        /// <summary>
        /// ApproveFlag is a bool here and defaults to false, whereas the other sheet headers in
        /// this namespace keep it as a string.
        /// </summary>
        [DataMember]
        public bool ApproveFlag { get; set; }

        [DataMember]
        public string StageId { get; set; }

        [DataMember]
        public string Memo { get; set; }
    }
}
