/*
 * Data contract for one item record with a plu_code, a name and four integer fields: price,
 * price_type, stock and is_on. The snake_case property names are the serialized names.
 */
namespace ElleRio.BaseInfo
{
    using System.Runtime.Serialization;

    [DataContract]
    public class ObnoRioAIRecognitionItem
    {
        [DataMember]
        public string plu_code { get; set; }


        [DataMember]
        public string name { get; set; }


        [DataMember]
        public int price { get; set; }


        [DataMember]
        public int price_type { get; set; }


        [DataMember]
        public int stock { get; set; }


        [DataMember]
        public int is_on { get; set; }
    }
}
