/*
 * Serves upgrade packages and product pictures to callers in chunks, working out which upgrade
 * pack is newest from file names. GetVersion reads a pack directory from appSettings and reports
 * the latest pack version found there. GetUpgradeFileNames takes a VersionInfo such as GetVersion
 * builds and narrows the folder to the single newest zip. GetFile and GetFilePicture then return
 * one slice of a file per call, driven by the caller's CurrentIndex and OffSet. The only shared
 * state is the appSettings keys; ordering goes through GetPackVersion and path containment through
 * IsInsideFolder.
 */
using ElleRio.Upgrade.BaseInfo;
using LogConfig;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Configuration;
using System.Web;

namespace MireLio.Realize.Providers
{
    public class FileProvider
    {
        public const string ConfigFolder = "Configs";

        #region 升级
        /// <summary>
        /// appSettings keys holding pack directories: the first is used when GetVersion's type is
        /// not "1", the second when it is; IsUpgradePackFile accepts files under either.
        /// </summary>
        private const string PosUpgradePackDirNodeName = "posUpgradePackDir";
        private const string PosUpTheUpgradePackDirNodeName = "posUpThegradePackDir";
        /// <summary>
        /// 获取服务器上要升级文件的相关信息
        /// </summary>
        /// <param name="serverVersionInfo"></param>
        /// <returns></returns>
        public static ServerInfo GetUpgradeFileNames(VersionInfo serverVersionInfo)
        {
            ServerInfo lTMServerInfo = new ServerInfo()
            {
                ServerVersion = serverVersionInfo.Version
            };
            try
            {
                lTMServerInfo.UpgradeFoder = serverVersionInfo.FilePath;
                // Both a folder and a version are required; GetVersion leaves Version empty when
                // no pack was found, so that case ends as Normal with an empty file list.
                if (!string.IsNullOrEmpty(lTMServerInfo.UpgradeFoder) && !string.IsNullOrEmpty(serverVersionInfo.Version))
                {
                    // PelmeRa packs take priority; EllaDex packs are searched only when the folder
                    // holds no PelmeRa pack.
                    List<string> lUpgradeFiles = new List<string>(Directory.GetFiles(lTMServerInfo.UpgradeFoder, "PelmeRa_Setup_V*.zip", SearchOption.TopDirectoryOnly));
                    if (!lUpgradeFiles.Any())
                    {
                        lUpgradeFiles = new List<string>(Directory.GetFiles(lTMServerInfo.UpgradeFoder, "EllaDex_Setup_V*.zip", SearchOption.TopDirectoryOnly));
                    }

                    if (lUpgradeFiles.Count > 0)
                    {
                        // Newest by padded version, ties broken by full path descending; only this
                        // one file is returned.
                        string lLatestUpgradeFile = lUpgradeFiles.OrderByDescending(c => GetPackVersion(c), StringComparer.Ordinal).ThenByDescending(c => c.ToString()).First();
                        lUpgradeFiles.Clear();
                        lUpgradeFiles.Add(lLatestUpgradeFile);
                        lTMServerInfo.Files = lUpgradeFiles;
                        // The type is BravoVo whenever a pack is found, whichever of the two
                        // patterns matched.
                        lTMServerInfo.UpgradeType = ElleRio.Upgrade.Enums.UpgradeType.BravoVo;
                    }
                    else
                    {
                        lTMServerInfo.UpgradeType = ElleRio.Upgrade.Enums.UpgradeType.Normal;
                        lTMServerInfo.Files = new List<string>();
                    }
                }
                else
                {
                    lTMServerInfo.UpgradeType = ElleRio.Upgrade.Enums.UpgradeType.Normal;
                    lTMServerInfo.Files = new List<string>();
                }
            }
            catch (Exception ex)
            {
                lTMServerInfo.UpgradeType = ElleRio.Upgrade.Enums.UpgradeType.UpgradeError;
                lTMServerInfo.ServerVersion = "0.0.0.0";
                lTMServerInfo.UpgradeFoder = string.Empty;
                lTMServerInfo.Files = new List<string>();
            }


            return lTMServerInfo;
        }

