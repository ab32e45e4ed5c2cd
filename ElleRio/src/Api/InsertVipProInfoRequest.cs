/*
 * Request that stores arbitrary string key/value pairs for one card id; each key must be unique
 * within Data.
 */
using System;
using System.Collections.Generic;

namespace ElleRio.Api
{
    public class InsertVipProInfoRequest
    {
        /// <summary>
        /// 字典集合
        /// </summary>
        public Dictionary<string, string> Data { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public String VipId { get; set; }
    }
}
