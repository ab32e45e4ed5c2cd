using System.Xml.Serialization;

namespace JalnoVo
{
    /// <summary>
    /// 微信卡接口返回值
    /// </summary>
    [XmlRoot(ElementName = "ResultEntity")]
    public class WXInterfaceReturnInfo
    {
        /// <summary>
        /// 返回值
        /// </summary>
        public bool resultBool { get; set; }

        /// <summary>
        /// 返回错误编码
        /// </summary>
        public string errorCode { get; set; }

        /// <summary>
        /// 返回错误说明
        /// </summary>
        public string resultError { get; set; }

        /// <summary>
        /// 线上服务器的返回编码
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 线上服务器返回的status
        /// </summary>
        public string OnlineStatus { get; set; }

    }

}
