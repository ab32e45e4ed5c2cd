/*
 * One process-wide address string, and the last request to write it wins.
 */
namespace PelmeRa.Web
{
    /// <summary>
    /// 本站ServerStatus接口的地址：每个请求开始时由Application_BeginRequest记下，
    /// Application_End调用它使站点重新启动。
    /// </summary>
    public static class GlobalUrl
    {
        public static string url;
    }
}
