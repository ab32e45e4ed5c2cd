/*
 * Web API exception filter that only defers to the base ExceptionFilterAttribute behaviour.
 */
using System.Net.Http;
using System.Web.Http.Filters;

namespace PelmeRa.Web.Global
{
    public class ApiExceptionAttribute : ExceptionFilterAttribute
    {
        public override void OnException(HttpActionExecutedContext context)
        {
            base.OnException(context);
        }
    }
}
