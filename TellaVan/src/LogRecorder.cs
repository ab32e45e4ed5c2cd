/*
 * Appends timestamped event and exception entries to one text file per day. Both public methods
 * build their text and pass it to Write, which uses a single shared lock so that threads write the
 * file one at a time.
 */
using System;
using System.IO;

namespace TellaVan
{
    /// <summary>
    /// 日志记录：事件与异常按天写入程序目录下 Log\TellaVan_yyyyMMdd.log。
    /// A failed write is dropped, so logging never breaks the caller.
    /// </summary>
    public static class LogRecorder
    {
        /// <summary>
        /// Shared by every Write call, so appends from several threads cannot interleave within the
        /// file or race while creating the Log folder.
        /// </summary>
        private static readonly object locker = new object();

        public static void AddEventRec(string title, string content)
        {
            Write("事件", title + "\r\n" + content);
        }

        public static void AddExceptionRec(string className, string methodName, string param, string msg, Exception ex)
        {
            // The exception's ToString output (type, message and stack trace) follows the line
            // break; a null ex adds nothing, because string concatenation treats null as empty.
            Write("异常", className + "." + methodName + "(" + param + ") " + msg + "\r\n" + ex);
        }

        private static void Write(string kind, string text)
        {
            try
            {
                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                lock (locker)
                {
                    // Does nothing when Log already exists; the first entry of a day creates that
                    // day's file through AppendAllText.
                    Directory.CreateDirectory(dir);
                    File.AppendAllText(Path.Combine(dir, "TellaVan_" + DateTime.Now.ToString("yyyyMMdd") + ".log"),
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + kind + "] " + text + "\r\n");
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
