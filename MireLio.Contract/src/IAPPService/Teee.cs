/*
 * A data contract with two string members that is exchanged as JSON by the app service's Test and
 * Test2 operations.
 */
using System.Runtime.Serialization;

namespace MireLio.Contract.IAPPService
{
    [DataContract]
    public class Teee
    {
        [DataMember]
        public string RequestXML { get; set; }

        [DataMember]
        public string key { get; set; }
    }
}
