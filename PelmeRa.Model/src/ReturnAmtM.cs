using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// ReturnAmt
    /// 用于储存退单信息
    /// </summary>
    public class ReturnAmtM : Entity
    {
        /// <summary>
        /// 销售单号
        /// </summary>
        [PK]
        [Desc("销售单号")]
        public string VoucherId { get; set; }
        /// <summary>
        /// 订货/送货单号
        /// </summary>
        [Desc("订货/送货单号")]
        public string Id { get; set; }
        /// <summary>
        /// 订金
        /// </summary>
        [Desc("订金")]
        public string OrderAmt { get; set; }
        /// <summary>
        /// 订单状态ID
        /// </summary>
        [Desc("订单状态ID")]
        public string Status { get; set; }
        /// <summary>
        /// 订单状态
        /// </summary>
        [Desc("订单状态")]
        public string StatusName { get; set; }
        /// <summary>
        /// 交易时间
        /// </summary>
        [Desc("交易时间")]
        public string OperDate { get; set; }
    }
}
