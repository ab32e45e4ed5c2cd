/*
 * Holds one item line of an integral exchange sheet, with its quantities, a total integral and a
 * limit.
 */
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// This class has no DataContract attribute, so DataContractSerializer serializes it as a plain
    /// type from its public read-write properties.
    /// </summary>
    public class IntegralExchangeEntryEntity
    {
        [DataMember]
        public string SheetId { get; set; }

        [DataMember]
        public string Sequence { get; set; }

        [DataMember]
        public string ItemId { get; set; }

        [DataMember]
        public string Barcode { get; set; }

        [DataMember]
        public string UnitId { get; set; }

        [DataMember]
        public double ItemQty { get; set; }

        [DataMember]
        public double ItemOnPlanQty { get; set; }

        /// <summary>
        /// ItemTotalIntegral is stored as given; nothing here sums the lines into the header's
        /// TotalIntegral.
        /// </summary>
        [DataMember]
        public double ItemTotalIntegral { get; set; }

        [DataMember]
        public double LimitQty { get; set; }
    }
}
