/*
 * Turns any exception thrown by an action into an HTTP 200 reply that carries an ApiResponse,
 * after logging it. Each exception kind gets its own code and a fixed message. ApiException keeps
 * its own message, while sign failures, auth failures and all other exceptions get fixed Chinese
 * texts.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Web.Http.Filters;
using System.IO;
using System.Reflection;

namespace PelmeRa.Web.PosApi.Framework
{
    /// <summary>
    /// 异常信息返回过滤器
    /// </summary>
    public class ExceptionMessageAttribute : ExceptionFilterAttribute
    {
        public override void OnException(HttpActionExecutedContext context)
        {
            if (context.Exception == null)
            {
                return;
            }
            ApiResponseCode code;
            string msg;
            if (context.Exception is ApiException)//操作失败
            {
                code = ApiResponseCode.ExecuteFail;
                msg = context.Exception.Message;
            }
            else if (context.Exception is SignException)
            {
                 code = ApiResponseCode.SignValidFail;
                msg = "签名错误";
            }
            else if (context.Exception is AuthException)
            {
                 code = ApiResponseCode.AuthValidFail;
                msg = "授权验证失败";
            }
            else//服务器异常
            {
                code = ApiResponseCode.Exception;
                msg = "系统异常";
            }

            var controller = context.ActionContext.ControllerContext.
            ControllerDescriptor.ControllerType;
            var action = context.ActionContext.ActionDescriptor.ActionName;
            // Rewinds the request stream to its start before the body is read again as text.
            context.Request.Content.ReadAsStreamAsync().Result.Seek(0, System.IO.SeekOrigin.Begin);
            var bodyStr = context.Request.Content.ReadAsStringAsync().Result;
            // The log entry puts the chosen text in brackets in front of the original exception
            // message.
            LogConfig.LogHelper.SetErrorLogAsync(new Exception("【" + msg + "】" + context.Exception.Message), 0);

            object data = null;
            if (controller.FullName!=null)
            {
                // The controller type is resolved again from its name; if that fails or the action
                // method is not found, data stays null.
                var cType = Type.GetType(controller.FullName);
                if (cType != null)
                {
                    var methodInfo = cType.GetMethod(action);

                    // Actions that return bool get false as data, so a client that expects a bool
                    // receives a value instead of null.
                    if (methodInfo != null && methodInfo.ReturnType.FullName == typeof(bool).FullName)
                    {
                        data = false;
                    }
                }
            }

            context.Response = new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new ObjectContent(typeof(ApiResponse),
                new ApiResponse { Code = code, Data = data, Message = msg }, new JsonMediaTypeFormatter())
            };
        }
    }
}
