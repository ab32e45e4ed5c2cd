using System.IO;
using System.Text;
using System.Web;
using PelmeRa.Web.Global;
using Xunit;

namespace Enterprise.Tests.PelmeRaWebStartTests
{
    /// <summary>ExtSessions.PostInput (025) reading a request body as the API controllers do.</summary>
    public class ExtSessionsTests
    {
        private class BodyRequest : HttpRequestBase
        {
            private readonly Stream body;
            public BodyRequest(string text) { body = new MemoryStream(Encoding.UTF8.GetBytes(text)); }
            public override Stream InputStream { get { return body; } }
        }

        [Fact]
        public void ABodyOverOneKilobyteOfChineseTextIsReadWhole()
        {
            // 9 + 400 x 3 bytes: the first 1024-byte read ends inside a character.
            string json = "{\"Name\":\"" + new string('货', 400) + "\"}";
            Assert.Equal(json, ExtSessions.PostInput(new BodyRequest(json)));
        }
    }
}
