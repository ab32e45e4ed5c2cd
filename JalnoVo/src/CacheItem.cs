/*
 * Holds one cached item row with string keys and codes and a single numeric retail price; FlowId
 * is a string here.
 */
namespace JalnoVo
{
    public class CacheItem
    {
        public string FlowId { get; set; }
        public string Id { get; set; }
        public string Barcode { get; set; }
        public string ItemName { get; set; }
        public string MnemonicCode { get; set; }
        public double Retailprice { get; set; }
        public string ParentId { get; set; }
    }
}
