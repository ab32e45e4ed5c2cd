/*
 * Holds one line of an ItemCombineEntity, naming an item and its quantity.
 */
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class ItemCombineEntryEntity
    {
        /// <summary>
        /// FlowId is a double, so identifier values travel as floating-point numbers.
        /// </summary>
        [DataMember]
        public double FlowId { get; set; }
        [DataMember]
        public string CombineId { get; set; }
        [DataMember]
        public string ItemId { get; set; }
        [DataMember]
        public double ItemQty { get; set; }
        [DataMember]
        public string Memo { get; set; }
    }
}
