/*
 * An exception whose message alone carries an operation's failure reason to the API response.
 */
using System;

namespace PelmeRa.Web.PosApi.Framework
{
    /// <summary>
    /// 操作失败：ExceptionMessageAttribute以ExecuteFail和本消息返回。
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(string message)
            : base(message)
        {
        }
    }
}
