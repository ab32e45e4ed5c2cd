using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// SheetEntity
    /// </summary>
    [DataContract]
    public class SheetEntity
    {
        /// <summary>
        /// SheetId
        /// </summary>
        [DataMember]
        public string SheetId { get; set; }
    }
}
