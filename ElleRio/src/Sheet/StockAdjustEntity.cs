using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// StockAdjustEntity
    /// </summary>
    [DataContract]
    public class StockAdjustEntity
    {
        /// <summary>
        /// BranchId
        /// </summary>
        [DataMember]
        public string BranchId { get; set; }
        /// <summary>
        /// Type
        /// </summary>
        [DataMember]
        public string Type { get; set; }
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
        /// InOutFlag
        /// </summary>
        [DataMember]
        public string InOutFlag { get; set; }
        /// <summary>
        /// StockAdjustEntryCollect
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<StockAdjustEntryEntity> Details { get; set; }
    }
}
