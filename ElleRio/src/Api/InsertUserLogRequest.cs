/*
 * User log request with free-form string key/value pairs in Data plus the user's branch; duplicate
 * keys cannot coexist in the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ElleRio.Api
{
    public class InsertUserLogRequest
    {
        /// <summary>
        /// 参数
        /// </summary>
        public Dictionary<string, string> Data { get; set; }
        /// <summary>
        /// 用户所属门店
        /// </summary>
        public String BranchId { get; set; }
    }
}
