using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Enterprise.Tests.PelmeRaBllTests;
using PelmeRa.Web.PosApi.Controllers;
using Xunit;

namespace Enterprise.Tests.PelmeRaWebExcelPosApiJobsTests
{
    /// <summary>
    /// PosApi's App/UpdateOrderStatus sends the order's new status as XML in the query of a GET to
    /// the micro-service that the kmmicro settings name (here a listener on 127.0.0.1); App's chunk
    /// upload reports a chunk it could not write.
    /// </summary>
    [Collection("EntityGlobal")]
    public class OrderStatusTests
    {
        [Fact]
        public void AnOrderIdWithAnAmpersandReachesTheServiceWholeAndSigned()
        {
            // Port 0 lets the system pick a free port; stopping the probe frees that port for the
            // HttpListener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string port = ((IPEndPoint)probe.LocalEndpoint).Port.ToString();
            probe.Stop();
            FakeSql db = FakeSql.Start();
            db.Answer = cmd =>
            {
                if (!cmd.CommandText.Contains("from SysSetting")) return null;
                // The setting id is the value of the first parameter.
                string id = (string)((IDataParameter)cmd.Parameters[0]).Value;
                return FakeSql.Rows("Id,Name,Value,ModifiableFlag,Description,FuncId", new object[] { id, "", id == "kmmicro_ip" ? "127.0.0.1" : id == "kmmicro_port" ? port : "T0", "", "", "" });
            };
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            string xml = null, sign = null;
            var server = Task.Run(() =>
            {
                // GetContext blocks until a request arrives; only one request is served.
                var ctx = listener.GetContext();
                xml = ctx.Request.QueryString["xml"];
                sign = ctx.Request.QueryString["sign"];
                byte[] data = Encoding.UTF8.GetBytes("<ResultEntity><resultBool>true</resultBool><errorCode>000</errorCode></ResultEntity>");
                ctx.Response.OutputStream.Write(data, 0, data.Length);
                ctx.Response.Close();
            });
            try
            {
                var result = new AppController().UpdateOrderStatus("W1&2", "0");
                // Waits up to 5 seconds, so that xml and sign are set before they are read below.
                server.Wait(5000);
                Assert.Equal("000", result.errorCode);
            }
            finally
            {
                // Closed in finally, so the port is released even when the controller call throws.
                listener.Close();
            }
            // QueryString decodes the values; "W1&2" comes back whole only if the & was encoded,
            // since otherwise the query would split there.
            Assert.Equal("W1&2", XDocument.Parse(xml).Root.Element("SheetNo").Value);
            Assert.Equal(Quanerel.Core.StreamUtil.MD5(xml + "T0"), sign);
        }

        [Fact]
        public void AFileChunkThatCannotBeWrittenIsReportedAsAFailure()
        {
            // OffSet -1 is the only unusual value; UpLoadFileInfo is expected to throw for it
            // rather than return.
            var chunk = new ElleRio.BaseInfo.CustomFileInfo { Name = "upload_test.log", OffSet = -1, SendByte = new byte[] { 1 } };
            Assert.ThrowsAny<System.Exception>(() => new AppController().UpLoadFileInfo(chunk));
        }
    }
}
