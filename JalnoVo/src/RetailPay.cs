namespace JalnoVo
{
    /// <summary>
    /// ClassRetailPay
    /// </summary>
    public class RetailPay
    {
        #region -> 属性
        /// <summary>
        /// FlowId
        /// </summary>
        public double FlowId { get; set; }
        /// <summary>
        /// SheetId
        /// </summary>
        public string SheetId { get; set; }
        /// <summary>
        /// Sequence
        /// </summary>
        public int Sequence { get; set; }
        /// <summary>
        /// SellWay
        /// </summary>
        public string SellWay { get; set; }
        /// <summary>
        /// PayWay
        /// </summary>
        public string PayWay { get; set; }
        /// <summary>
        /// PayWayName
        /// </summary>
        public string PayWayName { get; set; }
        /// <summary>
        /// CardId
        /// </summary>
        public string CardId { get; set; }
        /// <summary>
        /// CoinId
        /// </summary>
        public string CoinId { get; set; }
        /// <summary>
        /// CoinName
        /// </summary>
        public string CoinName { get; set; }
        /// <summary>
        /// ExchangeRate
        /// </summary>
        public double ExchangeRate { get; set; }
        /// <summary>
        /// PayAmt
        /// </summary>
        public double PayAmt { get; set; }
        /// <summary>
        /// BeforeBalanceAmt
        /// </summary>
        public double BeforeBalanceAmt { get; set; }
        /// <summary>
        /// AfterBalanceAmt
        /// </summary>
        public double AfterBalanceAmt { get; set; }
        /// <summary>
        /// CardBalance
        /// </summary>
        public double CardBalance { get; set; }
        /// <summary>
        /// Memo
        /// </summary>
        public string Memo { get; set; }
        /// <summary>
        /// PayDate
        /// </summary>
        public string PayDate { get; set; }
        /// <summary>
        /// IntegralRate
        /// </summary>
        public double IntegralRate { get; set; }
        /// <summary>
        /// DutyTime
        /// </summary>
        public string DutyTime { get; set; }
        /// <summary>
        /// 是否是线上支付售完退款所生成的商品
        /// </summary>
        public string IsOnlineGiftItem { get; set; }
        /// <summary>
        /// 用于保存线上支付单据号（小猪点单）
        /// </summary>
        public string EvtatixPayOnlineSheetNo { get; set; }
        /// <summary>
        /// 订单号，当支付完成后生成的订单号
        /// </summary>
        public string OrderId { get; set; }
        /// <summary>
        /// VipLimitPayFlowId
        /// </summary>
        public double VipLimitPayFlowId { get; set; }
        #endregion
    }
}
