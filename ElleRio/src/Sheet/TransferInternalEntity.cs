using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// TransferInternalEntity
    /// </summary>
    [DataContract]
    public class TransferInternalEntity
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
        /// WhsCode
        /// </summary>
        [DataMember]
        public string WhsCode { get; set; }
        /// <summary>
        /// TransferInternalEntryCollect
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<TransferInternalEntryEntity> Details { get; set; }
    }
}
