/*
 * Plain class for one merchant setting: ids and name, an EncryptDogId, IsEnabled and IsIntegral
 * switches, and a double IntegralFactor.
 */
namespace ElleRio.UnionPay
{
   public class UnionPayMerchant
    {
        public int FlowId { get; set; }
        public string MerchantId { get; set; }
        public string MerchantName { get; set; }
        public string EncryptDogId { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsIntegral { get; set; }
        public double IntegralFactor { get; set; }
    }
}
