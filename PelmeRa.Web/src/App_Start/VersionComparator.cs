/*
 * Orders two version strings in the same two formats that UpgradeService recognizes. Compare
 * classifies both through GetFormatOrder and ranks any dotted (format 2) version above any
 * date-style (format 1) one. Otherwise it hands off to a format-specific comparison that returns
 * -1, 0 or 1.
 */
using System;
using System.Text.RegularExpressions;

namespace PelmeRa.Web.App_Start
{
    public class VersionComparator
    {
        /// <summary>
        /// 如果 versionOne > versionTwo, 返回  1
        /// 如果 versionOne = versionTwo, 返回  0
        /// 如果 versionOne < versionTwo, 返回  -1 
        /// </summary>
        /// <param name="versionOne"></param>
        /// <param name="versionTwo"></param>
        /// <returns></returns>
        public static int Compare(string versionOne, string versionTwo)
        {
            // Null or empty input throws ArgumentNullException, and an unrecognized format throws
            // from GetFormatOrder.
            if (string.IsNullOrEmpty(versionOne))
                throw new ArgumentNullException("versionOne");
            if (string.IsNullOrEmpty(versionTwo))
                throw new ArgumentNullException("versionTwo");

            int fmt1Order = GetFormatOrder(versionOne);
            int fmt2Order = GetFormatOrder(versionTwo);
            // Mixed formats never look at the numbers: V21.0.10.20211102 beats V10.2019.04.30.01
            // because 2 > 1.
            if (fmt1Order != fmt2Order)
                return fmt1Order > fmt2Order ? 1 : -1;
            if (fmt1Order == 1)
            {
                return CompareForFormat1(versionOne, versionTwo);
            }
            if (fmt1Order == 2)
            {
                return CompareForFormat2(versionOne, versionTwo);
            }
            throw new Exception("意外的版本号格式");
        }

        /// <summary>
        /// 获取字符型版本号格式
        /// </summary>
        /// <param name="versionNo"></param>
        /// <returns></returns>
        public static int GetFormatOrder(string versionNo)
        {
            //  格式一如: V13.1603.01.01.03
            if (System.Text.RegularExpressions.Regex.IsMatch(versionNo, "V[0-9]{2}\\.[1-9][0-9]{3}\\.[0-9]{2}\\.[0-9]{2}\\.[0-9]{2}$"))
            {
                return 1;
            }
            //  格式二如: V13.0.10.20211102
            if (System.Text.RegularExpressions.Regex.IsMatch(versionNo, "V[0-9]{2}\\.[0-9]+\\.[0-9]+\\.[1-9][0-9]{7}$"))
            {
                return 2;
            }
            throw new Exception("意外的版本号格式");
        }


        private static int CompareForFormat1(string versionOne, string versionTwo)
        {
            // Drops the V and every dot, then compares the result as one long, e.g.
            // V13.1603.01.01.03 becomes 131603010103. Because format one has fixed segment widths,
            // numeric order matches segment-by-segment order.
            long v1 = long.Parse(versionOne.ToUpper().Replace("V", "").Replace(".", ""));
            long v2 = long.Parse(versionTwo.ToUpper().Replace("V", "").Replace(".", ""));
            if (v1 < v2)
                return -1;
            else if (v1 == v2)
                return 0;
            else
                return 1;
        }

        private static int CompareForFormat2(string versionOne, string versionTwo)
        {
            versionOne = versionOne.ToUpper().Replace("V", "");
            versionTwo = versionTwo.ToUpper().Replace("V", "");
            string[] versions1 = versionOne.Split('.');
            string[] versions2 = versionTwo.Split('.');
            // Compares only the first three segments as integers. So V13.0.10.20211102 is greater
            // than V13.0.9.20220101, and versions that differ only in the date segment return 0.
            for (int i = 0; i < 3; i++)
            {
                int v1 = int.Parse(versions1[i]);
                int v2 = int.Parse(versions2[i]);
                if (v1 < v2)
                    return -1;
                else if (v1 > v2)
                    return 1;
            }
            return 0;
        }
    }
}
