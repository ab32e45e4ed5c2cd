/*
 * Serves the system-initialization screen and a few related lookups as Web API actions. Load
 * gathers the three auto-numbering switches, the licensed customer name and the dictionary lists
 * the form needs. Save validates the submitted SystemInitParams through TryValidate, then hands
 * them to SystemInitBiz and re-saves the store information in the authorization data.
 * KeyCreateTest stores or reads the online customer credentials in SysSetting and builds a signed,
 * DES-encrypted query string with the hashing and encryption helpers further down. The remaining
 * actions read settings and permissions for the current session user.
 */
using PelmeRa.Model;
using LanteTec.Model;
using ZalvoRa.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Text.RegularExpressions;
using BelneFen;
using System.Configuration;
using System.Web.Security;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using PelmeRa.Bll;
using PelmeRa.Bll.DictTable;
using PelmeRa.Bll.Retail;
using System.Data;
using PelmeRa.Model.Retail;
using PelmeRa.Web.Auth;

namespace PelmeRa.Web.Controllers.Home
{
    public class SystemInitController : ApiController
    {
        [HttpGet]
        public object Load()
        {
            // Each auto-numbering switch is true only when its setting exists with Value "1". A
            // missing setting leaves the SystemInitParams default in place.
            SystemInitParams model = new SystemInitParams();
            //初始化编码方式
            SysSetting ItemAutId = SysSettingBiz.Proxy.LoadByKey("Base_Item_AutoId", ""); //商品自动编号方式
            if (ItemAutId != null)
            {
                model.ItemAutoId = ((ItemAutId.Value == "1") ? true : false);
            }
            SysSetting SupplierAutoId = SysSettingBiz.Proxy.LoadByKey("Purchase_Supplier_AutoId", ""); //供应商自动编号方式
            if (SupplierAutoId != null)
            {
                model.SupplierAutoId = ((SupplierAutoId.Value == "1") ? true : false);
            }

            SysSetting CustomerAutoId = SysSettingBiz.Proxy.LoadByKey("Sales_Customer_AutoId", ""); //客户自动编号方式
            if (CustomerAutoId != null)
            {
                model.CustomerAutoId = ((CustomerAutoId.Value == "1") ? true : false);
            }


            // CompanyId is fixed at "00" and the name comes from the authorization analysis. Save
            // later writes both back through AuthUtil.SaveStoreInfo.
            string custName = AuthUtil.GetAuthListAnalysis(null).GetCustName();
            model.CompanyName = custName;
            model.CompanyId = "00";

            // The supplier, customer and item region entries all come from the same RegionLevels
            // and RegionLength dictionaries, and ItemClsLength also reuses RegionLength. Only
            // ItemClsLevels and the three auto-id type lists have their own keys.
            var dict = new
            {
                model = model,
                data = new
                {
                    region_levels = DictTableBiz.Proxy.GetDict("RegionLevels", "1=1"),
                    region_length = DictTableBiz.Proxy.GetDict("RegionLength", "1=1"),
                    SupplierRegion_levels = DictTableBiz.Proxy.GetDict("RegionLevels", "1=1"),
                    SupplierRegion_length = DictTableBiz.Proxy.GetDict("RegionLength", "1=1"),
                    CustomerRegion_levels = DictTableBiz.Proxy.GetDict("RegionLevels", "1=1"),
                    CustomerRegion_length = DictTableBiz.Proxy.GetDict("RegionLength", "1=1"),
                    ItemRegion_levels = DictTableBiz.Proxy.GetDict("RegionLevels", "1=1"),
                    ItemRegion_length = DictTableBiz.Proxy.GetDict("RegionLength", "1=1"),
                    ItemClsLevels = DictTableBiz.Proxy.GetDict("ItemClsLevels", "1=1"),
                    ItemClsLength = DictTableBiz.Proxy.GetDict("RegionLength", "1=1"),
                    AutIdType = DictTableBiz.Proxy.GetDict("ItemAutIdType", "1=1"),
                    SupplierAutoIdType = DictTableBiz.Proxy.GetDict("SupplierAutoIdType", "1=1"),
                    CustomerAutoIdType = DictTableBiz.Proxy.GetDict("CustomerAutoIdType", "1=1"),
                }
            };
            return dict;
        }

