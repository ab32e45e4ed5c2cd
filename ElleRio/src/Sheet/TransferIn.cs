using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// Header of a transfer-in sheet between branches; lines travel separately, since this contract
    /// carries no detail list. BranchId and DestBranchId are both present, with IOFlag giving
    /// direction, so renaming or dropping either breaks existing peers. Dates are plain strings,
    /// not DateTime, so their format is whatever both ends agree on. Unlike TransferOut, this
    /// header has no IsPosCreate member; peers mapping the two headers alike must allow for that.
    /// </summary>
    [DataContract]
    public class TransferIn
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
        /// IOFlag
        /// </summary>
        [DataMember]
        public string IOFlag { get; set; }

        /// <summary>
        /// BranchId
        /// </summary>
        [DataMember]
        public string BranchId { get; set; }
        /// <summary>
        /// DestBranchId
        /// </summary>
        [DataMember]
        public string DestBranchId { get; set; }
        /// <summary>
        /// VoucherId
        /// </summary>
        [DataMember]
        public string VoucherId { get; set; }
        /// <summary>
        /// Amount
        /// </summary>
        [DataMember]
        public double Amount { get; set; }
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
        /// ApproveOper
        /// </summary>
        [DataMember]
        public string ApproveOper { get; set; }
        /// <summary>
        /// ApproveDate
        /// </summary>
        [DataMember]
        public string ApproveDate { get; set; }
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


    }
}
