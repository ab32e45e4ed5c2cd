/*
 * Builds a ticket the way the login returns it, stores its session through SessionRedis, and
 * passes the ticket and two altered copies through RequestAuthorizeAttribute. Authorize hands back
 * whatever response the attribute left on the action context. Null means the request went through;
 * otherwise the response holds the refusal. The session is quit in finally, so a failed assert
 * does not leave it behind.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using PelmeRa.Web;
using Quanerel.Core;
using Xunit;

namespace Enterprise.Tests.PelmeRaWebSystemAndMasterDataTests
{
    /// <summary>
    /// The ticket that LoginController.Login hands back (user, encrypted password, session and
    /// expiry, encrypted under the ticket's key) through RequestAuthorizeAttribute, with its
    /// session in Redis: let through; a plain or changed ticket gets 401.
    /// </summary>
    public class TicketTests
    {
        /// <summary>
        /// A bare controller context with its own HttpConfiguration is enough for OnAuthorization.
        /// The ticket goes in raw as the Authorization header, and TryAddWithoutValidation keeps a
        /// value without a scheme from being rejected.
        /// </summary>
        private static HttpResponseMessage Authorize(string ticket)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/api/Sys/Department/GetListData");
            request.SetConfiguration(new HttpConfiguration());
            request.Headers.TryAddWithoutValidation("Authorization", ticket);
            var context = new HttpActionContext(new HttpControllerContext { Request = request }, new ReflectedHttpActionDescriptor());
            new RequestAuthorizeAttribute().OnAuthorization(context);
            return context.Response;
        }

        [Fact]
        public void TheLoginsTicketIsLetThroughAPlainOrChangedOneIsRefused()
        {
            var session = new SessionRedis.Session("ticket-test");
            session.Set("User", new { ID = "1001" });
            // The token fields are joined by &: user id, the password encrypted under the same
            // key, the session name, and an expiry far in the future. The ticket is the whole
            // token encrypted again.
            string token = "1001&" + StreamUtil.Encrypt("pw", "CHANGEME") + "&ticket-test&2099-01-01 00:00:00";
            string ticket = StreamUtil.Encrypt(token, "CHANGEME");
            // Changes the character twelve from the end to A, or to B if it already is A, so the
            // altered ticket differs in exactly one place.
            string changed = ticket.Substring(0, ticket.Length - 12) + (ticket[ticket.Length - 12] == 'A' ? 'B' : 'A') + ticket.Substring(ticket.Length - 11);
            try
            {
                Assert.Null(Authorize(ticket));
                // The unencrypted token itself must not pass as a ticket.
                Assert.Equal(HttpStatusCode.Unauthorized, Authorize(token).StatusCode);
                Assert.Equal(HttpStatusCode.Unauthorized, Authorize(changed).StatusCode);
            }
            finally
            {
                session.Quit();
            }
        }
    }
}
