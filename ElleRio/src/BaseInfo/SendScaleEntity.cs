/*
 * Carries one row of item data for a scale as a data contract, with member names in snake_case.
 * Because DataMember sets no Name, those exact names, such as item_no and sale_price, appear in
 * serialized data. The prices are decimal while the weights, tare and codes stay strings, so only
 * the prices can be used in arithmetic without parsing.
 */
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    [DataContract]
    public  class SendScaleEntity
    {
        /// <summary>
        /// flow_id is a non-nullable int, so a record deserialized without it holds 0.
        /// </summary>
        [DataMember]
        public int flow_id { get; set; }
        [DataMember]
        public string partno { get; set; }
        [DataMember]
        public string id { get; set; }
        [DataMember]
        public string item_no { get; set; }
        [DataMember]
        public string item_name { get; set; }
        [DataMember]
        public string item_subno { get; set; }
        [DataMember]
        public string item_subname { get; set; }
        /// <summary>
        /// The three prices are decimal, which keeps exact base-ten values such as 12.30, unlike
        /// the double amounts used in the other entities.
        /// </summary>
        [DataMember]
        public decimal sale_price { get; set; }
        [DataMember]
        public decimal base_price { get; set; }
        [DataMember]
        public decimal spec_price { get; set; }
        [DataMember]
        public string weighing { get; set; }
        [DataMember]
        public string bartype { get; set; }
        [DataMember]
        public string unit { get; set; }
        /// <summary>
        /// tare, packweight and packerror are strings, so any weight arithmetic needs a parse
        /// first, and an empty or null value must be handled by the caller.
        /// </summary>
        [DataMember]
        public string tare { get; set; }
        [DataMember]
        public string packtype { get; set; }
        [DataMember]
        public string packweight { get; set; }
        [DataMember]
        public string packerror { get; set; }
        [DataMember]
        public string sup_no { get; set; }
        [DataMember]
        public string sup_name { get; set; }
        [DataMember]
        public string item_clsno { get; set; }
        [DataMember]
        public string item_clsname { get; set; }
        [DataMember]
        public string other1 { get; set; }
        [DataMember]
        public string other2 { get; set; }
        [DataMember]
        public string other3 { get; set; }
        [DataMember]
        public string flag2 { get; set; }
        /// <summary>
        /// valid_days is a string as well, so a day count must be parsed before it is compared or
        /// added.
        /// </summary>
        [DataMember]
        public string valid_days { get; set; }
        [DataMember]
        public string unit_no { get; set; }
        [DataMember]
        public string auto_flag { get; set; }
    }
}
