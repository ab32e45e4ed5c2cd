/*
 * Carries one grant pairing a VIP class id with a branch id, plus a Func string, as a data
 * contract.
 */
using System;
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    [DataContract]
    public class VipClsBranchGrantEntity
    {
        [DataMember]
        public string VipClsId { get; set; }
        [DataMember]
        public string BranchId { get; set; }
        [DataMember]
        public string Func { get; set; }
    }
}
