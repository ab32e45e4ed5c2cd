/*
 * Holds a delivery header keyed by SAPDocEntry, with its lines in Details, ready for data-contract
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class DeliveryEntity
    {
        [DataMember]
        public string SAPDocEntry { get; set; }
        [DataMember]
        public string DCBranchId { get; set; }
        [DataMember]
        public string BranchId { get; set; }
        [DataMember]
        public string VoucherId { get; set; }
        /// <summary>
        /// Amount is stored as given; nothing here sums it from the lines in Details.
        /// </summary>
        [DataMember]
        public double Amount { get; set; }
        [DataMember]
        public DateTime OperDate { get; set; }
        [DataMember]
        public string Type { get; set; }
        [DataMember]
        public string Memo { get; set; }
        [DataMember]
        public string ExpressOrder { get; set; }
        [DataMember]
        public string ShipType { get; set; }
        /// <summary>
        /// Details is null until assigned. Each DeliveryEntryEntity carries its own SAPDocEntry,
        /// which this class neither copies nor matches.
        /// </summary>
        [DataMember]
        public List<DeliveryEntryEntity> Details { get; set; } 
    }
}
