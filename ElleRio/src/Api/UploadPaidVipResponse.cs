/*
 * Returns a success flag, VIP return and final amounts, return and final integrals, and gift
 * ticket ids.
 */
namespace ElleRio.Api
{
    public class UploadPaidVipResponse
    {
        public bool Result { get; set; }
        public double VipReturnAmt { get; set; }
        public double VipFinalAmt { get; set; }
        public double VipReturnIntegral { get; set; }
        public double VipFinalIntegral { get; set; }
        public string VipGiftTicketIds { get; set; }
    }
}
