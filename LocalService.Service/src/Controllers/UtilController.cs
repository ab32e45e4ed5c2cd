/*
 * Answers HTTP GET requests with machine details: a hyphen-formatted MAC address chosen from the
 * local network interfaces, and a fixed version string. The two MAC endpoints share identical
 * logic. Any exception during lookup yields "unknown" instead of an error response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace LocalService.Service.Controllers
{
    public class UtilController : ApiController
    {
        [HttpGet]
        public string GetMacInfo()
        {
            try
            {
                string mac = "";
                var listMac = new List<string>();
                var nics = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
                // Only physical addresses whose string form is exactly 12 hex characters are kept;
                // interfaces with empty or longer addresses are skipped.
                foreach (System.Net.NetworkInformation.NetworkInterface adapter in nics)
                {
                    var macStr = adapter.GetPhysicalAddress().ToString();
                    if (macStr.Length == 12)
                    {
                        // Splits the 12 characters into pairs, e.g. "001A2B3C4D5E" becomes
                        // "00-1A-2B-3C-4D-5E".
                        var s1 = macStr.Substring(0, 2);
                        var s2 = macStr.Substring(2, 2);
                        var s3 = macStr.Substring(4, 2);
                        var s4 = macStr.Substring(6, 2);
                        var s5 = macStr.Substring(8, 2);
                        var s6 = macStr.Substring(10, 2);
                        listMac.Add(s1 + "-" + s2 + "-" + s3 + "-" + s4 + "-" + s5 + "-" + s6);
                    }
                }
                if (listMac != null)
                    mac = listMac.OrderByDescending(a => a).First();
                return mac;

            }
            catch
            {
                return "unknown";
            }
        }

        /// <summary>
        /// 获取mac 地址
        /// </summary>
        [HttpGet]
        public string GetMacAddress()
        {
            try
            {
                String mac = "";
                var listMac = new List<string>();
                var nics = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
                foreach (System.Net.NetworkInformation.NetworkInterface adapter in nics)
                {
                    var macStr = adapter.GetPhysicalAddress().ToString();
                    if (macStr.Length == 12)
                    {
                        var s1 = macStr.Substring(0, 2);
                        var s2 = macStr.Substring(2, 2);
                        var s3 = macStr.Substring(4, 2);
                        var s4 = macStr.Substring(6, 2);
                        var s5 = macStr.Substring(8, 2);
                        var s6 = macStr.Substring(10, 2);
                        listMac.Add(s1 + "-" + s2 + "-" + s3 + "-" + s4 + "-" + s5 + "-" + s6);
                    }
                }
                if (listMac != null)
                    mac = listMac.OrderByDescending(a => a).First();

                return mac;
            }
            catch
            {
                return "unknown";
            }
        }

        /// <summary>
        /// 获取版本
        /// </summary>
        [HttpGet]
        public string GetVersion()
        {
            // Hard-coded, so it changes only when this literal is edited.
            return "1.0.0.2";
        }
    }
}
