/*
 * Data contracts for a retail cost-return call. The request nests Request, then RetailEntry, then
 * row before it reaches the CostReturnMaster fields, and VipCostReturnResult carries the reply's
 * status, message, rebate and final amounts, and integral. Each level is its own DataContract, so
 * every step of the nesting appears in the serialized form.
 */
using System.Runtime.Serialization;

namespace ElleRio.APP
{
    [DataContract]
    public class RetailVipCostReturnCashRequest
    {
        [DataMember]
        public CostReturnRequestModel Request { get; set; }
    }

    [DataContract]
    public class CostReturnRequestModel
    {
        [DataMember]
        public RetailInfo RetailEntry { get; set; }
    }

    [DataContract]
    public class RetailInfo
    {
        /// <summary>
        /// The lower-case name is the serialized member name, so renaming it changes the wire
        /// shape.
        /// </summary>
        [DataMember]
        public CostReturnMaster row { get; set; }
    }

    [DataContract]
    public class CostReturnMaster
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string VipId { get; set; }
        [DataMember]
        public string OperId { get; set; }
        [DataMember]
        public string OperDate { get; set; }
        [DataMember]
        public string DutyTime { get; set; }
        [DataMember]
        public string BranchId { get; set; }
    }

    [DataContract]
    public class VipCostReturnResult
    {
        [DataMember]
        public string status { get; set; }
        [DataMember]
        public string msg { get; set; }
        [DataMember]
        public double RebateAmt { get; set; }
        [DataMember]
        public double RebateIntegral { get; set; }
        [DataMember]
        public double FinalAmt { get; set; }
        [DataMember]
        public double FinalIntegral { get; set; }

    }

}
