using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// VipConsumeItemEntity
    /// </summary>
    [DataContract]
    public class VipConsumeItemEntity
    {
        /// <summary>
        /// FlowId
        /// </summary>
        [DataMember]
        public double FlowId { get; set; }
        /// <summary>
        /// VipId
        /// </summary>
        [DataMember]
        public string VipId { get; set; }
        /// <summary>
        /// ItemId
        /// </summary>
        [DataMember]
        public string ItemId { get; set; }
        /// <summary>
        /// ItemName
        /// </summary>
        [DataMember]
        public string ItemName { get; set; }
        /// <summary>
        /// TotalCounter
        /// </summary>
        [DataMember]
        public string TotalCounter { get; set; }
        /// <summary>
        /// UsedCounter
        /// </summary>
        [DataMember]
        public string UsedCounter { get; set; }
        /// <summary>
        /// RemainCounter
        /// </summary>
        [DataMember]
        public string RemainCounter { get; set; }
        /// <summary>
        /// BeginDate
        /// </summary>
        [DataMember]
        public string BeginDate { get; set; }
        /// <summary>
        /// EndDate
        /// </summary>
        [DataMember]
        public string EndDate { get; set; }
        /// <summary>
        /// ActualPrice
        /// </summary>
        [DataMember]
        public double ActualPrice { get; set; }
    }
}
