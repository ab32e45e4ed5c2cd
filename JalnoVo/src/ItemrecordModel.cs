namespace JalnoVo
{
    /// <summary>
    /// Per-item accumulation used for pricing and integral points.
    /// </summary>
    public class ItemrecordModel
    {
        /// <summary>
        /// 商品数量
        /// </summary>
        public double ItemQuantity;
        /// <summary>
        /// 商品实际价格
        /// </summary>
        public double ItemPrice;
        /// <summary>
        /// 会员商品价格
        /// </summary>
        public double VipItemPrice;

        /// <summary>
        /// 积分
        /// </summary>
        public double ItemIntegral;
        /// <summary>
        /// 促销积分标记
        /// </summary>
        public string PromotionIntegralFlag;
        /// <summary>
        /// 促销积分设置
        /// 设置1，则审核后累计会员积分
        /// 设置默认为10
        /// </summary>
        public double PromotionIntegralSet;

        /// <summary>
        /// 绑定促销单
        /// </summary>
        public string PromotionSheetId = string.Empty;
        /// <summary>
        /// 满赠满券单后返回绑定促销单
        /// </summary>
        public string AllPromotionSheetId = string.Empty;
    }
}
