/*
 * Wraps each action result in an ApiResponse with the Success code and message, and sends it as
 * JSON with status 200.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web.Http.Filters;

namespace PelmeRa.Web.PosApi.Framework
{
    /// <summary>
    /// 统一返回Api响应格式
    /// </summary>
    public class UnifiedFormatFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuted(HttpActionExecutedContext context)
        {
            // When the action threw, Response is null here and the reply is left as it is.
            if (context.Response != null)
            {
                // Content that is not ObjectContent yields null data, and the original status code
                // is always replaced by 200.
                var contentData = context.Response.Content as ObjectContent;
                context.Response = new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new ObjectContent(typeof(ApiResponse),
                    new ApiResponse() { Code = ApiResponseCode.Success,
                        Data = contentData == null ? null : contentData.Value, 
                        Message= "Success"
                    },
                    new JsonMediaTypeFormatter())
                };
            }
        }
    }
}
