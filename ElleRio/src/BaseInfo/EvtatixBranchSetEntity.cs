namespace ElleRio.BaseInfo
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Per-branch settings for the Evtatix service. Port and flags are strings and must be parsed where
    /// they are used.
    /// </summary>
    [DataContract]
    public class EvtatixBranchSetEntity
    {
        [DataMember]
        public string BranchId { get; set; }


        [DataMember]
        public string EvtatixCustID { get; set; }


        /// <summary>
        /// Holds key values; keep this object out of logs.
        /// </summary>
        [DataMember]
        public string EvtatixCustKey { get; set; }


        [DataMember]
        public string EvtatixReturnKey { get; set; }


        [DataMember]
        public string EvtatixBranchId { get; set; }


        [DataMember]
        public string EvtatixProxyIP { get; set; }


        /// <summary>
        /// The port is a string, so an empty or non-numeric value must be handled by whoever opens
        /// the connection.
        /// </summary>
        [DataMember]
        public string EvtatixProxyPort { get; set; }


        [DataMember]
        public string EvtatixDefaultType { get; set; }


        [DataMember]
        public string EvtatixShowUnCheap { get; set; }


        [DataMember]
        public string POSId { get; set; }


        [DataMember]
        public string EvtatixTakeOut { get; set; }
    }
}
