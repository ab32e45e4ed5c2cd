namespace ZalvoRa.Core
{
    using System;
    using System.Globalization;

    /// <summary>
    /// 日期工具类：日期文本和按时间单位比较。
    /// </summary>
    public class DateUtil
    {
        protected DateUtil()
        {
        }

        /// <summary>"yyyy-MM-dd HH:mm:ss", the form the SQL text and parameters take.</summary>
        public static string Format(DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>"yyyy-MM-dd": the date without its time.</summary>
        public static string FormatDate(DateTime dt)
        {
            return dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Compares a with b down to the given unit, ignoring the smaller ones: -1, 0 or 1.
        /// Compare(TimeType.Day, today 18:00, today 08:00) gives 0.
        /// </summary>
        public static int Compare(TimeType timeType, DateTime a, DateTime b)
        {
            return Truncate(timeType, a).CompareTo(Truncate(timeType, b));
        }

        private static DateTime Truncate(TimeType timeType, DateTime dt)
        {
            switch (timeType)
            {
                case TimeType.Year:
                    return new DateTime(dt.Year, 1, 1);
                case TimeType.Month:
                    return new DateTime(dt.Year, dt.Month, 1);
                case TimeType.Day:
                    return dt.Date;
                case TimeType.Hour:
                    return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 0, 0);
                case TimeType.Minute:
                    return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, 0);
                default:
                    return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
            }
        }
    }
}
