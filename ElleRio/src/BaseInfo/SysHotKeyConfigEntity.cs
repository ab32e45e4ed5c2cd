/*
 * Carries one function-to-hotkey binding as a data contract: a numeric function id and name, an
 * optional key code and its display name.
 */
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    [DataContract]
    public class SysHotKeyConfigEntity
    {
        [DataMember]
        public int FuncId { get; set; }
        [DataMember]
        public string FuncName { get; set; }
        /// <summary>
        /// KeyCode is nullable, unlike FuncId, so a binding can exist with no key code at all.
        /// </summary>
        [DataMember]
        public int? KeyCode { get; set; }
        [DataMember]
        public string KeyName { get; set; }
        [DataMember]
        public string FuncDesc { get; set; }
    }
}
