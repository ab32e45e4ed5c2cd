/*
 * Carries a VIP id, a card id, a NewPW value and NumType.
 */
namespace ElleRio.Api
{
    public class VipResetPWRequest
    {
        public string VipId { get; set; }
        public string CardId { get; set; }
        public string NewPW { get; set; }
        public string NumType { get; set; }
    }
}
