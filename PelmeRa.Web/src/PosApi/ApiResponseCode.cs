namespace PelmeRa.Web.PosApi
{
    /// <summary>
    /// 枚举接口返回结果类型
    /// </summary>
    public enum ApiResponseCode
    {
        /// <summary>
        /// 执行成功
        /// </summary>
        Success = 10,
        /// <summary>
        /// 签名验证失败
        /// </summary>
        SignValidFail = 11,
        /// <summary>
        /// 执行失败
        /// </summary>
        ExecuteFail = 12,
        /// <summary>
        /// 执行异常
        /// </summary>
        Exception = 20,
        /// <summary>
        /// 登录验证失败
        /// </summary>
        AuthValidFail = 30
    }
}
