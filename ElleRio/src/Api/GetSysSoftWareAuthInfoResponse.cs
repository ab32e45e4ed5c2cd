/*
 * Authorization check result made of a Boolean outcome and a message string.
 */
using System;

namespace ElleRio.Api
{
    /// <summary>
    /// 获取系统是否授权
    /// </summary>
    public class GetSysSoftWareAuthInfoResponse
    {
        public Boolean Result { get; set; }

        public string Msg { get; set; }
    }
}
