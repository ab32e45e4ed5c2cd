/*
 * Request for incremental item ids for one branch; dictionary keys are unique, so each key name
 * carries exactly one maximum.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ElleRio.Api
{
    public class GetIncrementItemIdRequest
    {
       /// <summary>
        /// 主键的名称,最大值
        /// </summary>
        public Dictionary<String, int> MaxFlowId { get; set; }

        public String BranchId { get; set; }
    }
}
