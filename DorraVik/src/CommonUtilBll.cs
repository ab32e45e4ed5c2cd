using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using JalnoVo;

namespace DorraVik
{
    /// <summary>
    /// Signing (MD5) and HTTP calls shared by the online payment classes. A failed request is
    /// logged and gives an empty answer (GetUrl: an errorCode that no case of the callers knows).
    /// </summary>
    public static class CommonUtilBll
    {
        /// <summary>
        /// MD5 of the UTF-8 text, 32 lower-case hex digits.
        /// </summary>
        public static string MD5(string str)
        {
            using (MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                return ToHex(md5.ComputeHash(Encoding.UTF8.GetBytes(str)));
            }
        }

        /// <summary>
        /// MD5 of a file's bytes, 32 lower-case hex digits.
        /// </summary>
        public static string GetMD5HashFromFile(string fileName)
        {
            using (MD5 md5 = System.Security.Cryptography.MD5.Create())
            using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                return ToHex(md5.ComputeHash(file));
            }
        }

        /// <summary>
        /// GET whose answer is the XML ResultEntity of the WeChat card service.
        /// </summary>
        public static WXInterfaceReturnInfo GetUrl(string url)
        {
            try
            {
                string body = Send(url, null, "utf-8");
                using (StringReader reader = new StringReader(body))
                {
                    return (WXInterfaceReturnInfo)new XmlSerializer(typeof(WXInterfaceReturnInfo)).Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                InterfaceLog.AddEventRec("GetUrl", url + "," + ex.Message, false, "微信支付");
                return new WXInterfaceReturnInfo { resultBool = false, errorCode = "-1", resultError = ex.Message };
            }
        }

        /// <summary>
        /// GET returning the body read in the given encoding; empty on failure.
        /// </summary>
        public static string GetUrlForJson(string url, string encoding)
        {
            try
            {
                return Send(url, null, encoding);
            }
            catch (Exception ex)
            {
                InterfaceLog.AddEventRec("GetUrlForJson", url + "," + ex.Message, false, "接口");
                return string.Empty;
            }
        }

        /// <summary>
        /// POST of a JSON body; returns the answer, empty on failure.
        /// </summary>
        public static string GetUrlPost(string url, string postData)
        {
            try
            {
                return Send(url, postData, "utf-8");
            }
            catch (Exception ex)
            {
                InterfaceLog.AddEventRec("GetUrlPost", url + "," + ex.Message, false, "接口");
                return string.Empty;
            }
        }

        private static string Send(string url, string postData, string encoding)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 30000;
            if (postData != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(postData);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.ContentLength = data.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding)))
            {
                return reader.ReadToEnd();
            }
        }

        private static string ToHex(byte[] hash)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
