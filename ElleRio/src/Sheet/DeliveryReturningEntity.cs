/*
 * Carries a return sheet, with its header fields and its lines in Details, for data-contract
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class DeliveryReturningEntity
    {
        [DataMember]
        public string BranchId { get; set; }
        /// <summary>
        /// The sheet key is named ReSheetID, so it serializes under that name and not as SheetID.
        /// </summary>
        [DataMember]
        public string ReSheetID { get; set; }
        [DataMember]
        public DateTime DocDate { get; set; }
        [DataMember]
        public string LeagueID { get; set; }
        [DataMember]
        public string OperName { get; set; }
        [DataMember]
        public string Comments { get; set; }
        [DataMember]
        public string ReasonName { get; set; }
        /// <summary>
        /// Details is null until the caller assigns a list.
        /// </summary>
        [DataMember]
        public List<DeliveryReturningEntryEntity> Details { get; set; }
    }
}
