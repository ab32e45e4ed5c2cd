using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// TransferInEntity
    /// </summary>
    [DataContract]
    public class TransferInEntity
    {
        /// <summary>
        /// BranchId
        /// </summary>
        [DataMember]
        public string BranchId { get; set; }
        /// <summary>
        /// SheetID
        /// </summary>
        [DataMember]
        public string SheetID { get; set; }
        /// <summary>
        /// DocDate
        /// </summary>
        [DataMember]
        public System.DateTime OperDate { get; set; }
        /// <summary>
        /// UserName
        /// </summary>
        [DataMember]
        public string OperName { get; set; }
        /// <summary>
        /// Comments
        /// </summary>
        [DataMember]
        public string Comments { get; set; }
        /// <summary>
        /// TransferInEntryCollect
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<TransferInEntryEntity> Details { get; set; }

    }
}
