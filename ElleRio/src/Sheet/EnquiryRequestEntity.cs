/*
 * Carries an enquiry request, with its header values and its lines in Details, for data-contract
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class EnquiryRequestEntity
    {
        [DataMember]
        public string BranchId { get; set; }
        [DataMember]
        public string Type { get; set; }
        [DataMember]
        public string SalesMan { get; set; }
        /// <summary>
        /// This header WhsCode sits beside the WhsCode on each line, and nothing here copies one
        /// into the other.
        /// </summary>
        [DataMember]
        public string WhsCode { get; set; }
        /// <summary>
        /// ValidityDate and OperDate are DateTime values that stay DateTime.MinValue when unset,
        /// unlike the string dates on EnquiryRequest.
        /// </summary>
        [DataMember]
        public DateTime ValidityDate { get; set; }
        [DataMember]
        public DateTime OperDate { get; set; }
        [DataMember]
        public string SheetID { get; set; }
        [DataMember]
        public string LeagueID { get; set; }
        [DataMember]
        public string OperName { get; set; }
        [DataMember]
        public string Comments { get; set; }
        /// <summary>
        /// Details is null until the caller assigns a list.
        /// </summary>
        [DataMember]
        public List<EnquiryRequestEntryEntity> Details { get; set; }
    }
}
