/*
 * Request to open a card with the card entity, a PaidFlag string and the operator id; it has the
 * same shape as OpenVipCardRequest.
 */
using ElleRio.BaseInfo;

namespace ElleRio.Api
{
    /// <summary>
    /// 开卡赠送非限卡礼品
    /// </summary>
    public class OpenNoneMatterCardRequest
    {
        public VipMEntity Vip { get; set; }
        /// <summary>
        /// 开卡
        /// </summary>
        public string PaidFlag { get; set; }
        public string OperId { get; set; }
    }
}
