using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// StockAdjustEntryEntity
    /// </summary>
    [DataContract]
    public class StockAdjustEntryEntity
    {
        /// <summary>
        /// SheetId
        /// </summary>
        [DataMember]
        public string SheetId { get; set; }
        /// <summary>
        /// ItemCode
        /// </summary>
        [DataMember]
        public string ItemCode { get; set; }
        /// <summary>
        /// WhsCode
        /// </summary>
        [DataMember]
        public string WhsCode { get; set; }
        /// <summary>
        /// Quantity
        /// </summary>
        [DataMember]
        public double Quantity { get; set; }
        /// <summary>
        /// Comments
        /// </summary>
        [DataMember]
        public string Comments { get; set; }
        /// <summary>
        /// Factor
        /// </summary>
        [DataMember]
        public double Factor { get; set; }
    }
}
