/*
 * Data contract for one coupon record in a payment flow, mixing string codes, decimal prices and
 * DateTime stamps. The DateTime members are not nullable, so a record deserialized without
 * usingDate, expireDate or buyingDate holds DateTime.MinValue rather than an empty value. Member
 * names keep their mixed casing, and DataContractSerializer matches each name case-sensitively.
 */
using System;
using System.Runtime.Serialization;

namespace ElleRio
{
    [DataContract]
    public class EvtatixPayTickeEntity
    {
        [DataMember]
        public string FlowId { get; set; }
        [DataMember]
        public string cBill_C { get; set; }
        [DataMember]
        public string couponCode { get; set; }
        [DataMember]
        public DateTime dbusiness { get; set; }
        [DataMember]
        public string couponDesc { get; set; }
        [DataMember]
        public decimal couponPrice { get; set; }
        [DataMember]
        public decimal couponDiscountPrice { get; set; }
        [DataMember]
        public decimal disamount { get; set; }
        [DataMember]
        public string couponState { get; set; }
        [DataMember]
        public string couponName { get; set; }
        [DataMember]
        public DateTime expireDate { get; set; }
        [DataMember]
        public DateTime buyingDate { get; set; }
        [DataMember]
        public DateTime usingDate { get; set; }
        [DataMember]
        public string couponType { get; set; }
        [DataMember]
        public string operid { get; set; }
        [DataMember]
        public string other2 { get; set; }
        /// <summary>
        /// An int, so it reads as 0 when the member is absent.
        /// </summary>
        [DataMember]
        public int couponNum { get; set; }
        [DataMember]
        public string couponAllCode { get; set; }
    }
}
