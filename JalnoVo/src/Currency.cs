namespace JalnoVo
{
    /// <summary>
    /// MaxMoney is an int count limit, not a monetary amount, despite the name.
    /// </summary>
    public class Currency
    {
        /// <summary>
        /// 工作币制ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 工作币制名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public double ExchangeRate { get; set; }
        /// <summary>
        /// 张数上限
        /// </summary>
        public int MaxMoney { get; set; }
    }
}
