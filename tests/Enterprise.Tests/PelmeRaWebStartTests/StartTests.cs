/*
 * Holds two test classes. MessageHubTests drives the SignalR message hub through the HTTP handler
 * that the mapped route supplies: it negotiates, connects, sends hub calls and polls for the calls
 * pushed to each client, while the online-user list lives in a shared cache. DelLogJobTests
 * schedules DelLogJob with Quartz on a per-second cron trigger, waits for an old day's log to be
 * zipped, and then removes the job and the log folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Routing;
using Microsoft.AspNet.SignalR;
using Newtonsoft.Json.Linq;
using PelmeRa.Web.AutoJobs;
using PelmeRa.Web.Models;
using Quartz;
using Quartz.Impl;
using Xunit;

namespace Enterprise.Tests.PelmeRaWebStartTests
{
    /// <summary>
    /// MessageHub (025) reached as a browser reaches it: through the /signalr route that
    /// Application_Start maps with MapHubs. The online list lives in Redis (127.0.0.1:6379).
    /// </summary>
    public class MessageHubTests
    {
        /// <summary>
        /// A single handler serves every negotiate, connect, send, poll and abort request in a
        /// test.
        /// </summary>
        private readonly IHttpHandler handler;

        public MessageHubTests()
        {
            var routes = new RouteCollection();
            routes.MapHubs(new HubConfiguration { EnableCrossDomain = true });
            // The first route is the one MapHubs added. Its handler is taken once, with no request
            // context.
            handler = ((Route)routes[0]).RouteHandler.GetHttpHandler(null);
            // Each test starts with an empty online list, since xUnit runs this constructor before
            // every test.
            SessionRedis.CacheManager.Set("OnLineUserInfo", new List<OnLineUserInfo>(), TimeSpan.FromMinutes(5));
        }

        private JObject Call(string operation, string query)
        {
            var body = new StringWriter();
            // The response is written into a StringWriter, and its text is parsed as the JSON
            // reply.
            var context = new HttpContext(new HttpRequest("", "http://localhost/signalr/" + operation, query), new HttpResponse(body));
            handler.ProcessRequest(context);
            return JObject.Parse(body.ToString());
        }

        /// <summary>Negotiates and connects a client to messagehub; gives its id and query string.</summary>
        private string Connect(out string query)
        {
            JObject negotiate = Call("negotiate", "");
            // The token is escaped because it is placed in a query string. The connectionData
            // names the messagehub hub.
            query = "transport=longPolling&connectionToken=" + Uri.EscapeDataString((string)negotiate["ConnectionToken"])
                + "&connectionData=" + Uri.EscapeDataString("[{\"name\":\"messagehub\"}]");
            Call("connect", query);
            return (string)negotiate["ConnectionId"];
        }

        private JObject CheckIsLogin(string query, string user)
        {
            string data = "{\"H\":\"messagehub\",\"M\":\"CheckIsLogin\",\"A\":[{\"userName\":\"" + user + "\",\"macaddress\":\"00-11\"}],\"I\":0}";
            return Call("send", query + "&data=" + Uri.EscapeDataString(data));
        }

        private List<string> Poll(string query)
        {
            // Each pushed call is rendered as Method(arg,...) so that whole sequences can be
            // compared.
            return Call("poll", query)["M"].Select(m => m["M"] + "(" + string.Join(",", m["A"].Select(a => (string)a)) + ")").ToList();
        }

        [Fact]
        public void SecondLoginOfOneUserAsksTheFirstAndMakesTheSecondWait()
        {
            string first, second;
            string a = Connect(out first);
            // A null E means the hub call raised no error.
            Assert.Null(CheckIsLogin(first, "boss")["E"]);
            Assert.Equal(new[] { "Login(" + a + ")" }, Poll(first));

            string b = Connect(out second);
            CheckIsLogin(second, "boss");
            // The first client is asked to confirm with both connection ids, while the second is
            // told to wait, with 5 and the first's id.
            Assert.Equal(new[] { "ConfirmOnLine(" + a + "," + b + ")" }, Poll(first));
            Assert.Equal(new[] { "Wait(" + b + ",5," + a + ")" }, Poll(second));
            // The second login is not added, so only the first connection is online.
            Assert.Equal(new[] { a }, SessionRedis.CacheManager.Get<List<OnLineUserInfo>>("OnLineUserInfo").Select(u => u.ConnectionId));
        }

        [Fact]
        public void DisconnectFreesTheUserForTheNextLogin()
        {
            string first, second;
            Connect(out first);
            CheckIsLogin(first, "clerk");
            // The abort request reuses the first connection's query string, which takes that
            // connection down.
            Call("abort", first);

            string b = Connect(out second);
            CheckIsLogin(second, "clerk");
            // With the first connection gone, the same user logs in straight away and gets Login,
            // not Wait.
            Assert.Equal(new[] { "Login(" + b + ")" }, Poll(second));
        }
    }

    /// <summary>DelLogJob (025) fired by a Quartz cron trigger, as Application_Start schedules it.</summary>
    public class DelLogJobTests
    {
        [Fact]
        public void CronTriggerZipsOldDayLogsAndLeavesTodays()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            string errorLogs = Path.Combine(root, "Logs\\Error");
            string backError = Path.Combine(root, "Logs\\BackError");
            string today = DateTime.Now.ToString("yyyyMMdd") + ".log";
            Directory.CreateDirectory(errorLogs);
            File.WriteAllText(Path.Combine(errorLogs, "20200101.log"), "old");
            File.WriteAllText(Path.Combine(errorLogs, today), "today");

            IScheduler scheduler = new StdSchedulerFactory().GetScheduler();
            scheduler.ScheduleJob(JobBuilder.Create<DelLogJob>().WithIdentity("DelLogJobTest", "Tests").Build(),
                TriggerBuilder.Create().WithIdentity("DelLogJobTestTrigger", "Tests").WithCronSchedule("* * * * * ?").Build());
            scheduler.Start();
            try
            {
                // Polls for up to 50 × 200 ms = 10 seconds for the zip to appear.
                for (int i = 0; i < 50 && !File.Exists(backError + "\\20200101.log.zip"); i++)
                {
                    Thread.Sleep(200);
                }
                Assert.True(File.Exists(backError + "\\20200101.log.zip"));
                // Today's log must not be zipped.
                Assert.False(File.Exists(backError + "\\" + today + ".zip"));
            }
            finally
            {
                scheduler.DeleteJob(JobKey.Create("DelLogJobTest", "Tests"));
                // Gives any run still in progress time to finish before its folders are deleted.
                Thread.Sleep(1500);
                // Removes the Logs folders listed so that later runs start from nothing.
                foreach (string dir in new[] { "Logs\\Error", "Logs\\BackError", "Logs\\BackInfo", "Logs\\BackWarn", "Logs\\BackDebug" })
                {
                    if (Directory.Exists(Path.Combine(root, dir)))
                    {
                        Directory.Delete(Path.Combine(root, dir), true);
                    }
                }
            }
        }
    }
}
