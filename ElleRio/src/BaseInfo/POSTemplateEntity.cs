/*
 * Carries one POS template record as a data contract. Every member, including the width and the
 * print flags, is a string, so callers parse any numeric or flag value themselves.
 */
using System;
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    [DataContract]
    public class POSTemplateEntity
    {
        [DataMember]
        public string POSTemplateId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string TemplateWidth { get; set; }
        [DataMember]
        public string FreshNotPrintPriceAndNum { get; set; }
        [DataMember]
        public string PrintAutoLine { get; set; }
        [DataMember]
        public string PrintSalePriceDecimal { get; set; }
        /// <summary>
        /// XML is an unparsed string, and nothing in this class checks its content.
        /// </summary>
        [DataMember]
        public string XML { get; set; }
        [DataMember]
        public string SysDefaultFlag { get; set; }
        [DataMember]
        public string Memo { get; set; }
        [DataMember]
        public string Func { get; set; }
        [DataMember]
        public string EvtatixTakeFlag { get; set; }
        [DataMember]
        public string PrintCartFlag { get; set; }
    }
}
