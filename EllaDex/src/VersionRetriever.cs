/*
 * Finds the installed POS client's version and asks the upgrade service for the server's version.
 * The directory lookup searches recursively for BravoVo.exe and reads a version string by loading
 * each match from its bytes and reflecting over a version type. The server check first hashes
 * every file under GlobalAsset.PosAppRootPath into the ClientInfo's HashTable, then sends that
 * ClientInfo through the upgrade WCF channel. Failures in reading the executable, hashing or
 * calling the service are logged and replaced by fallback results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using ElleRio.Upgrade.BaseInfo;
using ElleRio.Upgrade.Enums;
using MireLio.Contract.Upgrade;
using EllaDex.Global;
using IWebPosUpgradeService = MireLio.Contract.Upgrade.IWebPosUpgradeService;
using EllaDex.Util;

namespace EllaDex
{
    /// <summary>
    /// 版本信息获取器(用于获取客户端及服务器端版本信息)
    /// </summary>
    public class VersionRetriever
    {
        /// <summary>
        /// 从POS客户端软件目录中获取客户端版本信息
        /// </summary>
        /// <param name="appRootDirPath">客户端程序运行根目录</param>
        public static ClientInfo GetClientPosVersionInAppDir(string appRootDirPath)
        {
            // If no BravoVo.exe is found, this bare ClientInfo is returned without the defaults
            // that GetClientPosVersionInAppExeFile sets.
            var result = new ClientInfo();
            var directoryInfo = new DirectoryInfo(appRootDirPath);
            var infoArray = directoryInfo.GetFiles(@"BravoVo.exe", SearchOption.AllDirectories);
            // The first match that yields a non-empty version wins. If every match fails, the
            // result of the last match, with an empty version, is returned.
            foreach (var fileInfo in infoArray)
            {
                result = GetClientPosVersionInAppExeFile(fileInfo.FullName);
                if (!string.IsNullOrEmpty(result.ClientVersion))
                {
                    break;
                }
            }

            return result;
        }

        public static ClientInfo GetClientPosVersionInAppExeFile(string posExeFilePath)
        {
            // The version starts empty so callers can detect failure by checking ClientVersion.
            // The mark and type are fixed values.
            var result = new ClientInfo
                {
                    ClientVersion = "",
                    ClientMark = "www.posvendor.example",
                    ClientType = "BravoVo"
                };

            try
            {
                using (var fileStream = File.OpenRead(posExeFilePath))
                {
                    var data = new byte[fileStream.Length];
                    fileStream.Read(data, 0, (int)fileStream.Length);

                    // Loading from a byte array means the loader does not open the path, so the
                    // file is not held once the stream closes.
                    var targetAssem = Assembly.Load(data);
                    var versionType = targetAssem.GetType("BravoVo.UpgradeService.AppVersion");

                    if (versionType != null)
                    {
                        // The type needs a public parameterless constructor. CurrentVersion is
                        // read from this instance and converted with ToString.
                        var versionMethod = Activator.CreateInstance(versionType);
                        var propertyInfo = versionType.GetProperty("CurrentVersion", (BindingFlags.Public | BindingFlags.Instance));
                        if (propertyInfo != null)
                        {
                            var value = propertyInfo.GetValue(versionMethod, null);
                            if (value != null)
                            {
                                result.ClientVersion = value.ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and shown on the UI, including a file that is not a
                // loadable .NET assembly, and the empty-version result is still returned.
                FileLogRecorder.Instance.AddExceptionRec("VersionRetriever",
                                                         "GetClientPosVersionInAppExeFile",
                                                         "",
                                                         "获取配置文件的版本信息出现异常",
                                                         ex);
                Notify.Instance.NotifyUi(string.Format("获取配置文件的版本信息出现异常:{0}", ExceptionAnalyst.Simplify(ex)));
            }
            return result;
        }
        #region 获取服务器端最新版本信息

        /// <summary>
        /// 获取服务器端最新版本信息
        /// </summary>
        public static ServerInfo GetServerVersion(ClientInfo clientVersion)
        {
            // This is the fallback. If hashing or the service call fails, the server is reported
            // as having the client's own version with a Normal upgrade type.
            var result = new ServerInfo
                {
                    ServerVersion = clientVersion.ClientVersion, UpgradeType = UpgradeType.Normal
                };
            IWebPosUpgradeService.IWebPosUpgradeWCFService webPosService;
            try
            {
                // This changes the caller's ClientInfo: the hash table is attached before sending,
                // so the service receives file hashes along with the version.
                clientVersion.HashTable = GetHashListByDirectory(GlobalAsset.PosAppRootPath);
                webPosService = ChannelService.UpgradeWcf;
                // On success, the service's answer replaces the fallback entirely.
                result = webPosService.CheckVersion(clientVersion);
            }
            catch (Exception ex)
            {
                FileLogRecorder.Instance.AddExceptionRec("VersionRetriever",
                                                         "GetServerVersion",
                                                         "",
                                                         "获取服务器端版本信息出现异常",
                                                         ex);
            }
            return result;
        }

        #endregion

        #region 获取指定文件夹下面所有的文件(包括所有子目录)且计算出相应的HASH值

        /// <summary>
        /// 获取指定文件夹下面所有的文件(包括所有子目录)且计算出相应的HASH值
        /// </summary>
        private static Dictionary<string, string> GetHashListByDirectory(string directoryPath)
        {
            var resultDic = new Dictionary<string, string>();
            var filePathArray = Directory.GetFiles(directoryPath, "*", SearchOption.AllDirectories);
            foreach (var filePath in filePathArray)
            {
                // Keys are paths relative to the root. For example, root C:\Pos and file
                // C:\Pos\bin\a.dll give the key \bin\a.dll.
                var frontSubPath = filePath.Replace(directoryPath, "");
                try
                {
                    var hashCode = GetFileHash(filePath);
                    // A file that cannot be read or hashed, or a duplicate key, is logged and left
                    // out. The map may therefore cover fewer files than exist.
                    resultDic.Add(frontSubPath, hashCode);
                }
                catch (Exception ex)
                {
                    FileLogRecorder.Instance.AddExceptionRec("VersionRetriever",
                                                             "GetHashListByDirectory",
                                                             "",
                                                             "获取文件Hash异常",
                                                             ex);
                }
            }
            return resultDic;
        }

        /// <summary>
        /// Uses the algorithm returned by HashAlgorithm.Create() and formats the digest as
        /// uppercase hex pairs joined by hyphens, such as 0A-1B-FF.
        /// </summary>
        private static string GetFileHash(string filePath)
        {
            using (var hashMethod = HashAlgorithm.Create())
            using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                var resultByteArray = hashMethod.ComputeHash(fileStream);
                return BitConverter.ToString(resultByteArray);
            }
        }

        #endregion
    }
}
