/*
 * Return request listing the consumed item entries to give back for one card, operator and branch.
 */
using ElleRio.Sheet;
using System.Collections.Generic;

namespace ElleRio.Api
{
    public class ReturnVipConsumeItemRequest
    {
        public string VipId { get; set; }
        public string OperId { get; set; }
        public string OperBranchId { get; set; }
        public List<VipConsumeItemEntity> ReturnList { get; set; }
    }
}
