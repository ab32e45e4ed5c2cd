/*
 * Extension methods for Web API code. Two wrap a request in a Session object, and one reads the
 * raw request body from the hosting HttpContext and parses it as JSON into a dynamic value.
 */
using Newtonsoft.Json;
using SessionRedis;
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.Global
{
    /// <summary>
    /// 详细接口请求会话操作
    /// </summary>
    public static class ExtSessions
    {
        /// <summary>
        /// 拓展消息头 session
        /// </summary>
        public static Session SessionExt(this HttpRequestMessage context)
        {
            return new Session(context);
        }

        /// <summary>
        /// 拓展控制器 session
        /// </summary>
        public static Session SessionExt(this ApiController controller)
        {
            return new Session(controller.Request);
        }

        /// <summary>
        /// 获取身体参数
        /// </summary>
        public static dynamic Request(this ApiController controller)
        {
            // Reaches the ASP.NET request through the MS_HttpContext property, so this works only
            // under ASP.NET hosting. Newtonsoft returns a JObject or JArray for object and array
            // bodies.
            return JsonConvert.DeserializeObject<object>(PostInput(((HttpContextBase)controller.Request.Properties["MS_HttpContext"]).Request));
        }

        /// <summary>
        /// 获取请求值
        /// </summary>
        public static string PostInput(HttpRequestBase request)
        {
            try
            {
                Stream s = request.InputStream;
                // Rewinds first so a body already consumed by model binding can be read again;
                // this needs a seekable input stream.
                s.Position = 0;
                int count = 0;
                byte[] buffer = new byte[1024];
                // The Decoder carries a UTF-8 character that is split across two 1024-byte chunks
                // over into the next call. chars is sized for the most characters 1024 bytes can
                // yield.
                Decoder decoder = Encoding.UTF8.GetDecoder();
                char[] chars = new char[Encoding.UTF8.GetMaxCharCount(1024)];
                StringBuilder builder = new StringBuilder();
                while ((count = s.Read(buffer, 0, 1024)) > 0)
                {
                    builder.Append(chars, 0, decoder.GetChars(buffer, 0, count, chars, 0));
                }
                // A final zero-length call with flush set emits anything the decoder still holds.
                builder.Append(chars, 0, decoder.GetChars(buffer, 0, 0, chars, 0, true));

                return builder.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
