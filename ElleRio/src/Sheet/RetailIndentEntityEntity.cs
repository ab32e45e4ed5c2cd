using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// RetailIndentEntity
    /// </summary>
    [DataContract]
    public class RetailIndentEntityEntity
    {
        /// <summary>
        /// FlowId
        /// </summary>
        [DataMember]
        public double FlowId { get; set; }
        /// <summary>
        /// SheetId
        /// </summary>
        [DataMember]
        public string SheetId { get; set; }
        /// <summary>
        /// Sequence
        /// </summary>
        [DataMember]
        public double Sequence { get; set; }
        /// <summary>
        /// ItemId
        /// </summary>
        [DataMember]
        public string ItemId { get; set; }
        /// <summary>
        /// ActualQty
        /// </summary>
        [DataMember]
        public double ActualQty { get; set; }
        /// <summary>
        /// OriginalPrice
        /// </summary>
        [DataMember]
        public double OriginalPrice { get; set; }
        /// <summary>
        /// ActualPrice
        /// </summary>
        [DataMember]
        public double ActualPrice { get; set; }
        /// <summary>
        /// SubAmt
        /// </summary>
        [DataMember]
        public double SubAmt { get; set; }
        /// <summary>
        /// AssistantId
        /// </summary>
        [DataMember]
        public string AssistantId { get; set; }
        /// <summary>
        /// CommissionAmt
        /// </summary>
        [DataMember]
        public double CommissionAmt { get; set; }
        /// <summary>
        /// PromotionFlag
        /// </summary>
        [DataMember]
        public string PromotionFlag { get; set; }
        /// <summary>
        /// PromotionSheet
        /// </summary>
        [DataMember]
        public string PromotionSheet { get; set; }
        /// <summary>
        /// TaxRate
        /// </summary>
        [DataMember]
        public double TaxRate { get; set; }
        /// <summary>
        /// Memo
        /// </summary>
        [DataMember]
        public string Memo { get; set; }

    }
}
