/*
 * Each method here wraps one static helper as an extension on object, string or double and passes
 * its arguments through unchanged, so results, defaults on empty input and exceptions are exactly
 * those of BaseUtil, SqlUtil or StrUtil.
 */
namespace ZalvoRa.Core
{
    /// <summary>
    /// The value.VarToStr() forms of BaseUtil, SqlUtil and StrUtil. Kept apart from BaseUtil because
    /// "using static ZalvoRa.Core.BaseUtil" callers call VarToStr(x) by its plain name, which an
    /// extension method would not allow.
    /// </summary>
    public static partial class BaseUtilExtensions
    {
        public static bool IsEmpty(this object o) { return BaseUtil.IsEmpty(o); }

        public static string VarToStr(this object o) { return BaseUtil.VarToStr(o); }

        /// <summary>
        /// The format s is applied only to double, float and decimal values; an empty o returns s
        /// itself.
        /// </summary>
        public static string VarToStr(this object o, string s) { return BaseUtil.VarToStr(o, s); }

        public static double VarToFloat(this object o) { return BaseUtil.VarToFloat(o); }

        public static double VarToFloat(this object o, int digits) { return BaseUtil.VarToFloat(o, digits); }

        public static decimal VarToDecimal(this object o) { return BaseUtil.VarToDecimal(o); }

        /// <summary>
        /// Only the one-argument VarToInt is wrapped; the overload taking a default value is
        /// reached through BaseUtil.
        /// </summary>
        public static int VarToInt(this object o) { return BaseUtil.VarToInt(o); }

        public static bool VarToBool(this object o) { return BaseUtil.VarToBool(o); }

        public static System.DateTime VarToDate(this object o) { return BaseUtil.VarToDate(o); }

        /// <summary>
        /// digits defaults to 4 here as well, so 1.00004.Dequal(1.0) is true because the difference
        /// 0.00004 rounds to 0.
        /// </summary>
        public static bool Dequal(this double a, double b, int digits = 4) { return BaseUtil.Dequal(a, b, digits); }

        public static string DecodeKeyAsStr(this string keyStr) { return BaseUtil.DecodeKeyAsStr(keyStr); }

        public static string DecodeValueAsStr(this string keyStr) { return BaseUtil.DecodeValueAsStr(keyStr); }

        public static string GetSQLValue(this object value) { return SqlUtil.GetSQLValue(value); }

        public static string CheckSQLStr(this string s) { return SqlUtil.CheckSQLStr(s); }

        public static string EncodeParamsAddRoot(this object paramObject, string root) { return StrUtil.EncodeParamsAddRoot(paramObject, root); }
    }
}
