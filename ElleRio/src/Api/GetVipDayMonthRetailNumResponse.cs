using ElleRio.BaseInfo;
using System;


namespace ElleRio.Api
{
    /// <summary>
    /// 获取非限量卡每日每月限制结果
    /// </summary>
    public class GetVipDayMonthRetailNumResponse
    {
        /// <summary>
        /// 每日限制次数
        /// </summary>
        public Double VipDayLimitNum { set; get; }

        /// <summary>
        /// 每月限制次数
        /// </summary>
        public Double VipMonthLimitNum { set; get; }

        /// <summary>
        /// 间隔消费天数
        /// </summary>
        public Double VipBetweenLimitNum { set; get; }
        /// <summary>
        /// 间隔消费上限次数
        /// </summary>
        public int LimitedTimes { get; set; }
    }
}
