using System.Web.Http;
using PelmeRa.Web.PosApi.Framework;

namespace PelmeRa.Web.PosApi
{
    /// <summary>
    /// POS接口（posapi/{controller}/{action}）的基类：GET参数验签，结果统一包装为ApiResponse，
    /// 异常转为带错误码的ApiResponse。
    /// </summary>
    [SignCheckFilter]
    [UnifiedFormatFilter]
    [ExceptionMessage]
    public abstract class BaseApiController : ApiController
    {
    }
}
