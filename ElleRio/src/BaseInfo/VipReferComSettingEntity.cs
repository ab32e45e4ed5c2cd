/*
 * Data contract for one setting row: a double FlowId, an int ReferSeries, and IntegralComRate kept
 * as a string that must be parsed before use.
 */
namespace ElleRio.BaseInfo
{
    using System.Runtime.Serialization;

    [DataContract]
    public class VipReferComSettingEntity
    {
        [DataMember]
        public double FlowId { get; set; }


        [DataMember]
        public int ReferSeries { get; set; }


        [DataMember]
        public string IntegralComRate { get; set; }
    }
}
