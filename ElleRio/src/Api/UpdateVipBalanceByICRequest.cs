/*
 * Carries a VIP id, a numeric Balance and a string Ebalance.
 */
namespace ElleRio.Api
{
    public class UpdateVipBalanceByICRequest
    {
        public string VipId { get; set; }
        public double Balance { get; set; }
        public string Ebalance { get; set; }
    }
}
