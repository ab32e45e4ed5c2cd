using LanteTec.Model;

namespace PelmeRa.Model
{
    /// <summary>
    /// 积分规则实体
    /// </summary>
    [Desc("积分规则表"),Table("IntegralRegular")]
    public class IntegralRegular
    {
        /// <summary>
        /// 规则编码
        /// </summary>
        [Desc("规则编码"), PK()]
        public string Id { set; get; }
        /// <summary>
        /// 规则描述
        /// </summary>
        [Desc("规则描述")]
        public string Description { get; set; }
        /// <summary>
        /// 消费金额
        /// </summary>
        [Desc("消费金额")]
        public double ConsAmt { set; get; }
        /// <summary>
        /// 增加积分
        /// </summary>
        [Desc("增加积分")]
        public double AddedIntegral { set; get; }
        /// <summary>
        /// 消费金额额度
        /// </summary>
        [Desc("消费金额额度")]
        public double ConsAmtLine { set; get; }
    }
}
