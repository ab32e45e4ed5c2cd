/*
 * Calls HTTP endpoints synchronously with HttpWebRequest and turns the UTF-8 JSON response body
 * into a T using Json.NET. Get sends a plain GET request. Post serializes the parameter object as
 * a JSON body and records both the request JSON and the raw response through
 * LogRecorder.AddEventRec, keyed by the URL. Both methods take a timeout in seconds and convert it
 * to milliseconds.
 */
using Newtonsoft.Json;
using System.IO;
using System.Net;
using System.Text;

namespace TellaVan.HttpCleint
{
    public class HttpClientUtil
    {
        /// <summary>
        /// 调用http接口并返回对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="url">请求URL地址</param>
        /// <param name="timeOut">超时时间（单位：秒） 默认为10</param>
        /// <returns>泛型实例对象</returns>
        public static T Get<T>(string url, int timeOut = 10)
        {
            //创建一个HTTP请求
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            //请求方式Get或者Post
            request.Method = "GET";
            // HttpWebRequest.Timeout is in milliseconds, so the default of 10 seconds becomes
            // 10000.
            request.Timeout = timeOut * 1000;

            //获取服务器返回
            using (WebResponse response = request.GetResponse())
            {
                //获取HTTP返回数据
                Stream stream = response.GetResponseStream();
                StreamReader sr = new StreamReader(stream, Encoding.UTF8);
                string strRead = sr.ReadToEnd();
                //Close
                stream.Close();
                sr.Close();
                JsonSerializerSettings setting = new JsonSerializerSettings();
                // Default settings are used. Malformed JSON makes DeserializeObject throw, and a
                // "null" body yields default(T).
                T returnRes = JsonConvert.DeserializeObject<T>(strRead, setting);
                return returnRes;
            }
        }

        /// <summary>
        ///使用POST请求调用http接口 并返回模型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="url">请求URL地址</param>
        /// <param name="param">请求参数对象</param>
        /// <param name="timeout">超时时间,单位为秒，默认为10秒</param>
        /// <returns></returns>
        public static T Post<T>(string url, object param, int timeout = 10)
        {
            string Json_Post = JsonConvert.SerializeObject(param);
            // The body is encoded once so ContentLength below is the byte count, not the character
            // count of the JSON.
            byte[] bytesOut = Encoding.UTF8.GetBytes(Json_Post);

            //写请求参数
            LogRecorder.AddEventRec("请求参数：" + url, Json_Post);
            //写请求参数 结束

            //创建一个HTTP Post
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            //请求方式Get或者Post
            request.Method = "POST";
            request.Timeout = timeout * 1000;
            request.ContentType = "application/json";
            // ContentLength must be set before GetRequestStream is called, and the bytes written
            // must match it exactly.
            request.ContentLength = bytesOut.Length;
            Stream myRequestStream = request.GetRequestStream();
            myRequestStream.Write(bytesOut, 0, bytesOut.Length);
            // The request stream is closed before GetResponse, so the full body has been handed
            // over when the response is requested.
            myRequestStream.Close();

            //获取服务器返回
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    //获取HTTP返回数据
                    string strRead = sr.ReadToEnd();

                    // The raw response text is logged before deserialization, so it is still
                    // recorded if deserialization throws.
                    LogRecorder.AddEventRec("返回信息:" + url, strRead);

                    JsonSerializerSettings setting = new JsonSerializerSettings();

                    T returnRes = JsonConvert.DeserializeObject<T>(strRead);
                    return returnRes;
                }
            }
        }
    }
}
