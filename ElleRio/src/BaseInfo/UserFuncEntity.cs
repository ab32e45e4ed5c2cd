/*
 * Carries one user-function entry as a data contract, tying a user id to a function id with a use
 * flag.
 */
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    [DataContract]
    public class UserFuncEntity
    {
        [DataMember]
        public string UserId { get; set; }
        [DataMember]
        public string FuncId { get; set; }
        [DataMember]
        public string FuncName { get; set; }
        /// <summary>
        /// UseFlag is a real bool, unlike the string flags in the other entities, so it defaults to
        /// false when missing.
        /// </summary>
        [DataMember]
        public bool UseFlag { get; set; }
        [DataMember]
        public string ProductId { get; set; }
        [DataMember]
        public string CustomerId { get; set; }
    }
}
