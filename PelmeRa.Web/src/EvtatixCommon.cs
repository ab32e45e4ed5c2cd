/*
 * Sends HTTP POST requests to outside endpoints through HttpWebRequest and turns the replies into
 * typed result objects or raw strings, with an MD5 hex helper alongside. Every post method follows
 * the same steps: encode the body as UTF-8, remove tab characters from the URL, set a 25-second
 * timeout and no proxy, write the body, and read the reply as UTF-8 only when the status is 200.
 * Failures are reported differently by return type. The typed methods return an object with
 * result_code "1" and the exception message, and the string methods return a fixed JSON failure
 * text or an empty string. The three ledger methods also pass the raw reply JSON back through an
 * out parameter so the caller can log it.
 */
using PelmeRa.Model;
using PelmeRa.Model.EvtatixLedger;
using LogConfig;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace PelmeRa.Web
{
    public  class EvtatixCommon
    {
        //请求
        /// <summary>
        /// 链接
        /// </summary>
        public static EvtatixGetQRcodePayResultInfo GetUrlPost(string Url, string param)
        {
            // Logs the URL and body, posts the body as JSON and deserializes a 200 reply into
            // EvtatixGetQRcodePayResultInfo.
            try
            {
                LogHelper.SetDebugLogAsync("享钱请求  url：" + Url + "  param:" + param);
                Encoding code = Encoding.GetEncoding("UTF-8");
                byte[] postdatabytes = Encoding.UTF8.GetBytes(param);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url.Replace("\t", ""));
                request.Method = "POST";
                request.Timeout = 25000;
                // A null Proxy makes the request go straight to the host instead of through the
                // default system proxy.
                request.Proxy = null;
                // ContentLength must be the byte count, not the string length. A body containing
                // one Chinese character, such as "价", is 1 character but 3 UTF-8 bytes.
                request.ContentLength = postdatabytes.Length;
                request.ContentType = "application/json";
                //写入参数
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(postdatabytes, 0, postdatabytes.Length);
                }
                // The using statement has no braces, so it wraps the whole if/else that follows,
                // and the response is disposed after either branch returns.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    StreamReader sr = new StreamReader(response.GetResponseStream(), code);
                    string reson = sr.ReadToEnd();
                    LogHelper.SetDebugLogAsync("享钱请求 结果:" + reson);
                    return JsonConvert.DeserializeObject<EvtatixGetQRcodePayResultInfo>(reson);
                }
                else
                {
                    // GetResponse throws a WebException for 4xx and 5xx statuses, so this branch
                    // only sees other non-200 codes such as 204. It returns an object with default
                    // field values, not the result_code "1" failure.
                    return new EvtatixGetQRcodePayResultInfo();
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                // Timeouts, error statuses and JSON parse errors all land here. result_code "1"
                // together with the exception message marks the failure for the caller.
                return new EvtatixGetQRcodePayResultInfo { result_code = "1", err_msg = ex.Message };
            }
        }

        /// <summary>
        /// 享钱转账 申请请求
        /// </summary>
        public static EvtatixLedgerGetApplyResultInfo GetEvtatixLegerApplyPost(string Url, string param, out string responseJson)
        {
            // Assigned before the try so the out parameter has a value on every path, including
            // non-200 replies and exceptions.
            responseJson = string.Empty;
            try
            {
                LogHelper.SetDebugLogAsync("享钱转账申请请求  url：" + Url + "  param:" + param);
                Encoding code = Encoding.GetEncoding("UTF-8");
                byte[] postdatabytes = Encoding.UTF8.GetBytes(param);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url.Replace("\t", ""));
                request.Method = "POST";
                request.Timeout = 25000;
                request.Proxy = null;
                request.ContentLength = postdatabytes.Length;
                request.ContentType = "application/json";
                //写入参数
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(postdatabytes, 0, postdatabytes.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // responseJson is set before deserializing, so if the JSON fails to parse the
                    // caller still gets the raw text even though the catch block returns a failure
                    // object.
                    StreamReader sr = new StreamReader(response.GetResponseStream(), code);
                    string reson = sr.ReadToEnd();
                    LogHelper.SetDebugLogAsync("享钱_转账申请 结果:" + reson);
                    //返回响应的json,用作日志记录
                    responseJson = reson;
                    //返回结果集
                    return JsonConvert.DeserializeObject<EvtatixLedgerGetApplyResultInfo>(reson);
                }
                else
                {
                    return new EvtatixLedgerGetApplyResultInfo();
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                return new EvtatixLedgerGetApplyResultInfo { result_code = "1", err_msg = ex.Message };
            }
        }

        /// <summary>
        /// 享钱转账 确认请求
        /// </summary>
        public static EvtatixLedgerGetConfirmResultInfo GetEvtatixLegerConfirmPost(string Url, string param, out string responseJson)
        {
            // Same flow as the apply request, but the reply is deserialized into
            // EvtatixLedgerGetConfirmResultInfo.
            responseJson = string.Empty;
            try
            {
                LogHelper.SetDebugLogAsync("享钱转账确认请求  url：" + Url + "  param:" + param);
                Encoding code = Encoding.GetEncoding("UTF-8");
                byte[] postdatabytes = Encoding.UTF8.GetBytes(param);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url.Replace("\t", ""));
                request.Method = "POST";
                request.Timeout = 25000;
                request.Proxy = null;
                request.ContentLength = postdatabytes.Length;
                request.ContentType = "application/json";
                //写入参数
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(postdatabytes, 0, postdatabytes.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    StreamReader sr = new StreamReader(response.GetResponseStream(), code);
                    string reson = sr.ReadToEnd();
                    LogHelper.SetDebugLogAsync("享钱_转账确认 结果:" + reson);
                    //返回响应的json,用作日志记录
                    responseJson = reson;
                    //返回结果集
                    return JsonConvert.DeserializeObject<EvtatixLedgerGetConfirmResultInfo>(reson);
                }
                else
                {
                    return new EvtatixLedgerGetConfirmResultInfo();
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                return new EvtatixLedgerGetConfirmResultInfo { result_code = "1", err_msg = ex.Message };
            }
        }

        /// <summary>
        /// 享钱转账 查询请求
        /// </summary>
        public static EvtatixLedgerGetQueryResultInfo GetEvtatixLegerQueryPost(string Url, string param, out string responseJson)
        {
            // Same flow as the apply request, but the reply is deserialized into
            // EvtatixLedgerGetQueryResultInfo.
            responseJson = string.Empty;
            try
            {
                LogHelper.SetDebugLogAsync("享钱转账查询请求  url：" + Url + "  param:" + param);
                Encoding code = Encoding.GetEncoding("UTF-8");
                byte[] postdatabytes = Encoding.UTF8.GetBytes(param);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url.Replace("\t", ""));
                request.Method = "POST";
                request.Timeout = 25000;
                request.Proxy = null;
                request.ContentLength = postdatabytes.Length;
                request.ContentType = "application/json";
                //写入参数
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(postdatabytes, 0, postdatabytes.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    StreamReader sr = new StreamReader(response.GetResponseStream(), code);
                    string reson = sr.ReadToEnd();
                    LogHelper.SetDebugLogAsync("享钱_转账查询 结果:" + reson);
                    //返回响应的json,用作日志记录
                    responseJson = reson;
                    //返回结果集
                    return JsonConvert.DeserializeObject<EvtatixLedgerGetQueryResultInfo>(reson);
                }
                else
                {
                    return new EvtatixLedgerGetQueryResultInfo();
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                return new EvtatixLedgerGetQueryResultInfo { result_code = "1", err_msg = ex.Message };
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes with MD5 and writes each byte as two lower-case hex digits. For
        /// example, byte 0x0A formats as "a" and is padded to "0a". MD5 gives 16 bytes, so the
        /// result is 32 characters.
        /// </summary>
        public static string EnMD5(string str)
        {
            byte[] data = Encoding.GetEncoding("UTF-8").GetBytes(str);
            System.Security.Cryptography.MD5 md = new MD5CryptoServiceProvider();
            data = md.ComputeHash(data);
            string result = "";
            for (int i = 0; i < data.Length; i++)
            {
                result += data[i].ToString("x").PadLeft(2, '0');
            }
            if (result.Length > 32)
            {
                result = result.Substring(0, 32);
            }
            return result.ToLower();
        }

        //请求
        /// <summary>
        /// 链接
        /// </summary>
        public static string GetUrlPostResult(string Url, string param)
        {
            // Returns the raw reply body with no logging. On a non-200 reply or any exception it
            // returns the fixed JSON failure {"status":1,"result_code":1}, so callers can parse a
            // failure the same way as a service reply.
            try
            {
                Encoding code = Encoding.GetEncoding("UTF-8");
                byte[] postdatabytes = Encoding.UTF8.GetBytes(param);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url.Replace("\t", ""));
                request.Method = "POST";
                request.Timeout = 25000;
                request.Proxy = null;
                request.ContentLength = postdatabytes.Length;
                request.ContentType = "application/json";
                //写入参数
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(postdatabytes, 0, postdatabytes.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    StreamReader sr = new StreamReader(response.GetResponseStream(), code);
                    return sr.ReadToEnd();
                }
                else
                {
                    return "{\"status\":1,\"result_code\":1}";
                }
            }
            catch
            {
                return "{\"status\":1,\"result_code\":1}";
            }
        }

        /// <summary>
        /// 微信请求
        /// </summary>
        /// <param name="Url"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public static string GetWXUrlPost(string Url, string param)
        {
            try
            {
                Encoding code = Encoding.GetEncoding("UTF-8");
                byte[] postdatabytes = Encoding.UTF8.GetBytes(param);
                GC.Collect();
                // SecurityProtocol is process-wide, so this setting allows TLS 1.0, 1.1 and 1.2
                // for every later connection in the application, not just this request. It has to
                // be set before the request is created and connected.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url.Replace("\t", ""));
                request.Method = "POST";
                request.Timeout = 25000;
                request.Proxy = null;
                request.ContentLength = postdatabytes.Length;
                request.ContentType = "application/json";
                //写入链接参数
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(postdatabytes, 0, postdatabytes.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    StreamReader sr = new StreamReader(response.GetResponseStream(), code);
                    return sr.ReadToEnd();
                }
                else
                {
                    // An empty string is returned both for a non-200 reply and, in the catch
                    // block, after a logged exception, so callers cannot tell the two apart.
                    return "";
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                return "";
            }
        }

        /// <summary>
        /// 本方法仅用作处理体内停车业务模块
        /// post请求（消息类型：application/x-www-form-urlencoded）
        /// </summary>
        /// <param name="Url"></param>
        /// <param name="postDataStr"></param>
        /// <returns></returns>
        public static string HttpPost(string Url, string postDataStr)
        {
            // Sends the body as application/x-www-form-urlencoded. postDataStr must already be
            // encoded key=value pairs joined by '&', because this method writes it as is. A
            // non-200 reply or an exception returns an empty string.
            try
            {
                Encoding code = Encoding.GetEncoding("UTF-8");
                byte[] postdatabytes = Encoding.UTF8.GetBytes(postDataStr);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url.Replace("\t", ""));
                request.Method = "POST";
                request.Timeout = 25000;
                request.Proxy = null;
                request.ContentLength = postdatabytes.Length;
                request.ContentType = "application/x-www-form-urlencoded";//只能响应发往网络服务的客户端的POST请求
                //写入链接参数
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(postdatabytes, 0, postdatabytes.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    StreamReader sr = new StreamReader(response.GetResponseStream(), code);
                    return sr.ReadToEnd();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex);
                return "";
            }
        }
    }
}
