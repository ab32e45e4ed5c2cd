/*
 * Makes blocking HTTP calls with HttpWebRequest and decodes the UTF-8 reply, from JSON into T in
 * the generic overloads. Each public method builds its request with Create; Send then writes any
 * body and reads the whole response. Error statuses and timeouts surface as a WebException from
 * GetResponse, since nothing here catches them.
 */
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace Km_CalculateWeightScale.ObnoRio
{
    /// <summary>
    /// 识别服务的HTTP调用；timeout以秒计，withVersion时带上版本号头(VersionNumber)
    /// </summary>
    public static class HttpClientUtil
    {
        /// <summary>
        /// Returns the raw reply text and never sends the version header.
        /// </summary>
        public static string Get(string url, int timeout)
        {
            return Send(Create(url, "GET", false, timeout), null, null);
        }

        public static T Get<T>(string url, bool withVersion, int timeout)
        {
            return JsonConvert.DeserializeObject<T>(Send(Create(url, "GET", withVersion, timeout), null, null));
        }

        public static T Post<T>(string url, object parm, bool withVersion, int timeout)
        {
            // parm is serialised by Json.NET and sent as UTF-8 JSON.
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(parm));
            return JsonConvert.DeserializeObject<T>(Send(Create(url, "POST", withVersion, timeout), "application/json", body));
        }

        /// <summary>
        /// 上传图片文件(multipart/form-data，字段名file)
        /// </summary>
        public static T Post<T>(string url, string filePath, int timeout)
        {
            // The boundary comes from the current tick count in hex, so it differs between calls
            // and is unlikely to appear in the image bytes.
            string boundary = "----km" + System.DateTime.Now.Ticks.ToString("x");
            MemoryStream ms = new MemoryStream();
            // The part always declares image/jpeg, whatever the file's real type.
            byte[] head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + Path.GetFileName(filePath) + "\"\r\nContent-Type: image/jpeg\r\n\r\n");
            byte[] file = File.ReadAllBytes(filePath);
            byte[] tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            ms.Write(head, 0, head.Length);
            ms.Write(file, 0, file.Length);
            ms.Write(tail, 0, tail.Length);
            // File uploads always carry the version header.
            return JsonConvert.DeserializeObject<T>(Send(Create(url, "POST", true, timeout), "multipart/form-data; boundary=" + boundary, ms.ToArray()));
        }

        private static HttpWebRequest Create(string url, string method, bool withVersion, int timeout)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            // timeout is in seconds, so 5 becomes 5000 ms; it covers both GetRequestStream and
            // GetResponse.
            request.Timeout = timeout * 1000;
            if (withVersion)
            {
                request.Headers["version"] = ObnoRioSetting.VersionNumber;
            }
            return request;
        }

        private static string Send(HttpWebRequest request, string contentType, byte[] body)
        {
            if (body != null)
            {
                request.ContentType = contentType;
                // ContentLength must be set before the request stream is opened.
                request.ContentLength = body.Length;
                using (Stream s = request.GetRequestStream())
                {
                    s.Write(body, 0, body.Length);
                }
            }
            // Disposing the response and reader releases the connection even if ReadToEnd throws.
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
