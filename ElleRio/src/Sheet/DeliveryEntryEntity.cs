/*
 * Holds one line of a DeliveryEntity, with its item, quantity, price and Factor as plain values.
 */
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class DeliveryEntryEntity
    {
        [DataMember]
        public string SAPDocEntry { get; set; }
        [DataMember]
        public string ItemId { get; set; }
        /// <summary>
        /// No line total is stored here; ActualQty and ActualPrice are kept apart and are never
        /// multiplied in this class.
        /// </summary>
        [DataMember]
        public double ActualQty { get; set; }
        [DataMember]
        public double ActualPrice { get; set; }
        [DataMember]
        public string Memo { get; set; }
        [DataMember]
        public double Factor { get; set; }
    }
}
