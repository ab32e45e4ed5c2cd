using System;
using System.Data;

namespace ZalvoRa.Core
{
    public static partial class BaseUtilExtensions
    {
        /// <summary>StrUtil.EncodeParams in the extension form the pickers call (p.EncodeParams()).</summary>
        public static string EncodeParams(this object paramObject) { return StrUtil.EncodeParams(paramObject); }

        public static double SumTable(this DataTable dt, string format, string colName) { return DbUtil.SumTable(dt, format, colName); }

        public static object DecodeParams(this string paramString, Type type) { return StrUtil.DecodeParams(paramString, type); }

        public static string EncodeKey(this object keyValue, string addiMess) { return BaseUtil.EncodeKey(keyValue, addiMess); }

        /// <summary>
        /// A money amount as text with two decimals ("12.50").
        /// </summary>
        public static string FormatMoney(this double value) { return value.ToString("0.00"); }
    }
}
