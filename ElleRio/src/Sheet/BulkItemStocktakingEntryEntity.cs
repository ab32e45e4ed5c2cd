/*
 * Holds one line of a bulk stocktaking record as a flat set of strings and doubles for
 * data-contract serialization. It has no behavior, so every value is whatever the caller or the
 * serializer assigns.
 */
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// Every property is a DataMember with no Name or Order. The property name is therefore the
    /// wire name, and members are written in alphabetical order, so renaming a property changes the
    /// serialized form.
    /// </summary>
    [DataContract]
    public class BulkItemStocktakingEntryEntity
    {
        [DataMember]
        public string BulkItemId { get; set; }
        [DataMember]
        public string ItemId { get; set; }
        [DataMember]
        public string Barcode { get; set; }
        [DataMember]
        public string ItemName { get; set; }
        [DataMember]
        public string UnitId { get; set; }
        [DataMember]
        public string UnitName { get; set; }
        [DataMember]
        public string Size { get; set; }
        [DataMember]
        public double StocktakingQty { get; set; }
        /// <summary>
        /// UnitFactor, StocktakingQty, ActualQty and the amount fields are stored separately, and
        /// nothing here computes or checks one from another.
        /// </summary>
        [DataMember]
        public double UnitFactor { get; set; }
        [DataMember]
        public double ActualQty { get; set; }
        [DataMember]
        public double LastQty { get; set; }
        [DataMember]
        public double InQty { get; set; }
        [DataMember]
        public double InAmt { get; set; }
        [DataMember]
        public double OutQty { get; set; }
        [DataMember]
        public double OutAmt { get; set; }
        [DataMember]
        public double CostPrice { get; set; }
        [DataMember]
        public double RetailPrice { get; set; }
        [DataMember]
        public double SaleQty { get; set; }
        [DataMember]
        public double RetailAmt { get; set; }
        [DataMember]
        public double TaxRate { get; set; }
        [DataMember]
        public string Memo { get; set; }
    }
}
