/*
 * Answers client upgrade calls: checks a client's version against the server's, streams requested
 * files, reports a product's version and gives the server clock. CheckVersion asks FileProvider
 * for the server version of the client's type and, on any difference, returns the list of upgrade
 * files from FileProvider. DownLoadFile returns the file only when its path exists on this server.
 * Errors in CheckVersion come back as an exception upgrade type instead of a fault.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using MireLio.Contract.Upgrade.IUpgradeService;
using ElleRio.Upgrade.BaseInfo;
using MireLio.Realize.Providers;
using MireLio.BLL.Upgrade;
using System.ServiceModel.Activation;
using System.IO;

namespace MireLio.Realize.UpgradeService
{
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class UpgradeWCFService : IUpgradeWCFService
    {
        #region IUpgradeWCFService 成员
        /// <summary>
        /// 检验版本并返回需要更新的补丁名
        /// </summary>
        /// <param name="client">客户端信息</param>
        /// <returns>服务端结果信息</returns>
        public ServerInfo CheckVersion(ClientInfo client)
        {
            ServerInfo server = new ServerInfo();
            try
            {
                // Any mismatch triggers an upgrade listing, whether the client version is older or
                // newer than the server's.
                VersionInfo version = FileProvider.GetVersion(client.ClientType, false, "0");//查询是否有新的版本

                if (version.Version != client.ClientVersion)
                {
                    server = FileProvider.GetUpgradeFileNames(version);
                }
                else
                {
                    // Versions match, so the result says latest with a fixed server version
                    // string, no folder and an empty file list.
                    server.UpgradeType = ElleRio.Upgrade.Enums.UpgradeType.latest;
                    server.ServerVersion = "V9.2012.01.01.01";
                    server.UpgradeFoder = string.Empty;
                    server.Files = new List<string>();
                }
            }
            catch
            {//出现异常，返回异常

                // Only UpgradeType is set; the other fields keep their defaults from the new
                // ServerInfo.
                server.UpgradeType = ElleRio.Upgrade.Enums.UpgradeType.exception;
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
            // A null request or a path that does not exist here yields null rather than an error.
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
        /// 获取产品版本号
        /// </summary>
        /// <param name="productId">产品编号</param>
        /// <returns>产品对应的版本号</returns>
        public string GetProductVersion(string productId)
        {
            string productVersion = "";
            try
            {
                // Any exception from UpgradeServ is rethrown to the caller.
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

        #endregion
    }
}
