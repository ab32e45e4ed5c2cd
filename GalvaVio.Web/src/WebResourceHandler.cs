/*
 * Serves CSS and JavaScript embedded in this assembly. The first part of the query string, without
 * its leading '?', names a manifest resource under the Quanerel.Web.Res prefix. That resource is
 * written out as UTF-8 text, with a content type chosen from the file extension. A missing
 * resource gives an empty response.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Text;
using System.Web.Security;
using ZalvoRa.Core;
using System.Web.SessionState;
using System.Reflection;

namespace GalvaVio.Web
{
    /// <summary>
    /// WebForms控件里有关自动注册javascript/样式资源的地方，均使用本Handler
    /// 将本Handler注册到Web.Config即可
    /// </summary>
    /// <remarks>
    /// 使用Handler来解决问题，是因为对于注册脚本来说
    /// ASPX页面已经输出，无法使用脚本到该位置
    /// </remarks>
    public class WebResourceHandler : IHttpHandler, IRequiresSessionState
    {
        public bool IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            //?Quanerel.Web.Res.quanerelLib.js
            string resFile = Common.GetFirstWord(context.Request.Url.Query, '/');
            // Drops the '?' that Url.Query starts with.
            resFile = resFile.Substring(1);
            if (resFile.EndsWith(".css"))
            {
                context.Response.ContentType = "text/css";
            }
            else if (resFile.EndsWith(".js"))
            {
                context.Response.ContentType = "application/x-javascript";
            }

            // Resource names are case-sensitive and must match the full embedded name.
            var resStream = this.GetType().Assembly.GetManifestResourceStream(
                "Quanerel.Web.Res." + resFile
            );
            if (resStream != null)
            {
                string strText = new System.IO.StreamReader(
                    resStream,
                    Encoding.UTF8
                ).ReadToEnd();
                context.Response.Write(strText);
            }
            // Response.End stops further processing of the request, including when no resource
            // matched.
            context.Response.End();
        }
    }
}
