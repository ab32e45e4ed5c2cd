using System;
using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// Maps one row of evtatix_t_account_pay_info. The Chinese descriptions are the labels the
    /// framework shows for each column.
    /// </summary>
    [Desc("商品类别")]
    [Table("evtatix_t_account_pay_info")]   
    public class evtatix_t_account_pay_info : Entity
    {
        /// <summary>
        /// The primary key is a Double. Compare keys by value, not by their formatted text.
        /// </summary>
        [PK]
        [Desc("流水号")]
        public Double flowId { get; set; }

        [Desc("线下单号")]
        public string sheetNo { get; set; }

        [Desc("orderNo")]
        public string orderNo { get; set; }

        [Desc("支付宝或者微信的订单号")]
        public string tradeNo { get; set; }

        [Desc("享多多订单号")]
        public string evtatixTradeNo { get; set; }

        [Desc("结算门店")]
        public string branchNo { get; set; }

        [Desc("操作员")]
        public string operId { get; set; }

        /// <summary>
        /// The business date is stored as a string, so its format is whatever the writer supplies.
        /// </summary>
        [Desc("营业日期")]
        public string operData { get; set; }

        /// <summary>
        /// The amount is a double here, while EvtatixSetBarcodeBody.total_amount is an int. Converting
        /// between them needs an agreed unit.
        /// </summary>
        [Desc("交易金额")]
        public double totalAmount { get; set; }

        [Desc("结算方式")]
        public string payType { get; set; }

        [Desc("支付状态")]
        public string payStatus { get; set; }

        [Desc("支付状态描述")]
        public string payStatusMemo { get; set; }

        /// <summary>
        /// This is kept apart from payStatus, so a row can hold both the aggregator's status and
        /// the system's own status.
        /// </summary>
        [Desc("系统状态")]
        public string payRealStatus { get; set; }
        
    }
}
