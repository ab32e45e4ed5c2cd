/*
 * Handles the WebSocket commands. Each card command re-maps its loosely typed payload through JSON
 * into a request class and validates it with CheckRequest. It then builds an operator from
 * CardOperatorFactory, copies the request settings onto it and runs one card action. Results come
 * back in a WebSocketOutMsg whose type names the command. Its code is 0 on success and 1 on a
 * validation failure, a false result or an exception, with errmsg carrying the message. After a
 * successful action the operator reference is dropped, a collection is forced and the process
 * working set is trimmed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using LocalService.Service.Models;
using LocalService.Service.Models.Card;
using Newtonsoft.Json;
using LocalService.Service.ICCard;
using System.Runtime.InteropServices;
using LocalService.Service.Model;
using log4net;

namespace LocalService.Service.Service
{
    public class WebSocketController
    {
        #region 获取MAC地址

        private ILog log = LogManager.GetLogger(typeof(WebSocketController));

        /// <summary>
        /// Passing -1 for both sizes asks Windows to remove as many pages as possible from the
        /// process working set.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int SetProcessWorkingSetSize(IntPtr process, int minSize, int maxSize);

        /// <summary>
        /// Returns the highest-sorting 6-byte adapter address, written with dashes. Any exception
        /// gives the result "unknown".
        /// </summary>
        public WebSocketOutMsg<string> GetMacAddress(Object obj)
        {
            WebSocketOutMsg<string> result = new WebSocketOutMsg<string>();
            result.type = "GetMacAddress";
            try
            {
                string mac = "";
                var q = new List<string>();
                NetworkInterface[] fNetworkInterface = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface adaper in fNetworkInterface)
                {
                    string str = adaper.GetPhysicalAddress().ToString();
                    // Only 12-digit addresses (6 bytes) are kept; adapters reporting other lengths
                    // are skipped. For example, "001A2B3C4D5E" becomes "00-1A-2B-3C-4D-5E".
                    if (str.Length == 12)
                    {
                        string mac1 = str.Substring(0, 2);
                        string mac2 = str.Substring(2, 2);
                        string mac3 = str.Substring(4, 2);
                        string mac4 = str.Substring(6, 2);
                        string mac5 = str.Substring(8, 2);
                        string mac6 = str.Substring(10, 2);
                        q.Add(mac1 + "-" + mac2 + "-" + mac3 + "-" + mac4 + "-" + mac5 + "-" + mac6);
                    }
                }
                if(q != null)
                {
                    // Addresses are ordered as strings, descending. If no adapter qualified, First
                    // throws and the catch reports "unknown".
                    mac = q.OrderByDescending(a => a).First();
                }

                result.Data = mac;
                log.Info("GetMacAddress获取完成"+ mac);
            }
            catch (Exception ex)
            {
                log.Error("GetMacAddress获取错误", ex);
                result.Data = "unknown";
            }
            
            return result;
        }
        #endregion

        #region 获得版本号
        /// <summary>
        /// Returns a fixed version string. Nothing touches a device.
        /// </summary>
        public WebSocketOutMsg<string> Version(Object obj)
        {
            WebSocketOutMsg<string> result = new WebSocketOutMsg<string>();
            result.type = "Version";
            result.Data = "1.0.0.2";
            return result;
        }
        #endregion

        #region Read

        public WebSocketOutMsg<Object> Read(Object obj)
        {
            // The payload is round-tripped through JSON into the request type. Missing fields keep
            // their defaults.
            ReadCardRequest request = DataMapper<ReadCardRequest>(obj);
            WebSocketOutMsg<Object> result = new WebSocketOutMsg<Object>();
            result.type = "Read";
            log.Info("开始读取卡设备");

            string message;
            // Validation failure returns code 1 before any library is loaded or any device is
            // touched.
            if (!CheckRequest(request, out message))
            {
                result.code = 1;
                result.errmsg = message;
                log.Error("请求参数检查失败：" + message);
                return result;
            }
            try
            {
                // The settings must be set before Read, because the operator's Init reads
                // CardArea, CardPassword and IsBeep.
                BaseCardOperator operateor = CardOperatorFactory.Create(request.DeviceType);
                operateor.CardPassword = request.CardPassword;
                operateor.Port = request.Port;
                operateor.CardArea = request.CardArea;
                operateor.IsBeep = request.IsBeep;
                string cardStr1 = null;
                string cardStr2 = null;
                string cardStr3 = null;
                // A false result gives code 1 with no errmsg. Failures that throw are handled by
                // the catch below.
                result.code = operateor.Read(ref cardStr1, ref cardStr2, ref cardStr3) ? 0 : 1;
                result.Data = new { cardStr1 = cardStr1, cardStr2 = cardStr2, cardStr3 = cardStr3 };
                log.Info($"读卡成功：cardStr1->{cardStr1},cardStr2->{cardStr2},cardStr3->{cardStr3}");
                // Dropping the reference and forcing a collection, then trimming the working set,
                // runs only when the action did not throw.
                operateor = null;
                GC.Collect();
                SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
            }
            catch (Exception ex)
            {
                // This path returns the exception message without logging it.
                result.code = 1;
                result.errmsg = ex.Message;
                return result;
            }

            return result;
        }


        #endregion

        #region WriteCard
        /// <summary>
        /// 写卡
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public WebSocketOutMsg<string> Write(Object obj)
        {
            // Follows the same map, check, create and configure sequence as Read, then writes
            // CardStr1 to CardStr3.
            WriteCardRequest request = DataMapper<WriteCardRequest>(obj);

            WebSocketOutMsg<string> result = new WebSocketOutMsg<string>();
            result.type = "Write";
            log.Info("开始读取卡设备");
            string message;
            if (!CheckRequest(request, out message))
            {
                result.code = 1;
                result.errmsg = message;
                log.Error("请求参数检查失败：" + message);
                return result;
            }
            try
            {
                BaseCardOperator operateor = CardOperatorFactory.Create(request.DeviceType);
                operateor.CardPassword = request.CardPassword;
                operateor.Port = request.Port;
                operateor.CardArea = request.CardArea;
                operateor.IsBeep = request.IsBeep;
                // For the YLE280 operator, these strings land in the first three blocks of the
                // chosen sector.
                result.code = operateor.Write(request.CardStr1, request.CardStr2, request.CardStr3) ? 0 : 1;
                operateor = null;
                GC.Collect();
                SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
            }
            catch (Exception ex)
            {
                result.code = 1;
                result.errmsg = ex.Message;
                log.Error("写卡错误", ex);
            }
            log.Info("写卡完成");
            return result;
        }
        #endregion

        #region Sendout
        public WebSocketOutMsg<string> Sendout(Object obj)
        {
            // Sendout reuses WriteCardRequest for its three strings.
            WriteCardRequest request = DataMapper<WriteCardRequest>(obj);

            WebSocketOutMsg<string> result = new WebSocketOutMsg<string>();
            result.type = "Sendout";
            log.Info("开始读取卡设备");
            string message;
            if (!CheckRequest(request, out message))
            {
                result.code = 1;
                result.errmsg = message;
                log.Error("请求参数检查失败：" + message);
                return result;
            }
            try
            {
                BaseCardOperator operateor = CardOperatorFactory.Create(request.DeviceType);
                operateor.CardPassword = request.CardPassword;
                operateor.Port = request.Port;
                operateor.CardArea = request.CardArea;
                operateor.IsBeep = request.IsBeep;
                // Operators that do not support this, such as YLE280, throw NotSupportedException,
                // which ends up as code 1 below.
                result.code = operateor.Sendout(request.CardStr1, request.CardStr2, request.CardStr3) ? 0 : 1;
                operateor = null;
                GC.Collect();
                SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
            }
            catch (Exception ex)
            {
                 result.code = 1;
                result.errmsg = ex.Message;
            }
            log.Error("发卡完成");
            return result;
        }
        #endregion

        #region Clear
        public WebSocketOutMsg<string> Clear(Object obj)
        {
            // Clear needs only the shared settings. The operator decides what clearing writes.
            ClearCardRequest request = DataMapper<ClearCardRequest>(obj);
            WebSocketOutMsg<string> result = new WebSocketOutMsg<string>();
            result.type = "Clear";
            log.Info("开始读取卡设备");
            string message;
            if (!CheckRequest(request, out message))
            {
                result.code = 1;
                result.errmsg = message;
                log.Error("请求参数检查失败：" + message);
                return result;
            }
            try
            {
                BaseCardOperator operateor = CardOperatorFactory.Create(request.DeviceType);
                operateor.CardPassword = request.CardPassword;
                operateor.Port = request.Port;
                operateor.CardArea = request.CardArea;
                operateor.IsBeep = request.IsBeep;
                result.code = operateor.Clear() ? 0 : 1;
                operateor = null;
                GC.Collect();
                SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);
            }
            catch (Exception ex)
            {
                 result.code = 1;
                result.errmsg = ex.Message;
            }
            log.Error("清空完成");
            return result;
        }
        #endregion

        #region private method

        /// <summary>
        /// 检查请求参数
        /// </summary>
        /// <param name="request"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        private bool CheckRequest(BaseCardRequest request, out string message)
        {
            // Checks run in order and the first failure sets the message. Sectors must lie in 1 to
            // 15, so a payload without CardArea (default 0) is rejected here.
            if (request.CardArea < 1 || request.CardArea > 15)
            {
                message = "扇区必须是[1~15]之间的数字";
                return false;
            }
            // A null or unknown DeviceType is rejected, because Contains finds no match.
            List<string> deviceTypes = new List<string>() { "1", "2", "3", "4", "5", "6", "7" };
            if (!deviceTypes.Contains(request.DeviceType))
            {
                message = "未支持的设备类型标识";
                return false;

            }
            // The password may be empty only for device type "7".
            List<string> nonRequireds = new List<string> { "7" };
            if (string.IsNullOrEmpty(request.CardPassword) && !nonRequireds.Contains(request.DeviceType))
            {
                message = "密码参数不能为空";
                return false;
            }
            // Port must be one of the strings "0" to "4". A missing port (null) or "5" is
            // rejected.
            List<string> ports = new List<string> { "0", "1", "2", "3", "4" };
            if (!ports.Contains(request.Port))
            {
                message = "错误的端口设置（0~4）";
                return false;
            }
            message = string.Empty;
            return true;
        }

        /// <summary>
        /// 转换为示例类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="indata"></param>
        /// <returns></returns>
        private T DataMapper<T>(Object indata)
        {
            // Serializing and then deserializing converts any payload with matching property names
            // into T. For example, {"DeviceType":"5","Port":"0"} yields a request with CardArea 0
            // and IsBeep false.
            string str = JsonConvert.SerializeObject(indata);
            return (T)JsonConvert.DeserializeObject(str, typeof(T));
        }
        #endregion
    }
}
