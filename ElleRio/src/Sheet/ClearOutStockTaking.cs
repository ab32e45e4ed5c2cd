/*
 * Describes the header of a clear-out stocktaking sheet as serializable data, keeping its
 * operator, approval and stage fields as plain strings with no format enforced.
 */
using System;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class ClearOutStockTaking
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Type { get; set; }
        [DataMember]
        public string BranchId { get; set; }
        [DataMember]
        public string OperId { get; set; }
        [DataMember]
        public string OperDate { get; set; }
        [DataMember]
        public string OperBranchId { get; set; }
        [DataMember]
        public string ApproveDate { get; set; }
        [DataMember]
        public string ApproveOper { get; set; }
        [DataMember]
        public string ApproveFlag { get; set; }
        [DataMember]
        public string StageId { get; set; }
        [DataMember]
        public string Memo { get; set; }
         /// <summary>
         /// This is the only member that is not a string. When it is absent from incoming data it
         /// stays false, because the serializer leaves missing members at their default.
         /// </summary>
         [DataMember]
        public bool ClearOutZeroFlag { get; set; }
    }
}
