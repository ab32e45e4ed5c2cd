/*
 * Data contract for a member record holding identity, contact, card and balance fields that travel
 * as one serialized object. Totals such as balance, deposit, integral and consumption amounts are
 * doubles here. Among the dates, only BeginDate, SendDate and EndDate are DateTime; the rest are
 * strings. Members missing from a payload are left at their type defaults by
 * DataContractSerializer.
 */
namespace ElleRio.BaseInfo
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class VipEntity
    {
        /// <summary>
        /// The key is named VipId here, while VipMEntity has no VipId member, so code mapping
        /// between the two classes has to pair fields by hand.
        /// </summary>
        [DataMember]
        public string VipId { get; set; }


        [DataMember]
        public string Name { get; set; }


        [DataMember]
        public string Status { get; set; }


        [DataMember]
        public string VipClsId { get; set; }


        [DataMember]
        public string CardFlag { get; set; }


        /// <summary>
        /// BeginDate, SendDate and EndDate are non-nullable DateTime values, so a missing date
        /// arrives as DateTime.MinValue rather than null. Other dates in this class, such as
        /// MakeDate, RegistDate and LastConsumeDate, are strings that need parsing.
        /// </summary>
        [DataMember]
        public DateTime BeginDate { get; set; }


        [DataMember]
        public DateTime SendDate { get; set; }


        [DataMember]
        public DateTime EndDate { get; set; }


        [DataMember]
        public string BranchId { get; set; }


        [DataMember]
        public string Mobile { get; set; }


        /// <summary>
        /// Amounts and point totals are doubles, so sums carry binary floating-point rounding; for
        /// example, 0.1 plus 0.2 yields 0.30000000000000004.
        /// </summary>
        [DataMember]
        public double TotalConsAmt { get; set; }


        [DataMember]
        public double TotalIntegral { get; set; }


        [DataMember]
        public double Integral { get; set; }


        [DataMember]
        public string Sex { get; set; }


        [DataMember]
        public string Func { get; set; }


        [DataMember]
        public string Sn { get; set; }


        [DataMember]
        public string TradeId { get; set; }


        [DataMember]
        public string TradeId2 { get; set; }


        [DataMember]
        public string TradeId3 { get; set; }


        [DataMember]
        public string Addr { get; set; }


        /// <summary>
        /// Balance is a plain double, while EncryptBalance beside it is a string. Nothing in this
        /// class keeps the two in step, so code that changes one must update the other itself.
        /// </summary>
        [DataMember]
        public double Balance { get; set; }


        [DataMember]
        public string EncryptBalance { get; set; }


        /// <summary>
        /// Password and LoginPassword are separate string members, and both are serialized with the
        /// rest of the record.
        /// </summary>
        [DataMember]
        public string Password { get; set; }


        [DataMember]
        public double Deposit { get; set; }


        [DataMember]
        public string IntroduceCard { get; set; }


        [DataMember]
        public string Birthday { get; set; }


        [DataMember]
        public string Memo { get; set; }


        [DataMember]
        public double CreditAmt { get; set; }


        [DataMember]
        public double ValidCreditAmt { get; set; }


        [DataMember]
        public double PresentBalance { get; set; }


        [DataMember]
        public string IdentityCardId { get; set; }


        [DataMember]
        public double PaidTotalConsAmt { get; set; }


        [DataMember]
        public string Other3 { get; set; }


        [DataMember]
        public string OriginalId { get; set; }


        [DataMember]
        public string MakeDate { get; set; }


        [DataMember]
        public string RegistDate { get; set; }


        [DataMember]
        public string Height { get; set; }


        [DataMember]
        public string Grade { get; set; }


        [DataMember]
        public string Weight { get; set; }


        [DataMember]
        public string Tel { get; set; }


        [DataMember]
        public string Zip { get; set; }


        [DataMember]
        public string QQ { get; set; }


        [DataMember]
        public string WorkUnit { get; set; }


        [DataMember]
        public string VipRegionId { get; set; }


        [DataMember]
        public double Dues { get; set; }


        [DataMember]
        public double TotalConsTimes { get; set; }


        [DataMember]
        public double RechargingAmt { get; set; }


        [DataMember]
        public string AncillaryId1 { get; set; }


        [DataMember]
        public string AncillaryId2 { get; set; }


        [DataMember]
        public string Other1 { get; set; }


        [DataMember]
        public string Other2 { get; set; }


        [DataMember]
        public double Num1 { get; set; }


        [DataMember]
        public double Num2 { get; set; }


        [DataMember]
        public double Num3 { get; set; }


        [DataMember]
        public string LastConsumeDate { get; set; }


        [DataMember]
        public string OperId { get; set; }


        [DataMember]
        public string OperDate { get; set; }


        [DataMember]
        public string AcceptMessageFlag { get; set; }


        [DataMember]
        public string LoginAccount { get; set; }


        [DataMember]
        public string LoginPassword { get; set; }


        [DataMember]
        public string VipOnlinePayFlag { get; set; }


        [DataMember]
        public string LunarBirthday { get; set; }


        [DataMember]
        public string AssistantId { get; set; }


        /// <summary>
        /// SettlePeriod is the only int member, and it defaults to 0 when absent.
        /// </summary>
        [DataMember]
        public int SettlePeriod { get; set; }


        [DataMember]
        public string SmallChange { get; set; }


        [DataMember]
        public string WeddingDate { get; set; }


        [DataMember]
        public string BabyBirthday { get; set; }


        [DataMember]
        public string RemindDate { get; set; }


        [DataMember]
        public string SalesMan { get; set; }


        [DataMember]
        public string FaceId { get; set; }


        [DataMember]
        public string OpenId { get; set; }


        /// <summary>
        /// PaidTotalRebateAmt and PaidTotalConsAmt also exist on VipMEntity with the same double
        /// type, so values copied between the two classes need no conversion.
        /// </summary>
        [DataMember]
        public double PaidTotalRebateAmt { get; set; }
    }
}
