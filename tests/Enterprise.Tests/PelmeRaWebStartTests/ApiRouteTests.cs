using System.Net;
using System.Net.Http;
using System.Web.Http;
using PelmeRa.Web;
using Xunit;

namespace Enterprise.Tests.PelmeRaWebStartTests
{
    /// <summary>
    /// The Web API routes as Application_Start registers them (WebApiConfig.Register), served in
    /// memory: the controller is picked by the route's namespace, and a POS API GET is checked
    /// against its sign before the action runs.
    /// </summary>
    public class ApiRouteTests
    {
        private static string Get(HttpClient client, string url, HttpStatusCode expected)
        {
            // As the host hands it on, a GET carries an empty body.
            var request = new HttpRequestMessage(HttpMethod.Get, "http://localhost/" + url) { Content = new ByteArrayContent(new byte[0]) };
            HttpResponseMessage response = client.SendAsync(request).Result;
            Assert.True(expected == response.StatusCode, response.Content.ReadAsStringAsync().Result);
            return response.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void RoutesPickTheControllerByNamespaceAndPosApiGetsAreSignChecked()
        {
            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            using (var client = new HttpClient(new HttpServer(config)))
            {
                Assert.Equal("{\"Code\":10,\"Message\":\"Success\",\"Data\":false}", Get(client, "posapi/Sys/IsSAAS", HttpStatusCode.OK));
                Assert.Contains("\"Code\":11", Get(client, "posapi/Sys/GetDictTableByType?type=1&sign=00", HttpStatusCode.OK));
                Assert.Contains("No controller PelmeRa.Web.Controllers.Operator", Get(client, "api/Operator/GetListData", HttpStatusCode.NotFound));
                Assert.Contains("Authorization has been denied", Get(client, "api/Sys/Operator/GetListData", HttpStatusCode.Unauthorized));
            }
        }
    }
}
