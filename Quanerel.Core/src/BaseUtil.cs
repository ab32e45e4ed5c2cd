namespace Quanerel.Core
{
    /// <summary>
    /// 基础工具类。The members are those of ZalvoRa.Core.BaseUtil, which this name inherits, so
    /// Quanerel.Core.BaseUtil.VarToStr(x) and ZalvoRa.Core.BaseUtil.VarToStr(x) are one method.
    /// </summary>
    public class BaseUtil : ZalvoRa.Core.BaseUtil
    {
        protected BaseUtil()
        {
        }
    }

    /// <summary>
    /// x.VarToStr() and the like for files that import Quanerel.Core. Generic on purpose: in a
    /// file that also imports ZalvoRa.Core, overload resolution picks one of the two forms (the
    /// non-generic ZalvoRa one for an object receiver, this one for any other type) instead of
    /// reporting an ambiguity; both give the same result.
    /// </summary>
    public static class BaseUtilExtensions
    {
        public static string VarToStr<T>(this T o) { return ZalvoRa.Core.BaseUtil.VarToStr(o); }

        public static string VarToStr<T>(this T o, string s) { return ZalvoRa.Core.BaseUtil.VarToStr(o, s); }

        public static double VarToFloat<T>(this T o) { return ZalvoRa.Core.BaseUtil.VarToFloat(o); }

        public static int VarToInt<T>(this T o) { return ZalvoRa.Core.BaseUtil.VarToInt(o); }

        public static System.DateTime VarToDate<T>(this T o) { return ZalvoRa.Core.BaseUtil.VarToDate(o); }
    }
}
