/*
 * Carries one series record, an id, a name and a type string, as a data contract.
 */
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    [DataContract]
    public class SeriesEntity
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string CommType { get; set; }
    }
}
