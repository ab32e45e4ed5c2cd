/*
 * Carries one system log entry as a data contract: who acted, where, when, in which function, and
 * a transfer flag.
 */
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    [DataContract]
    public class SysLogEntity
    {
        /// <summary>
        /// FlowId is a double, so whole numbers above 2^53 can no longer be held exactly.
        /// </summary>
        [DataMember]
        public double FlowId { get; set; }
        [DataMember]
        public string BranchId { get; set; }
        [DataMember]
        public string LogType { get; set; }
        [DataMember]
        public string OperId { get; set; }
        [DataMember]
        public string OperName { get; set; }
        /// <summary>
        /// OperDate is a string, so entries sort by text rather than by date value.
        /// </summary>
        [DataMember]
        public string OperDate { get; set; }
        [DataMember]
        public string FuncName { get; set; }
        [DataMember]
        public string Description { get; set; }
        /// <summary>
        /// TransFlag is an int that defaults to 0 when not supplied.
        /// </summary>
        [DataMember]
        public int TransFlag { get; set; }
    }
}
