namespace JalnoVo
{
    /// <summary>
    /// Detail line linked to its DepositBM through DepositUniquenessStr, not through an object
    /// reference.
    /// </summary>
    public class DepositEntryBM
    {
        /// <summary>
        /// 业务的标识，用来记录当前是那个记录
        /// </summary>
        public string FlowId { get; set; }

        /// <summary>
        /// 业务的唯一性标识，为了之后使用
        /// </summary>
        public string DepositUniquenessStr { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        public int Sequence { get; set; }

        /// <summary>
        /// 商品的id
        /// </summary>
        public string ItemId { get; set; }

        /// <summary>
        /// 实际量
        /// </summary>
        public double ActualQty { get; set; }

        /// <summary>
        /// 实际价格
        /// </summary>
        public double ActualPrice { get; set; }

        /// <summary>
        /// 小计
        /// </summary>
        public double SubAmt { get; set; }

    }
}
