using ElleRio.BaseInfo;
using System;

namespace ElleRio.Api
{
    /// <summary>
    /// 开卡接口响应
    /// </summary>
    public class OpenVipCardResponse
    {
       /// <summary>
       /// 开卡是否成功
       /// </summary>
       public Boolean Result { get; set; }
        /// <summary>
        /// 返金额
        /// </summary>
       public Double ReturnAmt { get; set; }
        /// <summary>
       /// 支付金金额
        /// </summary>
       public Double FinalAmt { get; set; }
       /// <summary>
       /// 返积分
       /// </summary>
       public Double ReturnIntegral { get; set; }
        /// <summary>
       /// 支付积分
        /// </summary>
        public Double FinalIntegral { get; set; }

        /// <summary>
        /// 赠品券
        /// </summary>
        public String GiftTicketIds { get; set; }



        /// <summary>
        /// 返金额
        /// </summary>
        public Double VipReturnAmt { get; set; }
        /// <summary>
        /// 支付金金额
        /// </summary>
        public Double VipFinalAmt { get; set; }
        /// <summary>
        /// 返积分
        /// </summary>
        public Double VipReturnIntegral { get; set; }
        /// <summary>
        /// 支付积分
        /// </summary>
        public Double VipFinalIntegral { get; set; }

        /// <summary>
        /// 赠品券
        /// </summary>
        public String VipGiftTicketIds { get; set; }
    }
}
