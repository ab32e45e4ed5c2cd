/*
 * Holds a named enquiry template, with its item lines in Details, for data-contract serialization.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class EnquiryTemplateEntity
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string OperBranchId { get; set; }
        [DataMember]
        public string OperDate { get; set; }
        [DataMember]
        public string OperId { get; set; }
        [DataMember]
        public string Memo { get; set; }
        /// <summary>
        /// Details is null until assigned. Each EnquiryTemplateEntryEntity carries its own
        /// TemplateId, which is not filled from Id here.
        /// </summary>
        [DataMember]
        public List<EnquiryTemplateEntryEntity> Details { get; set; }
    }
}
