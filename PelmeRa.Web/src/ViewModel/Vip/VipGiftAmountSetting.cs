using System.Collections.Generic;

namespace PelmeRa.Web.ViewModel.Vip
{
    /// <summary>
    /// 赠送金额
    /// </summary>
    public class GiftAmtRule
    {
        /// <summary>
        /// 会员分类
        /// </summary>
        public string VipClsId { get; set; }

        /// <summary>
        /// 会员分类名称
        /// </summary>
        public string VipClsName { get; set; }

        /// <summary>
        ///类型
        /// </summary>
        public string GiftAmtRuleType { get; set; }

        /// <summary>
        /// 销售满
        /// </summary>
        public string GiftAmtRuleFull { get; set; }

        /// <summary>
        /// 赠送
        /// </summary>
        public string GiftAmtRuleGive { get; set; }

        /// <summary>
        /// 返点
        /// </summary>
        public double GiftAmtRulePct { get; set; }

    }
    /// <summary>
    /// GiftAmtRuleList has no initializer, so it is null until set. In each rule the threshold and
    /// gift amount are strings and the rebate is a double, and nothing here validates them.
    /// </summary>
    public class VipGiftAmountSetting
    {
        /// <summary>
        /// 大于等于 金额，赠送指定金额
        /// </summary>
        public List<GiftAmtRule> GiftAmtRuleList { get; set; }
    }
}
