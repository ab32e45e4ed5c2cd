using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// TransferOutEntity
    /// </summary>
    [DataContract]
    public class TransferOutEntity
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
        /// TransferOutEntryCollect
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<TransferOutEntryEntity> Details { get; set; }
    }
}
