namespace JalnoVo
{
    /// <summary>
    /// VipRechargeEntry
    /// </summary>
    public class VipRechargeEntry
    {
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
        /// PayWay
        /// </summary>
        public string PayWay { get; set; }
        /// <summary>
        /// CardId
        /// </summary>
        public string CardId { get; set; }
        /// <summary>
        /// CoinId
        /// </summary>
        public string CoinId { get; set; }
        /// <summary>
        /// ExchangeRate
        /// </summary>
        public double ExchangeRate { get; set; }
        /// <summary>
        /// PayAmt
        /// </summary>
        public double PayAmt { get; set; }
        /// <summary>
        /// Memo
        /// </summary>
        public string Memo { get; set; }
        /// <summary>
        /// 售卖方式 
        /// </summary>
        public string SellWay { get; set; }
        /// <summary>
        /// 储值付款标记  “当用券付款时 存储是无法确定付款时 该字段有数据 ”
        /// </summary>
        public string EvtatixPayMemo { get; set; }

    }
}
