using ElleRio.Sheet;
using System;

namespace ElleRio.Api
{
    /// <summary>
    /// IsSendMsg should be set only for pick-up on behalf of someone else, and SendMsg holds the
    /// message text.
    /// </summary>
    public class InsertRetailPayInfoByPickRequest
    {
        /// <summary>
        /// 订单实体
        /// </summary>
        public RetailEntity Entity { get; set; }
        /// <summary>
        /// 领取店Id
        /// </summary>
        public String ReceiveBranchId { get; set; }
        /// <summary>
        /// 是否发送短信（委托领取才发送短信）
        /// </summary>
        public Boolean IsSendMsg { get; set; }
        /// <summary>
        /// 发送短信内容
        /// </summary>
        public string SendMsg { get; set; }
    }
}
