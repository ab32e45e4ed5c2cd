/*
 * Carries a retail entity with a pay flag, a send-message switch and its text, and IsNew.
 */
using ElleRio.Sheet;

namespace ElleRio.Api
{
    public class UpdateOnDeliveryStatusRequest
    {
        public RetailEntity Retail { get; set; }
        public string PayFlag { get; set; }
        public bool IsSendMsg { get; set; }
        public string SendMsg { get; set; }
        public bool IsNew { get; set; }
    }
}
