/*
 * Data contract for a stock adjustment sheet header. It carries branch, IOFlag and reason fields,
 * a double Amount, creation and approval details, the stage, a memo, IOReason and IsPosCreate.
 * Here IOFlag is a string, while NonBusinessFlowEntity declares its IOFlag as an int, so values
 * move between the two only by parsing.
 */
using System;
using System.Runtime.Serialization;

namespace ElleRio.Stock
{
    [DataContract]
    public class StockAdjust
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Type { get; set; }
        [DataMember]
        public string BranchId { get; set; }       
        [DataMember]
        public string IOFlag { get; set; }
        [DataMember]
        public string Reason { get; set; }
        /// <summary>
        /// The only numeric member. All dates and flags in this class are text.
        /// </summary>
        [DataMember]
        public double Amount { get; set; }
        [DataMember]
        public string OperId { get; set; }

        [DataMember]
        public string OperDate { get; set; }
        [DataMember]
        public string OperBranchId { get; set; }
        [DataMember]
        public string ApproveOper { get; set; }
        [DataMember]
        public string ApproveDate { get; set; }
        [DataMember]
        public string ApproveFlag { get; set; }
        [DataMember]
        public string StageId { get; set; }
        [DataMember]
        public string Memo { get; set; }
        [DataMember]
        public string IOReason { get; set; }
        [DataMember]
        public string IsPosCreate { get; set; }
    }
}
