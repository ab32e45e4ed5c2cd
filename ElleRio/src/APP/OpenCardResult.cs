/*
 * Data contracts for a card-opening call: OpenVipCardRequestModel carries every request field as a
 * string, and OpenCardResult carries the reply with status and msg strings, amounts and integral
 * as doubles, and gift ticket ids as a string. Both classes are marked DataContract, so only
 * members marked DataMember are serialized, under their property names as written.
 */
using System.Runtime.Serialization;
namespace ElleRio.APP
{
    [DataContract]
    public class OpenVipCardRequestModel
    {
        [DataMember]
        public string Func { get; set; }
        [DataMember]
        public string VipId { get; set; }
        [DataMember]
        public string VipClsId { get; set; }
        [DataMember]
        public string CardFlag { get; set; }
        [DataMember]
        public string Deposit { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public string OperDate { get; set; }
        [DataMember]
        public string BeginDate { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string BranchId { get; set; }
        [DataMember]
        public string Sex { get; set; }
        [DataMember]
        public string Mobile { get; set; }
        [DataMember]
        public string Birthday { get; set; }
        [DataMember]
        public string OperId { get; set; }
        [DataMember]
        public string PaidFlag { get; set; }
    }

    [DataContract]
    public class OpenCardResult
    {
        /// <summary>
        /// The lower-case property names are also the serialized member names, so renaming one
        /// changes the wire name unless a Name is set on DataMember.
        /// </summary>
        [DataMember]
        public string status { get; set; }
        [DataMember]
        public string msg { get; set; }
        [DataMember]
        public double VipReturnAmt { get; set; }
        [DataMember]
        public double VipFinalAmt { get; set; }
        [DataMember]
        public double VipReturnIntegral { get; set; }
        [DataMember]
        public double VipFinalIntegral { get; set; }
        [DataMember]
        public string VipGiftTicketIds { get; set; }

    }
}
