using System.Web;

namespace PelmeRa.Web
{
    /// <summary>
    /// 程序版本
    /// </summary>
    public class AppVersion
    {
        /// <summary>
        /// Fixed literals; a new build means editing this string. The other properties return the
        /// codes listed beside them.
        /// </summary>
        public string CurrentVersion
        {
            get { return "V21.39.9.20230228"; }
        }

        public string SysVerionType
        {
            get { return "0"; }//0 非标准版本 1 标准版本
        }

        public string SysMultiVersionType
        {
            get { return "Z"; }//A 集团 B 管店版 C 单店版 Z 公版
        }
    }
}
