/*
 * Web API action filter that, before each action it applies to, extends the lifetime of the
 * request's Redis session.
 */
namespace PelmeRa.Web
{
    using Quanerel.Core;
    using ElleRio;
    using PelmeRa.Model;
    using System.Collections.Concurrent;
    using System.Web;
    using System.Web.Http.Results;

    using System.Web.Http.Filters;
    using System.Net.Http;

    public class SessionFilterAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// 验证通过执行，做限时操作，验证时间，延长期限
        /// </summary>
        /// <param name="filterContext"></param>
        public override void OnActionExecuting(System.Web.Http.Controllers.HttpActionContext filterContext)
        {
            // The session is located from the Web API request message, not from HttpContext.
            SessionRedis.Session ss = new SessionRedis.Session(filterContext.Request);
            ss.Postpone();//延长期限
        }
    }
}
