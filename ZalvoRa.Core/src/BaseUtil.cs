namespace ZalvoRa.Core
{
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;

    /// <summary>
    /// 基础工具类：宽松的取值转换（VarTo*）、"[key] text" 编码、浮点比较、连接串库名替换。
    /// Empty input (null, DBNull, blank text) gives a default (0, "", false, DateTime.MinValue)
    /// instead of throwing; a non-empty value that does not convert still throws.
    /// Quanerel.Core.BaseUtil derives from this class, so the class is not static; the
    /// x.VarToStr() forms are in BaseUtilExtensions.
    /// </summary>
    public class BaseUtil
    {
        protected BaseUtil()
        {
        }

        /// <summary>null、DBNull，或去掉前后空格后为空的文本。</summary>
        public static bool IsEmpty(object o)
        {
            if (o == null || o == DBNull.Value)
            {
                return true;
            }

            return Convert.ToString(o).Trim() == "";
        }

        public static string VarToStr(object o)
        {
            if (IsEmpty(o)) return "";
            return Convert.ToString(o).Trim();
        }

        /// <summary>
        /// An empty o gives s, so VarToStr(flag, "0") reads an unset flag as "0". A floating-point
        /// o is formatted with s, so VarToStr(weight, "0.000") keeps three decimals.
        /// </summary>
        public static string VarToStr(object o, string s)
        {
            if (IsEmpty(o)) return s;
            if (s != "" && (o is double || o is float || o is decimal))
            {
                return ((IFormattable)o).ToString(s, null);
            }

            return VarToStr(o);
        }

        public static double VarToFloat(object o)
        {
            if (IsEmpty(o)) return 0;
            return Convert.ToDouble(o);
        }

        /// <summary>保留digits位小数，四舍五入。</summary>
        public static double VarToFloat(object o, int digits)
        {
            return Math.Round(VarToFloat(o), digits, MidpointRounding.AwayFromZero);
        }

        public static decimal VarToDecimal(object o)
        {
            if (IsEmpty(o)) return 0;
            return Convert.ToDecimal(o);
        }

        /// <summary>Convert.ToInt32 rounds a fractional number to the nearest even integer.</summary>
        public static int VarToInt(object o)
        {
            if (IsEmpty(o)) return 0;
            return Convert.ToInt32(o);
        }

        /// <summary>An empty o gives defaultValue, e.g. a NULL column read from an old database.</summary>
        public static int VarToInt(object o, int defaultValue)
        {
            if (IsEmpty(o)) return defaultValue;
            return Convert.ToInt32(o);
        }

        public static long VarToInt64(object o)
        {
            if (IsEmpty(o)) return 0;
            return Convert.ToInt64(o);
        }

        /// <summary>"1" reads true and "0" false, as the flags are stored; other text goes to Convert.</summary>
        public static bool VarToBool(object o)
        {
            if (IsEmpty(o)) return false;
            if (o is bool) return (bool)o;

            string s = Convert.ToString(o).Trim();
            if (s == "1") return true;
            if (s == "0") return false;
            if (o is string || !(o is IConvertible)) return Convert.ToBoolean(s);
            return Convert.ToBoolean(o);
        }

        public static DateTime VarToDate(object o)
        {
            if (IsEmpty(o)) return DateTime.MinValue;
            return Convert.ToDateTime(o);
        }

        /// <summary>百分比文本：0.1234 保留2位得 "12.34%"。</summary>
        public static string VarToPercent(object o, int digits)
        {
            return (VarToFloat(o) * 100).ToString("F" + digits, CultureInfo.InvariantCulture) + "%";
        }

        /// <summary>浮点数比较：a、b 之差按 digits 位小数四舍五入后为 0 即相等。</summary>
        public static bool Dequal(double a, double b, int digits = 4)
        {
            return Math.Round(a - b, digits, MidpointRounding.AwayFromZero) == 0;
        }

        /// <summary>
        /// Builds "[key] text". For example, key 12 with "Order" gives "[12] Order". DecodeKeyAsStr
        /// reads the key back and DecodeValueAsStr the text.
        /// </summary>
        public static string EncodeKey(object keyValue, string addiMess)
        {
            return "[" + VarToStr(keyValue) + "] " + VarToStr(addiMess);
        }

        /// <summary>
        /// "[12] Order" gives "12". Text with no "[...]" key comes back unchanged, so a plain id
        /// may be passed too; null gives "".
        /// </summary>
        public static string DecodeKeyAsStr(string keyStr)
        {
            if (keyStr == null) return "";
            string s = keyStr.Trim();
            int right = s.IndexOf(']');
            if (!s.StartsWith("[") || right < 0) return keyStr;
            return s.Substring(1, right - 1).Trim();
        }

        /// <summary>"[12] Order" gives "Order"; text with no "[...]" key comes back unchanged.</summary>
        public static string DecodeValueAsStr(string keyStr)
        {
            if (keyStr == null) return "";
            string s = keyStr.Trim();
            int right = s.IndexOf(']');
            if (!s.StartsWith("[") || right < 0) return keyStr;
            return s.Substring(right + 1).Trim();
        }

        /// <summary>
        /// 把连接串中的“{DbName}”替换为租户的数据库名（不分大小写）；dbName 为空时替换为空。
        /// </summary>
        public static string ReplaceDbNameInConnStr(string connStr, string dbName)
        {
            if (connStr == null) return null;
            string name = dbName ?? "";
            return Regex.Replace(connStr, Regex.Escape("{DbName}"), m => name, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Start of the "Week" (Monday), "Month" or "Year" holding dt, at 00:00; any other type
        /// gives the start of dt's day.
        /// </summary>
        public static DateTime GetTimeStartByType(string type, DateTime dt)
        {
            DateTime day = dt.Date;
            switch (type)
            {
                case "Week":
                    return day.AddDays(-(((int)day.DayOfWeek + 6) % 7));
                case "Month":
                    return new DateTime(day.Year, day.Month, 1);
                case "Year":
                    return new DateTime(day.Year, 1, 1);
                default:
                    return day;
            }
        }

        /// <summary>Last moment (23:59:59) of the "Week" (Sunday), "Month" or "Year" holding dt.</summary>
        public static DateTime GetTimeEndByType(string type, DateTime dt)
        {
            DateTime start = GetTimeStartByType(type, dt);
            DateTime next;
            switch (type)
            {
                case "Week":
                    next = start.AddDays(7);
                    break;
                case "Month":
                    next = start.AddMonths(1);
                    break;
                case "Year":
                    next = start.AddYears(1);
                    break;
                default:
                    next = start.AddDays(1);
                    break;
            }

            return next.AddSeconds(-1);
        }
    }
}
