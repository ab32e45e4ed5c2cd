/*
 * Batch request holding a list of card cash flow entities plus a Key string.
 */
using ElleRio.Sheet;
using System;
using System.Collections.Generic;

namespace ElleRio.Api
{
    public class InsertVipCashFlowEntityRequest
    {
        public List<VipCashFlowEntity> List { get; set; }
        public String Key { get; set; }

    }

}
