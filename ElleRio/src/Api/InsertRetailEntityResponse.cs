using ElleRio.Sheet;
using System.Collections.Generic;

namespace ElleRio.Api
{
    public class InsertRetailEntityResponse
    {
        /// <summary>
        /// The rebate and final totals match the fields of the request.
        /// </summary>
        public List<RetailEntity> List { get; set; }

        /// <summary>
        /// 返金总额
        /// </summary>
        public double RebateAmt { get; set; }
        /// <summary>
        /// 返积分总额
        /// </summary>
        public double RebateIntegral { get; set; }
        /// <summary>
        /// 支付总额
        /// </summary>
        public double FinalAmt { get; set; }
        /// <summary>
        /// 支付积分总额
        /// </summary>
        public double FinalIntegral { get; set; }
    }
}
