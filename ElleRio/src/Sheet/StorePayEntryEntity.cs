using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// StorePayEntryEntity
    /// </summary>
    [DataContract]
    public class StorePayEntryEntity
    {
         /// <summary>
        /// SheetId
        /// </summary>
        [DataMember]
        public string SheetId { get; set; }
        /// <summary>
        /// CoinId
        /// </summary>
        [DataMember]
        public string CoinId { get; set; }
        /// <summary>
        /// ExchangeRate
        /// </summary>
        [DataMember]
        public double ExchangeRate { get; set; }
        /// <summary>
        /// PayAmt
        /// </summary>
        [DataMember]
        public double PayAmt { get; set; }
    }
}
