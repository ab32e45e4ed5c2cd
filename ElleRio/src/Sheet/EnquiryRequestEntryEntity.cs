/*
 * Holds one line of an EnquiryRequestEntity, with the same members as
 * DeliveryReturningEntryEntity.
 */
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class EnquiryRequestEntryEntity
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
        /// Price and Factor are plain doubles, and no range or sign is checked on either.
        /// </summary>
        [DataMember]
        public double Price { get; set; }
        [DataMember]
        public double Factor { get; set; }
    }
}
