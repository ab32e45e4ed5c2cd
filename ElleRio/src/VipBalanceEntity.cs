/*
 * Data contracts for member balance records. VipBalanceEntity holds one entry with an int
 * Sequence, string flags and double amounts and balances. VipBalanceEntityXml wraps a list of
 * these entries. Balance and SmallChange sit beside the separate strings EncryptBalance and
 * EncryptSmallChange, and nothing in these classes keeps each pair in step.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio
{
    [DataContract]
    public class VipBalanceEntity
    {
        [DataMember]
        public int Sequence { get; set; }
        [DataMember]
        public string VipId { get; set; }
        [DataMember]
        public string Flag { get; set; }
        [DataMember]
        public double PayAmt { get; set; }
        [DataMember]
        public double Balance { get; set; }
        [DataMember]
        public double PresentAmt { get; set; }
        [DataMember]
        public string EncryptBalance { get; set; }
        [DataMember]
        public double PresentBalance { get; set; }
        [DataMember]
        public double SmallChange { get; set; }
        [DataMember]
        public string EncryptSmallChange { get; set; }
        [DataMember]
        public double PaySmall { get; set; }
        [DataMember]
        public string CardFlag { get; set; }
        [DataMember]
        public string LastTime { get; set; }
        [DataMember]
        public double VoucherPresentAmt { get; set; }
    }

    [DataContract]
    public class VipBalanceEntityXml
    {
        /// <summary>
        /// Null unless assigned, so a wrapper created without it carries no list at all.
        /// </summary>
        [DataMember]
        public List<VipBalanceEntity> VipBalanceList { get; set; }
    }
}
