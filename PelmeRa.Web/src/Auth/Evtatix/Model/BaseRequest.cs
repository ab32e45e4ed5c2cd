/*
 * Carries the common fields of a request to the auth service; the payload goes in reqData, the
 * version string is fixed, and the IP address is looked up again on every read.
 */
using System.Web;

namespace PelmeRa.Web.Auth.Evtatix.Model
{
    public class BaseRequest
    {
        /// <summary>
        /// Starts as "0", so a request that never sets custId still sends "0".
        /// </summary>
        private string _custId = "0";

        /// <summary>
        /// 客户号
        /// </summary>
        public string custId
        {
            get
            {
                return _custId;
            }
            // Null or empty input is stored as "0", so the getter never returns null or empty.
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    _custId = value;
                }
                else
                {
                    _custId = "0";
                }
            }
        }

        /// <summary>
        /// 请求来源的系统ERP或CRM 检索系统版本号
        /// </summary>
        public string erpVersion
        {
            get
            {
                return "V21.39.9.20230228";
            }
        }


        /// <summary>
        /// 请求IP地址
        /// </summary>
        public string ipAddr
        {
            // Read-only and computed on each get, so every read calls AuthUtil.GetIpAddr again.
            get
            {
                return AuthUtil.GetIpAddr();
            }
        }

        /// <summary>
        /// MD5签名，不区分编码大小，大写小写均可，按本文说明的规则计算
        /// </summary>
        public string sign { get; set; }

        /// <summary>
        /// 请求日期时间，必须与当前服务器时间相差10分钟内
        /// </summary>
        public string timestamp { get; set; }

        /// <summary>
        /// 下面的BaseBodyDTO内的参数
        /// </summary>
        public object reqData { get; set; }
    }
}
