using System;

using LanteTec.Model;

namespace PelmeRa.Model.Retail
{
    /// <summary>
    /// 前台销售收银员汇总表
    /// </summary>
    [Table("CashierDaysum")]
    [Desc("前台销售收银员汇总表")]
    public class CashierDaysum : Entity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [PK]
        [Desc("流水号")]
        public double FlowId { get; set; }

        /// <summary>
        /// 门店编码
        /// </summary>
        [Desc("门店编码")]
        public string BranchId { get; set; }

        /// <summary>
        /// 操作日期
        /// </summary>
        [Desc("操作日期")]
        public string OperDate { get; set; }

        /// <summary>
        /// 操作人
        /// </summary>
        [Desc("操作人")]
        public string OperId { get; set; }

        /// <summary>
        /// 销售方式
        /// </summary>
        [Desc("销售方式")]
        public string SellWay { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        [Desc("支付方式")]
        public string PayWay { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        [Desc("币种")]
        public string CoinId { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        [Desc("汇率")]
        public double ExchangeRate { get; set; }

        /// <summary>
        /// 支付金额
        /// </summary>
        [Desc("支付金额")]
        public double PayAmt { get; set; }

        /// <summary>
        /// 标识
        /// </summary>
        [Desc("标识")]
        public string flag { get; set; }

        /// <summary>
        /// 赠送金额
        /// </summary>
        [Desc("赠送金额")]
        public double PresentAmt { get; set; }
        
        /// <summary>
        /// 当班开始时间
        /// </summary>
        [Desc("当班开始时间")]
        public DateTime BeginDutyTime{ get; set; }

        /// <summary>
        /// 当班结束时间
        /// </summary>
        [Desc("当班结束时间")]
        public DateTime EndDutyTime { get; set; }

    }
}
