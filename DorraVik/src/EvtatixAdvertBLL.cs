/*
 * Builds a signed GET request for advert data, sends it, and turns the JSON reply into an advert
 * result, returning null when the key is missing, the reply is not a usable success or the request
 * throws. GetEvtatixAdvert reads the key, merchant ID and store ID from stored settings, and takes
 * the device identifier from GetMacAddressStr, which picks one formatted address from
 * GetMacAddressList.
 */
using MiraRen;
using JalnoVo;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;

namespace DorraVik
{
    public class EvtatixAdvertBLL
    {
        /// <summary>
        /// Returns null without any network call when the stored key is empty; encoding names the
        /// charset used to read the reply body.
        /// </summary>
        public EvtatixAdvertsResult GetEvtatixAdvert(EvtatixAdvertType advertType, string encoding = "utf-8")
        {
            string url = "http://ad-api.xiangqianpos.com/adverts/queryAdvertsByCodeEn?";
            SysSettingDao dao = new SysSettingDao();

            string key = dao.Load("EvtatixCustKey").Value;
            if (string.IsNullOrEmpty(key))
                return null;

            // Local time as fourteen digits, year first down to seconds.
            string date = DateTime.Now.ToString("yyyyMMddHHmmss");
            string mid = dao.Load("EvtatixCustID").Value.Trim(); //商户号
            string sid = dao.Load("Retail_POSBanchId").Value.Trim(); //门店编号
            string size = "800X600";
            string sn = GetMacAddressStr; //Mac地址
            string spaceCode = string.Empty; //广告位标识

            // Any other advert type leaves spaceCode empty, and the request is still sent.
            switch (advertType)
            { 
                case EvtatixAdvertType.OutSoft:
                    spaceCode = "OUTSOFT_SPACE_CODE_PLACEHOLDER";
                    break;
                case EvtatixAdvertType.Softing:
                    spaceCode = "SOFTING_SPACE_CODE_PLACEHOLDER";
                    break;
            }

            string strRequest = string.Format("date={0}&mid={1}&sid={2}&sn={3}&spaceCode={4}", date, mid, sid, sn, spaceCode);

            // The signature is the MD5 of the five parameters in this exact order with the key
            // appended; size and sign are added afterwards and are not signed, so changing
            // strRequest changes the signature.
            string sign = CommonUtilBll.MD5(strRequest + key); //签名            
            url += strRequest + string.Format("&size={0}&sign={1}", size, sign);

            try
            {
                InterfaceLog.AddEventRec("请求地址[GetEvtatixAdvert]", url, false, "获取享多多广告");
                HttpWebRequest myRequest = (HttpWebRequest)WebRequest.Create(url);
                myRequest.Method = "GET";
                using (HttpWebResponse myResponse = (HttpWebResponse)myRequest.GetResponse())
                {
                    string body = string.Empty;

                    if (myResponse.StatusCode == HttpStatusCode.OK)
                    {
                        StreamReader sr = new StreamReader(myResponse.GetResponseStream(), Encoding.GetEncoding(encoding));
                        body = sr.ReadToEnd();
                        InterfaceLog.AddEventRec("返回信息[GetEvtatixAdvert]", body, false, "获取享多多广告");

                        EvtatixAdvertsStatus advertStatus = JsonConvert.DeserializeObject<EvtatixAdvertsStatus>(body);

                        // Succeeds only when status is 0 and result did not deserialize as a plain
                        // string; result's text is then parsed a second time into the result type.
                        if (advertStatus.status == 0 && advertStatus.result.GetType() != typeof(string))
                        {
                            return JsonConvert.DeserializeObject<EvtatixAdvertsResult>(advertStatus.result.ToString());
                        }

                        return null;
                    }
                    else
                    {
                        // GetResponse throws a WebException for error statuses such as 404 or 500,
                        // which the catch logs, so this branch sees only non-OK statuses that do
                        // not throw.
                        InterfaceLog.AddEventRec("返回信息[GetEvtatixAdvert]", "未响应：2001", false, "获取享多多广告");
                        return null;
                    }
                }
            }
            catch (Exception exc)
            {
                InterfaceLog.AddEventRec("请求异常[GetEvtatixAdvert]", exc.Message, false, "获取享多多广告");
                return null;
            }
        }

        /// <summary>
        /// Empty when no interface has a 12-digit address; otherwise the greatest address of the
        /// descending list.
        /// </summary>
        private string GetMacAddressStr
        {
            get
            {
                string macAddressStr = "";
                List<string> macAddressList = GetMacAddressList();
                if (macAddressList != null && macAddressList.Count != 0)
                {
                    macAddressStr = macAddressList.First();
                }
                return macAddressStr;
            }
        }


        private List<string> GetMacAddressList()
        {
            List<string> macAddressList = new List<string>();
            NetworkInterface[] nis = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface ni in nis)
            {
                string macHex = ni.GetPhysicalAddress().ToString();
                // Only 6-byte addresses are kept; other lengths, such as an empty address, are
                // skipped. Example: 001A2B3C4D5E becomes 00-1A-2B-3C-4D-5E.
                if (macHex.Length == 12)
                {
                    string octet1 = macHex.Substring(0, 2);
                    string octet2 = macHex.Substring(2, 2);
                    string octet3 = macHex.Substring(4, 2);
                    string octet4 = macHex.Substring(6, 2);
                    string octet5 = macHex.Substring(8, 2);
                    string octet6 = macHex.Substring(10, 2);
                    macAddressList.Add(octet1 + "-" + octet2 + "-" + octet3 + "-" + octet4 + "-" + octet5 + "-" + octet6);
                }
            }
            if (macAddressList != null)
            {
                // Sorting makes the chosen address independent of interface enumeration order.
                macAddressList = macAddressList.OrderByDescending(a => a).ToList();
            }
            return macAddressList;
        }
    }
}
