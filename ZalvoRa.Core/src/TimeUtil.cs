/*
 * Formats clock times and produces Unix-style second timestamps.
 */
namespace ZalvoRa.Core
{
    using System;
    using System.Resources;

    public class TimeUtil
    {
        public static string Format(DateTime dt)
        {
            // Hour and minute are zero-padded and joined by a hyphen: 9:05 gives "09-05".
            return dt.Hour.ToString().PadLeft(2, '0') + "-" + dt.Minute.ToString().PadLeft(2, '0');
        }

        /// <summary>设定的时间最小值：1970年1月1日。用于计算UTC时间戳时间</summary>
        public static DateTime MinDate = new DateTime(1970, 1, 1);
        public static DateTime MaxDate = new DateTime(2050, 1, 1);

        public static double GetTimeStamp() 
        {
            // Whole seconds since MinDate, rounded by Convert.ToInt64, returned as a double.
            return Convert.ToInt64((DateTime.UtcNow - MinDate).TotalSeconds) ;
        }
    }
}
