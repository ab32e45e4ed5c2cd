/*
 * Serializable data contract carrying a file name, two long values and a byte array, with no
 * checks on them.
 */
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    /// <summary>
    /// With DataContract, DataContractSerializer writes only the members marked DataMember.
    /// </summary>
    [DataContract]
    public class CustomFileInfo
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public long Length { get; set; }
        [DataMember]
        public long OffSet { get; set; }
        [DataMember]
        public byte[] SendByte { get; set; }
    }
}
