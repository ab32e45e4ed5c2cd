/*
 * Holds one line of a DeliveryReturningEntity, adding Price to the fields of a receiving line.
 */
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class DeliveryReturningEntryEntity
    {
        [DataMember]
        public string SheetId { get; set; }
        [DataMember]
        public string ItemCode { get; set; }
        [DataMember]
        public string WhsCode { get; set; }
        [DataMember]
        public double Quantity { get; set; }
        [DataMember]
        public string LineMemo { get; set; }
        /// <summary>
        /// Price is kept per line, and no line or header total is computed from it here.
        /// </summary>
        [DataMember]
        public double Price { get; set; }
        [DataMember]
        public double Factor { get; set; }
    }
}
