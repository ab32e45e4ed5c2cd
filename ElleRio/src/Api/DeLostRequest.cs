/*
 * Request to reverse a loss report, with card id, operator, branch and reason as strings; it has
 * the same shape as MakeLostRequest.
 */
using System.Xml.Serialization;

namespace ElleRio.Api
{
    /// <summary>
    /// 死卡解挂请求参数
    /// </summary>
    public class DeLostRequest
    {
        public string VipId { get; set; }
        public string OperId { get; set; }
        public string BranchId { get; set; }
        public string Reason { get; set; }

    }
}
