/*
 * Data contract for one customer property definition: id, name, an int maximum length, an int
 * IsNullAble value, a data type string, a default value and an int ordering position.
 */
namespace ElleRio.BaseInfo
{
    using System.Runtime.Serialization;

    [DataContract]
    public class CustomerPropertyEntity
    {
        [DataMember]
        public string Id { get; set; }


        [DataMember]
        public string Name { get; set; }


        [DataMember]
        public int MaxLength { get; set; }


        [DataMember]
        public int IsNullAble { get; set; }


        [DataMember]
        public string DataType { get; set; }


        [DataMember]
        public string DefaultValue { get; set; }


        [DataMember]
        public int OrderNum { get; set; }
    }
}
