/*
 * Carries one VIP points rule as a data contract: a range type and code, a consumption amount and
 * its point score, a VIP class and a branch.
 */
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    [DataContract]
    public class VipBaseIntegralEntity
    {
        [DataMember]
        public double FlowId { get; set; }
        [DataMember]
        public string IntegralRangeType { get; set; }
        [DataMember]
        public string IntegralRangeCode { get; set; }
        /// <summary>
        /// ConsAmt and IntegralScore are doubles, so any ratio taken between them carries
        /// floating-point rounding.
        /// </summary>
        [DataMember]
        public double ConsAmt { get; set; }
        [DataMember]
        public double IntegralScore { get; set; }
        [DataMember]
        public string VipClsId { get; set; }
        [DataMember]
        public string BranchId { get; set; }
    }
}
