/*
 * Holds a version string and decides whether an upgrade exists by comparing two version strings as
 * text, not numerically. The string overload wraps both strings in instances, calls the instance
 * overload, and falls back to a fixed default version if anything throws.
 */
using System;
using System.Runtime.Serialization;

namespace ElleRio.Upgrade.BaseInfo
{
    /// <summary>
    /// 版本信息
    /// </summary>
    [DataContract]
    public class VersionInfo
    {
        public VersionInfo() { }

        public VersionInfo(string version) {
            Version = version;
        }

        /// <summary>
        /// 路径版本号
        /// </summary>
        [DataMember]
        public string Version { set; get; }
        /// <summary>
        /// 是否可进行升级,False不允许升级进行调试
        /// </summary>
        [DataMember]
        public bool Enable { set; get; }
        /// <summary>
        /// 文件路径
        /// </summary>
        [DataMember]
        public string FilePath { set; get; }

        /// <summary>
        /// 比较版本是否存在升级
        /// </summary>
        /// <param name="info1">本地版本</param>
        /// <param name="info2">最新版本</param>
        /// <returns>True 有升级 False无升级</returns>
        public static bool Compare(VersionInfo info1, VersionInfo info2)
        {
            // Compares as text, so "2012.02.01" over "2012.01.01" is true but "2.10" over "2.9" is
            // false. A null latest version throws here.
            if (info2.Version.CompareTo(info1.Version) > 0)
                return true;
            return false;
        }

        /// <summary>
        /// 比较版本是否存在升级
        /// </summary>
        /// <param name="version1">本地版本</param>
        /// <param name="version2">最新版本</param>
        public static CompareResult Compare(string version1, string version2)
        {
            CompareResult r = new CompareResult();

            try
            {
               VersionInfo info1 = new VersionInfo(version1);
               VersionInfo info2 = new VersionInfo(version2);
               r.Result= Compare(info1, info2);
               // Reports the newer string when an upgrade exists, else the local one.
               r.Version = r.Result ? version2 : version1;
               info1 = null;
               info2 = null;
               GC.Collect();
            }
            catch {
                // Any exception, such as a null latest version, reports no upgrade with a fixed
                // default version.
                r.Result = false;
                r.Version = "2012.01.01";
            }
            return r;
        }
    }
}
