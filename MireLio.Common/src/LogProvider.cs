/*
 * Appends formatted error entries to a daily log file in a Logs folder next to the web
 * application's directory. On first use it creates that folder and grants the local Users group
 * write access to it through SetPathAccessPower. Writes are serialized by one shared lock.
 * SetPathAccessPower can also be called on its own to add an allow rule to any directory.
 */
using System;
using System.IO;
using System.Security;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Web;

namespace MireLio.Common
{
    /// <summary>
    /// 日志提供者
    /// </summary>
    public static class LogProvider
    {
        private static string _LogPath = @"c:\branchwcf.log";
        /// <summary>
        /// 锁定对象
        /// </summary>
        public static object _LockObject = new object();

        /// <summary>
        /// 输出日志消息
        /// </summary>
        /// <param name="errorSource">错误源代码</param>
        /// <param name="errorMethod">错误方法名</param>
        /// <param name="param">参数列表(多个值，逗号墙含)</param>
        /// <param name="message">错误消息</param>
        /// <param name="stackTrace">调用堆栈</param>
        public static void WriterLog(Type errorSource, string errorMethod, string param, string message, string stackTrace)
        {
            // Holding the shared lock for the whole write keeps concurrent callers in this process
            // from interleaving the lines of different entries in the same file.
            lock (_LockObject)
            {
                // The Logs folder is found by cutting two trailing segments from the mapped
                // Web.config path: D:\site\app\Web.config becomes D:\site\app, then D:\site,
                // giving D:\site\Logs.
                string path = HttpContext.Current.Server.MapPath("Web.config");
                path = path.Substring(0, path.LastIndexOf('\\'));
                path = path.Substring(0, path.LastIndexOf('\\'));
                path += "\\Logs"; if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                    // Only a newly created folder gets the write rule; an existing folder keeps
                    // whatever permissions it already has.
                    SetPathAccessPower(path, "Users", "Write");
                }
                // There is one file per calendar day, named branchwcf_ plus the date in yyyy-MM-dd
                // form plus .log, and all entries from the same day share it.
                string fileName = Path.Combine(path, "branchwcf_" + DateTime.Today.ToString("yyyy-MM-dd") + ".log");

                using (FileStream stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    // OpenOrCreate does not truncate, so seeking to the end makes each entry
                    // append after earlier ones instead of overwriting them.
                    stream.Seek(0, SeekOrigin.End);
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        writer.WriteLine(string.Empty);
                        writer.WriteLine(string.Format("************************{0}************************", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                        writer.WriteLine(string.Format("错 误 源: {0}", errorSource.FullName));
                        writer.WriteLine(string.Format("错误方法: {0}", errorMethod));
                        writer.WriteLine(string.Format("参    数: {0}", param));
                        writer.WriteLine(string.Format("错误消息: {0}", message));
                        writer.WriteLine(string.Format("调用堆栈: {0}", stackTrace));
                        writer.WriteLine(string.Format("************************{0}************************", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                        writer.WriteLine(string.Empty);
                        writer.Flush();
                        stream.Flush();
                    }
                }
            }
        }

        /// <summary>
        /// 设置对某个的操作权限
        /// </summary>
        public static void SetPathAccessPower(string pathname, string username, string power)
        {
            DirectoryInfo dir = new DirectoryInfo(pathname);
            // A read-only directory attribute is cleared by resetting all attributes to Normal
            // before the access control list is changed.
            if ((dir.Attributes & FileAttributes.ReadOnly) != 0)
            {
                dir.Attributes = FileAttributes.Normal;
            }

            DirectorySecurity dirSecurity = dir.GetAccessControl();
            // The new rule is added to the directory's current rules rather than replacing them. A
            // power string other than these four cases adds nothing and leaves the directory
            // unchanged.
            switch (power)
            {
                case "FullControl":     //完全控制权限
                    dirSecurity.AddAccessRule(new FileSystemAccessRule(username, FileSystemRights.FullControl, AccessControlType.Allow));
                    dir.SetAccessControl(dirSecurity);
                    break;
                case "ReadOnly":        //只读权限
                    dirSecurity.AddAccessRule(new FileSystemAccessRule(username, FileSystemRights.Read, AccessControlType.Allow));
                    dir.SetAccessControl(dirSecurity);
                    break;
                case "Write":           //可写权限
                    dirSecurity.AddAccessRule(new FileSystemAccessRule(username, FileSystemRights.Write, AccessControlType.Allow));
                    dir.SetAccessControl(dirSecurity);
                    break;
                case "Modify":          //修改权限
                    dirSecurity.AddAccessRule(new FileSystemAccessRule(username, FileSystemRights.Modify, AccessControlType.Allow));
                    dir.SetAccessControl(dirSecurity);
                    break;
            }
        }
    }
}
