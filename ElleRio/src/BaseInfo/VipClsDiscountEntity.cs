/*
 * Carries one per-category or per-brand discount row for a VIP class as a data contract.
 */
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    [DataContract]
    public class VipClsDiscountEntity
    {
        [DataMember]
        public int FlowId { get; set; }
        [DataMember]
        public string VipClsId { get; set; }
        /// <summary>
        /// ClsOrBrandId is a single string field, so nothing in this class says whether a given
        /// value is a category or a brand.
        /// </summary>
        [DataMember]
        public string ClsOrBrandId { get; set; }
        [DataMember]
        public double Discount { get; set; }
    }
}
