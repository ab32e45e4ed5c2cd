using System.Runtime.Serialization;
namespace ElleRio.Sheet
{
    #region 超市 储值支付 1279 ssc超市充值支付
    /// <summary>
    /// One payment line for paying from a stored-value card. It has the same fields as
    /// VipRechargeEntryEntity, except that Sequence is an int and there is no EvtatixPayMemo. PayAmt is
    /// in the base currency. CoinId and ExchangeRate record the currency that was tendered, and
    /// nothing here converts between them.
    /// </summary>
    [DataContract]
    public class VipCardPayEntity
    {
        /// <summary>
        /// 支付流水
        /// </summary>
        [DataMember]
        public string FlowId { get; set; }
        /// <summary>
        /// 单据标识
        /// </summary>
        [DataMember]
        public string SheetId { get; set; }
        /// <summary>
        /// 顺序号
        /// </summary>
        [DataMember]
        public int Sequence { get; set; }
        /// <summary>
        /// 支付方式 1 零售 2 批发 3 餐饮
        /// </summary>
        [DataMember]
        public string SellWay { get; set; }
        /// <summary>
        /// 收款类型 1 会员卡 2 微支付 3 支票 4 银行卡 5 现金 6 储值 7 赠送储值金额(只用于退款) 9 找零
        /// </summary>
        [DataMember]
        public string PayWay { get; set; }
        /// <summary>
        /// 会员卡资金账户 或收款账号 [ss_vipchange]、[sd_cardtype] ID
        /// </summary>
        [DataMember]
        public string CardId { get; set; }
        /// <summary>
        /// 币种[sd_coin] ID
        /// </summary>
        [DataMember]
        public string CoinId { get; set; }
        /// <summary>
        /// 币种汇率
        /// </summary>
        [DataMember]
        public double ExchangeRate { get; set; }
        /// <summary>
        /// 本位币金额
        /// </summary>
        [DataMember]
        public double PayAmt { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Memo { get; set; }
    }
    #endregion
}
