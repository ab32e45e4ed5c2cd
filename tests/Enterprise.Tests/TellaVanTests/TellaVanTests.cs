/*
 * Checks three things in TellaVan. Request signing must give fixed hashes. The HTTP post helper is
 * checked against a local HttpListener that answers a single request. The licence helpers must
 * decode nothing and refuse to make keys, and their enum defaults must not mean a formal,
 * unlimited or free licence.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using TellaVan;
using TellaVan.HttpCleint;
using TellaVan.Model;
using Xunit;

namespace Enterprise.Tests.TellaVanTests
{
    public class TellaVanTests
    {
        [Theory]
        [InlineData("1001", "4ff50bd50510abd02df58dfec05273fa")]
        // 60 digits make the Base64 text longer than 128, so it is cut before salting
        [InlineData("999999999999999999999999999999999999999999999999999999999999", "7812d6ce9a46473259de2d60f30dfe63")]
        public void GetSignHashesTheSortedFields(string custId, string expected)
        {
            // Only custId differs between the cases, so each expected hash depends on that field
            // alone.
            var req = new Evtatix.Model.BaseRequest { custId = custId, ipAddr = "127.0.0.1", timestamp = "1700000000", erpVersion = "V21.39.9.20230228" };
            Assert.Equal(expected, GlobalUtil.GetSign(req));
        }

        [Fact]
        public void PostSendsJsonAndReadsTheRefusal()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // Starting a TcpListener on port 0 lets the system pick a free port. It is stopped at
            // once so HttpListener can bind the same port.
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            try
            {
                string body = null;
                // The server task handles exactly one request. It keeps the raw UTF-8 body and
                // answers with code 1 and msg refused.
                Task server = Task.Run(() =>
                {
                    HttpListenerContext ctx = listener.GetContext();
                    body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    byte[] answer = Encoding.UTF8.GetBytes("{\"code\":1,\"msg\":\"refused\",\"data\":null}");
                    ctx.Response.ContentType = "application/json";
                    ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                    ctx.Response.Close();
                });
                // Post is expected to send the anonymous object as the compact JSON
                // {"custId":"1001"} and parse the reply into HttpResult<string>.
                var result = HttpClientUtil.Post<HttpResult<string>>("http://127.0.0.1:" + port + "/auth/getCustSN", new { custId = "1001" }, 5);
                // Waiting for the server task ensures body has been written before it is checked.
                server.Wait(5000);
                Assert.Equal("{\"custId\":\"1001\"}", body);
                Assert.Equal(1, result.code);
                Assert.Equal("refused", result.msg);
            }
            finally
            {
                // Closing in finally releases the listener even when an assert fails.
                listener.Close();
            }
        }

        [Fact]
        public void LicenceModelDecodesNothingAndMakesNoKey()
        {
            // Decryption gives an empty string, and key generation and JSON streaming throw
            // NotSupportedException.
            Assert.Equal("", DecryUtil.DecryString("A1B2C3", "k1", 3));
            Assert.Throws<NotSupportedException>(() => EncryKeyUtil.GenRandomEncryKey());
            Assert.Throws<NotSupportedException>(() => GlobalUtil.ObjToJsonStream(new { a = 1 }));
            // an unread status or auth type must not count as formal, unlimited or free
            Assert.NotEqual(CustStatus.Formal, default(CustStatus));
            Assert.NotEqual(AuthType.None, default(AuthType));
            Assert.NotEqual(AuthType.Free, default(AuthType));
        }
    }
}
