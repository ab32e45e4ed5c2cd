using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// SheetVipClsGrantEntity
    /// </summary>
    [DataContract]
    public class SheetVipClsGrantEntity
    {
         /// <summary>
        /// SheetId
        /// </summary>
        [DataMember]
        public string SheetId { get; set; }
        /// <summary>
        /// SheetType
        /// </summary>
        [DataMember]
        public string SheetType { get; set; }
        /// <summary>
        /// VipClsId
        /// </summary>
        [DataMember]
        public string VipClsId { get; set; }
    }
}
