/*
 * Data contract linking a VipGroupId to a VipId, with a Func string carried alongside.
 */
namespace ElleRio.BaseInfo
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class VipGroupRelationEntity
    {
        [DataMember]
        public string VipGroupId { get; set; }


        [DataMember]
        public string VipId { get; set; }


        [DataMember]
        public string Func { get; set; }
    }
}
