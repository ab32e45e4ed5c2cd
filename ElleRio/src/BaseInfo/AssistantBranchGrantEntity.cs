/*
 * Data-contract record that ties an AssistantId to a BranchId, with a Func string; each property
 * serializes under its own name.
 */
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    [DataContract]
    public class AssistantBranchGrantEntity
    {
        [DataMember]
        public string AssistantId { get; set; }
        [DataMember]
        public string BranchId { get; set; }
        [DataMember]
        public string Func { get; set; }
    }
}
