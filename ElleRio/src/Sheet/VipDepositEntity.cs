using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// VipDepositEntity
    /// </summary>
    [DataContract]
    public class VipDepositEntity
    {
        /// <summary>
        /// VipId
        /// </summary>
        [DataMember]
        public string VipId { get; set; }

        /// <summary>
        /// VipClsId
        /// </summary>
        [DataMember]
        public string VipClsId { get; set; }

        /// <summary>
        /// ActualAmt
        /// </summary>
        [DataMember]
        public double ActualAmt { get; set; }

        /// <summary>
        /// SubAmt
        /// </summary>
        [DataMember]
        public double SubAmt { get; set; }
        /// <summary>
        /// PayAmt
        /// </summary>
        [DataMember]
        public double PayAmt { get; set; }
        /// <summary>
        /// OperId
        /// </summary>
        [DataMember]
        public string OperId { get; set; }
        /// <summary>
        /// PosBranchId
        /// </summary>
        [DataMember]
        public string PosBranchId { get; set; }
        /// <summary>
        /// OperDate
        /// </summary>
        [DataMember]
        public string OperDate { get; set; }
        /// <summary>
        /// RechargeSchemeId
        /// </summary>
        [DataMember]
        public string RechargeSchemeId { get; set; }
    }
}
