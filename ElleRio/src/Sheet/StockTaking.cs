using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// StockTaking
    /// </summary>
    [DataContract]
    public class StockTaking
    {
        /// <summary>
        /// Id
        /// </summary>
        [DataMember]
        public string Id { get; set; }
        /// <summary>
        /// Type
        /// </summary>
        [DataMember]
        public string Type { get; set; }
        /// <summary>
        /// BatchId
        /// </summary>
        [DataMember]
        public string BatchId { get; set; }

        /// <summary>
        /// BranchId
        /// </summary>
        [DataMember]
        public string BranchId { get; set; }
        /// <summary>
        /// ReptFlag
        /// </summary>
        [DataMember]
        public string ReptFlag { get; set; }
        /// <summary>
        /// OperId
        /// </summary>
        [DataMember]
        public string OperId { get; set; }
        /// <summary>
        /// OperDate
        /// </summary>
        [DataMember]
        public string OperDate { get; set; }
        /// <summary>
        /// OperBranchId
        /// </summary>
        [DataMember]
        public string OperBranchId { get; set; }
        /// <summary>
        /// ApproveDate
        /// </summary>
        [DataMember]
        public string ApproveDate { get; set; }
        /// <summary>
        /// ApproveOper
        /// </summary>
        [DataMember]
        public string ApproveOper { get; set; }
        /// <summary>
        /// ApproveFlag
        /// </summary>
        [DataMember]
        public string ApproveFlag { get; set; }
        /// <summary>
        /// StageId
        /// </summary>
        [DataMember]
        public string StageId { get; set; }
        /// <summary>
        /// Memo
        /// </summary>
        [DataMember]
        public string Memo { get; set; }
        /// <summary>
        /// PreTackingId
        /// </summary>
        [DataMember]
        public string PreTackingId { get; set; }
        /// <summary>
        /// LockTime
        /// </summary>
        [DataMember]
        public string LockTime { get; set; }
        /// <summary>
        /// RepeatTacking
        /// </summary>
        [DataMember]
        public string RepeatTacking { get; set; }
        /// <summary>
        /// IsPosCreate
        /// </summary>
        [DataMember]
        public string IsPosCreate { get; set; }

    }
}
