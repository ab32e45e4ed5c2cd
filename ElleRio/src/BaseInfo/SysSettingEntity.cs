/*
 * Carries one system setting as a data contract: an id, a name, a string value, a modifiable flag
 * and a description.
 */
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    [DataContract]
    public class SysSettingEntity
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// Value is always a string, so numeric or boolean settings need parsing by the reader.
        /// </summary>
        [DataMember]
        public string Value { get; set; }
        [DataMember]
        public string ModifiableFlag { get; set; }
        [DataMember]
        public string Description { get; set; }
    }
}
