/*
 * Answers cross-origin preflight requests itself and adds the allow-origin header to the responses
 * of other cross-origin requests, as a message handler in the Web API pipeline. A preflight never
 * reaches the inner handlers or controllers.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace LocalService.Service.WebApi
{
    /// <summary>
    /// 跨域请求处理：网页（其他源）调用本地服务时，预检请求(OPTIONS)直接应答，
    /// 其他请求的响应加上允许跨域的头。
    /// </summary>
    public class CrosHandler : DelegatingHandler
    {
        private const string Origin = "Origin";
        private const string AccessControlRequestMethod = "Access-Control-Request-Method";
        private const string AccessControlRequestHeaders = "Access-Control-Request-Headers";
        private const string AccessControlAllowOrigin = "Access-Control-Allow-Origin";
        private const string AccessControlAllowMethods = "Access-Control-Allow-Methods";
        private const string AccessControlAllowHeaders = "Access-Control-Allow-Headers";

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // A request counts as cross-origin only when it carries an Origin header; other calls
            // pass through untouched.
            bool isCorsRequest = request.Headers.Contains(Origin);
            bool isPreflightRequest = request.Method == HttpMethod.Options;
            if (isCorsRequest && isPreflightRequest)
            {
                HttpResponseMessage response = new HttpResponseMessage(HttpStatusCode.OK);
                // The caller's own origin is echoed back, not a wildcard, so the page that asked
                // is the one allowed.
                response.Headers.Add(AccessControlAllowOrigin, request.Headers.GetValues(Origin).First());
                if (request.Headers.Contains(AccessControlRequestMethod))
                {
                    response.Headers.Add(AccessControlAllowMethods, request.Headers.GetValues(AccessControlRequestMethod).First());
                }
                if (request.Headers.Contains(AccessControlRequestHeaders))
                {
                    // Several header values are joined into one line, e.g. "content-type" and
                    // "x-token" give "content-type, x-token".
                    response.Headers.Add(AccessControlAllowHeaders, string.Join(", ", request.Headers.GetValues(AccessControlRequestHeaders)));
                }
                return response;
            }

            HttpResponseMessage result = await base.SendAsync(request, cancellationToken);
            // An OPTIONS request without Origin reaches this point and goes through the inner
            // handlers like any other request.
            if (isCorsRequest)
            {
                result.Headers.Add(AccessControlAllowOrigin, request.Headers.GetValues(Origin).First());
            }
            return result;
        }
    }
}
