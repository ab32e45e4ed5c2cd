/*
 * Reports one stock quantity for one item in one warehouse as a serializable record.
 */
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class HQStock
    {
        [DataMember]
        public string WareHouseId { get; set; }
        [DataMember]
        public string ItemId { get; set; }
        [DataMember]
        public double StockQty { get; set; }
    }
}