        /// <summary>
        /// 获取更新文件
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static KMFile GetFile(ElleRio.Upgrade.BaseInfo.KMFile file)
        {
            try
            {
                // Only files under one of the configured pack directories are served; any other
                // path returns null without being opened.
                if (!IsUpgradePackFile(file.FielPath))
                {
                    return null;
                }
                using (FileStream fs = new FileStream(file.FielPath, FileMode.Open, FileAccess.Read))
                {
                    file.FileSize = fs.Length;
                    // The stream has just opened at position 0, so seeking from Current works as
                    // an absolute seek to CurrentIndex.
                    fs.Seek(file.CurrentIndex, SeekOrigin.Current);
                    // Clamps the last chunk: length 1000, CurrentIndex 800, OffSet 512 gives
                    // OffSet 200.
                    if (file.CurrentIndex + file.OffSet > fs.Length)
                    {
                        file.OffSet = fs.Length - file.CurrentIndex;
                    }
                    long currentIndex = file.CurrentIndex;
                    long offset = file.OffSet;

                    // If CurrentIndex is past the end, OffSet becomes negative, the array creation
                    // throws and the catch returns null.
                    byte[] fileData = new byte[file.OffSet];
                    fs.Read(fileData, 0, fileData.Length);
                    fs.Flush();
                    file.FileData = fileData;
                }
            }
            catch (Exception ex)
            {
                string errStr = ex.Message;
                return null;
            }
            // Returns the caller's own object, now holding FileSize, the clamped OffSet and the
            // chunk bytes.
            return file;
        }

