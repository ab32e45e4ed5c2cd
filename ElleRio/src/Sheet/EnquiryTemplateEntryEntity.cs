/*
 * Holds one item line of an enquiry template, with a minimum and a maximum quantity.
 */
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class EnquiryTemplateEntryEntity
    {
        [DataMember]
        public double FlowId { get; set; }
        [DataMember]
        public string TemplateId { get; set; }
        /// <summary>
        /// Sequence is a string, so any text sort on it puts "10" before "9".
        /// </summary>
        [DataMember]
        public string Sequence { get; set; }
        [DataMember]
        public string ItemId { get; set; }
        /// <summary>
        /// Nothing checks that MinActualQty is no greater than MaxActualQty.
        /// </summary>
        [DataMember]
        public double MinActualQty { get; set; }
        [DataMember]
        public double MaxActualQty { get; set; }
        [DataMember]
        public string Memo { get; set; }
    }
}
