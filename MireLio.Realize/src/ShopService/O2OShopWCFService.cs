/*
 * Builds an XML string describing the customer deployment tied to a MAC address. getCustomInfo
 * first asks BaseInfoServ for a branch record matching the address. Only when none exists and the
 * address equals this machine's own adapter MAC, as read by getMacAddr, does it fall back to the
 * head record. The result has a CustomInfo root in every case, and that root is empty when neither
 * lookup yields a row.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Net.NetworkInformation;
using System.ServiceModel.Activation;
using MireLio.Realize.ErrorHandler;
using MireLio.Contract.IShopService;
using ElleRio.BaseInfo;
using MireLio.BLL.Shop;
using ElleRio.Sheet;
using MireLio.Common;
using Quanerel.Core;
using ElleRio;

namespace MireLio.Realize.ShopService
{
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class O2OShopWCFService : IO2OShopWCFService
    {
        /// <summary>
        /// 获取Mac地址
        /// </summary>
        /// <returns></returns>
        private string getMacAddr()
        {

            // If no adapter has the matched name, this stays empty. getCustomInfo's fallback then
            // applies only when its macAddr argument is also empty.
            string macAddr = "";

            //获取网卡接口
            foreach (NetworkInterface CurrentNetworkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (CurrentNetworkInterface.Name.Trim() == "本地连接")
                {
                    byte[] bytes = CurrentNetworkInterface.GetPhysicalAddress().GetAddressBytes();
                    StringBuilder builder = new StringBuilder();
                    for (int i = 0; i < bytes.Length; ++i)
                    {
                        // Each byte becomes two uppercase hex digits with hyphens between them;
                        // e.g. bytes 0x0A, 0x1B, 0xFF give "0A-1B-FF". Callers' macAddr strings
                        // must use this exact format for the equality test in getCustomInfo to
                        // succeed.
                        builder.Append(bytes[i].ToString("X2"));
                        if (i != bytes.Length - 1)
                        {
                            builder.Append("-");
                        }
                    }
                    macAddr = builder.ToString();
                    // Only the first adapter carrying that name is used; any later one is ignored.
                    break;

                }
            }

            return macAddr;
        }

        #region 获取当前部署的客户信息
        /// <summary>
        /// 通过Mac地址获取当前部署的客户信息
        /// </summary>
        /// <param name="macAddr"></param>
        /// <returns></returns>
        public string getCustomInfo(string macAddr)
        {
            DataTable dt = new DataTable();
            dt = BaseInfoServ.getbranchCustomInfo(macAddr);

            //拼接字符串
            StringBuilder sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            sb.Append("<CustomInfo>");
            if (dt.Rows.Count > 0)
            {
                sb.AppendFormat("<Id>{0}</Id>", dt.Rows[0]["Id"].ToString());
                sb.AppendFormat("<Name>{0}</Name>", dt.Rows[0]["Name"].ToString());

                // Only the first row is read. A trimmed Id of "00" takes the first literal label,
                // and any other Id takes the second.
                string type = dt.Rows[0]["Id"].ToString().Trim() == "00"?"总部" : "分部";

                sb.AppendFormat("<CustomType>{0}</CustomType>", type);
            }
            else if (dt.Rows.Count == 0 && getMacAddr() == macAddr)
            {
                DataTable headdt = new DataTable();
                headdt = BaseInfoServ.getheadCustomInfo();
                if (headdt.Rows.Count > 0)
                {
                    sb.AppendFormat("<Id>{0}</Id>", headdt.Rows[0]["Id"].ToString());
                    sb.AppendFormat("<Name>{0}</Name>", headdt.Rows[0]["Name"].ToString());
                    sb.AppendFormat("<CustomType>{0}</CustomType>", "总部");
                }
            }
            sb.Append("</CustomInfo>");

            return sb.ToString();
        }
        #endregion

    }
}
