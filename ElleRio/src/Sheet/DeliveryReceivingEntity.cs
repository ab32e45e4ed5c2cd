/*
 * Carries a receiving sheet, with its header fields and its lines in Details, for data-contract
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class DeliveryReceivingEntity
    {
        [DataMember]
        public string BranchId { get; set; }
        [DataMember]
        public string SheetID { get; set; }
        /// <summary>
        /// DocDate stays DateTime.MinValue when it is never set or is absent from incoming data.
        /// </summary>
        [DataMember]
        public DateTime DocDate { get; set; }
        [DataMember]
        public string LeagueID { get; set; }
        [DataMember]
        public string OperName { get; set; }
        [DataMember]
        public string Comments { get; set; }
        [DataMember]
        public string BaseEntry { get; set; }
        [DataMember]
        public string HQWhsCode { get; set; }
        /// <summary>
        /// Details is null until the caller assigns a list.
        /// </summary>
        [DataMember]
        public List<DeliveryReceivingEntryEntity> Details { get; set; }
    }
}
