using System;
using System.IO;

namespace DorraVik
{
    /// <summary>
    /// 接口日志: each call to an outside payment / member interface and its answer, appended by day
    /// to Log\Interface_yyyyMMdd.log under the program folder. A failed write is dropped, so
    /// logging never breaks a payment.
    /// </summary>
    public static class InterfaceLog
    {
        private static readonly object locker = new object();

        /// <param name="title">接口名</param>
        /// <param name="content">请求或返回内容</param>
        /// <param name="isRequest">true for what is sent, false for what comes back</param>
        /// <param name="category">接口类别 (享钱支付, 微信支付, ...)</param>
        public static void AddEventRec(string title, string content, bool isRequest, string category)
        {
            try
            {
                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                string line = string.Format("{0} [{1}] {2} {3}: {4}\r\n", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    category, isRequest ? "请求" : "返回", title, content);
                lock (locker)
                {
                    Directory.CreateDirectory(dir);
                    File.AppendAllText(Path.Combine(dir, "Interface_" + DateTime.Now.ToString("yyyyMMdd") + ".log"), line);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
