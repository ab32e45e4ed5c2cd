using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace EllaDex.Global
{
    /// <summary>
    /// 升级程序全局设置, from the upgrade program's appSettings.
    /// </summary>
    public static class GlobalAsset
    {
        /// <summary>
        /// 离线POS程序根目录: appSettings PosAppRootPath, else the folder the upgrade program runs in.
        /// No trailing separator, since the backup folder is this path plus a suffix.
        /// </summary>
        public static string PosAppRootPath
        {
            get
            {
                string path = ConfigurationManager.AppSettings["PosAppRootPath"];
                if (string.IsNullOrEmpty(path))
                    path = AppDomain.CurrentDomain.BaseDirectory;
                return path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            }
        }

        /// <summary>
        /// 离线POS程序: BravoVo.exe in the POS root (the exe VersionRetriever reads the version from)
        /// </summary>
        public static string PosAppExePath
        {
            get { return Path.Combine(PosAppRootPath, "BravoVo.exe"); }
        }

        /// <summary>
        /// 不替换的文件 (regular expressions on the file name): the POS's SQLite data files named by
        /// the SQLiteDatabase/SQLiteDataSales settings, and the patterns listed in appSettings
        /// ReplaceFileWhiteList, separated by ';'.
        /// </summary>
        public static List<string> ReplaceFileWhiteList
        {
            get
            {
                var patterns = new List<string>();
                foreach (string key in new[] { "SQLiteDatabase", "SQLiteDataSales" })
                {
                    string name = ConfigurationManager.AppSettings[key];
                    if (!string.IsNullOrEmpty(name))
                        patterns.Add(Regex.Escape(Path.GetFileName(name)) + "$");
                }
                string configured = ConfigurationManager.AppSettings["ReplaceFileWhiteList"] ?? "";
                patterns.AddRange(configured.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim()));
                return patterns;
            }
        }
    }
}
