/*
 * Response with two doubles, DeliveryQty and Val, and no other members.
 */
using System;

namespace ElleRio.Api
{
    public class GetPosBranchAndDeliveryStockResponse
    {
        public Double DeliveryQty { set; get; }

        public Double Val { get; set; }
    }
}
