/*
 * Data contract for one setting row keyed by a double FlowId. It holds a Type string, a date range
 * as DateTime values, a time range as BeginTime and EndTime strings, WeekdayStr and Monthday
 * strings, the IntegralMulti value as a string, and the VipClsId and BranchId it is tied to.
 */
namespace ElleRio.BaseInfo
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class VipMultipleIntegralEntity
    {
        [DataMember]
        public double FlowId { get; set; }


        [DataMember]
        public string Type { get; set; }


        [DataMember]
        public string BeginTime { get; set; }


        [DataMember]
        public string EndTime { get; set; }


        [DataMember]
        public DateTime BeginDate { get; set; }


        [DataMember]
        public DateTime EndDate { get; set; }


        [DataMember]
        public string WeekdayStr { get; set; }


        [DataMember]
        public string Monthday { get; set; }


        [DataMember]
        public string IntegralMulti { get; set; }


        [DataMember]
        public string VipClsId { get; set; }


        [DataMember]
        public string BranchId { get; set; }
    }
}
