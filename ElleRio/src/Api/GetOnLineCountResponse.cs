using System.Xml.Serialization;

namespace ElleRio.Api
{
    /// <summary>
    /// Order and return counts are reported separately.
    /// </summary>
    public class GetOnLineCountResponse
    {
        /// <summary>
        /// 订单数量
        /// </summary>
        public int OrderCount { get; set; }

        /// <summary>
        /// 退换订单数量
        /// </summary>
        public int ReturnOrderCount { get; set; }
    }
}
