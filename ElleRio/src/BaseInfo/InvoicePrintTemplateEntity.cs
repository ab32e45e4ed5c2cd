/*
 * Data contract for an invoice print template: id, name, the template text in Context, a decimal
 * row height for detail items, a branch grant flag and a default value.
 */
namespace ElleRio.BaseInfo
{
    using System.Runtime.Serialization;

    [DataContract]
    public class InvoicePrintTemplateEntity
    {
        [DataMember]
        public string TemplateId { get; set; }


        [DataMember]
        public string Name { get; set; }


        [DataMember]
        public string Context { get; set; }


        [DataMember]
        public decimal DetailItemRowHeight { get; set; }


        [DataMember]
        public string BranchGrantFlag { get; set; }


        [DataMember]
        public string DefaultValue { get; set; }
    }
}
