/*
 * Appends timestamped lines to a daily log file per category in the log folder under the current
 * directory, creating the folder when needed.
 */
using System;
using System.IO;
using System.Text;

namespace km_unionpay_com
{
    /// <summary>
    /// 银联日志：按日写入当前目录 log\{类别}_yyyyMMdd.log。
    /// </summary>
    public static class Km_Log
    {
        private static readonly object locker = new object();

        public static void WriteLog(string msg)
        {
            WriteLog("UnionPay", msg, null);
        }

        public static void WriteLog(string type, string msg, Exception ex = null)
        {
            // Every failure, from the folder to the disk write, is caught here, so WriteLog never
            // throws.
            try
            {
                string dir = Path.Combine(Environment.CurrentDirectory, "log");
                Directory.CreateDirectory(dir);
                // Example: type "UnionPay" gives log\UnionPay_ followed by the local date as
                // yyyyMMdd and ".log", so each day starts a new file.
                string file = Path.Combine(dir, type + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
                string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + msg + (ex == null ? "" : " " + ex) + Environment.NewLine;
                // The lock keeps appends from threads of this process from interleaving.
                lock (locker)
                {
                    File.AppendAllText(file, line, Encoding.UTF8);
                }
            }
            catch
            {
                // 日志失败不影响交易
            }
        }
    }
}
