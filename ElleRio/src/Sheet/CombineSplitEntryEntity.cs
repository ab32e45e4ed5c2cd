/*
 * Holds one line of a combine or split sheet, nested in CombineSplitEntity.Details.
 */
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class CombineSplitEntryEntity
    {
        /// <summary>
        /// This serializes as SheetId while the header member serializes as SheetID, because wire
        /// names follow the property names exactly.
        /// </summary>
        [DataMember]
        public string SheetId { get; set; }
        [DataMember]
        public string ItemCode { get; set; }
        [DataMember]
        public string WhsCode { get; set; }
        [DataMember]
        public double Quantity { get; set; }
        [DataMember]
        public string Comments { get; set; }
        [DataMember]
        public double Factor { get; set; }
    }
}
