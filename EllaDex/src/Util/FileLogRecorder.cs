/*
 * Writes event and exception records as timestamped UTF-8 lines appended to a daily file under Log
 * beside the program, through one shared instance; the static lock serializes writes from all
 * callers.
 */
using System;
using System.IO;
using System.Text;

namespace EllaDex.Util
{
    /// <summary>
    /// 文件日志记录器: one file a day, Log\Upgrade_yyyyMMdd.log under the upgrade program's folder.
    /// </summary>
    public class FileLogRecorder : ILogRecorder
    {
        private static readonly FileLogRecorder _instance = new FileLogRecorder();
        private static readonly object _lock = new object();

        public static FileLogRecorder Instance
        {
            get { return _instance; }
        }

        public void AddEventRec(string message, string source)
        {
            Write(string.Format("[事件] {0} ({1})", message, source));
        }

        public void AddExceptionRec(string className, string methodName, string parameters, string message, Exception ex)
        {
            // The exception is formatted with its ToString on a new line after the header, so its
            // type, message and stack trace follow the class, method and parameters.
            Write(string.Format("[异常] {0}.{1}({2}) {3}{4}{5}", className, methodName, parameters, message,
                Environment.NewLine, ex));
        }

        private static void Write(string text)
        {
            // Only IOException is caught, so failures of other kinds, such as an
            // UnauthorizedAccessException on a protected folder, still reach the caller.
            try
            {
                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                lock (_lock)
                {
                    Directory.CreateDirectory(dir);
                    File.AppendAllText(Path.Combine(dir, "Upgrade_" + DateTime.Now.ToString("yyyyMMdd") + ".log"),
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + text + Environment.NewLine, Encoding.UTF8);
                }
            }
            catch (IOException)
            {
                //日志写不进去不影响升级
            }
        }
    }
}
