/*
 * Authorization filter that lets a request through only when its VersionNumber header equals a
 * fixed version string.
 */
using PelmeRa.Web.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace PelmeRa.Web.Global
{
    public class RequstVersionAuthorizeAttribute : AuthorizeAttribute
    {
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            string VersionNumber = "";
            if (actionContext.Request.Headers.TryGetValues("VersionNumber", out IEnumerable<string> VersionNumbers))
            {
                VersionNumber = VersionNumbers?.FirstOrDefault();
            }
            // A missing header leaves VersionNumber empty, so that request fails this comparison.
            string ver = "V21.39.9.20230228";
            if (ver != VersionNumber)
            {
                // Any response the base handler set is kept, but its status becomes 502 and its
                // body becomes a JSON ObjResult whose Msg carries the expected version.
                HandleUnauthorizedRequest(actionContext);
                actionContext.Response = actionContext.Response ?? new HttpResponseMessage();
                actionContext.Response.StatusCode = HttpStatusCode.BadGateway;
                actionContext.Response.Content = new StringContent(JsonConvert.SerializeObject(new ObjResult
                {
                    Code = "502",
                    Msg = ver
                }), Encoding.UTF8, "application/json");
            }
            else
            {
                // No response is set on a match, so the request goes on to the action.
                base.IsAuthorized(actionContext);
            }
        }
    }
}
