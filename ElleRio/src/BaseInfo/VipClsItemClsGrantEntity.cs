/*
 * Carries one grant pairing a VIP class id with an item category id, plus a Func string, as a data
 * contract.
 */
using System;
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    [DataContract]
    public class VipClsItemClsGrantEntity
    {
        [DataMember]
        public string VipClsId { get; set; }
        [DataMember]
        public string ItemClsId { get; set; }
        [DataMember]
        public string Func { get; set; }
    }  
}