        [HttpGet]
        public object GetAddress()
        {
            // O2OToshopAdd comes from the application config. The customer id is looked up for the
            // user's OrganNo and falls back to an empty string when no setting exists.
            var address = ConfigurationManager.AppSettings["O2OToshopAdd"];
            var custIdSetting = SysSettingBiz.Proxy.LoadByKey("online_custId", Sess.User.OrganNo);
            var custId = custIdSetting == null ? "" : custIdSetting.Value;
            return new
            {
                address=address,
                custId = custId
            };
        }

        [HttpGet]
        public object GetRole()
        {
            // This asks whether the user holds the named right on function "1701". The client
            // receives the text "TRUE" or "FALSE" rather than a boolean, because bool.ToString()
            // is upper-cased.
            var funcId = "1701";
            var rightName = "浏览";
            var pamissions = false;

            if (SysFuncBiz.Proxy.GetFuncGrant(Sess.User.ID, funcId, rightName))
            {
                pamissions = true;
            }

            return new
            {
                data = pamissions.ToString().ToUpper()
            };
        }

        [HttpGet]
        public object KeyCreateTest()
        {
            // Credentials are taken from the request only while no non-blank online_custId is
            // stored for the user's organization. Once one is stored, request values are ignored
            // and all five settings are read back.
            var custId = "";
            var custName = "";
            var appId = "";
            var appKey = "";
            var custAuthKey = "";

            var existsCustName = SysSettingBiz.Proxy.LoadByKey("online_custId", Sess.User.OrganNo);

            if (existsCustName == null || string.IsNullOrWhiteSpace(existsCustName.Value))
            {
                custId = HttpContext.Current.Request["custId"];
                custName = HttpContext.Current.Request["CustName"];
                appId = HttpContext.Current.Request["AppID"];
                appKey = HttpContext.Current.Request["AppKey"];
                custAuthKey = HttpContext.Current.Request["CustAuthKey"];

                // Returns an empty data string unless custId is present, AppKey is non-empty and
                // CustAuthKey has at least three characters. The key derivation below takes the
                // first and last character of AppKey and the first and last three characters of
                // CustAuthKey.
                if (custId == null || string.IsNullOrEmpty(appKey) || custAuthKey == null || custAuthKey.Length < 3)
                {
                    return new { data = "" };
                }

                // One SysSetting instance is reused for all five writes, with Id, Name and Value
                // reassigned before each SaveSet call.
                SysSetting setting = new SysSetting();

                setting.Id = "online_custId";
                setting.Name = "客户编码";
                setting.Value = custId;
                SysSettingBiz.Proxy.SaveSet(setting);

                setting.Id = "online_custname";
                setting.Name = "客户名称";
                setting.Value = custName;
                SysSettingBiz.Proxy.SaveSet(setting);

                setting.Id = "online_AppId";
                setting.Name = "经销商Id";
                setting.Value = appId;
                SysSettingBiz.Proxy.SaveSet(setting);

                setting.Id = "online_AppKey";
                setting.Name = "";
                setting.Value = appKey;
                SysSettingBiz.Proxy.SaveSet(setting);

                setting.Id = "online_CustAuthKey";
                setting.Name = "";
                setting.Value = custAuthKey;
                SysSettingBiz.Proxy.SaveSet(setting);
            }
            else
            {
                // This branch expects the four companion keys to exist for the same OrganNo, since
                // .Value is read from each lookup directly.
                custId = existsCustName.Value;
                custName = SysSettingBiz.Proxy.LoadByKey("online_custname", Sess.User.OrganNo).Value;
                appId = SysSettingBiz.Proxy.LoadByKey("online_AppId", Sess.User.OrganNo).Value;
                appKey = SysSettingBiz.Proxy.LoadByKey("online_AppKey", Sess.User.OrganNo).Value;
                custAuthKey = SysSettingBiz.Proxy.LoadByKey("online_CustAuthKey", Sess.User.OrganNo).Value;
            }

