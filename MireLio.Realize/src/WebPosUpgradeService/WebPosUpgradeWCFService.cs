/*
 * Serves upgrade checks and file downloads for point-of-sale clients over WCF. CheckVersion and
 * CheckUpgradeVersion ask FileProvider for the newest version of a client type, passing "0" or "1"
 * respectively, and return the file list from FileProvider.GetUpgradeFileNames. When nothing newer
 * exists, or any step throws, both return a ServerInfo marked latest with empty fields.
 * CheckVersion can also shrink the answer to a delta package: it extracts the newest setup
 * archive, hashes each file, keeps those whose hash differs from the client's HashTable, and zips
 * them under a GUID name. Clients fetch listed paths with DownLoadFile, and DelFile removes only
 * paths FileProvider accepts as upgrade packs.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using MireLio.Contract.Upgrade.IWebPosUpgradeService;
using ElleRio.Upgrade.BaseInfo;
using MireLio.Realize.Providers;
using MireLio.BLL.Upgrade;
using MireLio.BLL.Shop;
using System.ServiceModel.Activation;
using LogConfig;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Quanerel.Core;

namespace MireLio.Realize.WebPosUpgradeService
{
    /// <summary>
    /// Lets the service run with ASP.NET compatibility when hosted under IIS, without requiring it.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class WebPosUpgradeWCFService : IWebPosUpgradeWCFService
    {
        /// <summary>
        /// The else branch and the catch build the same latest reply, so a caller cannot tell an
        /// error from being up to date.
        /// </summary>
        public ServerInfo CheckVersion(ClientInfo client)
        {
            ServerInfo server = new ServerInfo();
            try
            {
                VersionInfo version = FileProvider.GetVersion(client.ClientType, client.ForceCheckLatestVersion, "0");

                // An upgrade is offered only when the versions differ, the server version is
                // non-empty, and at least one file matching *<version>.zip exists in its folder.
                if (version.Version != client.ClientVersion && !string.IsNullOrEmpty(version.Version) && Directory.GetFiles(version.FilePath, string.Format("*{0}.zip", version.Version)).Length > 0)//存在需更新的版本
                {
                    // When the client version matches the V##.####.##.## pattern, the server
                    // version is replaced by the fixed literal before file names are resolved, so
                    // GetUpgradeFileNames works from that version.
                    if (Regex.IsMatch(client.ClientVersion, @"V[0-9]{2}\.[1-9][0-9]{3}\.[0-9]{2}\.[0-9]{2}\.[0-9]{2}$"))//版本不符合格式的为老版本的更新程序，需要更新获取全量包
                    {
                        version.Version = "V10.2019.04.30.01";//目前最后一个版本的升级程序
                    }
                    server = FileProvider.GetUpgradeFileNames(version);

                    string ssv = ShopSheetServ.GetSqlMultiVersionService();
                    // True when the SQL multi-version service string starts with YUN, compared
                    // case-insensitively.
                    server.TengYunFlag = ssv.StartsWith("YUN", StringComparison.CurrentCultureIgnoreCase);

                    // The delta path runs only when the client sent at least one hash and the
                    // server has files; otherwise the full list is returned unchanged.
                    if (client.HashTable != null && client.HashTable.Count > 0 && server.Files.Any())
                    {
                        // Takes the PelmeRa_Setup zip whose path sorts last. If none matches, the
                        // null path makes FileInfo throw, and the catch returns the latest reply.
                        FileInfo file = new FileInfo(server.Files.Where(a => System.IO.Path.GetFileName(a).StartsWith("PelmeRa_Setup")).OrderByDescending(t => t).FirstOrDefault());
                        ZipService zip = new ZipService();
                        var foder = file.FullName.Replace(".zip", "");//解压出目标安装包所在的文件夹

                        //如果解压出文件不存在，则进行解压
                        if (!Directory.Exists(foder))
                        {
                            zip.ExtractPackFile(file.FullName, foder); //解压当前版本安装包。                            
                        }

                        Dictionary<string, string> serverFiles = new Dictionary<string, string>();//已经存在的以及计算得到的hash文件列表
                        foreach (string fileName in Directory.GetFiles(foder, "*", SearchOption.AllDirectories))//遍历所有文件 
                        {
                            // Keys are paths relative to the extraction folder with a leading
                            // separator, e.g. \bin\a.dll, and must match the keys the client puts
                            // in HashTable.
                            string localPath = fileName.Replace(foder, "");//获取去掉文件夹路径的文件名
                            string hash = GetFileHash(fileName);//计算出文件的哈希值
                            serverFiles.Add(localPath, hash);
                        }

                        List<string> clientFiles = new List<string>();
                        foreach (var item in serverFiles)
                        {
                            // A file is sent if the client lacks its key or its hash differs;
                            // files the client has but the server lacks are ignored.
                            if (!client.HashTable.ContainsKey(item.Key) || item.Value != client.HashTable[item.Key])//如果是新的文件或者文件被修改，那么就加入文件
                            {
                                clientFiles.Add(item.Key);
                            }
                        }

                        //比较出需要更新的文件后，将文件打包
                        var guid = Guid.NewGuid().ToString();//为该升级文件命名。
                        var tmpAddress1 = Path.Combine(version.FilePath, guid);//获取需要生成的压缩包的位置
                        foreach (var item in clientFiles)
                        {
                            var path = string.Format("{0}{1}", tmpAddress1, item);//生成的临时文件文件夹路径
                            var child = Path.GetDirectoryName(path);//获取文件对应的更目录(如果不存在文件则创建该文件夹)
                            if (!Directory.Exists(child))
                            {
                                Directory.CreateDirectory(child);
                            }
                            File.Copy(string.Format("{0}{1}", foder, item), path);//将文件复制到临时目录
                        }
                        //压缩生成文件
                        var tmpAddress2 = Path.Combine(version.FilePath, guid + ".zip");
                        // The temporary folder is removed after zipping, and the reply's list is
                        // replaced by the single GUID-named zip, which is left on disk here.
                        zip.ZipFile(tmpAddress1, tmpAddress2);
                        Directory.Delete(tmpAddress1, true);
                        server.Files.Clear();
                        server.Files.Add(tmpAddress2);
                    }
                }
                else
                {
                    server.UpgradeType = ElleRio.Upgrade.Enums.UpgradeType.latest;
                    server.ServerVersion = "";
                    server.UpgradeFoder = "";
                    server.Files = new List<string>();
                }
            }
            catch(Exception ex) 
            {//出现异常，返回异常
                // Logs without waiting, then falls back to the latest reply.
                LogHelper.SetErrorLogAsync(ex);
                server.UpgradeType = ElleRio.Upgrade.Enums.UpgradeType.latest;
                server.ServerVersion = "";
                server.UpgradeFoder = "";
                server.Files = new List<string>();
            }
            return server;
        }
        
        /// <summary>
        /// Uses the default algorithm from HashAlgorithm.Create and formats the result as
        /// hyphen-separated uppercase hex pairs such as 0A-1B. Client hashes are compared verbatim,
        /// so they must use this same form.
        /// </summary>
        static  string GetFileHash(string filePath)
        {
            using (HashAlgorithm hashAlgorithm = HashAlgorithm.Create())
            {
                using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    return BitConverter.ToString(hashAlgorithm.ComputeHash(fileStream));
                }
            }
        }

        /// <summary>
        /// Same check as CheckVersion but with flag "1" and no delta packing, so it returns either
        /// the full list or the latest reply.
        /// </summary>
        public ServerInfo CheckUpgradeVersion(ClientInfo client)
        {
            ServerInfo server = new ServerInfo();
            try
            {
                VersionInfo version = FileProvider.GetVersion(client.ClientType, client.ForceCheckLatestVersion, "1");//查询是否有新的版本
                if (version.Version != client.ClientVersion && !string.IsNullOrEmpty(version.Version) && Directory.GetFiles(version.FilePath, string.Format("*{0}.zip", version.Version)).Length > 0) 
                {
                    server = FileProvider.GetUpgradeFileNames(version);
                }
                else
                {
                    server.UpgradeType = ElleRio.Upgrade.Enums.UpgradeType.latest;
                    server.ServerVersion = "";
                    server.UpgradeFoder = "";
                    server.Files = new List<string>();
                }
            }
            catch (Exception ex)
            {//出现异常，返回异常
                LogHelper.SetErrorLogAsync(ex);

                server.UpgradeType = ElleRio.Upgrade.Enums.UpgradeType.latest;
                server.ServerVersion = "";
                server.UpgradeFoder = "";
                server.Files = new List<string>();
            }
            return server;
        }

        /// <summary>
        /// 取文件流
        /// </summary>
        /// <param name="file">文件实体</param>
        /// <returns>文件实体</returns>
        public KMFile DownLoadFile(KMFile file)
        {
            // Returns null both for a null request and for a path that does not exist; reading the
            // file is left to FileProvider.GetFile.
            if (file == null)
            {
                return null;
            }

            if (!File.Exists(file.FielPath))
            {
                return null;
            }

            return FileProvider.GetFile(file);
        }

        /// <summary>
        /// 删除服务器文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public void DelFile(string filePath)
        {
            // Deletes only when the file exists and FileProvider.IsUpgradePackFile accepts the
            // path; otherwise nothing happens and nothing is reported.
            if (File.Exists(filePath) && FileProvider.IsUpgradePackFile(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// 获取产品版本号
        /// </summary>
        /// <param name="productId">产品编号</param>
        /// <returns>产品对应的版本号</returns>
        public string GetProductVersion(string productId)
        {
            string productVersion = "";
            try
            {
                // Passes straight through to UpgradeServ, and any exception is rethrown to the
                // caller.
                productVersion = UpgradeServ.GetProductVersion(productId);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return productVersion;
        }

        /// <summary>
        /// 获取IIS服务器当前时间
        /// </summary>
        /// <returns></returns>
        public DateTime GetIISServerCurrentTime()
        {
            // Server local time, not UTC.
            return DateTime.Now;
        }

        public KMFile DownLoadPictureFile(KMFile file, bool isBigPicture, ref string errmsg)
        {
            // errmsg is passed by reference, so FileProvider can set a message alongside the
            // returned file.
            return FileProvider.GetFilePicture(file, isBigPicture, ref errmsg);
        }
    }
}
