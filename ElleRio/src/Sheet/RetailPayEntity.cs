using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// RetailPayEntity
    /// </summary>
    [DataContract]
    public class RetailPayEntity
    {
         /// <summary>
        /// FlowId
        /// </summary>
        [DataMember]
        public string FlowId { get; set; }
        /// <summary>
        /// SheetId
        /// </summary>
        [DataMember]
        public string SheetId { get; set; }
        /// <summary>
        /// Sequence
        /// </summary>
        [DataMember]
        public string Sequence { get; set; }
        /// <summary>
        /// SellWay
        /// </summary>
        [DataMember]
        public string SellWay { get; set; }
        /// <summary>
        /// PayWay
        /// </summary>
        [DataMember]
        public string PayWay { get; set; }
        /// <summary>
        /// PayWayName
        /// </summary>
        [DataMember]
        public string PayWayName { get; set; }
        /// <summary>
        /// CardId
        /// </summary>
        [DataMember]
        public string CardId { get; set; }
        /// <summary>
        /// CoinId
        /// </summary>
        [DataMember]
        public string CoinId { get; set; }
        /// <summary>
        /// ExchangeRate
        /// </summary>
        [DataMember]
        public string ExchangeRate { get; set; }
        /// <summary>
        /// PayAmt
        /// </summary>
        [DataMember]
        public string PayAmt { get; set; }
        /// <summary>
        /// CardBalance
        /// </summary>
        [DataMember]
        public string CardBalance { get; set; }
        /// <summary>
        /// Memo
        /// </summary>
        [DataMember]
        public string Memo { get; set; }
        /// <summary>
        /// PayDate
        /// </summary>
        [DataMember]
        public string PayDate { get; set; }
        /// <summary>
        /// IntegralRate
        /// </summary>
        [DataMember]
        public string IntegralRate { get; set; }
        /// <summary>
        /// DutyTime
        /// </summary>
        [DataMember]
        public string DutyTime { get; set; }
        /// <summary>
        /// IsOnLineGift
        /// </summary>
        [DataMember]
        public string IsOnLineGift { get; set; }
        /// <summary>
        /// OrderId
        /// </summary>
        [DataMember]
        public string OrderId { get; set; }
        /// <summary>
        /// VipLimitPayFlowId
        /// </summary>
        [DataMember]
        public string VipLimitPayFlowId { get; set; }

    }
}
