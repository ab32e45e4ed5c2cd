/*
 * Request carrying the card entity to open, a PaidFlag string and the operator id.
 */
using ElleRio.BaseInfo;

namespace ElleRio.Api
{
    /// <summary>
    /// 开卡接口(7.0)请求参数
    /// </summary>
    public class OpenVipCardRequest
    {
        public VipMEntity Vip { get; set; }
        /// <summary>
        /// 开卡
        /// </summary>
        public string PaidFlag { get; set; }
        public string OperId { get; set; }
    }
}
