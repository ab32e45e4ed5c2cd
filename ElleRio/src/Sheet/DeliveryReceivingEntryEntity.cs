/*
 * Holds one line of a DeliveryReceivingEntity.
 */
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class DeliveryReceivingEntryEntity
    {
        [DataMember]
        public string SheetId { get; set; }
        [DataMember]
        public string ItemCode { get; set; }
        [DataMember]
        public string WhsCode { get; set; }
        [DataMember]
        public double Quantity { get; set; }
        /// <summary>
        /// The line note here is LineMemo, not Memo. WhsCode is kept per line and is not taken from
        /// the header's HQWhsCode.
        /// </summary>
        [DataMember]
        public string LineMemo { get; set; }
        [DataMember]
        public double Factor { get; set; }
    }
}
