/*
 * Data-contract assistant record of five strings. Each is a plain get/set over a private field
 * with no checks, so null, empty or any other value passes through unchanged.
 */
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    [DataContract]
    public class AssistantEntity
    {
        private string _AssistantId;
        [DataMember]
        public string AssistantId
        {
            get { return _AssistantId; }
            set { _AssistantId = value; }
        }
        private string _Name;
        [DataMember]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        private string _BranchId;
        [DataMember]
        public string BranchId
        {
            get { return _BranchId; }
            set { _BranchId = value; }
        }
        /// <summary>
        /// Status is free text. The class defines no allowed values, so each reader compares it
        /// against its own codes.
        /// </summary>
        private string _Status;
        [DataMember]
        public string Status
        {
            get { return _Status; }
            set { _Status = value; }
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
