/*
 * Data contract carrying one member photo as raw bytes, with its VipId, a memo and a Func string;
 * FlowId is a double rather than a string.
 */
namespace ElleRio.BaseInfo
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class VipPhotoEntity
    {
        [DataMember]
        public double FlowId { get; set; }


        [DataMember]
        public string VipId { get; set; }


        [DataMember]
        public byte[] VipPhoto { get; set; }


        [DataMember]
        public string Memo { get; set; }


        [DataMember]
        public string Func { get; set; }
    }
}
