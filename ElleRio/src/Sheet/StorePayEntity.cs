using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// StorePayEntity
    /// </summary>
    [DataContract]
    public class StorePayEntity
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
        /// BankName
        /// </summary>
        [DataMember]
        public string BankName { get; set; }
        /// <summary>
        /// AccountName
        /// </summary>
        [DataMember]
        public string AccountName { get; set; }
        /// <summary>
        /// OJDTDocEntry
        /// </summary>
        [DataMember]
        public string OJDTDocEntry { get; set; }

        /// <summary>
        /// Comments
        /// </summary>
        [DataMember]
        public string Comments { get; set; }

        /// <summary>
        /// Details
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<StorePayEntryEntity> Details { get; set; }
    }
}
