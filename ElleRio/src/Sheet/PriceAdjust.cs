using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// Header of a price-change sheet sent by the POS with SaveAndApprovePriceAdjustRequest; the
    /// new prices travel as ItemBranchEntity rows beside it. Members are the stored columns of the
    /// PriceAdjust table; as in StockAdjust, dates and flags are strings.
    /// </summary>
    [DataContract]
    public class PriceAdjust
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Type { get; set; }
        [DataMember]
        public string PriceType { get; set; }
        [DataMember]
        public string PriceFlag { get; set; }
        [DataMember]
        public string BranchId { get; set; }
        [DataMember]
        public string SupplierId { get; set; }
        [DataMember]
        public string EffectiveWay { get; set; }
        [DataMember]
        public string EffectiveDate { get; set; }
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
        public string EffectFlag { get; set; }
        [DataMember]
        public string ApproveFlag { get; set; }
        [DataMember]
        public string StageId { get; set; }
        [DataMember]
        public string Memo { get; set; }
        [DataMember]
        public string IsPosCreate { get; set; }
    }
}
