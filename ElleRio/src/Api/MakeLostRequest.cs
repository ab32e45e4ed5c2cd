/*
 * Loss report request with card id, operator, branch and reason as strings; it has the same fields
 * as DeLostRequest.
 */
using System.Xml.Serialization;

namespace ElleRio.Api
{
    /// <summary>
    /// 卡片挂失请求参数
    /// </summary>
    public class MakeLostRequest
    {
        public string VipId { get; set; }
        public string OperId { get; set; }
        public string BranchId { get; set; }
        public string Reason { get; set; }
    }
}
