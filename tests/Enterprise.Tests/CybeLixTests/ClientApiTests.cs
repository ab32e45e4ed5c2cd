/*
 * Checks ClientApi's HTTP calls end to end. Each test points ClientGlobal.BaseAddress at a local
 * HttpListener that serves exactly one request, records its method, path, content type, decoded
 * query and body, and answers with a canned JSON envelope of Code, Message and Data. ServerSign
 * rebuilds the sign from the recorded query the way PosApi checks it, so a matching sign shows the
 * server would accept the request. A Code 10 answer is unwrapped into Data; a Code 11 answer
 * surfaces as an Exception carrying Message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using CybeLix;
using CybeLix.Client;
using ElleRio.Api;
using ElleRio.BaseInfo;
using ElleRio.Sheet;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Enterprise.Tests.CybeLixTests
{
    /// <summary>
    /// ClientApi against a one-request HttpListener on 127.0.0.1 standing in for the web app's PosApi.
    /// </summary>
    public class ClientApiTests
    {
        private class Captured
        {
            public string Method, Path, ContentType, Body;
            public Dictionary<string, string> Query = new Dictionary<string, string>();
        }

        // Serves one request with the given JSON answer and records what the client sent.
        private static T Call<T>(string answer, Func<ClientApi, T> call, out Captured seen)
        {
            // Binding port 0 lets the OS pick a free port, which is then released for
            // HttpListener, since its prefix needs a concrete port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            var got = new Captured();
            var server = Task.Run(() =>
            {
                var ctx = listener.GetContext();
                got.Method = ctx.Request.HttpMethod;
                got.Path = ctx.Request.Url.AbsolutePath;
                got.ContentType = ctx.Request.ContentType;
                // Pairs without '=' are dropped, a repeated name keeps its last value, and values
                // are unescaped, so the tests compare the text the client started from.
                foreach (var pair in ctx.Request.Url.Query.TrimStart('?').Split('&').Where(p => p.Contains("=")))
                {
                    int pos = pair.IndexOf('=');
                    got.Query[pair.Substring(0, pos)] = Uri.UnescapeDataString(pair.Substring(pos + 1));
                }
                // The whole body is read before the answer is written.
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    got.Body = reader.ReadToEnd();
                byte[] data = Encoding.UTF8.GetBytes(answer);
                ctx.Response.ContentType = "application/json";
                ctx.Response.OutputStream.Write(data, 0, data.Length);
                ctx.Response.Close();
            });
            try
            {
                ClientGlobal.BaseAddress = "http://127.0.0.1:" + port;
                T result = call(new ClientApi());
                // Waits up to five seconds for the server task so that got is filled; a timeout
                // returns false rather than throwing.
                server.Wait(5000);
                seen = got;
                return result;
            }
            finally
            {
                // Closing the listener also ends a GetContext that is still waiting if no request
                // came.
                listener.Close();
            }
        }

        // The sign as PosApi's SignCheckFilterAttribute rebuilds it from the query it receives.
        private static string ServerSign(Dictionary<string, string> query)
        {
            var pairs = query.Where(p => p.Key.ToLower() != "sign")
                .Select(p => new KeyValuePair<string, string>(p.Key.ToLower(), p.Value))
                .OrderBy(p => p.Key, StringComparer.Ordinal)
                .Select(p => p.Key + "=" + p.Value);
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(string.Join("&", pairs)));
            // Each hash byte becomes uppercase hex without padding, so byte 0x0A gives "A", not
            // "0A".
            return string.Concat(hash.Select(b => b.ToString("X")));
        }

        [Fact]
        public void GetIsSignedAsTheServerChecksAndAnswerIsRead()
        {
            Captured seen;
            var list = Call("{\"Code\":10,\"Message\":\"Success\",\"Data\":{\"List\":[{\"BranchId\":\"B1\",\"Name\":\"Main\"}],\"MaxFlowId\":9}}",
                api => api.GetBranchEntityList(5, "k", "B1"), out seen);

            Assert.Equal("GET", seen.Method);
            Assert.Equal("/posapi/Branch/GetBranchEntityList", seen.Path);
            Assert.Equal("5", seen.Query["flowId"]);
            Assert.Equal("B1", seen.Query["branchId"]);
            // The sign must equal the one the server rebuilds from the query it received.
            Assert.Equal(ServerSign(seen.Query), seen.Query["sign"]);
            Assert.Equal(9, list.MaxFlowId);
            Assert.Equal("Main", list.List.Single().Name);
        }

        [Fact]
        public void PostSendsTheRequestAsJsonBody()
        {
            Captured seen;
            var request = new SaveAndApprovePriceAdjustRequest
            {
                PriceAdjust = new PriceAdjust { Id = "PA01", BranchId = "B1" },
                ItemBranchEntityList = new List<ItemBranchEntity> { new ItemBranchEntity { ItemId = "I7", BranchId = "B1" } }
            };
            bool ok = Call("{\"Code\":10,\"Message\":\"Success\",\"Data\":true}", api => api.SaveAndApprovePriceAdjust(request), out seen);

            Assert.True(ok);
            Assert.Equal("POST", seen.Method);
            Assert.Equal("/posapi/Sheet/SaveAndApprovePriceAdjust", seen.Path);
            Assert.StartsWith("application/json", seen.ContentType);
            var body = JObject.Parse(seen.Body);
            Assert.Equal("PA01", (string)body["PriceAdjust"]["Id"]);
            Assert.Equal("I7", (string)body["ItemBranchEntityList"][0]["ItemId"]);
        }

        [Fact]
        public void AnswerOtherThanSuccessThrowsTheServerMessage()
        {
            Captured seen;
            var err = Assert.Throws<Exception>(() =>
                Call("{\"Code\":11,\"Message\":\"签名错误\",\"Data\":null}", api => api.SearchPos("B1", "10.0.0.5"), out seen));
            Assert.Equal("签名错误", err.Message);
        }

        [Fact]
        public void FractionalQuantityIsSentWithAPointUnderACommaCulture()
        {
            Captured seen;
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE writes 1.5 as "1,5"; the assertion below needs the query to carry "1.5"
            // whatever the culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.True(Call("{\"Code\":10,\"Message\":\"Success\",\"Data\":true}", api => api.GetNoStockFlag("B1", "I7", 1.5), out seen));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.Equal("1.5", seen.Query["actualQty"]);
            Assert.Equal(ServerSign(seen.Query), seen.Query["sign"]);
        }

        [Fact]
        public void FilterTextReachesTheServerWholeAndSigned()
        {
            Captured seen;
            var table = Call("{\"Code\":10,\"Message\":\"Success\",\"Data\":[{\"ItemId\":\"I1\"}]}",
                api => api.GetGiftByIntegralExchange("V1", "B1", "C1", 100, "Name like '%M&M%'", "", ""), out seen);

            // The filter holds &, %, ' and spaces and must arrive whole; the matching sign shows
            // the client signed the unescaped value.
            Assert.Equal("Name like '%M&M%'", seen.Query["strWhere"]);
            Assert.Equal(ServerSign(seen.Query), seen.Query["sign"]);
            Assert.Equal("I1", table.Rows[0]["ItemId"]);
        }

        [Fact]
        public void PasswordReachesTheServerWholeAndSigned()
        {
            Captured seen;
            Call("{\"Code\":10,\"Message\":\"Success\",\"Data\":\"1\"}", api => api.SelectOperId("1001", "a&b#1"), out seen);

            // The & and # in the password would otherwise split the query or start a fragment.
            Assert.Equal("a&b#1", seen.Query["Password"]);
            Assert.Equal(ServerSign(seen.Query), seen.Query["sign"]);
        }

        [Theory]
        [InlineData("b=2&A=1")]
        [InlineData("a=1&noValue&b=2")]
        [InlineData("a=1&A=9&b=2")]
        public void SignIgnoresOrderAndCaseOfNamesLikeTheServer(string sent)
        {
            // Each case must sign like a=1&b=2. The order and case of names are ignored, a part
            // without '=' is skipped, and when a=1 and A=9 both appear, a=1 is the value kept.
            Assert.Equal(ServerSign(new Dictionary<string, string> { { "a", "1" }, { "b", "2" } }), SignHelper.Sign(sent));
        }
    }
}
