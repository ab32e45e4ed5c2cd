/*
 * Forwards log entries unchanged to CalculateWeightScale.Log, so the drivers share the scale
 * program's log.
 */
using System;

namespace Km_CalculateWeightScale
{
    /// <summary>
    /// 秤日志：写入CalculateWeightScale的日志文件 (ScaleLog/yyyyMMdd.log)
    /// </summary>
    public static class Km_ScaleLog
    {
        public static void WriteLog(string title, string message, Exception ex = null)
        {
            CalculateWeightScale.Log.WriteLog(title, message, ex);
        }
    }
}
