/*
 * Carries one goods line in which price and quantity are kept as strings, not numbers.
 */
namespace JalnoVo
{
    public class GoodsDetail
    {
        public string goods_id { get; set; }

        public string goods_name { get; set; }

        public string price { get; set; }

        public string quantity { get; set; }
    }
}
