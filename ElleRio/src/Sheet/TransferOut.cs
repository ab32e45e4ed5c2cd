using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// Header of a transfer-out sheet, member for member like TransferIn plus IsPosCreate. Because
    /// DataContract matching goes by member name, these names must stay identical on both ends;
    /// adding a member is tolerated by older readers, but renaming one silently leaves it at its
    /// default. Amount is a double, so totals carry binary floating-point rounding. OperDate,
    /// ApproveDate and ApproveFlag are strings whose format and values both sides must agree on.
    /// </summary>
    [DataContract]
    public class TransferOut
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
        /// <summary>
        /// IsPosCreate
        /// </summary>
        [DataMember]
        public string IsPosCreate { get; set; }

    }
}
