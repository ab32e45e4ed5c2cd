/*
 * Data contract for one item's stock row at a branch. Names, unit, barcode and shelf info are
 * text. StockQty and RetailPrice are doubles that read as 0 when not supplied.
 */
using System.Runtime.Serialization;

namespace ElleRio.Stock
{
    [DataContract]
    public class StockEntity
    {
        [DataMember]
        public string BranchId { get; set; }
        [DataMember]
        public string BranchName { get; set; }
        [DataMember]
        public string ItemId { get; set; }
        [DataMember]
        public string ItemName { get; set; }
        [DataMember]
        public string UnitName { get; set; }
        [DataMember]
        public string ItemBarcode { get; set; }
        [DataMember]
        public double StockQty { get; set; }
        [DataMember]
        public string ShelfInfo { get; set; }
        [DataMember]
        public double RetailPrice { get; set; }
    }
}
