/*
 * Data contract for one row of three doubles: FlowId, PointLimit and Point.
 */
namespace ElleRio.BaseInfo
{
    using System.Runtime.Serialization;

    [DataContract]
    public class VipGradientIntegralEntity
    {
        [DataMember]
        public double FlowId { get; set; }


        [DataMember]
        public double PointLimit { get; set; }


        [DataMember]
        public double Point { get; set; }
    }
}
