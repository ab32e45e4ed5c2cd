namespace PelmeRa.Web.Auth.Evtatix.Model
{
    /// <summary>
    /// 校验记录（每次授权校验的结果，上报授权平台）
    /// </summary>
    public class ValidationRecAuth
    {
        /// <summary>
        /// 客户号
        /// </summary>
        public string custId { get; set; }
        /// <summary>
        /// 授权客户名称
        /// </summary>
        public string authCustName { get; set; }
        /// <summary>
        /// 实际客户名称
        /// </summary>
        public string realCustName { get; set; }
        /// <summary>
        /// 客户服务器上的硬件码
        /// </summary>
        public string harewareCodeOnClientSrv { get; set; }
        /// <summary>
        /// 授权中心的硬件码
        /// </summary>
        public string hardwareCodeOnIdcServer { get; set; }
        /// <summary>
        /// 客户服务器上的SN
        /// </summary>
        public string snOnClientSrv { get; set; }
        /// <summary>
        /// 授权中心的SN
        /// </summary>
        public string snOnIdcServer { get; set; }
        /// <summary>
        /// 客户服务器上核心DLL的哈希
        /// </summary>
        public string coreDllHashCodeOnClientSrv { get; set; }
        /// <summary>
        /// 是否有效：1有效，0无效
        /// </summary>
        public string isValid { get; set; }
        /// <summary>
        /// 校验时间
        /// </summary>
        public string validationDate { get; set; }
        /// <summary>
        /// 操作时间
        /// </summary>
        public string operDate { get; set; }
        /// <summary>
        /// 校验摘要
        /// </summary>
        public string validationSummary { get; set; }
    }
}
