/*
 * Carries one unit-of-measure record, an id, a name, a memo and a Func string, as a data contract.
 */
using System;
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    [DataContract]
    public class UnitEntity
    {
        [DataMember]
        public string UnitId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Memo { get; set; }
        [DataMember]
        public string Func { get; set; }
    }
}