            // Seconds since the Unix epoch, placed in the encrypted auth payload. Mobile and email
            // are sent as empty values.
            long timestamp = ConvertDateTimeInt(DateTime.Now);
            var operId = Sess.User.ID;
            var operName = Sess.User.Name;
            var mobile = "";
            var email = "";

            // SortedDictionary orders keys with the default string comparer, so the pairs are
            // joined as AppId, AppKey, CustAuthKey, CustName, CustNo whatever the insertion order.
            SortedDictionary<string, string> signDic = new SortedDictionary<string, string>();
            //添加Key
            signDic.Add("CustNo", custId.ToString());
            signDic.Add("CustName", custName);
            signDic.Add("AppId", appId);
            signDic.Add("AppKey", appKey);
            signDic.Add("CustAuthKey", custAuthKey);

            StringBuilder signbuilder = new StringBuilder();
            foreach (var item in signDic)
            {
                signbuilder.Append(string.Format("{0}={1}&", item.Key, item.Value));
            }
            // The joined pairs, without the trailing &, are hashed to lowercase SHA1 hex. That hex
            // string is hashed again to lowercase MD5 hex, giving a 32-character sign.
            string sing = EnMD5(EnSHA1(signbuilder.ToString().TrimEnd('&')));
            // The key takes one character from each end of AppKey and three from each end of
            // CustAuthKey. For example, AppKey "abcd" with CustAuthKey "123456" gives "a123456d",
            // always eight characters.
            string authKey = appKey.Substring(0, 1) + custAuthKey.Substring(0, 3) + custAuthKey.Substring(custAuthKey.Length - 3, 3) + appKey.Substring(appKey.Length - 1, 1);

            SortedDictionary<string, string> authDic = new SortedDictionary<string, string>();
            //添加Key
            authDic.Add("CustNo", custId.ToString());
            authDic.Add("Timestamp", timestamp.ToString());
            authDic.Add("AppId", appId);
            authDic.Add("AppKey", appKey);
            authDic.Add("CustAuthKey", custAuthKey);
            authDic.Add("UserId", operId);
            authDic.Add("UserName", operName);
            authDic.Add("Mobile", mobile);
            authDic.Add("Email", email);

            // Unlike the sign string, this payload keeps its trailing & when it is encrypted.
            StringBuilder authbuilder = new StringBuilder();
            foreach (var item in authDic)
            {
                authbuilder.Append(string.Format("{0}={1}&", item.Key, item.Value));
            }
            string authinfo = Encrypt(authbuilder.ToString(), authKey);

            // custname and the Base64 auth value are URL-encoded because Base64 can contain +, /
            // and =. custno and the hex sign are inserted unchanged.
            return new
            {
                data = string.Format("custno={0}&custname={1}&sign={2}&auth={3}", custId, UrlEnCode(custName), sing, UrlEnCode(authinfo))
            };
        }

        /// <summary>
        /// Subtracts the Unix epoch, converted to local time, from a local time to give elapsed
        /// seconds. The result is truncated to int.
        /// </summary>
        private int ConvertDateTimeInt(System.DateTime time)
        {
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            return (int)(time - startTime).TotalSeconds;
        }

        /// <summary>
        /// Each hash byte is written as two lowercase hex digits, so a 16-byte MD5 digest becomes a
        /// 32-character string.
        /// </summary>
        public string EnMD5(string str)
        {
            byte[] buffer = Encoding.GetEncoding("UTF-8").GetBytes(str);
            buffer = new MD5CryptoServiceProvider().ComputeHash(buffer);
            string ret = "";
            for (int i = 0; i < buffer.Length; i++)
                ret += buffer[i].ToString("x").PadLeft(2, '0');
            if (ret.Length > 32)
            {
                ret = ret.Substring(0, 32);
            }

            return ret.ToLower();
        }

