namespace Evtatix.Model
{
    /// <summary>
    /// 授权平台请求的公共参数：GlobalUtil.GetSign 据此计算签名。
    /// </summary>
    public class BaseRequest
    {
        /// <summary>
        /// 客户号
        /// </summary>
        public string custId { get; set; }

        /// <summary>
        /// 请求IP地址
        /// </summary>
        public string ipAddr { get; set; }

        /// <summary>
        /// 请求时间戳
        /// </summary>
        public string timestamp { get; set; }

        /// <summary>
        /// ERP版本号
        /// </summary>
        public string erpVersion { get; set; }
    }
}
