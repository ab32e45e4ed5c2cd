/*
 * Data contracts for one face capture record and the customer it links to. The snake_case property
 * names are the serialized names, so renaming a property changes the wire format. The capture
 * record holds device and shop ids, age and gender as ints, timestamps as strings, an error string
 * and a nested YKCustomerEntity. Its int fields read as 0 when absent.
 */
using System.Runtime.Serialization;

namespace ElleRio
{
    [DataContract]
    public class PassengerFlowEntity
    {
        [DataMember]
        public string  id { get; set; }
        [DataMember]
        public string face_id { get; set; }
        [DataMember]
        public string person_id { get; set; }
        [DataMember]
        public int age { get; set; }
        [DataMember]
        public int gender{ get; set; }
        [DataMember]
        public int device_id { get; set; }
        [DataMember]
        public string device_mac_address { get; set; }
        [DataMember]
        public string device_name { get; set; }
        [DataMember]
        public int customer_id { get; set; }
        [DataMember]
        public string capture_at { get; set; }
        [DataMember]
        public string created_at { get; set; }
        [DataMember]
        public int shop_id { get; set; }
        [DataMember]
        public string shop_name { get; set; }
        /// <summary>
        /// Null when the record carries no customer. Check it before reading its members.
        /// </summary>
        [DataMember]
        public YKCustomerEntity customer { get; set; }
        [DataMember]
        public string error { get; set; }
        
    }

    [DataContract]
    public class YKCustomerEntity
    {
        [DataMember]
        public int id { get; set; }
        [DataMember]
        public string person_id { get; set; }
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public int events_count { get; set; }
        [DataMember]
        public string capture_at { get; set; }
        [DataMember]
        public string comment { get; set; }
    }
}