        /// <summary>
        /// HashPasswordForStoringInConfigFile returns uppercase hex, so the result is lowercased
        /// like the MD5 output.
        /// </summary>
        public string EnSHA1(string str)
        {
            return FormsAuthentication.HashPasswordForStoringInConfigFile(str, "SHA1").ToLower();
        }

        /// <summary>
        /// The text is encoded as UTF-16 via Encoding.Unicode, so each character adds two bytes to
        /// the plaintext before DES and Base64.
        /// </summary>
        public string Encrypt(string str, string key)
        {
            return Convert.ToBase64String(Encrypt(Encoding.Unicode.GetBytes(str), key));
        }

        public string UrlEnCode(string str)
        {
            return System.Web.HttpUtility.UrlEncode((str));
        }

        /// <summary>
        /// The normalized eight-character key is used as both the DES key and the IV, with the
        /// provider's default CBC mode and PKCS7 padding. FlushFinalBlock must run before ToArray,
        /// or the padded last block would be missing from the stream.
        /// </summary>
        public byte[] Encrypt(byte[] data, string key)
        {
            ///使用C#合作伙伴提供的密钥(key)对字符串进行des加密
            key = makeDesKey(key);
            //执行des加密
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            des.Key = Encoding.ASCII.GetBytes(key);
            des.IV = Encoding.ASCII.GetBytes(key);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(data, 0, data.Length);
            cs.FlushFinalBlock();
            return ms.ToArray();
        }

        /// <summary>
        /// Characters outside 0-9a-zA-Z become $, short keys are padded with @ and long ones are
        /// cut to eight. For example, "a1-3" becomes "a1$3@@@@". DES needs exactly eight key bytes.
        /// </summary>
        private string makeDesKey(string key)
        {
            return System.Text.RegularExpressions.Regex.Replace(key, "[^0-9a-zA-Z]", "$").PadRight(8, '@').Substring(0, 8);
        }

        /// <summary>
        /// 软件初始化保存
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public object Save(SystemInitParams model)
        {
            // Status 1 reports a validation failure, 2 an exception while saving and 0 success.
            // TryValidate runs outside the try, so an exception it raises is not turned into
            // status 2.
            string message;
            //校验数据
            if (!TryValidate(out message, model))
            {
                return new { status = 1, msg = message };
            }
            //保存业务数据
            try
            {
                // SystemInitBiz saves first, then the store id and name are copied into the
                // authorization data. If the second call throws, its message is returned even
                // though the first call has completed.
                SystemInitBiz.Proxy.SaveSystemInit(model);
                //重新保存授权信息中的机构信息
                AuthUtil.SaveStoreInfo(model.CompanyId, model.CompanyName);
            }
            catch (Exception ex)
            {
                return new { status = 2, msg = "保存失败：" + ex.Message };
            }
            return new { status = 0 };
        }

        [HttpGet]
        public bool IsInit()
        {
            // Looked up per OperBranchId. Returns true only when the System_Init setting exists
            // and equals "0", so a missing setting reads as false.
            var setting = SysSettingBiz.Proxy.LoadByKey("System_Init", Sess.User.OperBranchId);
            return setting != null && setting.Value == "0";
        }

