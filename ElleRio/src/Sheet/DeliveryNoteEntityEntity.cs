/*
 * Holds one line of a delivery note, kept in DeliveryNoteEntity.DeliveryNoteList, with its
 * quantity, original and actual prices and a line amount.
 */
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// Like its parent, this class has no DataContract attribute, so it is serialized under the
    /// plain-type rules.
    /// </summary>
    public class DeliveryNoteEntityEntity
    {
        [DataMember]
        public double FlowId { get; set; }

        [DataMember]
        public string SheetId { get; set; }

        [DataMember]
        public double Sequence { get; set; }

        [DataMember]
        public string ItemId { get; set; }

        [DataMember]
        public double ActualQty { get; set; }

        [DataMember]
        public double OriginalPrice { get; set; }

        [DataMember]
        public double ActualPrice { get; set; }

        /// <summary>
        /// SubAmt is stored, not computed. Nothing here keeps it equal to ActualQty times
        /// ActualPrice.
        /// </summary>
        [DataMember]
        public double SubAmt { get; set; }

        [DataMember]
        public string AssistantId { get; set; }

        [DataMember]
        public string Memo { get; set; }

        [DataMember]
        public string PickUpType { get; set; }
    }
}
