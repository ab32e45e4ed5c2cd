/*
 * Connects the store to an external online-shop service and builds the sign-in string for it.
 * OpenOnline first initializes delivery amounts. It then signs a sorted query of timestamp, nonce
 * and token, posts the customer details as JSON to the configured API, logs the reply with its
 * secrets masked, and returns the issued credentials. KeyCreateTest stores the online_* settings
 * from the request the first time and reads them back later. From them it builds a sign and a
 * DES-encrypted auth string. Both signs use the same pattern: sorted key=value pairs joined with
 * "&", hashed with SHA1, then MD5 over that lowercase hex.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Home;
using PelmeRa.Web.Controllers.Page;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Http;
using System.Web.Security;

namespace PelmeRa.Web.Controllers.Home
{
    public class OnlineController : BasePageController
    {
        protected override string GetFuncId()
        {
            return "01002";
        }

        [HttpGet]
        public Object GetLoadData()
        {
            return null;
        }

        [HttpGet]
        public object Load()
        {
            List<VersionTypeModel> versionType = CommonUtil.GetOnLineVersionType();
            List<VersionType> listType = new List<VersionType>();
            // Only VersionId and VersionName are copied into the returned list, under the key
            // versionType.
            versionType.ForEach(x =>
            {
                VersionType i = new VersionType();
                i.VersionId = x.VersionId;
                i.VersionName = x.VersionName;
                listType.Add(i);
            });

            return new
            {
                versionType = listType
            };
        }

        protected override PowerItem GetLoadPower()
        {
            return null;
        }

        [HttpGet]
        public object GetCompanyName(OnlineParams entity)
        {
            // The customer-name setting is read for the session user's organization.
            var companyName = SysSettingBiz.Proxy.LoadByKey("System_Customer_Name", Sess.User.OrganNo);
            return new
            {
                companyName = companyName.Value
            };
        }

        [HttpPost]
        public object OpenOnline(OnlineParams entity)
        {
            //上线前执行初始化配送时间费
            ItemBiz.Proxy.InitDeliveryAmt();

            // SortedDictionary orders the keys, so the string is always km_nonce, km_timestam,
            // km_token; the receiver must rebuild the same order to check the sign.
            SortedDictionary<string, string> sArray = new SortedDictionary<string, string>();
            sArray.Add("km_timestam", ConvertDateTimeInt(DateTime.Now).ToString());
            sArray.Add("km_nonce", Guid.NewGuid().ToString());
            sArray.Add("km_token", "YOUR_API_TOKEN");
            StringBuilder sb = new StringBuilder();
            foreach (var item in sArray)
            {
                sb.Append(string.Format("{0}={1}&", item.Key, item.Value));
            }
            // The trailing "&" is trimmed only for hashing. The query string below keeps it, so
            // "km_signature=" follows it directly.
            string sign = EnMD5(EnSHA1(sb.ToString().TrimEnd(new char[] { '&' })));
            string O2OToshopAdd = ConfigurationManager.AppSettings["O2OToshopAdd"];
            string O2OToshopAddApi = ConfigurationManager.AppSettings["O2OToshopAddApi"];
            string returnInfo = "";
            // Without a configured API address, returnInfo stays empty, deserializes to null, and
            // only ApiUrl is returned.
            if (!string.IsNullOrWhiteSpace(O2OToshopAddApi))
            {
                string getUrl = O2OToshopAddApi + "/api/basic/custinfo/create?" + sb.ToString() + "km_signature=" + sign;
                string Apost_CustName = entity.companyName;
                string Apost_ContractName = entity.contacterName;
                string Apost_ContractPhone = entity.contacterMobileNum;
                string Apost_Email = entity.email;
                string Apost_OrganNo = entity.resellerId;
                string Apost_VersionType = entity.VersionType;
                // Null form fields are sent as empty strings so every JSON property is always
                // present.
                string Apost = JsonConvert.SerializeObject(new
                {
                    CustName = Apost_CustName ?? "",
                    ProductionType = "12",
                    OrganNo = Apost_OrganNo ?? "",
                    ContractName = Apost_ContractName ?? "",
                    ContractPhone = Apost_ContractPhone ?? "",
                    Email = Apost_Email ?? "",
                    VersionType = Apost_VersionType ?? ""
                });
                Share.LogAction("注册微商城：create", Apost, Sess.User.ID, "");
                returnInfo = GetUrlPost(getUrl, Apost);
                // The values of AppSecret and AuthLoginAESKey are replaced before logging, for
                // example "AppSecret":"abc" becomes "AppSecret":"***"; the surrounding quotes are
                // kept.
                string maskedReturnInfo = Regex.Replace(returnInfo ?? "", "(\"(AppSecret|AuthLoginAESKey)\"\\s*:\\s*\")[^\"]*\"", "$1***\"");
                Share.LogAction("注册微商城返回：returnInfo", maskedReturnInfo, Sess.User.ID, "");
            }
            var result = JsonConvert.DeserializeObject<OpenOnlineJsonModel>(returnInfo);
            // Credentials are returned only when the reply includes authorization info; any
            // missing level falls back to ApiUrl alone.
            if (result == null || result.data == null || result.data.CustAuthorizationInfo == null)
            {
                return new
                {
                    ApiUrl = O2OToshopAdd
                };
            }
            return new
            {
                ApiUrl = O2OToshopAdd,
                CustId = result.data.CustID,
                CustName = result.data.CustName,
                AppID = result.data.CustAuthorizationInfo.AppID,
                AppSecret = result.data.CustAuthorizationInfo.AppSecret,
                AppLoingKey = result.data.CustAuthorizationInfo.AuthLoginAESKey
            };
        }
        public string GetUrlPost(string Url, string param)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding("UTF-8");
                byte[] postData = Encoding.UTF8.GetBytes(param);
                // Tabs are stripped from the URL; the timeout is 5000 ms, and no proxy is used.
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(Url.Replace("\t", ""));
                httpWebRequest.Method = "POST";
                httpWebRequest.Timeout = 1000 * 5;
                httpWebRequest.Proxy = null;
                httpWebRequest.ContentLength = postData.Length;
                httpWebRequest.ContentType = "application/json";
                using (Stream stream = httpWebRequest.GetRequestStream())
                {
                    stream.Write(postData, 0, postData.Length);
                }
                var httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                // GetResponse usually throws WebException for error statuses, so those usually
                // reach the catch rather than this else branch.
                if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                {
                    using (var responseStream = httpWebResponse.GetResponseStream())
                    {
                        using (var streamReader = new StreamReader(responseStream, encoding))
                        {
                            return streamReader.ReadToEnd();
                        }
                    }
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                // On failure the caller receives the exception text in place of a response body.
                return ex.ToString();
            }
        }
        /// <summary>
        /// SHA1加密字符串
        /// </summary>
        /// <param name="str">源字符串</param>
        /// <returns>加密后的字符串</returns>
        public string EnSHA1(string str)
        {
            // This helper returns uppercase hex, which is lowercased so the MD5 step hashes a
            // 40-character lowercase string.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(str, "SHA1").ToLower();
        }
        /// <summary>
        /// MD5加密字符串
        /// </summary>
        /// <param name="str">源字符串</param>
        /// <returns>加密后的字符串</returns>
        public string EnMD5(string str)
        {

            byte[] md5Data = Encoding.GetEncoding("UTF-8").GetBytes(str);
            md5Data = new MD5CryptoServiceProvider().ComputeHash(md5Data);
            string ret = "";
            for (int i = 0; i < md5Data.Length; i++)
            {
                // Each byte is padded to two hex digits, for example 0x0A gives "a" and then "0a";
                // an MD5 hash of 16 bytes always gives 32 characters.
                ret += md5Data[i].ToString("x").PadLeft(2, '0');
            }
            if (ret.Length > 32)
            {
                ret = ret.Substring(0, 32);
            }
            return ret.ToLower();
        }
        /// <summary>
        /// DateTime时间格式转换为Unix时间戳格式
        /// </summary>
        /// <param name="time"> DateTime时间格式</param>
        /// <returns>Unix时间戳格式</returns>
        public int ConvertDateTimeInt(System.DateTime time)
        {
            // The epoch is shifted to local time so that subtracting it from a local DateTime.Now
            // gives Unix seconds.
            System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            return (int)(time - startTime).TotalSeconds;
        }

        [HttpPost]
        public object KeyCreateTest(OnlineParams entity)
        {
            string returnResult = "0";
            string KeyCreateInfo = "";
            try
            {
                string CustNo = "";
                string CustName = "";
                string AppId = "";
                string AppKey = "";
                string CustAuthKey = "";
                string VersionType = "";
                var onlineEntity = SysSettingBiz.Proxy.LoadByKey("online_custId", Sess.User.OrganNo);
                // On the first call the values come from the request and are saved as six
                // settings; on later calls the saved settings are read back.
                if (onlineEntity == null || string.IsNullOrWhiteSpace(onlineEntity.Value))
                {
                    CustNo = entity.online_custId;
                    CustName = entity.online_custname;
                    AppId = entity.online_AppId;
                    AppKey = entity.online_AppKey;
                    CustAuthKey = entity.online_CustAuthKey;
                    VersionType = entity.VersionType;
                    // One SysSetting instance is reused, and each SaveSet call is made right after
                    // its Id, Name and Value are set.
                    var saveEntity = new SysSetting();
                    saveEntity.Id = "online_custId";
                    saveEntity.Name = "客户编码";
                    saveEntity.Value = CustNo;
                    SysSettingBiz.Proxy.SaveSet(saveEntity);
                    saveEntity.Id = "online_custname";
                    saveEntity.Name = "客户名称";
                    saveEntity.Value = CustName;
                    SysSettingBiz.Proxy.SaveSet(saveEntity);
                    saveEntity.Id = "online_AppId";
                    saveEntity.Name = "经销商Id";
                    saveEntity.Value = AppId;
                    SysSettingBiz.Proxy.SaveSet(saveEntity);
                    saveEntity.Id = "online_AppKey";
                    saveEntity.Name = "";
                    saveEntity.Value = AppKey;
                    SysSettingBiz.Proxy.SaveSet(saveEntity);
                    saveEntity.Id = "online_CustAuthKey";
                    saveEntity.Name = "";
                    saveEntity.Value = CustAuthKey;
                    SysSettingBiz.Proxy.SaveSet(saveEntity);
                    saveEntity.Id = "online_VersionType";
                    saveEntity.Name = "";
                    saveEntity.Value = VersionType;
                    SysSettingBiz.Proxy.SaveSet(saveEntity);
                }
                else
                {
                    CustNo = onlineEntity.Value;
                    // These reads assume each of the settings saved in the first branch exists for
                    // the session user's organization.
                    CustName = SysSettingBiz.Proxy.LoadByKey("online_custname", Sess.User.OrganNo).Value;
                    AppId = SysSettingBiz.Proxy.LoadByKey("online_AppId", Sess.User.OrganNo).Value;
                    AppKey = SysSettingBiz.Proxy.LoadByKey("online_AppKey", Sess.User.OrganNo).Value;
                    CustAuthKey = SysSettingBiz.Proxy.LoadByKey("online_CustAuthKey", Sess.User.OrganNo).Value;
                    VersionType = SysSettingBiz.Proxy.LoadByKey("online_VersionType", Sess.User.OrganNo).Value;
                }
                var Timestamp = ConvertDateTimeInt(DateTime.Now);
                var UserId = Sess.User.ID;
                var UserName = Sess.User.Name;
                var Mobile = "";
                var Email = "";
                //制作sign参数
                SortedDictionary<string, string> signDic = new SortedDictionary<string, string>();
                // The sorted sign order is AppId, AppKey, CustAuthKey, CustName, CustNo.
                signDic.Add("CustNo", CustNo.ToString());
                signDic.Add("CustName", CustName);
                signDic.Add("AppId", AppId);
                signDic.Add("AppKey", AppKey);
                signDic.Add("CustAuthKey", CustAuthKey);
                StringBuilder signSb = new StringBuilder();
                foreach (var item in signDic)
                {
                    signSb.Append(string.Format("{0}={1}&", item.Key, item.Value));
                }
                string sign = EnMD5(EnSHA1(signSb.ToString().TrimEnd(new char[] { '&' })));
                //制作authStr加密参数

                string authKey = AppKey.Substring(0, 1) + CustAuthKey.Substring(0, 3) + CustAuthKey.Substring(CustAuthKey.Length - 3, 3) + AppKey.Substring(AppKey.Length - 1, 1);
                // The DES key above uses the first character of AppKey, the first three and last
                // three of CustAuthKey, and the last character of AppKey. For example, "k123z" and
                // "abcdefgh" give "kabcfghz". A CustAuthKey shorter than three characters or an
                // empty AppKey throws ArgumentOutOfRangeException, which is rethrown.
                SortedDictionary<string, string> authDic = new SortedDictionary<string, string>();
                authDic.Add("CustNo", CustNo.ToString());
                authDic.Add("Timestamp", Timestamp.ToString());
                authDic.Add("AppId", AppId);
                authDic.Add("AppKey", AppKey);
                authDic.Add("CustAuthKey", CustAuthKey);
                authDic.Add("UserId", UserId);
                authDic.Add("UserName", UserName);
                authDic.Add("Mobile", Mobile);
                authDic.Add("Email", Email);
                StringBuilder authSb = new StringBuilder();
                foreach (var item in authDic)
                {
                    authSb.Append(string.Format("{0}={1}&", item.Key, item.Value));
                }
                // The auth string keeps its trailing "&", unlike the sign string.
                string authEncrypt = Encrypt(authSb.ToString(), authKey);

                // CustName and the Base64 auth value are URL-encoded, because Base64 can contain
                // "+", "/" and "="; the hex sign needs no encoding.
                KeyCreateInfo = string.Format("custno={0}&custname={1}&sign={2}&auth={3}", CustNo, UrlEnCode(CustName), sign, UrlEnCode(authEncrypt));
                returnResult = "1";
            }
            catch (Exception)
            {
                throw;
            }
            return new
            {
                result = returnResult,
                KeyCreateInfo = KeyCreateInfo
            };
        }
        /// <summary>
        /// DES加密字符串
        /// </summary>
        /// <param name="str">待加密字符串</param>
        /// <param name="key">8位密钥</param>
        /// <returns>加密后的字符串</returns>
        public string Encrypt(string str, string key)
        {
            // The text is encrypted as UTF-16 bytes, and the cipher bytes are returned as Base64.
            return System.Convert.ToBase64String(Encrypt(System.Text.UnicodeEncoding.Unicode.GetBytes(str), key));
        }
        /// <summary>
        /// DES加密字节数组
        /// </summary>
        /// <param name="data">待加密数据</param>
        /// <param name="key">8位密钥</param>
        /// <returns>加密后的字节数组</returns>
        public byte[] Encrypt(byte[] data, string key)
        {
            // The normalized 8-character key serves as both the DES key and the IV. The defaults
            // of DESCryptoServiceProvider (CBC with PKCS7 padding) apply, so the output length is
            // a multiple of 8.
            key = makeDesKey(key);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            des.Key = ASCIIEncoding.ASCII.GetBytes(key);
            des.IV = ASCIIEncoding.ASCII.GetBytes(key);

            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(data, 0, data.Length);
            cs.FlushFinalBlock();
            return ms.ToArray();
        }
        private string makeDesKey(string key)
        {
            // Non-alphanumeric characters become "$", short keys are padded with "@", and long
            // keys are cut to 8 characters. For example, "ab-c" becomes "ab$c@@@@".
            return Regex.Replace(key, "[^0-9a-zA-Z]", "$").PadRight(8, '@').Substring(0, 8);
        }
        /// <summary>
        /// URLEncode编码
        /// </summary>
        /// <param name="str">源字符串</param>
        /// <returns>编码后的字符串</returns>
        public string UrlEnCode(string str)
        {
            // HttpUtility.UrlEncode writes spaces as "+".
            return HttpUtility.UrlEncode(str);
        }

    }
}
