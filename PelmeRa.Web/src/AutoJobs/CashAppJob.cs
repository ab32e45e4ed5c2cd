/*
 * Downloads a list of id/value pairs from a plugin HTTP endpoint and saves them as SysSetting
 * rows. GetCashApp calls GetUrl, which returns null on any failure. Only when the reply has Code
 * "0000" and at least one item does it build one batch of insert statements and hand it to
 * SaveCashApp in a single call.
 */
using BelneFen;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Model.Params;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.IO;

namespace PelmeRa.Web.AutoJobs
{
    public class CashAppJob
    {
        public void GetCashApp()
        {
            var RMsg = GetUrl();
            // A null reply, a missing or different code, or an empty list writes nothing and
            // leaves the table as it was.
            if (RMsg != null && !string.IsNullOrEmpty(RMsg.Code) && RMsg.Code.Equals("0000") && RMsg.Data != null && RMsg.Data.Count > 0)
            {
                StringBuilder strSql = new StringBuilder();
                foreach (var item in RMsg.Data)
                {
                    try
                    {
                        // Each setting id is the item id with a "cashapp" prefix, e.g. item 7
                        // becomes "cashapp7"; single quotes are doubled, so a value a'b is written
                        // as a''b inside the SQL literal.
                        string Id = "cashapp" + item.Id;
                        string ModifiableFlag = Id == "System_Auto_CombineSplit" ? "0" : "1";
                        strSql.AppendLine(" insert into SysSetting(Id,Name,Value,ModifiableFlag,Description) values('" + Id.Replace("'", "''") + "','收款小精灵exe名称','" + (item.Value ?? "").Replace("'", "''") + "','" + ModifiableFlag + "','')");
                    }
                    catch (Exception exObj)
                    {
                        LogRecorder.AddEventRec("下载小精灵数据失败:" + item.Value, exObj.ToString());
                    }
                }
                // All rows go in one string, one statement per line; an exception from SaveCashApp
                // is not caught in this method.
                EntityBiz<SysSettingBiz, SysSetting>.Proxy.SaveCashApp(strSql.ToString());
            }
        }
        /// <summary>
        /// 访问插件服务器获取小精灵数据
        /// </summary>
        /// <returns></returns>
        public ReturnMsg GetUrl()
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://plugin.example/api/sundry/Process/GetProcessInfo");
                req.Method = "Get";
                // The 5 s timeout bounds how long a run waits; a timeout or an error status makes
                // GetResponse throw, and the catch below turns that into null.
                req.Timeout = 5 * 1000;
                req.KeepAlive = false;
                req.Credentials = CredentialCache.DefaultCredentials;
                ServicePointManager.DefaultConnectionLimit = 50;
                HttpWebResponse rep = (HttpWebResponse)req.GetResponse();
                string returnValue = string.Empty;
                if (rep.StatusCode == HttpStatusCode.OK)
                {
                    byte[] returnbyte;
                    using (Stream stream = rep.GetResponseStream())
                    using (MemoryStream ms = new MemoryStream())
                    {
                        stream.CopyTo(ms);
                        returnbyte = ms.ToArray();
                    }
                    // The body is decoded as GB2312 before it is parsed as JSON.
                    returnValue = Encoding.GetEncoding("GB2312").GetString(returnbyte);
                    rep.Close();
                    rep = null;
                    req.Abort();
                    req = null;
                    return JsonConvert.DeserializeObject<ReturnMsg>(returnValue);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception exObj)
            {
                LogRecorder.AddEventRec("调用接口获取小精灵数据失败", exObj.ToString());
                return null;
            }
        }


        [Serializable]
        public class ReturnMsg
        {
            public List<CashAppModel> Data;
            public string Code;
        }

        [Serializable]
        public class CashAppModel
        {
            public string Id { get; set; }
            public string Value { get; set; }
        }
    }
}
