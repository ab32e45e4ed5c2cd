/*
 * Carries a combine or split sheet header together with its lines in Details, for data-contract
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class CombineSplitEntity
    {
        [DataMember]
        public string BranchId { get; set; }
        [DataMember]
        public string CombineSplitFlag { get; set; }
        [DataMember]
        public string SheetID { get; set; }
        /// <summary>
        /// OperDate is a DateTime here, unlike the string dates on the other sheet headers, so it
        /// goes through the serializer's date handling.
        /// </summary>
        [DataMember]
        public DateTime OperDate { get; set; }
        [DataMember]
        public string OperName { get; set; }
        [DataMember]
        public string ItemCode { get; set; }
        [DataMember]
        public double Quantity { get; set; }
        [DataMember]
        public string Comments { get; set; }
        [DataMember]
        public string WhsCode { get; set; }
        /// <summary>
        /// Details is null until a caller assigns a list. Each entry carries its own SheetId, which
        /// this class does not fill from SheetID.
        /// </summary>
        [DataMember]
        public List<CombineSplitEntryEntity> Details { get; set; }
    }
}
