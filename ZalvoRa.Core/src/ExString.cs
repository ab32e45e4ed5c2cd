namespace ZalvoRa.Core
{
    /// <summary>
    /// 字符串扩展
    /// </summary>
    public static partial class ExString
    {
        /// <summary>
        /// 取"[ ]"中的值（StrUtil.DelBracket）："[code]货品代码"得"code"
        /// </summary>
        public static string DelBracket(this string strInput)
        {
            return StrUtil.DelBracket(strInput);
        }
    }
}
