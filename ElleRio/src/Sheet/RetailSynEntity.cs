using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// RetailSynEntity
    /// </summary>
    [DataContract]
    public class RetailSynEntity
    {
        /// <summary>
        /// SheetId
        /// </summary>
        [DataMember]
        public string SheetId { get; set; }
    }
}
