/*
 * Carries one payment method record as a data contract, with every field, including the flags and
 * the ordering value, held as a string.
 */
using System;
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    [DataContract]
    public class PaymentEntity
    {
        [DataMember]
        public string PaymentId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Flag { get; set; }
        [DataMember]
        public string PosFlag { get; set; }
        [DataMember]
        public string Memo { get; set; }
        [DataMember]
        public string Func { get; set; }
        /// <summary>
        /// orderNum is text, so sorting by it as it stands puts "10" before "9" unless callers
        /// convert it to a number first.
        /// </summary>
        [DataMember]
        public string orderNum { get; set; }
        /// <summary>
        /// DataMember sets no Name here, so each member goes on the wire under its property name
        /// with that exact casing: orderNum and keyName keep their lower-case first letters while
        /// the other members do not.
        /// </summary>
        [DataMember]
        public string IsshowNo { get; set; }
        [DataMember]
        public string keyName { get; set; }
        [DataMember]
        public string CashBoxFlag { get; set; }
        [DataMember]
        public string RepeatFlag { get; set; }
        [DataMember]
        public string RepeatItemFlag { get; set; }
        [DataMember]
        public string HandInFlag { get; set; }
        [DataMember]
        public string RoundFlag { get; set; }
        [DataMember]
        public string VipIntegralFlag { get; set; }
        [DataMember]
        public string VirtualPayFlag { get; set; }        
    }
}
