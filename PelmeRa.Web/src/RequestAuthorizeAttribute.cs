/*
 * Web API authorization filter that accepts a request when its Authorization header holds a
 * decryptable, unexpired ticket and its VersionNumber header is absent, empty or equal to a fixed
 * version string. A valid ticket with any other version gets a 502 JSON reply naming the expected
 * version. A bad ticket, or a missing header on an action not marked AllowAnonymous, goes to the
 * standard unauthorized handling. A request is accepted by leaving actionContext.Response unset.
 */
namespace PelmeRa.Web
{
    using PelmeRa.Bll;
    using PelmeRa.Model;
    using PelmeRa.Web.Models;
    using LogConfig;
    using Quanerel.Core;
    using Quanerel.Web;
    using GalvaVio.Web;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Text;
    using System.Web.Http;
    using System.Data.SqlClient;
    using System.Web.Http.Controllers;

    public class RequestAuthorizeAttribute : AuthorizeAttribute
    {
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            string authValue = null;
            IEnumerable<string> authHeaderVals;
            if (actionContext.Request.Headers.TryGetValues("Authorization", out authHeaderVals))
            {
                // Only the first Authorization value is used, and it is passed on whole as the
                // ticket, with no scheme prefix removed.
                authValue = authHeaderVals.FirstOrDefault();
            }
            if (!string.IsNullOrEmpty(authValue))
            {
                string encryptTicket = authValue;
                if (ValidateTicket(encryptTicket))
                {
                    string algValue = "";

                    if (actionContext.Request.Headers.TryGetValues("VersionNumber", out authHeaderVals))
                    {
                        algValue = authHeaderVals.FirstOrDefault();
                    }
                    string versionNumber = "V21.39.9.20230228";
                    if (versionNumber != algValue)
                    {
                        // A missing VersionNumber header leaves algValue empty, so clients that
                        // send no version are treated like matching ones.
                        if (algValue == "")
                        {
                            // The bool returned by IsAuthorized is discarded; the request proceeds
                            // because no response is set.
                            base.IsAuthorized(actionContext);
                            return;
                        }
                        else
                        {
                            // The base handler sets a 401 response, whose status and body are then
                            // replaced with 502 and a JSON ObjResult carrying the expected
                            // version. The null check covers the case where no response was set.
                            HandleUnauthorizedRequest(actionContext);
                            actionContext.Response = actionContext.Response == null ? new System.Net.Http.HttpResponseMessage() : actionContext.Response;
                            actionContext.Response.StatusCode = System.Net.HttpStatusCode.BadGateway;
                            actionContext.Response.Content = new StringContent(JsonConvert.SerializeObject(new ObjResult() { Code = "502", Msg = versionNumber }), Encoding.UTF8, "application/json");
                            return;
                        }
                    }
                    else
                    {
                        base.IsAuthorized(actionContext);//进入方法
                        return;//如果版本号相同，则验证通过
                    }
                }
                HandleUnauthorizedRequest(actionContext);
                return;
            }
            else
            {

                //判断方法是否有　AllowAnonymous　特性
                if (actionContext.ActionDescriptor.GetCustomAttributes<AllowAnonymousAttribute>().OfType<AllowAnonymousAttribute>().Any(a => a != null))
                {
                    base.OnAuthorization(actionContext);
                    return;
                }
                HandleUnauthorizedRequest(actionContext);
                return;
            }
        }

        /// <summary>
        /// The decrypted ticket has four '&amp;'-separated fields: user name, user ID, session ID
        /// and expiry, as in "u1&amp;42&amp;s9&amp;&lt;expiry&gt;". A decryption failure, fewer
        /// than four fields, or an expiry that DateTime.Parse rejects under the current culture all
        /// land in the outer catch and return false.
        /// </summary>
        private bool ValidateTicket(string encryptTicket)
        {
            try
            {
                //解密Ticket

                string strTicket = StreamUtil.Decrypt(encryptTicket, "CHANGEME");
                string[] splitValues = strTicket.Split('&');
                string userName = splitValues[0]; //用户登陆帐户
                string userID = splitValues[1];  //用户登陆ID
                string SessionId = splitValues[2];
                //检查是否过期
                if (DateTime.Parse(splitValues[3]) > DateTime.Now)
                {
                    try
                    {
                        SessionRedis.Session ss = new SessionRedis.Session(SessionId);

                        bool flag = ss.IsExist();
                        // A live ticket whose Redis session has disappeared gets that session
                        // rebuilt for its user name; if the rebuild throws, the ticket is
                        // rejected.
                        if (!flag)
                        {
                            Share.UpdateSession(userName, ss);//更新SESSION
                        }
                    }
                    catch (Exception e1)
                    {
                        return false;
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
