using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CybeLix
{
    /// <summary>
    /// 接口签名生成器
    /// </summary>
    public class SignHelper
    {
        /// <summary>
        /// 根据参数表生成签名
        /// </summary>
        /// <param name="queryString">参数表</param>
        /// <returns>MD5签名串</returns>
        public static string Sign(string queryString)
        {
            if (string.IsNullOrEmpty(queryString))
            {
                return "";
            }
            //生成MD5签名
            Dictionary<string, string> unordered = new Dictionary<string, string>();
            // Pairs without '=' are skipped; keys are lowercased, values keep their case, and a
            // value may itself contain '=' since only the first one splits.
            foreach (string item in queryString.Split('&'))
            {
                if (!item.Contains("="))
                    continue;

                int pos = item.IndexOf('=');
                string key = item.Substring(0, pos).ToLower();
                string val = item.Substring(pos + 1);
                // On repeated keys, compared after lowercasing, the first value wins.
                if (!unordered.ContainsKey(key))
                {
                    unordered.Add(key, val);
                }
            }
            // Example: "b=2&A=1&a=3" is signed as "a=1&b=2".
            var sorted = from pair in unordered
                         orderby pair.Key ascending
                         select string.Format("{0}={1}", pair.Key, pair.Value);
            string newQueryString = string.Join("&", sorted);
            string markString = MD5Encrypt(newQueryString);//生成MD5字符串
            return markString;
        }

        /// <summary>
        /// 生成MD5字符串
        /// </summary>
        /// <param name="source">原始字符串</param>
        /// <returns>MD5字符串</returns>
        public static string MD5Encrypt(string source)
        {
            string str = source;
            string strResult = "";
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] bResult = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
            for (int i = 0; i < bResult.Length; i++)
            {
                // Hex without zero padding: byte 0x0A gives "A", so the result can be shorter than
                // 32 characters.
                strResult += bResult[i].ToString("X");
            }
            return strResult;
        }
    }
}
