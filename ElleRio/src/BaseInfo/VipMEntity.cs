/*
 * Data contract for a fuller member record than VipEntity. Beside the codes, it carries name
 * strings such as VipClsName, CardFlagName, StatusName, BranchName, VipRegionName and TradeName.
 * It also holds Email, VipClsCardFlag, credit settings and a list of card payment entries typed
 * from ElleRio.Sheet. Unlike VipEntity, its BeginDate, EndDate and SendDate are strings, so
 * copying dates between the two classes needs parsing or formatting. DutyTime is its only DateTime
 * member.
 */
namespace ElleRio.BaseInfo
{
    using ElleRio.Sheet;
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class VipMEntity
    {
        /// <summary>
        /// The member key is Id here; FlowId and OriginalId are separate strings beside it.
        /// </summary>
        [DataMember]
        public string Id { get; set; }


        [DataMember]
        public string VipClsId { get; set; }


        /// <summary>
        /// Each code in this class is paired with a separate name string, such as VipClsId with
        /// VipClsName. The two are set independently, so changing a code leaves the old name in
        /// place until the name is set too.
        /// </summary>
        [DataMember]
        public string VipClsName { get; set; }


        [DataMember]
        public string CardFlag { get; set; }


        [DataMember]
        public string CardFlagName { get; set; }


        [DataMember]
        public string OriginalId { get; set; }


        [DataMember]
        public string FlowId { get; set; }


        [DataMember]
        public string Status { get; set; }


        [DataMember]
        public string StatusName { get; set; }


        /// <summary>
        /// Dates here are strings with no format enforced by the type, so any text the payload
        /// carries is accepted and must be checked where it is parsed.
        /// </summary>
        [DataMember]
        public string  BeginDate { get; set; }


        [DataMember]
        public string EndDate { get; set; }


        [DataMember]
        public string MakeDate { get; set; }


        [DataMember]
        public string SendDate { get; set; }


        [DataMember]
        public string BranchId { get; set; }


        [DataMember]
        public string BranchName { get; set; }


        [DataMember]
        public string Name { get; set; }


        [DataMember]
        public string Sex { get; set; }


        [DataMember]
        public string SexFlag { get; set; }


        [DataMember]
        public string Height { get; set; }


        [DataMember]
        public string Grade { get; set; }


        [DataMember]
        public string IdentityCardId { get; set; }


        [DataMember]
        public string Weight { get; set; }


        [DataMember]
        public string Tel { get; set; }


        [DataMember]
        public string Mobile { get; set; }


        [DataMember]
        public string AcceptMessageFlag { get; set; }


        [DataMember]
        public string Zip { get; set; }


        [DataMember]
        public string Email { get; set; }


        [DataMember]
        public string QQ { get; set; }


        [DataMember]
        public string Birthday { get; set; }


        [DataMember]
        public string Addr { get; set; }


        [DataMember]
        public string WorkUnit { get; set; }


        [DataMember]
        public string VipRegionId { get; set; }


        [DataMember]
        public string VipRegionName { get; set; }


        [DataMember]
        public string TradeId { get; set; }


        [DataMember]
        public string TradeId2 { get; set; }


        [DataMember]
        public string TradeId3 { get; set; }


        [DataMember]
        public string TradeName { get; set; }


        [DataMember]
        public double Deposit { get; set; }


        [DataMember]
        public double Dues { get; set; }


        [DataMember]
        public double TotalConsTimes { get; set; }


        [DataMember]
        public double TotalConsAmt { get; set; }


        [DataMember]
        public double TotalIntegral { get; set; }


        [DataMember]
        public double Integral { get; set; }


        [DataMember]
        public double RechargingAmt { get; set; }


        /// <summary>
        /// Balance is a double beside the string EncryptBalance, and neither is derived from the
        /// other in this class.
        /// </summary>
        [DataMember]
        public double Balance { get; set; }


        [DataMember]
        public string EncryptBalance { get; set; }


        [DataMember]
        public string AncillaryId1 { get; set; }


        [DataMember]
        public string AncillaryId2 { get; set; }


        [DataMember]
        public string Password { get; set; }


        [DataMember]
        public string Other1 { get; set; }


        [DataMember]
        public string Other2 { get; set; }


        [DataMember]
        public string Other3 { get; set; }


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
        public string RegistDate { get; set; }


        [DataMember]
        public string LoginAccount { get; set; }


        [DataMember]
        public string LoginPassword { get; set; }


        [DataMember]
        public string Sn { get; set; }


        [DataMember]
        public string IntroduceCard { get; set; }


        [DataMember]
        public string SmallChange { get; set; }


        [DataMember]
        public string Memo { get; set; }


        [DataMember]
        public string VipClsCardFlag { get; set; }


        [DataMember]
        public double CreditAmt { get; set; } // 会员消费信用额度


        [DataMember]
        public double ValidCreditAmt { get; set; } // 会员可用信用额度


        /// <summary>
        /// VipCreditBranchGrantFlag is a string, as is the member of the same name on ResultRow.
        /// </summary>
        [DataMember]
        public string VipCreditBranchGrantFlag { get; set; }


        [DataMember]
        public string SalesMan { get; set; } //会员服务员


        [DataMember]
        public double PresentBalance { get; set; } //赠送充值余额


        /// <summary>
        /// DutyTime is a non-nullable DateTime, so it holds DateTime.MinValue when absent from the
        /// payload.
        /// </summary>
        [DataMember]
        public DateTime DutyTime { get; set; }


        /// <summary>
        /// This list stays null unless the sender includes it, so callers must check for null
        /// before iterating; an empty list and a missing one are distinct states.
        /// </summary>
        [DataMember]
        public List<VipCardPayEntity> VipCardPayEntityList { get; set; }


        [DataMember]
        public string FaceId { get; set; } //人脸ID


        /// <summary>
        /// PaidTotalConsAmt and PaidTotalRebateAmt are doubles here, as in VipEntity, so they copy
        /// across without conversion.
        /// </summary>
        [DataMember]
        public double PaidTotalConsAmt { get; set; }


        [DataMember]
        public double PaidTotalRebateAmt { get; set; }
    }
}
