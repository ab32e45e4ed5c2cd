/*
 * Turns objects into UTF-8 JSON streams, optionally encrypted with GlobalAssetS.EncryptKey, and
 * reads AppSettings values in lower case. It also builds a request signature and a seconds-based
 * timestamp. GetSign takes four fields of a BaseRequest, sorts them by key, and joins them into a
 * query-style string. It Base64-encodes that string, keeps at most 128 characters, and hashes it
 * with the public MD5Encoding overload. That overload appends a secret as a salt and hands off to
 * the private overload for the hex MD5 digest.
 */
using TellaVan.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.ServiceModel.Web;
using System.Text;

namespace TellaVan
{
    /// <summary>
    /// 全局 常用类
    /// </summary>
    public class GlobalUtil
    {
        /// <summary>
        /// 实体类转Json
        /// </summary>
        /// <param name="obj"></param>
        public static Stream ObjToJsonStream(object obj, bool isEncry = true)
        {
            string enobj = JsonConvert.SerializeObject(obj);

            string add = "";
            if (isEncry)
            {
                // The serialized JSON and the shared key go to DecryUtil.EncryPBString, and its
                // string result is what gets streamed.
                add = DecryUtil.EncryPBString(enobj, GlobalAssetS.EncryptKey);
            }
            else {
                add = enobj;
            }

            // The new MemoryStream starts at position 0, so the caller can read it from the
            // beginning without seeking.
            MemoryStream msout = new MemoryStream(UTF8Encoding.UTF8.GetBytes(add));

            return msout;
        }

        /// <summary>
        /// 从AppSetting 获取 Key 的值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetAppSetting(string key)
        {
            string value_str = ConfigurationManager.AppSettings[key].ToLower();
            return value_str;
        }

        #region 验证类相关
        /// <summary>
        /// 获取签名
        /// </summary>
        /// <returns></returns>
        public static string GetSign(Evtatix.Model.BaseRequest baseRequest)
        {
            string val = string.Empty;

            //1.组装 验签对象 
            Dictionary<string, string> dicSign = new Dictionary<string, string>();

            // Dictionary.Add throws on a duplicate key, so each of the four field names may appear
            // only once here.
            dicSign.Add("custId",baseRequest.custId);
            dicSign.Add("ipAddr", baseRequest.ipAddr);
            dicSign.Add("timestamp", baseRequest.timestamp);
            dicSign.Add("erpVersion", baseRequest.erpVersion);

            //2.按字母表升序排序 
            var dictionary = from objDic in dicSign orderby objDic.Key ascending select objDic;

            //3.拼接加密字符串
            StringBuilder stringA = new StringBuilder();
            // Sorted key order is custId, erpVersion, ipAddr, timestamp, giving for example
            // "custId=1&erpVersion=2&ipAddr=3&timestamp=4&" before the trim.
            foreach (KeyValuePair<string, string> kv in dictionary)
            {
                string key = kv.Key;
                string value = kv.Value;

                stringA.Append(key + "=" + value + "&");
            }
            // Drops the trailing '&' left by the loop. The dictionary always holds four entries,
            // so the string is never empty here.
            string strSign = stringA.ToString().Substring(0, stringA.ToString().Length-1);

            //4.Base64转码 
            byte[] bytes = Encoding.UTF8.GetBytes(strSign);
            string base64Str = Convert.ToBase64String(bytes);
            if (base64Str.Length> 128)
            {
                base64Str = base64Str.Substring(0, 128);
            }

            //5.添加秘钥
            string secretkey= "<sign-secret-key>";

            // Only the inner part of the secret is used as the salt: two characters are removed
            // from each end.
            secretkey = secretkey.Substring(2, secretkey.Length - 4);

            //6.MD5加密 
            val = MD5Encoding(base64Str,secretkey);

            return val;
            
        }
        //验证Sign
        private static string MD5Encoding(string rawPass)
        {
            MD5 md5Hasher = MD5.Create();
            // 将输入字符串转换为字节数组并计算哈希数据 
            byte[] data = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(rawPass));
            // 创建一个 Stringbuilder 来收集字节并创建字符串
            StringBuilder sBuilder = new StringBuilder();
            // 循环遍历哈希数据的每一个字节并格式化为十六进制字符串
            foreach (byte i in data)
            {
                // "x2" writes each byte as two lowercase hex digits, so the 16-byte MD5 digest
                // becomes a 32-character string.
                sBuilder.Append(i.ToString("x2"));
            }
            // 返回十六进制字符串
            return sBuilder.ToString();
        }

       public static string MD5Encoding(string rawPass, object salt) {
            // A null salt returns the input unhashed. Otherwise the salt's ToString() is appended
            // before hashing.
            if (salt == null)
                return rawPass;
               else
               return MD5Encoding(rawPass + salt.ToString()); 
        }
        #endregion

        #region 常用方法
        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <returns></returns>
        public static string GetTimeStamp()
        {
            // Convert.ToInt64 rounds the double seconds to a whole number, measured from the Unix
            // epoch to the local DateTime.Now reading.
            return Convert.ToInt64((DateTime.Now - new DateTime(1970, 1, 1,0,0,0,0)).TotalSeconds).ToString();
        }
        #endregion

    }


}
