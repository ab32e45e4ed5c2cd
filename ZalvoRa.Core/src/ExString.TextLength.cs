/*
 * Exposes StrUtil.GetTextLen as a string extension, returning exactly what that method returns.
 */
namespace ZalvoRa.Core
{
    public static partial class ExString
    {
        /// <summary>
        /// 获取字符串的长度（StrUtil.GetTextLen）
        /// </summary>
        public static int GetTextLen(this string text)
        {
            return StrUtil.GetTextLen(text);
        }
    }
}
