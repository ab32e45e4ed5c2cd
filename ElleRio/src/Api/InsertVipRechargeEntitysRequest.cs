/*
 * Batch request holding a list of card recharge entities plus a Key string.
 */
using System;
using System.Collections.Generic;

namespace ElleRio.Api
{
    public class InsertVipRechargeEntitysRequest
    {
        public List<Sheet.VipRechargeEntity> List { get; set; }
        public String Key { get; set; }
    }
}
