/*
 * Wraps log4net behind static methods that look up a logger for a type and write at the Debug,
 * Info, Warn, Error and Fatal levels. Every path goes through GetLogger, which caches one ILog per
 * Type in a concurrent dictionary shared by all threads. The Async methods check the level first
 * and hand the write to a thread-pool task without waiting for it. The overloads that take an
 * exception write on the calling thread. The Set...LogAsync methods build a multi-line text block
 * and take the caller's class from the stack as the log source; all but the Debug one add the URL,
 * HTTP method and body from GetHttpContent.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using log4net;
using System.Reflection;

namespace LogConfig
{
    /// <summary>
    /// 记录工具类
    /// </summary>
    public class LogHelper
    {
        /// <summary>
        /// Loggers keyed by source type, shared by every method and thread; entries are added but
        /// never removed.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, ILog> _loggers = new ConcurrentDictionary<Type, ILog>();

        #region 获取 / 创建 log4Net 记录器
        /// <summary>
        /// 获取日志记录器
        /// </summary>
        private static ILog GetLogger(Type source)
        {
            // Returns the cached logger when present, otherwise asks log4net for one named after
            // the type and stores it. If two threads miss at once, TryAdd keeps the first entry
            // and the other call still returns the logger it created.
            if (_loggers.ContainsKey(source)) return _loggers[source];
            var log = LogManager.GetLogger(source);
            _loggers.TryAdd(source, log);
            return log;
        }
        #endregion

        #region 异步记录日志

        /// <summary>
        /// 异步写入Debug日志
        /// </summary>
        /// <param name="source">源对象类型，可用this.GetType()获取</param>
        /// <param name="message">消息内容</param>
        public static void DebugAsync(Type source, string message)
        {
            var log = GetLogger(source);
            // The level is checked before scheduling, so a disabled level costs no task. The
            // message is captured by the closure and written later on a thread-pool thread. The
            // task isn't kept, so the caller doesn't wait, and entries from separate calls may be
            // written in any order.
            if (log.IsDebugEnabled)
            {
                Task.Factory.StartNew(() =>
                {
                    log.Debug(message);
                });
            }
        }

        /// <summary>
        /// 异步写入Info日志
        /// </summary>
        /// <param name="source">源对象类型，可用this.GetType()获取</param>
        /// <param name="message">消息内容</param>
        public static void InfoAsync(Type source, object message)
        {
            var log = GetLogger(source);
            // Same pattern as DebugAsync at Info level; because the message is an object, log4net
            // renders it when the task runs, so later changes to that object can show up in the
            // entry.
            if (log.IsInfoEnabled)
            {
                Task.Factory.StartNew(() =>
                {
                    log.Info(message);
                });
            }
        }

        /// <summary>
        /// 异步写入Warn日志
        /// </summary>
        /// <param name="source">源对象类型，可用this.GetType()获取</param>
        /// <param name="message">消息内容</param>
        public static void WarnAsync(Type source, object message)
        {
            var log = GetLogger(source);
            if (log.IsWarnEnabled)
            {
                Task.Factory.StartNew(() =>
                {
                    log.Warn(message);
                });
            }
        }


        /// <summary>
        /// 异步写入Error日志
        /// </summary>
        /// <param name="source">源对象类型，可用this.GetType()获取</param>
        /// <param name="message">消息内容</param>
        public static void ErrorAsync(Type source, object message)
        {
            var log = GetLogger(source);
            if (log.IsErrorEnabled)
            {
                Task.Factory.StartNew(() =>
                {
                    log.Error(message);
                });
            }
        }


        /// <summary>
        /// 异步写入Fatal日志
        /// </summary>
        /// <param name="source">源对象类型，可用this.GetType()获取</param>
        /// <param name="message">消息内容</param>
        public static void FatalAsync(Type source, object message)
        {
            var log = GetLogger(source);
            if (log.IsFatalEnabled)
            {
                Task.Factory.StartNew(() =>
                {
                    log.Fatal(message);
                });
            }
        }
        #endregion

        #region 记录写入指定日志文件 支持记录错误
        /// <summary>
        /// 写入Debug日志
        /// </summary>
        /// <param name="source">源对象，如 this</param>
        /// <param name="message">需要记录的消息详情</param>
        /// <param name="exception">异常错误</param>
        public static void Debug(object source, object message, Exception exception)
        {
            // Uses the runtime type of the instance, so an instance of a derived class logs under
            // the derived type; a null source throws NullReferenceException here before anything
            // is written.
            Debug(source.GetType(), message, exception);
        }

        /// <summary>
        /// 写入Debug日志
        /// </summary>
        /// <param name="source">源对象类型，如 typeof()</param>
        /// <param name="message">需要记录的消息详情</param>
        /// <param name="exception">异常错误</param>
        public static void Debug(Type source, object message, Exception exception)
        {
            // No level check here: the call runs synchronously and log4net itself drops it when
            // Debug is disabled.
            var log = GetLogger(source);
            log.Debug(message, exception);
        }
        /// <summary>
        /// 写入Info日志
        /// </summary>
        /// <param name="source">源对象，如 this</param>
        /// <param name="message">需要记录的消息详情</param>
        /// <param name="exception">异常错误</param>
        public static void Info(object source, object message, Exception exception)
        {
            Info(source.GetType(), message, exception);
        }

        /// <summary>
        /// 写入Info日志
        /// </summary>
        /// <param name="source">源对象类型，如 typeof()</param>
        /// <param name="message">需要记录的消息详情</param>
        /// <param name="exception">异常错误</param>
        public static void Info(Type source, object message, Exception exception)
        {
            // Synchronous, same shape as Debug(Type, ...), at Info level.
            var log = GetLogger(source);
            log.Info(message, exception);
        }
        /// <summary>
        /// 写入Warn日志
        /// </summary>
        /// <param name="source">源对象，如 this</param>
        /// <param name="message">需要记录的消息详情</param>
        /// <param name="exception">异常错误</param>
        public static void Warn(object source, object message, Exception exception)
        {
            Warn(source.GetType(), message, exception);
        }

        /// <summary>
        /// 写入Warn日志
        /// </summary>
        /// <param name="source">源对象类型，如 typeof()</param>
        /// <param name="message">需要记录的消息详情</param>
        /// <param name="exception">异常错误</param>
        public static void Warn(Type source, object message, Exception exception)
        {
            // Synchronous, same shape as Debug(Type, ...), at Warn level.
            var log = GetLogger(source);
            log.Warn(message, exception);
        }
        /// <summary>
        /// 写入Error日志
        /// </summary>
        /// <param name="source">源对象，如 this</param>
        /// <param name="message">需要记录的消息详情</param>
        /// <param name="exception">异常错误</param>
        public static void Error(object source, object message, Exception exception)
        {
            Error(source.GetType(), message, exception);
        }

        /// <summary>
        /// 写入Error日志
        /// </summary>
        /// <param name="source">源对象类型，如 typeof()</param>
        /// <param name="message">需要记录的消息详情</param>
        /// <param name="exception">异常错误</param>
        public static void Error(Type source, object message, Exception exception)
        {
            // Synchronous, same shape as Debug(Type, ...), at Error level.
            var log = GetLogger(source);
            log.Error(message, exception);
        }
        /// <summary>
        /// 写入Fatal日志
        /// </summary>
        /// <param name="source">源对象，如 this</param>
        /// <param name="message">需要记录的消息详情</param>
        /// <param name="exception">异常错误</param>
        public static void Fatal(object source, object message, Exception exception)
        {
            Fatal(source.GetType(), message, exception);
        }

        /// <summary>
        /// 写入Fatal日志
        /// </summary>
        /// <param name="source">源对象类型，如 typeof()</param>
        /// <param name="message">需要记录的消息详情</param>
        /// <param name="exception">异常错误</param>
        public static void Fatal(Type source, object message, Exception exception)
        {
            // Synchronous, same shape as Debug(Type, ...), at Fatal level.
            var log = GetLogger(source);
            log.Fatal(message, exception);
        }

        #endregion


        #region 记录写入默认日志文件

        /// <summary>
        /// 将错误写入默认指定日志文件
        /// </summary>
        public static void SetErrorLogAsync(Exception error, double consuming = 0)
        {
            // Request details are read before the text is built; outside a web request they come
            // back as placeholder values instead of an exception.
            Tuple<string, string, string> tp = GetHttpContent();
            string url = tp.Item1;
            string method = tp.Item2;
            string p = tp.Item3;

            var sb = new StringBuilder();
            sb.AppendLine("");
            sb.AppendLine("【请求URL】：" + url);
            sb.AppendLine("【请求方式】：" + method);
            // Request and response times both come from DateTime.Now a moment apart, as 24-hour
            // local timestamps to the second.
            sb.AppendLine("【请求时间】：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            sb.AppendLine("【请求内容】：" + p);
            sb.AppendLine("【响应时间】：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            // The duration is printed as passed in; with the default of 0 the line reads "0".
            sb.AppendLine("【响应耗时】：" + consuming.ToString());
            // With a null error, the label is written with nothing after it.
            sb.AppendLine("【响应内容】：" + error?.ToString());

            sb.AppendLine();

            //调用请求类型和当前类型相同的方法名称
            StackTrace st = new StackTrace();
            // Frame 0 is this method and frame 1 its caller, so the entry goes to the logger of
            // the class that called SetErrorLogAsync; a call from a method of class A uses A's
            // logger. When ReflectedType is null, LogHelper's own type is used.
            var mi = st.GetFrame(1).GetMethod().ReflectedType;
            if (mi == null)
            {
                mi = MethodBase.GetCurrentMethod().DeclaringType;
            }

            // The Error level is checked only inside ErrorAsync, so the text is built even when
            // Error logging is off.
            ErrorAsync(mi, sb.ToString());
        }

        /// <summary>
        /// Same layout as SetErrorLogAsync with the message in place of the exception text, written
        /// at Info level.
        /// </summary>
        public static void SetInfoLogAsync(string msg, double consuming = 0)
        {

            Tuple<string, string, string> tp = GetHttpContent();
            string url = tp.Item1;
            string method = tp.Item2;
            string p = tp.Item3;

            var sb = new StringBuilder();
            sb.AppendLine("");
            sb.AppendLine("【请求URL】：" + url);
            sb.AppendLine("【请求方式】：" + method);
            sb.AppendLine("【请求时间】：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            sb.AppendLine("【请求内容】：" + p);
            sb.AppendLine("【响应时间】：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            sb.AppendLine("【响应耗时】：" + consuming.ToString());
            sb.AppendLine("【消息】：" + msg);


            sb.AppendLine();

            //调用请求类型和当前类型相同的方法名称
            StackTrace st = new StackTrace();
            // The caller lookup works as in SetErrorLogAsync, so the entry is logged under the
            // calling class.
            var mi = st.GetFrame(1).GetMethod().ReflectedType;
            if (mi == null)
            {
                mi = MethodBase.GetCurrentMethod().DeclaringType;
            }


            InfoAsync(mi, sb.ToString());

        }

        /// <summary>
        /// The Debug variant only stamps the time and the message and reads no request data, so it
        /// behaves the same inside or outside a web request.
        /// </summary>
        public static void SetDebugLogAsync(string message)
        {
            var sb = new StringBuilder();
            sb.AppendLine("【时间】：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            sb.AppendLine("【消息】：" + message);
            sb.AppendLine();

            //调用请求类型和当前类型相同的方法名称
            StackTrace st = new StackTrace();
            var mi = st.GetFrame(1).GetMethod().ReflectedType;
            if (mi == null)
            {
                mi = MethodBase.GetCurrentMethod().DeclaringType;
            }


            DebugAsync(mi, sb.ToString());
        }

        /// <summary>
        /// The Warn variant records request details and the message but no response time or
        /// duration.
        /// </summary>
        public static void SetWarnLogAsync(string msg)
        {
            Tuple<string, string, string> tp = GetHttpContent();
            string url = tp.Item1;
            string method = tp.Item2;
            string p = tp.Item3;

            var sb = new StringBuilder();
            sb.AppendLine("");
            sb.AppendLine("【请求URL】：" + url);
            sb.AppendLine("【请求方式】：" + method);
            sb.AppendLine("【请求时间】：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            sb.AppendLine("【请求内容】：" + p);
            sb.AppendLine("【警告消息】：" + msg);


            sb.AppendLine();

            //调用请求类型和当前类型相同的方法名称
            StackTrace st = new StackTrace();
            var mi = st.GetFrame(1).GetMethod().ReflectedType;
            if (mi == null)
            {
                mi = MethodBase.GetCurrentMethod().DeclaringType;
            }

            WarnAsync(mi, sb.ToString());
        }

        /// <summary>
        /// 获取请求信息
        /// </summary>
        /// <returns></returns>
        private static Tuple<string, string, string> GetHttpContent()
        {
            // These initial values are returned for any field that the steps below don't fill.
            string url = string.Empty;
            string method = string.Empty;
            string p = string.Empty;

            try
            {
                // HttpContext.Current is null on threads not tied to a request, such as background
                // tasks; a fixed placeholder tuple is returned then.
                if (HttpContext.Current == null)
                {
                    return new Tuple<string, string, string>("非请求执行", "无", "无");
                }

                url = HttpContext.Current.Request.Url.ToString();
                method = HttpContext.Current.Request.HttpMethod;

                // The body is read only when a Content-Type header exists and doesn't contain
                // "octet-stream", which keeps binary uploads out of the log; with no Content-Type
                // the body field keeps its initial value.
                if (HttpContext.Current.Request.Headers != null && (HttpContext.Current.Request.Headers["Content-Type"] != null && !HttpContext.Current.Request.Headers["Content-Type"].Contains("octet-stream")))
                {
                    var stream = HttpContext.Current.Request.InputStream;
                    // The body is decoded as UTF-8 unless a byte-order mark says otherwise,
                    // because detection is turned on in the reader below, which uses a 1024
                    // buffer.
                    var encoding = Encoding.UTF8;
                    // Rewinding first makes the read start at the beginning even when earlier code
                    // has already consumed the body.
                    stream.Position = 0;
                    // The reader leaves the request's input stream open and the stream is rewound
                    // afterwards, so the body can still be read later in the request.
                    using (StreamReader reader = new StreamReader(stream, encoding, true, 1024, true))
                    {
                        p = reader.ReadToEnd();
                    }
                    stream.Position = 0;
                }

            }
            catch (Exception)
            {
                // Any failure while reading the request, such as a non-seekable stream throwing on
                // the Position assignment, yields the same placeholders as the no-request case and
                // discards a URL already read.
                url = "非请求执行";
                method = "无";
                p = "无";
            }

            return new Tuple<string, string, string>(url, method, p);
        }
        #endregion
    }
}
