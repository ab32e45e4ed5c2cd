/*
 * Checks GET query signatures the same way as SignCheckFilterAttribute, with two differences: it
 * mixes a fixed signkey pair into the hashed text, and it trims whitespace around the received
 * sign. The key is never read from the query. Instead it joins the sorted pairs under the name
 * signkey. A mismatch throws SignException.
 */
using PelmeRa.Bll;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace PelmeRa.Web.PosApi.Framework
{
    public class SignElsCheckFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            if (actionContext.Request.Method != HttpMethod.Get)
            {
                return;
            }
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (var pair in actionContext.Request.GetQueryNameValuePairs())
            {
                var key = pair.Key.ToLower();
                if (!string.IsNullOrEmpty(key) && !dic.ContainsKey(key))
                {
                    dic.Add(key, pair.Value);
                }
            }
            // signkey sorts among the other lower-cased names, so for ?b=2&a=1 the hashed text is
            // a=1&b=2&signkey= followed by the key.
            dic.Add("signkey", "YOUR_SIGN_KEY");
            if (dic.Count(i => i.Key != "sign") < 1)
            {
                return;
            }

            string sign = dic.ContainsKey("sign") ? dic["sign"] : "";
            var sortedPairs = dic.Where(i => i.Key != "sign").OrderBy(i => i.Key).Select(i => string.Format("{0}={1}", i.Key, i.Value));
            string toSign = string.Join("&", sortedPairs);
            string signResult = MD5Encrypt(toSign);

            // The comparison is exact and case-sensitive after trimming, so the client must send
            // uppercase unpadded hex.
            if (!string.Equals(sign.Trim(), signResult))
            {
                throw new SignException();
            }
            base.OnActionExecuting(actionContext);
        }

        private string MD5Encrypt(string source)
        {
            string strResult = source;
            String strUserName = "";
            byte[] result = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.UTF8Encoding.UTF8.GetBytes(strResult));
            for (int i = 0; i < result.Length; i++)
            {
                // Writes the same unpadded uppercase hex per byte as the other sign filter.
                strUserName = strUserName + result[i].ToString("X");
            }
            return strUserName;
        }
    }
}
