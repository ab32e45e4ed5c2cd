/*
 * Request that returns a small-change amount, as a double, to one card, with operator and branch.
 */
using System;

namespace ElleRio.Api
{
    public class ReturnSmallChangeByVipIdRequest
    {
        public String VipId { get; set; }
        public Double SmallChange { get; set; }
        public String OperId { get; set; }
        public String BranchId { get; set; }
    }
}
