/*
 * Exchange request naming the branch, card, integral amount as a double, operator, the gift
 * entries, and an IsYs Boolean flag.
 */
using System;
using System.Collections.Generic;

namespace ElleRio.Api
{
    public class IntegralExchangeRequest
    {
        public String BranchId { get; set; }
        public String VipId { get; set; }
        public Double Integral { get; set; }
        public String OperId { get; set; }
        public List<Sheet.IntegralExchangeEntryEntity> GiftList { get; set; }

        public Boolean IsYs { get; set; }
    }
}