        /// <summary>
        /// 获取图片
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static KMFile GetFilePicture(ElleRio.Upgrade.BaseInfo.KMFile file, bool isBigPicture, ref string errmsg)
        {
            try
            {
                // Drops everything up to and including the Upload segment, so
                // "D:\site\Upload\goods\a.jpg" becomes "goods\a.jpg", which is then rebased on
                // this site's Upload folder.
                if (file.FielPath.IndexOf(@"\Upload\") >= 0)
                {
                    file.FielPath = file.FielPath.Substring(file.FielPath.IndexOf(@"\Upload\") + 8);
                }
                if (file.FielPath.IndexOf(@"/Upload/") >= 0)
                {
                    file.FielPath = file.FielPath.Substring(file.FielPath.IndexOf(@"/Upload/") + 8);
                }
                // MapPath needs a current HTTP request; without one the exception is caught and
                // its message goes to errmsg.
                var path = Path.Combine(HttpContext.Current.Server.MapPath("~/"), @"Upload");

                file.FielPath = Path.Combine(path, file.FielPath);
                // A path that climbs out of Upload, for example through "..", is reported the same
                // way as a missing picture.
                if (!IsInsideFolder(file.FielPath, path) || !File.Exists(file.FielPath))
                {
                    errmsg = string.Format(@"商品：{0}图片不存在", file.FileName);
                    return null;
                }

                // Same chunk logic as GetFile: seek to CurrentIndex, clamp OffSet to the bytes
                // left, read that many.
                using (FileStream fs = new FileStream(file.FielPath, FileMode.Open, FileAccess.Read))
                {
                  
                    file.FileSize = fs.Length;
                    fs.Seek(file.CurrentIndex, SeekOrigin.Current);
                    if (file.CurrentIndex + file.OffSet > fs.Length)
                    {
                        file.OffSet = fs.Length - file.CurrentIndex;
                    }
                    long currentIndex = file.CurrentIndex;
                    long offset = file.OffSet;

                    byte[] fileData = new byte[file.OffSet];
                    fs.Read(fileData, 0, fileData.Length);
                    fs.Flush();
                    file.FileData = fileData;
                }
            }
            catch (Exception ex)
            {
                errmsg = ex.Message;
                return null;
            }
            return file;
        }

        /// <summary>
        /// 获取当前服务器上最新服务端版本号
        /// </summary>
        /// <param name="clientType"></param>
        /// <returns></returns>
        public static VersionInfo GetVersion(string clientType, bool forceLoadLatestVersion = false, string type = "0")
        {
            string posUpgradeToolPath = string.Empty;
            string posUpgradePackVersion = string.Empty;

            string dirNodeName = PosUpgradePackDirNodeName;
            // type "1" switches to the second directory key; any other value uses the first.
            if (type.Equals("1"))
            {
                dirNodeName = PosUpTheUpgradePackDirNodeName;
            }

            if (ConfigurationManager.AppSettings.AllKeys.Contains(dirNodeName))
            {
                posUpgradeToolPath = ConfigurationManager.AppSettings[dirNodeName];

                DirectoryInfo di = new DirectoryInfo(posUpgradeToolPath);
                FileInfo[] posUpgradeFiles;
                // Only the exact client type "BravoVo" looks for PelmeRa packs; every other value
                // looks for EllaDex packs.
                if (clientType == "BravoVo")
                {
                    posUpgradeFiles = di.GetFiles("PelmeRa_Setup_V*.zip", SearchOption.TopDirectoryOnly);
                }
                else
                {
                    posUpgradeFiles = di.GetFiles("EllaDex_Setup_V*.zip", SearchOption.TopDirectoryOnly);
                }
                
                if (posUpgradeFiles.Length > 0)
                {
                    posUpgradeFiles = posUpgradeFiles.OrderByDescending(c => GetPackVersion(c.Name), StringComparer.Ordinal).ThenByDescending(c => c.Name).ToArray();//按降序进行排序
                    // For "PelmeRa_Setup_V1.2.3.zip", the third part is "V1.2.3.zip" and dropping
                    // four characters leaves "V1.2.3", so the returned version keeps its V prefix.
                    posUpgradePackVersion = posUpgradeFiles[0].Name.Split('_')[2];
                    posUpgradePackVersion = posUpgradePackVersion.Substring(0, posUpgradePackVersion.Length - 4);
                    // A bracketed suffix such as "V1.2.3[beta]" is cut back to "V1.2.3".
                    if (posUpgradePackVersion.IndexOf("[") > 0)
                    {
                        posUpgradePackVersion = posUpgradePackVersion.Substring(0, posUpgradePackVersion.IndexOf("["));
                    }
                }
                else
                {
                    posUpgradePackVersion = "";
                    // An empty Version tells GetUpgradeFileNames there is nothing to offer.
                    LogHelper.SetDebugLogAsync("GetVersion " + posUpgradeToolPath + "文件夹找不到Pos升级包");
                }
            }
            else if (type.Equals("1"))
            {
                LogHelper.SetDebugLogAsync("GetVersion" + string.Format("clientType={0}", clientType) + string.Format("WCF配置文件web.config的appSettings子节点中未找到{0}配置点，用于标记升级工具升级包所在的文件路径，请手动添加，格式如下:<add key=\"{0}\" value=\"C:/Program Files/Quanerel/科脉Web专卖/Pos/UpgradePack\"/>", dirNodeName));
            }
            else
            {
                LogHelper.SetDebugLogAsync("GetVersion" + string.Format("clientType={0}", clientType) + string.Format("WCF配置文件web.config的appSettings子节点中未找到{0}配置点，用于标记离线POS升级包所在的文件路径，请手动添加，格式如下:<add key=\"{0}\" value=\"C:/Program Files/Quanerel/科脉Web专卖/Pos/UpThegradePack\"/>", dirNodeName));
            }

            VersionInfo lCurrentVersion = new VersionInfo()
            {
                FilePath = posUpgradeToolPath,
                Version = posUpgradePackVersion,
            };

            return lCurrentVersion;
        }

        /// <summary>
        /// Missing or empty keys are skipped; the path only has to lie inside one of the two
        /// directories.
        /// </summary>
        internal static bool IsUpgradePackFile(string path)
        {
            foreach (string nodeName in new[] { PosUpgradePackDirNodeName, PosUpTheUpgradePackDirNodeName })
            {
                string dir = ConfigurationManager.AppSettings[nodeName];
                if (!string.IsNullOrEmpty(dir) && IsInsideFolder(path, dir))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsInsideFolder(string path, string folder)
        {
            // Both sides are made absolute, which resolves "..", and the folder gets exactly one
            // trailing separator so "C:\Pack" does not match "C:\PackOld\a.zip"; the folder path
            // itself never matches.
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        private static string GetPackVersion(string fileName)
        {
            string[] parts = Path.GetFileNameWithoutExtension(fileName).Split('_');
            // Names with fewer than three underscore parts give an empty key, which sorts last in
            // a descending ordinal order.
            if (parts.Length < 3)
            {
                return string.Empty;
            }
            // "PelmeRa_Setup_V1.10[x].zip" yields "1.10", padded below to "0000000001.0000000010".
            string versionText = parts[2].TrimStart('V', 'v');
            if (versionText.IndexOf("[") >= 0)
            {
                versionText = versionText.Substring(0, versionText.IndexOf("["));
            }
            // Each number is padded, so 1.10 sorts above 1.9 whatever the count of parts (V10.2019.04.30.01 has five).
            return string.Join(".", versionText.Split('.').Select(p => p.PadLeft(10, '0')).ToArray());
        }

        #endregion
    }
}