        /// <summary>
        /// 巷打印Key验证入口
        /// </summary>
        [HttpGet]
        public bool GetEvtatixFlag()
        {
            // Returns true when the first row has an EvtatixCustID but no EvtatixCustKey, and also
            // when reading the data throws. No rows, or a complete id and key pair, give false.
            bool flag = false;
            try
            {
                DataTable dtEvtatixAppIdKey = EvtatixBranchSetBiz.Proxy.GetEvtatixBranchSetData("*");
                if (dtEvtatixAppIdKey != null && dtEvtatixAppIdKey.Rows.Count > 0)
                {
                    string appId = BaseUtil.VarToStr(dtEvtatixAppIdKey.Rows[0]["EvtatixCustID"]).Trim();
                    string appKey = BaseUtil.VarToStr(dtEvtatixAppIdKey.Rows[0]["EvtatixCustKey"]).Trim();

                    if (!string.IsNullOrEmpty(appId) && string.IsNullOrEmpty(appKey))
                    {
                        flag = true;
                    }
                }
            }
            catch (Exception)
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// 保存巷打印AppKey到系统档案
        /// </summary>
        /// <param name="data"></param>
        [HttpPost]
        public bool SaveEvtatixSeting(EvtatixBranchSet data)
        {
            // Only EvtatixCustKey from the posted data is passed on. Any exception is swallowed
            // and reported as false.
            bool flag = false;
            try
            {
                EvtatixBranchSetBiz.Proxy.UpdateDefaultSet(data.EvtatixCustKey);
                flag = true;
            }
            catch (Exception)
            {
                flag = false;
            }
            return flag;
        }

        #region  参数检查

        /// <summary>
        /// Runs the item, supplier and customer checks in that order and stops at the first
        /// failure, with message set. Each enabled kind's serial length plus its prefix length must
        /// fit within 20 positions. Fields read with int.Parse must hold integers.
        /// </summary>
        private bool TryValidate(out string message, SystemInitParams model)
        {
            if (model.ItemAutoId)
            {
                //商品编码需要根据供应商编码，类别编码，地区编码设置来进行验证
                var itemAuthType = BaseUtil.VarToInt(model.AutIdLen);
                //获取基数
                var dictList = new List<int>();
                // For type "0" the allowed prefix lengths are multiples of the class segment
                // length up to levels × length. For example, length 2 with 3 levels gives 2, 4, 6.
                // A product of 0 fails immediately.
                if (model.AutIdType == "0")
                {
                    var levels = BaseUtil.VarToInt(model.ItemClsLevels);
                    var length = BaseUtil.VarToInt(model.ItemClsLength);
                    var max = levels * length;
                    if (max == 0)
                    {
                        message = "请完善商品类别信息!";
                        return false;
                    }
                    dictList = GetIntList(length, max);
                }
                else if (model.AutIdType == "1")
                {
                    // For type "1" the list comes from the stored region levels and segment
                    // length. A length of 0 or less leaves the list empty, which fails at the
                    // Count check below.
                    var length = SysSettingBiz.Proxy.getRegion_LevelLength();
                    var levels = SysSettingBiz.Proxy.getRegion_Levels();
                    var max = length * levels;
                    if (length > 0)
                    {
                        dictList = GetIntList(length, max);
                    }
                }
                else
                {
                    message = "请先选择前缀类别";
                    return false;
                }
                if (dictList.Count <= 0)
                {
                    message = "请完善商品类别信息!";
                    return false;
                }
                // An AutIdLen of 0 is accepted even though 0 is never in the list.
                if (!dictList.Contains(itemAuthType) && itemAuthType != 0)
                {
                    message = "只允许输入以下值：" + string.Join(",", dictList.ToArray());
                    return false;
                }

                if (string.IsNullOrEmpty(model.AutIdType))
                {
                    message = "请选择商品编码前缀。";
                    return false;
                }

                if (string.IsNullOrEmpty(model.ItemAutoIdLength))
                {
                    message = "请输入一位整数商品编码流水号。";
                    return false;
                }

                // The serial length must fit in what is left after the full class prefix. For
                // example, 3 levels of 2 leave 20 − 6 = 14 positions.
                if (model.AutIdType == "0")
                {
                    int itemClsLevels = int.Parse(model.ItemClsLevels);
                    int itemClsLength = int.Parse(model.ItemClsLength);
                    int itemintinterval = 20 - (itemClsLength * itemClsLevels);
                    if (int.Parse(model.ItemAutoIdLength) > itemintinterval)
                    {
                        message = "商品编码流水号不能大于" + itemintinterval.ToString();
                        return false;
                    }
                }

                // A supplier-prefixed item code requires supplier auto-numbering to be configured.
                // The room left is 20 minus the supplier serial length minus the supplier region
                // prefix. For example, serial 4 with 2 levels of 3 leaves 10, so an item serial
                // above 10 fails. When nothing is left, only "0" is accepted.
                if (model.AutIdType == "1")
                {
                    if (model.SupplierAutoId && model.SupplierAutoIdType != "" && model.SupplierAutoIdLength != "")
                    {
                        int itemAutoIdLength = int.Parse(model.SupplierAutoIdLength);
                        int itemRegionLevels = int.Parse(model.SupplierRegionLevels);
                        int itemRegionLength = int.Parse(model.SupplierRegionLength);
                        int itemintinterval = 20 - itemAutoIdLength - (itemRegionLevels * itemRegionLength);
                        if (itemintinterval < 0)
                        {
                            message = "供应商编码流水号不能大于" + (20 - (itemRegionLevels * itemRegionLength)).ToString();
                            return false;
                        }

                        if (itemintinterval == 0)
                        {
                            if (model.ItemAutoIdLength != "0")
                            {
                                message = "前缀供应商编码+位数已达到编码位数上限，商品编码流水号只能为0。";
                                return false;
                            }
                        }
                        else if (int.Parse(model.ItemAutoIdLength) > itemintinterval)
                        {
                            message = "商品编码流水号不能大于" + itemintinterval.ToString();
                            return false;
                        }
                    }
                    else
                    {
                        message = "请完善供应商编码信息。";
                        return false;
                    }
                }
            }
            // Both supplier region fields must be non-empty, and the serial must fit in what the
            // prefix leaves. For example, 2 levels of 3 allow a serial of at most 14.
            if (model.SupplierAutoId)
            {
                if (string.IsNullOrEmpty(model.SupplierAutoIdType))
                {
                    message = "请选择供应商编码前缀。";
                    return false;
                }

                if (string.IsNullOrEmpty(model.SupplierAutoIdLength))
                {
                    message = "请输入一位整数供应商编码流水号。";
                    return false;
                }
                if (model.SupplierRegionLevels != "" && model.SupplierRegionLength != "")
                {
                    int itemRegionLevels = int.Parse(model.SupplierRegionLevels);
                    int itemRegionLength = int.Parse(model.SupplierRegionLength);
                    int itemintinterval = 20 - (itemRegionLevels * itemRegionLength);
                    if (int.Parse(model.SupplierAutoIdLength) > itemintinterval)
                    {
                        message = "供应商编码流水号不能大于" + itemintinterval.ToString();
                        return false;
                    }
                }
                else
                {
                    message = "请完善供应商编码信息。";
                    return false;
                }
            }
            if (model.CustomerAutoId)
            {
                if (string.IsNullOrEmpty(model.CustomerAutoIdType))
                {
                    message = "请选择客户编码前缀。";
                    return false;
                }

                if (string.IsNullOrEmpty(model.CustomerAutoIdLength))
                {
                    message = "请输入一位整数客户编码流水号。";
                    return false;
                }
                // The customer serial plus the region prefix may not exceed 20. For example, with
                // 3 levels of 4 the message reports a maximum of 8.
                int customerLevels = int.Parse(model.CustomerRegionLevels);
                int customerLength = int.Parse(model.CustomerRegionLength);
                int customerautoId = int.Parse(model.CustomerAutoIdLength);
                int interval = 20 - customerautoId - (customerLength * customerLevels);
                if (interval < 0)
                {
                    message = "客户编码流水号不能大于" + (20 - customerLength * customerLevels).ToString();
                    return false;
                }
            }

            message = "";
            return true;
        }
        #endregion
        /// <summary>
        /// Returns min, 2×min and so on up to max inclusive. For example, (2, 6) gives 2, 4, 6 and
        /// (4, 10) gives 4, 8. min is expected to be positive; the callers rule out a zero length
        /// before calling.
        /// </summary>
        private List<int> GetIntList(int min, int max)
        {
            var result = new List<int>();
            for (int i = min; i <= max; i += min)
            {
                result.Add(i);
            }
            return result;

        }
    }
}
