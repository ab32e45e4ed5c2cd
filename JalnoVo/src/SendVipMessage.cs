using System;
using System.Collections.Generic;

namespace JalnoVo
{
    /// <summary>
    /// 内部消息推送实体
    /// </summary>
    [Serializable]
    public class SendVipMessage
    {
        /// <summary>
        /// 门店名称
        /// </summary>
        public string branchname { get; set; }

        /// <summary>
        /// 单据号
        /// </summary>
        public string orderid { get; set; }

        /// <summary>
        /// 收银员
        /// </summary>
        public string operid { get; set; }

        /// <summary>
        /// 小票时间
        /// </summary>
        public string opertime { get; set; }

        /// <summary>
        /// 购物商品列表
        /// </summary>
        public List<SendVipMessageItem> item { get; set; }

        /// <summary>
        /// 消费总额
        /// </summary>
        public double saleamount { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public double discountamt { get; set; }

        /// <summary>
        /// 实收
        /// </summary>
        public double realamt { get; set; }

        /// <summary>
        /// 支付列表
        /// </summary>
        public List<SendVipMessagePay> pay { get; set; }

        /// <summary>
        /// 服务列表
        /// </summary>
        public List<SendVipMessageGC> service { get; set; }
    }

    /// <summary>
    /// 内部消息推送购物商品实体
    /// </summary>
    [Serializable]
    public class SendVipMessageItem
    {
        /// <summary>
        /// 商品编码
        /// </summary>
        public string itemno { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string itemname { get; set; }

        /// <summary>
        /// 购买数量
        /// </summary>
        public double qty { get; set; }

        /// <summary>
        /// 购买单价
        /// </summary>
        public double price { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public double amout { get; set; }
    }

    /// <summary>
    /// 内部消息推送支付实体
    /// </summary>
    [Serializable]
    public class SendVipMessagePay
    {
        /// <summary>
        /// 支付方式编码
        /// </summary>
        public string payway { get; set; }

        /// <summary>
        /// 支付方式名称
        /// </summary>
        public string payName { get; set; }

        /// <summary>
        /// 支付金额
        /// </summary>
        public double payamout { get; set; }
    }

    /// <summary>
    /// 内部消息推送服务商品实体
    /// </summary>
    [Serializable]
    public class SendVipMessageGC
    {
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string cardno { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string projectname { get; set; }

        /// <summary>
        /// 剩余次数
        /// </summary>
        public int remaincount { get; set; }
    }
}
