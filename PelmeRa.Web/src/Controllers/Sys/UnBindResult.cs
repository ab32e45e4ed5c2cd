namespace PelmeRa.Web.Controllers.Sys
{
    /// <summary>
    /// Plain result holder. Every field is a string, and the lower-case names are used as they
    /// stand.
    /// </summary>
    public class UnBindResult
    {
        /// <summary>
        /// 正确结果
        /// </summary>
        public string data { get; set; }
        /// <summary>
        /// 错误extInfo
        /// </summary>
        public string extInfo { get; set; }
        /// <summary>
        /// 错误code
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 错误msg
        /// </summary>
        public string msg { get; set; }
        /// <summary>
        /// 错误返回开发者信息
        /// </summary>
        public string devmsg { get; set; }

        /// <summary>
        /// IsOk is text, not a bool, so callers compare strings.
        /// </summary>
        public string IsOk { get; set; }
    }
}
