namespace PelmeRa.Web.Auth.Evtatix.Model
{
    /// <summary>
    /// 授权平台返回的服务地址
    /// </summary>
    public class UrlAddrAuth
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 简称
        /// </summary>
        public string shortName { get; set; }
        /// <summary>
        /// 是否启用：1启用
        /// </summary>
        public string isEnable { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        public string addr { get; set; }
        /// <summary>
        /// 优先级
        /// </summary>
        public int priority { get; set; }
    }
}
