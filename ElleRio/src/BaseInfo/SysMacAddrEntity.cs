/*
 * Carries one registered MAC address record as a data contract, together with who submitted it,
 * who approved it, and the approval flag.
 */
using System;
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    [DataContract]
    public class SysMacAddrEntity
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string MacAddr { get; set; }
        [DataMember]
        public string OperId { get; set; }
        [DataMember]
        public string OperBranchId { get; set; }
        /// <summary>
        /// Both dates are non-nullable DateTime, so an unset one holds DateTime.MinValue rather
        /// than null, and a record not yet approved still has an ApproveDate value.
        /// </summary>
        [DataMember]
        public DateTime OperDate { get; set; }
        [DataMember]
        public string ApproveOper { get; set; }
        [DataMember]
        public DateTime ApproveDate { get; set; }
        [DataMember]
        public string ApproveFlag { get; set; }
        [DataMember]
        public string Func { get; set; }
    }
}
