/*
 * Pairs a VIP entity with the id of the operator.
 */
using ElleRio.BaseInfo;

namespace ElleRio.Api
{
    public class UploadPaidVipRequest
    {
        public VipMEntity Vip { get; set; }
        public string OperId { get; set; }
    }
}
