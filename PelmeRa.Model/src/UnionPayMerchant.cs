using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 商联通商户信息
    /// </summary>
    [Table("UnionPayMerchant")]
    [Desc("商联通商户信息")]
    public class UnionPayMerchant : Entity
    {
        /// <summary>
        /// 编号
        /// </summary>
        [Desc("编号"),PK()]
        public string FlowId { get; set; }
        /// <summary>
        /// 商户编号
        /// </summary>
        [Desc("商户编号")]
        public string MerchantId { get; set; }
        /// <summary>
        /// 商户名称
        /// </summary>
        [Desc("商户名称")]
        public string MerchantName { get; set; }
        /// <summary>
        /// 刷卡方加密狗Id
        /// </summary>
        [Desc("刷卡方加密狗Id")]
        public string EncryptDogId { get; set; }
        /// <summary>
        /// 验证标志
        /// </summary>
        [Desc("验证标志"),CharBool()]
        public bool IsEnabled { get; set; }
        /// <summary>
        /// 积分标志
        /// </summary>
        [Desc("积分标志"),CharBool()]
        public bool IsIntegral { get; set; }
        /// <summary>
        /// 积分因子
        /// </summary>
        [Desc("积分因子")]
        public string IntegralFactor { get; set; }
    }
}
