/*
 * Logs each Web API request and its response as one text entry. SendAsync skips paths that match
 * any UrlFilterTool.FilterUrl entry. Otherwise it records URL, method, time and body (or the query
 * string when there is no body), lets the pipeline run, then appends response time, elapsed
 * milliseconds and usually the response body in a continuation. Responses carrying an HttpError
 * are logged at error level, all others at info.
 */
using ZalvoRa.Core;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace PelmeRa.Web.Global
{
    /// <summary>
    /// 负责拦截api响应，打印日志
    /// </summary>
    public class MessageHandler : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (IsFilterUrl(request.RequestUri.LocalPath))
            {
                return base.SendAsync(request, cancellationToken);
            }

            // Reading the content blocks until the whole body is available as a string.
            var content = request.Content != null ? GetContentString(request.Content) : request.RequestUri.Query;
            StringBuilder sb = SetLog(request, content);
            // Taken after the request entry is built, so the elapsed time covers only the
            // downstream pipeline.
            DateTime resTime = DateTime.Now;
            return base.SendAsync(request, cancellationToken)
                .ContinueWith(task =>
                {
                    sb.AppendLine("【响应时间】：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff"));
                    sb.AppendLine("【响应耗时】：" + (DateTime.Now - resTime).TotalMilliseconds.ToString());
                    // Result rethrows if the downstream pipeline faulted, so such a request is not
                    // logged here.
                    HttpResponseMessage response = task.Result;
                    HttpError error;
                    if (response.TryGetContentValue(out error))
                    {
                        sb.AppendLine("【响应内容】：" + GetContentString(response.Content));
                        LogConfig.LogHelper.ErrorAsync(GetType(), sb);
                    }
                    else
                    {
                        // Report-data bodies are left out of info entries, while error entries
                        // always include the response body.
                        if (!request.RequestUri.LocalPath.Contains("api/Report/GetSysReportData/"))
                        {
                            sb.AppendLine("【响应内容】：" + GetContentString(response.Content));
                        }
                        LogConfig.LogHelper.InfoAsync(GetType(), sb);
                    }
                    return response;
                });
        }

        /// <summary>
        /// 获取 http 内容
        /// </summary>
        private string GetContentString(HttpContent content)
        {
            if (content == null)
            {
                return string.Empty;
            }
            if (content.Headers?.ContentType != null)
            {
                // Binary and Excel bodies log as empty rather than being read as text.
                if (content.Headers.ContentType.MediaType.Contains("octet-stream") || content.Headers.ContentType.MediaType.Contains("application/vnd.ms-excel"))
                {
                    return string.Empty;
                }
            }

            return content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// 设置日志
        /// </summary>
        private StringBuilder SetLog(HttpRequestMessage request, string content)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("");
            sb.AppendLine("【请求URL】：" + request.RequestUri?.ToString());
            sb.AppendLine("【请求方式】：" + request.Method.Method);
            sb.AppendLine("【请求时间】：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff"));
            sb.AppendLine("【请求内容】：" + content);
            return sb;
        }

        private bool IsFilterUrl(string url)
        {
            // This is a substring match, so a filter entry found anywhere in the path excludes
            // that request.
            return UrlFilterTool.FilterUrl.Where(s => url.Contains(s)).Count() > 0;
        }
    }
}
