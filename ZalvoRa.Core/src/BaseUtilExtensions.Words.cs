namespace ZalvoRa.Core
{
    public static partial class BaseUtilExtensions
    {
        /// <summary>StrUtil.DecodeName in the value form ("[01]总店".DecodeName()).</summary>
        public static string DecodeName(this string strInput) { return StrUtil.DecodeName(strInput); }

        /// <summary>StrUtil.GetFirstWord in the value form ("a=b".GetFirstWord('=') gives "a").</summary>
        public static string GetFirstWord(this string str, char splitChar) { return StrUtil.GetFirstWord(str, splitChar); }

        /// <summary>StrUtil.GetLastWord in the value form ("a=b".GetLastWord('=') gives "b").</summary>
        public static string GetLastWord(this string str, char splitChar) { return StrUtil.GetLastWord(str, splitChar); }
    }
}
