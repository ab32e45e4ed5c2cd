/*
 * Serializable link row that joins a BulkItemId to an ItemId, numbered by an int FlowId that is 0
 * until set.
 */
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    [DataContract]
    public class BulkItemEntryEntity
    {
        /// <summary>
        /// An int FlowId, unlike the double FlowId on the sheet records. Values beyond Int32 range
        /// cannot be stored, and 0 also means unset.
        /// </summary>
        private int _FlowId;
        [DataMember]
        public int FlowId
        {
            get { return _FlowId; }
            set { _FlowId = value; }
        }
        private string _BulkItemId;
        [DataMember]
        public string BulkItemId
        {
            get { return _BulkItemId; }
            set { _BulkItemId = value; }
        }
        private string _ItemId;
        [DataMember]
        public string ItemId
        {
            get { return _ItemId; }
            set { _ItemId = value; }
        }
        private string _Func;
        [DataMember]
        public string Func
        {
            get { return _Func; }
            set { _Func = value; }
        }
    }
}
