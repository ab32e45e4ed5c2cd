using System.Web;

namespace PelmeRa.Web.Models.Vip
{
    /// <summary>
    /// 积分转储值接收视图
    /// </summary>
    public class IntegralToBanlanceModel
    {
        /// <summary>
        /// VIP
        /// </summary>
        public string VipId { get; set; }

        /// <summary>
        /// 使用积分
        /// </summary>
        public double UseIntegral { get; set; }

        /// <summary>
        /// 转为金额
        /// </summary>
        public double ToMoney { get; set; }

        /// <summary>
        /// 积分类型
        /// 0、可用积分餘額，1、累计积分余额
        /// </summary>
        public int IntegralType { get; set; }
    }
}
