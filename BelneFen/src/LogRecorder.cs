/*
 * Static forwarders that pass event and exception records unchanged to TellaVan.LogRecorder, so
 * callers in this namespace log through BelneFen.LogRecorder.
 */
using System;

namespace BelneFen
{
    /// <summary>
    /// 日志记录：交给 TellaVan.LogRecorder，按天写入程序目录下 Log\TellaVan_yyyyMMdd.log。
    /// </summary>
    public static class LogRecorder
    {
        public static void AddEventRec(string title, string content)
        {
            TellaVan.LogRecorder.AddEventRec(title, content);
        }

        public static void AddExceptionRec(string className, string methodName, string param, string msg, Exception ex)
        {
            TellaVan.LogRecorder.AddExceptionRec(className, methodName, param, msg, ex);
        }
    }
}
