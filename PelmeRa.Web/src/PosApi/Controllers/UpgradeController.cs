/*
 * Serves client upgrades. Version checks compare the client's version with the one FileProvider
 * reads for the client type, and file downloads also go through FileProvider. The two check
 * actions differ only in the flag passed to GetVersion and in a version rewrite that only
 * CheckVersion applies. Any exception during a check is logged and answered with NoUpgrade and an
 * empty version, folder and file list, so the client gets a normal reply rather than an error.
 */
using ElleRio.Upgrade.BaseInfo;
using ElleRio.Upgrade.Enums;
using MireLio.Realize.Providers;
using PelmeRa.Web.PosApi.Framework;
using LogConfig;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.PosApi.Controllers
{
    public class UpgradeController : BaseApiController
    {

        [HttpPost]
        public KMFile DownLoadFile(KMFile file)
        {
            // A null request, or a path that does not exist on the server, gives null instead of
            // an error.
            if (file == null)
                return null;
            if (!System.IO.File.Exists(file.FielPath))
                return null;  
            return FileProvider.GetFile(file);
        }

        [ClientTimeout(300)]
        [HttpPost]
        public ServerInfo CheckVersion(ClientInfo client)
        {
            ServerInfo serInfo = new ServerInfo();
            try
            {
                VersionInfo version = FileProvider.GetVersion(client.ClientType, client.ForceCheckLatestVersion, "0");//取数据表中的版本
                // An upgrade is offered only when the versions differ, the server version is not
                // empty, and the version folder holds at least one zip whose name ends with that
                // version. The folder scan is evaluated last, and a missing folder throws into the
                // catch below.
                if (version.Version != client.ClientVersion && !string.IsNullOrEmpty(version.Version) && Directory.GetFiles(version.FilePath, string.Format("*{0}.zip", version.Version)).Length != 0)
                {
                    // The pattern matches versions made of V and two digits, then a four-digit
                    // group not starting with zero, then three two-digit groups, all separated by
                    // dots. For such clients the server version is replaced with a fixed value
                    // before the file list is built.
                    if (System.Text.RegularExpressions.Regex.IsMatch(client.ClientVersion, "V[0-9]{2}\\.[1-9][0-9]{3}\\.[0-9]{2}\\.[0-9]{2}\\.[0-9]{2}$"))
                    {  //如果客户端版本（如收银机）为V10.2019.01.07.01，设置version.Version为此值，以使旧版本的客户端（取扩展Dll版本目录的版本值为V10.2019.01.07.01）提示用户去下载新版本，而不是继续用此版本；
                        version.Version = "V10.2019.04.30.01";  //如果每天更新的频率很多，此值可能要相应再更新；
                    }
                    serInfo = FileProvider.GetUpgradeFileNames(version);
                }
                else
                {
                    serInfo.UpgradeType = UpgradeType.NoUpgrade;
                    serInfo.ServerVersion = "";
                    serInfo.UpgradeFoder = "";
                    serInfo.Files = new List<string>();
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex, 0);
                serInfo.UpgradeType = UpgradeType.NoUpgrade;
                serInfo.ServerVersion = "";
                serInfo.UpgradeFoder = "";
                serInfo.Files = new List<string>();
            }
            return serInfo;
        }

        [ClientTimeout(300)]
        [HttpPost]
        public ServerInfo CheckUpgradeVersion(ClientInfo client)
        {
            ServerInfo serInfo = new ServerInfo();
            try
            {
                // Runs the same check as CheckVersion, but with flag "1" and without the version
                // rewrite.
                VersionInfo version = FileProvider.GetVersion(client.ClientType, client.ForceCheckLatestVersion, "1");//取数据表中的版本
                if (version.Version != client.ClientVersion && !string.IsNullOrEmpty(version.Version) && Directory.GetFiles(version.FilePath, string.Format("*{0}.zip", version.Version)).Length != 0)
                {
                    serInfo = FileProvider.GetUpgradeFileNames(version);
                }
                else
                {
                    serInfo.UpgradeType = UpgradeType.NoUpgrade;
                    serInfo.ServerVersion = "";
                    serInfo.UpgradeFoder = "";
                    serInfo.Files = new List<string>();
                }
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex, 0);
                serInfo.UpgradeType = UpgradeType.NoUpgrade;
                serInfo.ServerVersion = "";
                serInfo.UpgradeFoder = "";
                serInfo.Files = new List<string>();
            }
            return serInfo;
        }

        [HttpGet]
        public DateTime GetIISServerCurrentTime()
        {
            // This is the local time of the web server, not UTC.
            return DateTime.Now;
        }
    }
}
