/*
 * Data contract for one item's stock comparison at a branch, with ShopStockQty, SAPStockQty and
 * DiffStockQty as doubles. DiffStockQty is a stored value and is not computed here, so whoever
 * fills the object must set it.
 */
using System.Runtime.Serialization;

namespace ElleRio.Stock
{
    [DataContract]
    public class StockDiffEntity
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
        public double ShopStockQty { get; set; }
        [DataMember]
        public double SAPStockQty { get; set; }
        [DataMember]
        public double DiffStockQty { get; set; }
    }
}
