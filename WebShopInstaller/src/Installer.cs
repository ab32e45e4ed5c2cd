/*
 * Installs the web shop onto a Windows IIS host. It copies the Pos, Wcf and WebShop folders from
 * beside the installer into the install location, rewrites Web.config appSettings, and creates an
 * application pool, website and virtual directories through IIS ADSI, WMI and
 * Microsoft.Web.Administration. It can also run product SQL, and it writes an uninstall registry
 * entry and .url shortcuts. Install runs these steps in a fixed order, and a shared
 * ProgressService timer feeds simulated progress through InstallProgressChanged until the next
 * step replaces it. IsInstallingTestEnv must be set before Install because the install folder,
 * database name and virtual directory names all derive "_Test" variants from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using Quanerel;
using Quanerel.Core;
using BelneFen;
using Microsoft.Web.Administration;
using Microsoft.Win32;
using System.Data.SqlClient;
using System.Diagnostics;
using System.DirectoryServices;
using System.Management;
using System.Text;
using System.Windows;
using System.Xml;
using System.Text.RegularExpressions;
using System.Security.AccessControl;
using System.Threading;
using System.Windows.Forms;

namespace WebShopInstaller
{
    /// <summary>
    /// Keeps almost no state of its own: paths, names, port and database values are read on demand
    /// from GlobalConfig, MultiVersion and ConstConfig through the private properties at the end,
    /// adjusted by the test-environment flag.
    /// </summary>
    public class Installer
    {
        /// <summary>
        /// Replaced by newScriptVersion inside IIS 6 ScriptMaps entries, so ASP.NET mappings
        /// registered for this or the next older runtime end up pointing at the v4 runtime.
        /// </summary>
        const string oldScriptVersion1 = "v1.1.4322";
        const string oldScriptVersion2 = "v2.0.50727";
        const string newScriptVersion = "v4.0.30319";
        /// <summary>
        /// Appended to the install folder, database name and virtual directory names in test
        /// installs; WriteReg separately looks for its lowercase form in the install path.
        /// </summary>
        public const string TestEnvPostfix = "_Test";
        /// <summary>
        /// Name of the source folder beside the installer; the copy goes to WebShop\Wcf under the
        /// install folder (TargetWcfDirPath), not to a top-level folder of this name.
        /// </summary>
        private const string WcfFolderName = "Wcf";
        /// <summary>
        /// Used both as the source folder name beside the installer and as the target subfolder
        /// under InstallTargetDir, which the Web.config edits and shortcuts read from.
        /// </summary>
        private const string WebShopFolderName = "WebShop";
        /// <summary>
        /// Returned by WebShopVirFolderName when the configured site name, with any test suffix
        /// added, is exactly "WebShop".
        /// </summary>
        private const string DefaultWebShopVirFolderName = "WebShop";
        // 在WebShop的Web.Config中wcfSuperDal节点的宿主服务端口号，保存了WCF的IIS部署位置
        private const string wcfPortConfigNodeName = "wcfPort";
        // POS安装包存放路径，该节点保存POS安装包存放目录物理路径，安装时指向Pos目录下的ExeFiles文件夹
        private const string posInstallPackDirNodeName = "posInstallPackDir";
        // Web管理程序虚拟目录名
        private const string WebShopVirFolderNameNodeName = "webShopVirFolderName";
        // POS升级包存放路径,该节点保存POS升级包存放目录物理路径，安装时指向Pos目录下的ExeFiles文件夹
        private const string PosUpgradePackDirNodeName = "posUpgradePackDir";
        /// <summary>
        /// Copied and mapped as the "WebShopTrial" virtual directory only when Util.CityPlatForm is
        /// set.
        /// </summary>
        private const string WebShopTrialFolderName = "WebShopCityPlatForm";
        /// <summary>
        /// This and the next two are appSettings keys that SaveUpgradePathSectionInConfig points at
        /// folders under Pos in the install location.
        /// </summary>
        private const string AndroidposInstallPackDir = "AndroidposInstallPackDir";
        private const string AndroidposUpgradePackDir = "AndroidposUpgradePackDir";
        private const string posUpThegradePackDir = "posUpThegradePackDir"; //POS机升级包

        /// <summary>
        /// Order matters: files are copied before Web.config is edited, the pool is created before
        /// virtual directories because CreateAppPool may rename DefaultAppPoolName, and shortcuts
        /// read the virtual folder name that SaveWebConfig has just written. CreateAppPool and
        /// CreateVirtualDirectory throw, which aborts the rest of Install; most other steps log and
        /// continue.
        /// </summary>
        public void Install()
        {
            
            LogRecorder.AddEventRec("Installer.Install", "开始复制程序文件");
            CopyMainFolders();
            LogRecorder.AddEventRec("Installer.Install", "完成复制程序文件");

            LogRecorder.AddEventRec("Installer.Install", "开始保存WEBSHOP连接字符串");
            // Edits only the Web.config copied into the install location, so it must follow
            // CopyMainFolders.
            SaveDbConnStringInWebConfigs();
            LogRecorder.AddEventRec("Installer.Install", "完成保存WEBSHOP连接字符串");

            LogRecorder.AddEventRec("Installer.Install", "开始保存WCF连接字符串");
            // Points the POS package keys in the same Web.config at folders under the install
            // location; failures here are swallowed silently.
            SaveUpgradePathSectionInConfig();
            LogRecorder.AddEventRec("Installer.Install", "完成保存WCF连接字符串");

            LogRecorder.AddEventRec("Installer.Install", "开始创建应用程序池");
            // Throws on failure, so no website or virtual directory is attempted without a pool.
            CreateAppPool();
            LogRecorder.AddEventRec("Installer.Install", "完成创建应用程序池");

            LogRecorder.AddEventRec("Installer.Install", "开始创建WEBSHOP虚拟目录");
            // No Stop follows this call; the timer keeps ticking until the next AutoIncProgress
            // replaces it or the final Stop ends it.
            CurrentProgressService.AutoIncProgress(InstallStep.CreateWebSite, 0.3f, 1000, this);
            // Throws if no IIS site binds the configured port after EnsureDefaultWebSite, ending
            // Install here.
            CreateWebShopApp();
            LogRecorder.AddEventRec("Installer.Install", "完成创建WEBSHOP虚拟目录");
            
            if (Util.CityPlatForm)
            {
                LogRecorder.AddEventRec("Installer.Install", "开始创建WebShopTrial虚拟目录");
                CreateWebShopTrialApp();
                LogRecorder.AddEventRec("Installer.Install", "完成创建WebShopTrial虚拟目录");
            }
            // Runs only for the "wx" edition (case-insensitive) with a product type chosen; for
            // any other edition the database is left untouched.
            if ("wx".Equals(MultiVersion.MultiVersion_Type,StringComparison.CurrentCultureIgnoreCase)
                && MultiVersion.WxProduceType!=null)
            {
                LogRecorder.AddEventRec("Installer.Install", "开始执行蛙笑产品版本升级SQL");
               
                CurrentProgressService.AutoIncProgress(InstallStep.SetProduceVer, 0.3f, 1000, this);
                SetProduceVer();

                LogRecorder.AddEventRec("Installer.Install", "完成执行蛙笑产品版本升级");
               
            }

            LogRecorder.AddEventRec("Installer.Install", "开始复制控件文件夹到系统相应路径");
            CurrentProgressService.AutoIncProgress(InstallStep.CopySysComponent, 0.4f, 1000, this);
            CopyComponentToSysFolder();
            // Reports completion while this step's timer may still tick until the next
            // AutoIncProgress or the final Stop.
            OnInstallProgressChanged(InstallStep.CopySysComponent, 1f);
            LogRecorder.AddEventRec("Installer.Install", "完成复制控件文件夹到系统相应路径");

            // IIS registration and web service extension setup run only for test installs;
            // production installs skip both.
            if (IsInstallingTestEnv)
            {
                LogRecorder.AddEventRec("Installer.Install", "开始注册IIS");
                CurrentProgressService.AutoIncProgress(InstallStep.RegIIS, 0.4f, 1000, this);
                var ret = RegIIS();
                OnInstallProgressChanged(InstallStep.RegIIS, 1);
                if (ret)
                {
                    LogRecorder.AddEventRec("Installer.Install", "完成注册IIS");
                }
                else
                {
                    // Reached when RegIIS returns false, meaning an aspnet_regiis run did not exit
                    // within its two-minute wait.
                    LogRecorder.AddEventRec("Installer.Install", "注册IIS进程超时未返回，建议手动注册，注册方式：在命令行中输入如下命令 %windir%\\Microsoft.NET\\Framework\\v2.0.50727\\aspnet_regiis.exe -i");
                }
                ConfigIIS();
            }

            LogRecorder.AddEventRec("Installer.Commit", "开始创建快捷方式");
            // Shortcuts are created only for production installs, so a test install adds no
            // desktop, favorites or start menu entries.
            if (!IsInstallingTestEnv)
                CreateAllShortCuts();
            LogRecorder.AddEventRec("Installer.Commit", "完成创建快捷方式");

            // Ends whichever step timer is still running so no late tick follows the Finish event.
            CurrentProgressService.Stop();
            OnInstallProgressChanged(InstallStep.Finish, 1);
            LogRecorder.AddEventRec("Installer.Install", "【完成所有安装步骤】");
        }

        /// <summary>
        /// CreateShortcut already catches each file write; this outer catch covers failures while
        /// building the name and URL, such as address lookup.
        /// </summary>
        private void CreateAllShortCuts()
        {
            try
            {
                CreateShortcut();
            }
            catch (Exception ex)
            {
                LogRecorder.AddExceptionRec("Installer", "Commit", "", "提交过程出现异常", ex);
            }
        }

        /// <summary>
        /// Opens the installed site's start page in the default handler for http URLs.
        /// </summary>
        public void LaunchSoftware()
        {
            LogRecorder.AddEventRec("Installer.Commit", "开始启动软件登录页面");
            string ipAddress = RetrieveIpAddress();
            // Only an address containing a dot is used, so an IPv6 address or the host-name
            // fallback from RetrieveIpAddress becomes 127.0.0.1.
            string host = ipAddress.Contains('.') ? ipAddress : "127.0.0.1";
            // The comparison is case-sensitive here, unlike the "wx" test in Install; "zhj" and
            // "wx" open index.html and all other editions open Login.aspx.
            string urlFormat = (MultiVersion.MultiVersion_Type == "zhj" || MultiVersion.MultiVersion_Type == "wx")
                ? "http://{0}:{1}/{2}/index.html"
                : "http://{0}:{1}/{2}/Login.aspx";
            string url = string.Format(urlFormat, host, WebSitePort.ToString(),
                RetrieveNodeValueInAppSettings(Path.Combine(InstallTargetDir, WebShopFolderName), WebShopVirFolderNameNodeName));
            try
            {
                Process.Start(url);
            }
            catch (Exception ex)
            {
                LogRecorder.AddExceptionRec("Installer", "LaunchSoftware", "", "提交环境启动软件出现异常", ex);
            }
            LogRecorder.AddEventRec("Installer.Commit", "完成启动软件登录页面");
        }

        /// <summary>
        /// Raised directly on the caller's thread and also from System.Threading.Timer callbacks on
        /// thread-pool threads, so UI subscribers must marshal to their own thread.
        /// </summary>
        public event EventHandler<InstallEventArgs> InstallProgressChanged;

        /// <summary>
        /// Created lazily by CurrentProgressService and shared by every step of this instance.
        /// </summary>
        private ProgressService _progressService = null;
        private bool isInstallingTestEnv = false;

        /// <summary>
        /// Fakes steady progress for steps whose real progress is unknown, using one timer at a
        /// time.
        /// </summary>
        class ProgressService
        {
            private System.Threading.Timer timer;

            /// <summary>
            /// Example with increment 0.3 and interval 1000: ticks report 0.3, 0.6, 0.9, then 1
            /// (clamped), after which the counter restarts at 0 and cycles until Stop or the next
            /// call.
            /// </summary>
            internal void AutoIncProgress(InstallStep step, float increment, int incIntervalInMs, Installer installer)
            {
                // Ends the previous step's timer so only one step reports progress at a time.
                Stop();

                // Captured by the callback, so each AutoIncProgress call starts its own counter at
                // zero.
                float currentProgress = 0;
                // Due time and period are both the interval, so the first report arrives one
                // interval after the call.
                timer = new System.Threading.Timer(t =>
                {
                    currentProgress += increment;
                    currentProgress = Math.Min(currentProgress, 1);
                    installer.OnInstallProgressChanged(step, currentProgress);
                    // Exact comparison holds because Math.Min returns 1 itself once the sum
                    // reaches or passes it; wrapping makes the bar cycle while the step keeps
                    // running.
                    if (currentProgress == 1)
                        currentProgress = 0;
                }, null, incIntervalInMs, incIntervalInMs);
            }

            /// <summary>
            /// Disposes the current timer so it stops reporting; the field is left as is, and the
            /// next AutoIncProgress overwrites it.
            /// </summary>
            internal void Stop()
            {
                if (timer != null)
                {
                    timer.Dispose();
                }
            }
        }

        /// <summary>
        /// Every event carries IsInstallingTestEnv so a listener can tell which environment the
        /// progress belongs to.
        /// </summary>
        private void OnInstallProgressChanged(InstallStep step, float progress, bool hasError = false, string msg="")
        {
            if (InstallProgressChanged != null)
            {
                InstallProgressChanged(this, new InstallEventArgs(step, progress, hasError, msg, IsInstallingTestEnv));
            }
        }

        #region CopyToInstallDir
        /// <summary>
        /// Registry entry first, then uninstall program, POS, WCF (into WebShop\Wcf) and WebShop
        /// files, then write access for IIS_IUSRS on the whole install folder; city platform
        /// installs add the trial folder with the same grant.
        /// </summary>
        private void CopyMainFolders()
        {
            LogRecorder.AddEventRec("Installer.CopyMainFolders", "开始写入注册表信息");
            WriteReg();
            LogRecorder.AddEventRec("Installer.CopyMainFolders", "完成写入注册表信息");

            LogRecorder.AddEventRec("Installer.CopyMainFolders", "开始复制卸载EXE程序文件");
            CopyUninstallExe();
            LogRecorder.AddEventRec("Installer.CopyMainFolders", "完成复制卸载EXE程序文件");

            LogRecorder.AddEventRec("Installer.CopyMainFolders", "开始复制POS程序文件");
            CopyPosFolder();
            LogRecorder.AddEventRec("Installer.CopyMainFolders", "完成复制POS程序文件");

            LogRecorder.AddEventRec("Installer.CopyMainFolders", "开始复制WCF程序文件");
            CopyWcfFolder();
            LogRecorder.AddEventRec("Installer.CopyMainFolders", "完成复制WCF文件");

            LogRecorder.AddEventRec("Installer.CopyMainFolders", "开始复制WEBSHOP程序文件");
            CopyWebShopFolder();
            LogRecorder.AddEventRec("Installer.CopyMainFolders", "完成复制WEBSHOP程序文件");
            LogRecorder.AddEventRec("Installer.Install", "开始蛙笑目录赋IIS_IUSRS权限");
            // The rule is inheritable to subfolders and files, so the IIS worker group can write
            // anywhere under the install folder; failures are only logged.
            CreateDirectoryAndSetAccessPower(InstallTargetDir, "IIS_IUSRS", "Write");
            LogRecorder.AddEventRec("Installer.Install", "结束蛙笑目录赋IIS_IUSRS权限");
            if (Util.CityPlatForm)
            {
                LogRecorder.AddEventRec("Installer.CopyMainFolders", "开始复制WEBSHOPTrial程序文件");
                CopyWebShopTrial();
                LogRecorder.AddEventRec("Installer.CopyMainFolders", "完成复制WEBSHOPTrial程序文件");
                LogRecorder.AddEventRec("Installer.Install", "开始WebShopCityPlatForm目录赋IIS_IUSRS权限");
                CreateDirectoryAndSetAccessPower(WebShopTrialDirPath, "IIS_IUSRS", "Write");
                LogRecorder.AddEventRec("Installer.Install", "结束WebShopCityPlatForm目录赋IIS_IUSRS权限");
            }
        }

        /// <summary>
        /// Adds an entry under the machine-wide Uninstall registry key so the install appears in
        /// the system's installed programs list with its uninstaller, icon and URL.
        /// </summary>
        private void WriteReg()
        {
            try
            {
                RegistryKey root = Registry.LocalMachine;
                RegistryKey controlSet = root.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", true);
                if (controlSet != null)
                {
                    // The first install creates "WebShop1" and is always labelled as the
                    // production environment, whatever the test flag says.
                    RegistryKey regSet = controlSet.OpenSubKey("WebShop1", true);
                    if (regSet == null)
                    {
                        regSet = controlSet.CreateSubKey("WebShop1");
                        controlSet.Close();

                        controlSet = root.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", true);
                        regSet = controlSet.OpenSubKey("WebShop1", true);
                        regSet.SetValue("UninstallString", Path.Combine(InstallTargetDir, "uninstall.exe"));
                        regSet.SetValue("DisplayIcon", Path.Combine(TargetWebShopDirPath, "favicon.ico"));
                        // Display name is the product name, an environment label and the
                        // configured database name.
                        regSet.SetValue("DisplayName", ConstConfig.ProdChsName + "正式环境" + GlobalConfig.DbName);
                        regSet.SetValue("Publisher", @"Example Corp");
                        regSet.SetValue("InstallDir", InstallTargetDir);
                        // The URL uses the configured site name without the test suffix.
                        regSet.SetValue("WebShopName", @"http://" + RetrieveIpAddress() + @":" + GlobalConfig.WebSitePort + @"/" + GlobalConfig.WebShopWebSiteName);
                    }
                    else
                    {
                        // Numbering counts existing subkeys whose names contain "WebShop"
                        // (case-sensitive), starting from 1; example: WebShop1 and WebShop2
                        // present give regNum 3 and key "WebShop3".
                        int regNum = 1;
                        var setName = controlSet.GetSubKeyNames();
                        foreach (var regSonSet in setName)
                        {
                            if (regSonSet.IndexOf("WebShop") > -1)
                                regNum++;
                        }

                        regSet = controlSet.CreateSubKey("WebShop" + regNum);
                        regSet.SetValue("UninstallString", Path.Combine(InstallTargetDir, "uninstall.exe"));
                        regSet.SetValue("DisplayIcon", Path.Combine(TargetWebShopDirPath, "favicon.ico"));

                        var displayName = "";
                        // Test detection here looks at the install path, not the flag:
                        // "D:\Shop_Test" contains "_test" after lowercasing, so it gets the test
                        // label and a site name ending in TestEnvPostfix.
                        if (InstallTargetDir.ToLower().IndexOf("_test") > 0)
                        {
                            displayName = ConstConfig.ProdChsName + "测试环境" + GlobalConfig.DbName;
                            regSet.SetValue("WebShopName", @"http://" + RetrieveIpAddress() + @":" + GlobalConfig.WebSitePort + @"/" + GlobalConfig.WebShopWebSiteName + TestEnvPostfix);
                        }
                        else
                        {
                            displayName = ConstConfig.ProdChsName + "正式环境" + GlobalConfig.DbName;
                            regSet.SetValue("WebShopName", @"http://" + RetrieveIpAddress() + @":" + GlobalConfig.WebSitePort + @"/" + GlobalConfig.WebShopWebSiteName);
                        }

                        regSet.SetValue("DisplayName", displayName);
                        regSet.SetValue("Publisher", @"Example Corp");
                        regSet.SetValue("InstallDir", InstallTargetDir);
                    }
                    regSet.Close();
                    controlSet.Close();
                }
            }
            catch (Exception ex)
            {
                // Registry failures are logged only and do not stop the file copies that follow.
                LogRecorder.AddExceptionRec("Installer", "WriteReg", "", "写入安装注册表信息出现异常", ex);
            }
        }

        /// <summary>
        /// Copies uninstall.exe from beside the installer, overwriting any copy already there; when
        /// the source is missing, nothing is copied and the step still reports completion.
        /// </summary>
        private void CopyUninstallExe()
        {
            CurrentProgressService.AutoIncProgress(InstallStep.CopyUninstallExe, 0.3f, 1000, this);
            string uninstallExe = "uninstall.exe";
            var sourceFile = Path.Combine(ExeFullPath, uninstallExe);
            if (File.Exists(sourceFile))
            {
                var targetFile = Path.Combine(InstallTargetDir, uninstallExe);
                File.Copy(sourceFile, targetFile, true);
            }
            CurrentProgressService.Stop();
            OnInstallProgressChanged(InstallStep.CopyUninstallExe, 1);
        }

        /// <summary>
        /// Copies the Pos folder beside the installer to Pos under the install location, with
        /// simulated progress while FileHelper copies.
        /// </summary>
        private void CopyPosFolder()
        {
            CurrentProgressService.AutoIncProgress(InstallStep.CopyPos, 0.3f, 1000, this);
            var sourceDir = Path.Combine(ExeFullPath, "Pos");
            FileHelper.CopyDirectory(sourceDir, TargetPosDirPath);
            CurrentProgressService.Stop();
            OnInstallProgressChanged(InstallStep.CopyPos, 1);
        }

        /// <summary>
        /// The WCF files go inside the WebShop folder, which is copied just after into the same
        /// parent.
        /// </summary>
        private void CopyWcfFolder()
        {
            CurrentProgressService.AutoIncProgress(InstallStep.CopyWcf, 0.2f, 1000, this);
            string sourceDir = Path.Combine(ExeFullPath, WcfFolderName);
            FileHelper.CopyDirectory(sourceDir, TargetWcfDirPath);
            OnInstallProgressChanged(InstallStep.CopyWcf, 1);
            CurrentProgressService.Stop();
        }

        /// <summary>
        /// An increment of 0.1 per second means the simulated bar reaches full after ten seconds
        /// and then restarts.
        /// </summary>
        private void CopyWebShopFolder()
        {
            CurrentProgressService.AutoIncProgress(InstallStep.CopyWebShop, 0.1f, 1000, this);
            string sourceDir = Path.Combine(ExeFullPath, WebShopFolderName);
            FileHelper.CopyDirectory(sourceDir, TargetWebShopDirPath);
            OnInstallProgressChanged(InstallStep.CopyWebShop, 1);
            CurrentProgressService.Stop();
        }

        /// <summary>
        /// Static and overwritten by CreateAppPool with a free name; example: if "ASP.Net V4.0"
        /// exists it becomes "ASP.Net V4.0_1", and a later install in the same process starts from
        /// that name and may produce "ASP.Net V4.0_1_1".
        /// </summary>
        private static string DefaultAppPoolName = "ASP.Net V4.0";

        /// <summary>
        /// Creates the folder if missing, then adds the access rule; any failure is logged and
        /// swallowed so installation continues.
        /// </summary>
        private void CreateDirectoryAndSetAccessPower(string dirPath,string userName,string power)
        {
            try
            {
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                SetFolderAccessPower(dirPath, userName, power);
            }
            catch (Exception ex)
            {
                BelneFen.LogRecorder.AddExceptionRec("Installer", "CreateDirectoryAndSetAccessPower", "", ex.Message, ex);
            }
        }

        /// <summary>
        /// Adds an Allow rule inherited by subfolders and files; AddAccessRule merges with existing
        /// rules, so rights accumulate. A power string other than the four cases adds no rule, and
        /// the unchanged descriptor is written back.
        /// </summary>
        public void SetFolderAccessPower(string folderPath, string userName, string power)
        {
            InheritanceFlags flag = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
            DirectoryInfo dInfo = new DirectoryInfo(folderPath);
            DirectorySecurity dSecurity = dInfo.GetAccessControl(AccessControlSections.All);
            switch (power)
            {
                case "FullControl":
                    dSecurity.AddAccessRule(new FileSystemAccessRule(userName, FileSystemRights.FullControl, flag, PropagationFlags.None, AccessControlType.Allow));
                    dInfo.SetAccessControl(dSecurity);  //设置包含指定访问控制列表 (ACL) 的权限的安全描述符
                    break;
                case "ReadOnly":
                    dSecurity.AddAccessRule(new FileSystemAccessRule(userName, FileSystemRights.Read, flag, PropagationFlags.None, AccessControlType.Allow));
                    dInfo.SetAccessControl(dSecurity);
                    break;
                case "Write":
                    dSecurity.AddAccessRule(new FileSystemAccessRule(userName, FileSystemRights.Write, flag, PropagationFlags.None, AccessControlType.Allow));
                    dInfo.SetAccessControl(dSecurity);
                    break;
                case "Modify":
                    dSecurity.AddAccessRule(new FileSystemAccessRule(userName, FileSystemRights.Modify, flag, PropagationFlags.None, AccessControlType.Allow));
                    dInfo.SetAccessControl(dSecurity);
                    break;
            }
            dInfo.SetAccessControl(dSecurity);
        }

        /// <summary>
        /// No progress reporting here; the copy runs between log entries only.
        /// </summary>
        private void CopyWebShopTrial()
        {
            var sourceDir = Path.Combine(ExeFullPath, WebShopTrialFolderName);
            FileHelper.CopyDirectory(sourceDir, TargetWebShopTrialDirPath);
        }

        /// <summary>
        /// Copies the "Temp" folder beside the installer to "Temp" under the install location.
        /// </summary>
        private void CopyWebShop_Empty()
        {
            var sourceDir = Path.Combine(ExeFullPath, "Temp");
            FileHelper.CopyDirectory(sourceDir, TargetWebShop_EmptyDirPath);
        }
        #endregion CopyToInstallDir

        /// <summary>
        /// EnsureDefaultWebSite must run first because CreateVirtualDirectory throws when no IIS
        /// site binds WebSitePort.
        /// </summary>
        private void CreateWebShopApp()
        {
            string retMsg = string.Empty;
            EnsureDefaultWebSite();
            CreateVirtualDirectory(WebShopVirFolderName, Path.Combine(InstallTargetDir, WebShopFolderName), "蛙笑管理软件", DefaultAppPoolName, WebSitePort);

            if (!string.IsNullOrEmpty(retMsg))
            {
                LogRecorder.AddEventRec("Installer.CreateWebShopApp", "安装过程创建虚拟目录出现异常:" + retMsg);
                Util.Alert("错误", retMsg, MsgType.Error);
            }
     
        }

        /// <summary>
        /// Records the chosen product identity in the SysSetting table and, depending on SqlType,
        /// first runs one product SQL script from WxProduceSql. Any failure is logged and shown as
        /// an error alert, and installation carries on.
        /// </summary>
        private void SetProduceVer()
        {
            try
            {
                // An empty TypeValue falls back to "Web1".
                string ident= string.IsNullOrEmpty(MultiVersion.WxProduceType.TypeValue) ? "Web1" : MultiVersion.WxProduceType.TypeValue;
                // An upsert: inserts the System_MultiVersion_Ident row if absent, otherwise
                // updates its Value; single quotes are doubled so a value like O'X stays one
                // literal as O''X.
                string updateProduceVerSql = string.Format(
                 " if not exists(select 1 from SysSetting where Id='System_MultiVersion_Ident')\r\n                                             begin\r\n                                               insert into SysSetting(Id,Name,Value,Description)\r\n                                               values('System_MultiVersion_Ident','产品标识','{0}','Web1:通用版 Web1:美妆 WEBXXSP:食品 WEBSG:水果 WEBJS:酒水')\r\n                                             end\r\n                                             else\r\n                                             begin\r\n\t                                            update SysSetting set Value='{0}' where Id='System_MultiVersion_Ident'\r\n                                             end ",
                 ident.Replace("'", "''"));
                string sqlFileName = MultiVersion.WxProduceType.SqlType;
                    string path = "";
                // "Z" and any unlisted SqlType leave the path empty, so only the upsert runs.
                switch (sqlFileName)
                {
                    case "Z":
                        path = "";
                        break;
                    case "A":
                        // Only "A" resolves from the Windows Forms startup path; the others use
                        // ExeFullPath with its backslashes turned into forward slashes, and
                        // Windows file APIs accept the resulting mixed separators.
                        path = System.Windows.Forms.Application.StartupPath + "\\WxProduceSql\\System_MultiVersion_美妆.sql";
                        break;
                    case "B":
                        path = ExeFullPath.Replace("\\", "/") + "\\WxProduceSql\\System_MultiVersion_食品.sql";
                        break;
                    case "E":
                        path = ExeFullPath.Replace("\\", "/") + "\\WxProduceSql\\System_MultiVersion_水果.sql";
                        break;
                    case "H":
                        path = ExeFullPath.Replace("\\", "/") + "\\WxProduceSql\\System_MultiVersion_酒水.sql";
                        break;
                    case "I":
                        path = ExeFullPath.Replace("\\", "/") + "\\WxProduceSql\\System_MultiVersion_食材.sql";
                        break;
                    default:
                        break;

                }
                // The script runs before the upsert on the same connection, so the upsert decides
                // the final identity value.
                ExcuteSqlFile(path,updateProduceVerSql);
            }
            catch (Exception ex)
            {
                LogRecorder.AddExceptionRec("Installer", "SetProduceVer", "", "执行蛙笑产品版本升级SQL", ex);
                Util.Alert("错误", "执行蛙笑产品版本升级SQL异常", MsgType.Error);
            }
        }

        /// <summary>
        /// 执行SQL文件
        /// </summary>
        /// <param name="sqlFileName">SQL文件路径</param>
        public void ExcuteSqlFile(string sqlFileName,string updateProduceVerSql)
        {
            StringBuilder strSql = new StringBuilder();
            
            using (SqlConnection conn = new SqlConnection())
            {
                // DbSrvSpy.DefaultConnString targets the database chosen earlier in the installer,
                // not the test-suffixed DbName.
                conn.ConnectionString = DbSrvSpy.DefaultConnString;
                conn.Open();
                if (!string.IsNullOrEmpty(sqlFileName))
                {
                    // Encoding.Default reads the file in the system ANSI code page.
                    using (FileStream fs = new FileStream(sqlFileName, FileMode.Open, FileAccess.Read))
                    using (StreamReader sr = new StreamReader(fs, Encoding.Default))
                    {
                        String strLine;
                        while ((strLine = sr.ReadLine()) != null)
                        {
                            // A batch ends at a line that is only "GO" in any case after trimming;
                            // example: "A", "go", "B" runs "A" and then "B" as two commands.
                            if (strLine.Trim().ToUpper() == "GO")
                            {
                                SqlCommand cmd = new SqlCommand();
                                cmd.Connection = conn;
                                cmd.CommandText = strSql.ToString();
                                cmd.ExecuteNonQuery();
                                strSql = new StringBuilder();
                            }
                            else
                            {
                                strSql.AppendLine(strLine);
                            }
                        }
                        // Text after the last GO is still executed unless it is only whitespace.
                        if (strSql.ToString().Trim().Length > 0)
                        {
                            SqlCommand cmd = new SqlCommand();
                            cmd.Connection = conn;
                            cmd.CommandText = strSql.ToString();
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                // Skipped when the caller passes an empty statement.
                if (!string.IsNullOrEmpty(updateProduceVerSql))
                {
                    SqlCommand cmd = new SqlCommand();
                    cmd.Connection = conn;
                    cmd.CommandText = updateProduceVerSql.ToString();
                    cmd.ExecuteNonQuery();
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Returns an unopened connection on the default connection string; the caller opens and
        /// disposes it.
        /// </summary>
        private SqlConnection GenSqlConnection()
        {
            return new SqlConnection
            {
                ConnectionString = DbSrvSpy.DefaultConnString
            };
        }

        /// <summary>
        /// The trial directory name carries no test suffix, unlike the main WebShop directory.
        /// </summary>
        private void CreateWebShopTrialApp()
        {
            CreateVirtualDirectory("WebShopTrial", Path.Combine(InstallTargetDir, WebShopTrialFolderName), "蛙笑管理软件", DefaultAppPoolName, WebSitePort);
        }

        /// <summary>
        /// Maps the "_wcf" virtual directory to a top-level Wcf folder under the install location.
        /// </summary>
        private void CreateWcfApp()
        {
            CreateVirtualDirectory(WcfHostingVirDirName, Path.Combine(InstallTargetDir, WcfFolderName), "蛙笑管理软件", DefaultAppPoolName, WebSitePort);
        }

        #region WebConfig
        //此方法中产生的异常统一不要再抛出，因为这中间还有启动天网库的流程，若有异常不要影响整体安装步骤
        private void SaveDbConnStringInWebConfigs()
        {
            // Only the WebShop folder's Web.config is rewritten; any failure is logged and shown
            // as a database error alert, and installation carries on.
            try
            {
                DirectoryInfo webShopSite = new DirectoryInfo(Path.Combine(InstallTargetDir, WebShopFolderName));
                SaveWebConfig(webShopSite);

            }
            catch (Exception ex)
            {
                LogRecorder.AddExceptionRec("Installer", "SaveDbConnStringInWebConfigs", "", "安装过程保存Config文件连接地址出现异常", ex);
                Util.Alert("错误", "连接数据库出现异常", MsgType.Error);
            }
        }

        /// <summary>
        /// Rewrites the ConnectionString, wcfPort and webShopVirFolderName entries of the first
        /// appSettings element and appends the latter two if absent; a folder without Web.config is
        /// left unchanged.
        /// </summary>
        private void SaveWebConfig(DirectoryInfo di2)
        {
            foreach (var file2 in di2.GetFiles("Web.config", SearchOption.TopDirectoryOnly))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(file2.FullName);
                XmlElement root = doc.DocumentElement;
                XmlNodeList xnList = root.GetElementsByTagName("appSettings");

                // A Web.config without appSettings makes Item(0) null, and the resulting exception
                // reaches the caller's catch.
                var item = xnList.Item(0).GetEnumerator();
                var wcfPortVal = string.Format("{0}:{1}:{2}", RetrieveIpAddress(), WebSitePort, WcfHostingVirDirName);

                bool hasWcfPortKey = false;
                bool hasWebShopVirFolderKey = false;
                while (item.MoveNext())
                {
                    XmlNode child = (XmlNode)item.Current;
                    if (child.Name == "add")
                    {
                        if (child.Attributes.GetNamedItem("key").Value == "ConnectionString")
                        {
                            // For the WebShop folder this is false, so the string gets the OLE DB
                            // provider prefix and the bracketed password variant; a folder ending
                            // in "wcf" would get neither.
                            var isForWcf = di2.FullName.EndsWith("wcf", StringComparison.CurrentCultureIgnoreCase);
                            var providerPrefix = isForWcf ? "" : "Provider=SQLOLEDB.1;";
                            var keyContent = isForWcf ? ConstConfig.EncryDbPwdWithoutBracket : ConstConfig.EncryDbPwdWithBracket;
                            // Initial Catalog is DbName, which carries the _Test suffix in test
                            // installs, so each environment points at its own database.
                            child.Attributes.GetNamedItem("value").Value = providerPrefix + @"Password=" + keyContent + ";User ID=" + ConstConfig.DbUserId + ";Initial Catalog=" + DbName + ";Data Source=" + DbServerName + ";";
                        }
                        else if (child.Attributes.GetNamedItem("key")!= null && child.Attributes.GetNamedItem("key").Value == wcfPortConfigNodeName)
                        {
                            hasWcfPortKey = true;
                            child.Attributes.GetNamedItem("value").Value = wcfPortVal;
                        }
                        else if (child.Attributes.GetNamedItem("key") != null && child.Attributes.GetNamedItem("key").Value == WebShopVirFolderNameNodeName)
                        {
                            hasWebShopVirFolderKey = true;
                            child.Attributes.GetNamedItem("value").Value = WebShopVirFolderName;
                        }
                    }
                }

                // Missing keys are appended at the end of appSettings so later reads by
                // RetrieveNodeValueInAppSettings find them.
                if (!hasWcfPortKey)
                {
                    var ele = doc.CreateElement("add");
                    ele.SetAttribute("key", wcfPortConfigNodeName);
                    ele.SetAttribute("value", wcfPortVal);
                    xnList.Item(0).AppendChild(ele);
                }
                if (!hasWebShopVirFolderKey)
                {
                    var ele = doc.CreateElement("add");
                    ele.SetAttribute("key", WebShopVirFolderNameNodeName);
                    ele.SetAttribute("value", WebShopVirFolderName);
                    xnList.Item(0).AppendChild(ele);
                }

                doc.Save(file2.FullName);
            }
        }

        protected void SaveUpgradePathSectionInConfig()
        {
            // Sets five POS package folder keys in the WebShop Web.config, updating existing
            // entries and appending missing ones; any exception, including a missing appSettings
            // element, is swallowed without logging.
            try
            {
                DirectoryInfo webShopSite = new DirectoryInfo(Path.Combine(InstallTargetDir, WebShopFolderName));
                var webConfig = webShopSite.GetFiles("Web.config", SearchOption.TopDirectoryOnly).FirstOrDefault();
                if (webConfig != null)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(webConfig.FullName);
                    XmlElement root = doc.DocumentElement;
                    XmlNodeList xnList = root.GetElementsByTagName("appSettings");
                    //POS安装包下载位置目录
                    string posInstallPackDir = Path.Combine(InstallTargetDir, @"Pos\InstallPack");
                    //POS升级包下载位置目录
                    string posUpgradePackDir = Path.Combine(InstallTargetDir, @"Pos\UpgradePack");
                    // Example: install location D:\Shop in a test install gives
                    // D:\Shop_Test\Pos\AndroidInstallPack.
                    string androidposInstallPackDir = Path.Combine(InstallTargetDir, @"Pos\AndroidInstallPack");
                    string androidposUpgradePackDir = Path.Combine(InstallTargetDir, @"Pos\AndroidUpgradePack");
                    string posupgestPackDir = Path.Combine(InstallTargetDir, @"Pos\UpThegradePak");

                    bool hasPosInstallPackDirKey = false;
                    bool hasPosUpgradePackDirKey = false;
                    bool hasandroidposInstallPackDirKey = false;
                    bool hasandroidposUpgradePackDirKey = false;
                    bool hasposUpgestPackDirKey = false;
                    // Only direct children of the first appSettings element are examined.
                    var item = xnList.Item(0).GetEnumerator();
                    while (item.MoveNext())
                    {
                        XmlNode child = (XmlNode)item.Current;
                        if (child.Name == "add")
                        {
                            if (child.Attributes.GetNamedItem("key") != null && child.Attributes.GetNamedItem("key").Value == posInstallPackDirNodeName)
                            {
                                child.Attributes.GetNamedItem("value").Value = posInstallPackDir;
                                hasPosInstallPackDirKey = true;
                            }
                            else if (child.Attributes.GetNamedItem("key") != null && child.Attributes.GetNamedItem("key").Value == PosUpgradePackDirNodeName)
                            {
                                child.Attributes.GetNamedItem("value").Value = posUpgradePackDir;
                                hasPosUpgradePackDirKey = true;
                            }
                            else if (child.Attributes.GetNamedItem("key") != null && child.Attributes.GetNamedItem("key").Value == AndroidposInstallPackDir)
                            {
                                child.Attributes.GetNamedItem("value").Value = androidposInstallPackDir;
                                hasandroidposInstallPackDirKey = true;
                            }
                            else if (child.Attributes.GetNamedItem("key") != null && child.Attributes.GetNamedItem("key").Value == AndroidposUpgradePackDir)
                            {
                                child.Attributes.GetNamedItem("value").Value = androidposUpgradePackDir;
                                hasandroidposUpgradePackDirKey = true;
                            }
                            else if (child.Attributes.GetNamedItem("key") != null && child.Attributes.GetNamedItem("key").Value == posUpThegradePackDir)
                            {
                                child.Attributes.GetNamedItem("value").Value = posupgestPackDir;
                                hasposUpgestPackDirKey = true;
                            }

                        }
                    }

                    // Each key missing from the file is appended with the computed folder.
                    if (!hasPosInstallPackDirKey)
                    {
                        var ele = doc.CreateElement("add");
                        ele.SetAttribute("key", posInstallPackDirNodeName);
                        ele.SetAttribute("value", posInstallPackDir);
                        xnList.Item(0).AppendChild(ele);
                    }
                    if (!hasPosUpgradePackDirKey)
                    {
                        var ele = doc.CreateElement("add");
                        ele.SetAttribute("key", PosUpgradePackDirNodeName);
                        ele.SetAttribute("value", posUpgradePackDir);
                        xnList.Item(0).AppendChild(ele);
                    }

                    if (!hasandroidposInstallPackDirKey)
                    {
                        var ele = doc.CreateElement("add");
                        ele.SetAttribute("key", AndroidposInstallPackDir);
                        ele.SetAttribute("value", androidposInstallPackDir);
                        xnList.Item(0).AppendChild(ele);
                    }
                    if (!hasandroidposUpgradePackDirKey)
                    {
                        var ele = doc.CreateElement("add");
                        ele.SetAttribute("key", AndroidposUpgradePackDir);
                        ele.SetAttribute("value", androidposUpgradePackDir);
                        xnList.Item(0).AppendChild(ele);
                    }

                    if (!hasposUpgestPackDirKey)
                    {
                        var ele = doc.CreateElement("add");
                        ele.SetAttribute("key", posUpThegradePackDir);
                        ele.SetAttribute("value", posupgestPackDir);
                        xnList.Item(0).AppendChild(ele);
                    }
                    // Saved only when Web.config exists; otherwise the method does nothing.
                    doc.Save(webConfig.FullName);

                }

            }

            catch
            {
            }
        }
        /// <summary>
        /// Returns the value of the last child of the first configNote element whose key matches,
        /// or an empty string when nothing matches or the file cannot be read.
        /// </summary>
        public string GetConfigInfo(string configFileFullName, string configNote, string key)
        {
            string result = "";
            //这个方法是获取Web.config文件中某节点的key值对应的value
            //参数configFileFullName是要获取的config文件的全路径
            //参数configNote是想获取的Web.config中的key值的父节点的名称，如“appSettings”
            //参数key是指要获取的key键值对中的key的名称
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(configFileFullName);
                XmlElement root = doc.DocumentElement;
                // Throws, and so returns "", when the document has no element named configNote.
                XmlNodeList xnList  = root.GetElementsByTagName(configNote).Item(0).ChildNodes;
                foreach (XmlNode child in xnList)
                {
                    if (child.Attributes != null)
                    {
                        if (child.Attributes.GetNamedItem("key") != null)
                        {
                            if (child.Attributes.GetNamedItem("key").Value == key)
                            {
                                result = child.Attributes.GetNamedItem("value").Value;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                TellaVan.LogRecorder.AddExceptionRec("SysUtil", "GetConfigInfo", configFileFullName + "\n\r"+ configNote + "\n\r"+key, "获取Web.config信息出现异常", ex);
            }
            return result;
        }

        /// <summary>
        /// Updates the first appSettings entry with the given key or appends a new one, then saves;
        /// errors are logged, not thrown.
        /// </summary>
        private void WriteInConfig(string path, string key, string value)
        {
            //这个方法是在Web.config中最后的节点后添加一个key/value项
            //参数path是Web.config所在的目录
            //参数key和参数value是指要添加的key和value
            try
            {
                DirectoryInfo di2 = new DirectoryInfo(path);
                var file2 = di2.GetFiles("Web.config", SearchOption.TopDirectoryOnly).FirstOrDefault();
                if (file2 != null)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(file2.FullName);
                    XmlElement root = doc.DocumentElement;
                    XmlNodeList xnList = root.GetElementsByTagName("appSettings");

                    var node = xnList.Item(0).ChildNodes.Cast<XmlNode>().FirstOrDefault(t => t.Attributes!=null &&  t.Attributes["key"] != null && t.Attributes["key"].Value == key);
                    if (node != null)
                    {
                        node.Attributes["value"].Value = value;
                    }
                    else
                    {
                        XmlElement ele = doc.CreateElement("add");
                        ele.SetAttribute("key", key);
                        ele.SetAttribute("value", value);
                        xnList.Item(0).AppendChild(ele);
                    }

                    doc.Save(file2.FullName);
                }
            }
            catch (Exception ex)
            {

                TellaVan.LogRecorder.AddExceptionRec("ChooseWebSite", "WriteInConfig", key + "  and  " + value, "将"+key+"写入web.config出现异常",ex);
            }
        }

        #endregion

        #region AppPool
        private void CreateAppPool()
        {
            try
            {
                // ADSI enumeration of existing pools is used for the name search on IIS 6; on
                // later versions CreateAppPoolName asks ServerManager instead.
                DirectoryEntry appPool = new DirectoryEntry("IIS://localhost/W3SVC/AppPools");
                // Renames the shared static so every later step, including virtual directory
                // creation, uses the pool actually created.
                DefaultAppPoolName = CreateAppPoolName(appPool.Children.Cast<DirectoryEntry>(), DefaultAppPoolName);

                DirectoryEntry w3svc = new DirectoryEntry("IIS://localhost/W3SVC/Info");

                // Reads IIS's major version from the metabase Info node to choose between the ADSI
                // and ServerManager routes.
                int iisVersion = (int)w3svc.Properties["MajorIISVersionNumber"].Value;
                if (iisVersion == 6)
                {
                    CreateAppPoolForIIS6();
                }
                else
                {
                    // IIS 7 and later get a pool running as ApplicationPoolIdentity in Classic
                    // pipeline mode with the v4.0 runtime.
                    CreateAppPoolForIIS7(DefaultAppPoolName, ProcessModelIdentityType.ApplicationPoolIdentity, ManagedPipelineMode.Classic, null);
                    SetRecyclingTime(DefaultAppPoolName);
                }
            }
            catch (Exception ex)
            {
                LogRecorder.AddExceptionRec("Installer", "CreateAppPool", "",
                    string.Format("安装过程创建应用程序池{0}出现异常", DefaultAppPoolName), ex);
                // Rethrown with the pool name so Install stops before creating sites on a missing
                // pool.
                throw new Exception(string.Format("应用池{0}创建失败:{1}", DefaultAppPoolName, ex.Message));
            }
        }
        // 设置Pool定时单位2小时
        private static void SetRecyclingTime(string AppPoolName)
        {
            // Schedule entries are times of day, so clearing and adding two hours makes the pool
            // recycle daily at 02:00 rather than every two hours.
            var serverManager = ServerManager.OpenRemote("localhost");
            ApplicationPool currentAppPool = serverManager.ApplicationPools.FirstOrDefault(x => x.Name == AppPoolName);
            if (currentAppPool != null)
            {
                currentAppPool.Recycling.PeriodicRestart.Schedule.Clear();
                currentAppPool.Recycling.PeriodicRestart.Schedule.Add(new TimeSpan(2, 0, 0));
                serverManager.CommitChanges();
            }
        }
        private static string CreateAppPoolName(IEnumerable<DirectoryEntry> appPool, string appPoolName)
        {
            // Repeats the version lookup because the IIS 6 and later checks read different
            // sources.
            DirectoryEntry w3svc = new DirectoryEntry("IIS://localhost/W3SVC/Info");
            int iisVersion = (int)w3svc.Properties["MajorIISVersionNumber"].Value;
            ServerManager IISServerManage = new ServerManager();
            // No upper bound: tries the base name, then base_1, base_2 and so on until a free one
            // is found; example "ASP.Net V4.0" taken and "_1" free returns "ASP.Net V4.0_1".
            for (int i = 0; ; i++)
            {
                string name = appPoolName;
                if (i > 0)
                {
                    name = appPoolName + "_" + i;
                }

                if (iisVersion > 6)
                {
                    // Name comparison ignores case, matching IIS's own treatment of pool names.
                    if (IISServerManage.ApplicationPools.FirstOrDefault(a => a.Name.ToLower().Equals(name.ToLower())) == null)
                    {
                        IISServerManage.Dispose();
                        return name;
                    }
                }
                else
                {
                    // On IIS 6 the check uses the ADSI children passed in by the caller.
                    var find = appPool.FirstOrDefault(a => a.Name.ToLower().Equals(name.ToLower()));
                    if (find == null)
                    {
                        IISServerManage.Dispose();
                        return name;
                    }
                }
            }
        }

        /// <summary>
        /// 创建应用程序池IIS6
        /// </summary>
        private static void CreateAppPoolForIIS6()
        {
            // Creates the pool under the metabase AppPools node using the already renamed static
            // name.
            DirectoryEntry appPool = new DirectoryEntry("IIS://localhost/W3SVC/AppPools");
            DirectoryEntry newAppPool = appPool.Children.Add(DefaultAppPoolName, "IIsApplicationPool");
            newAppPool.CommitChanges();
        }

        /// <summary>
        /// 创建应用程序池IIS7+
        /// </summary>
        /// <param name="appPoolName">The app pool name.</param>
        /// <param name="identityType">Type of the identity.</param>
        /// <param name="appPoolPipelineMode">The app pool pipeline mode.</param>
        /// <param name="managedRuntimeVersion">The managed runtime version.</param>
        private void CreateAppPoolForIIS7(string appPoolName, ProcessModelIdentityType identityType,
            ManagedPipelineMode appPoolPipelineMode, string managedRuntimeVersion)
        {
            // ServerManager's Add throws for an existing name, which is why CreateAppPoolName
            // picks a free one first.
            using (ServerManager serverManager = new ServerManager())
            {
                ApplicationPool appPool = serverManager.ApplicationPools.Add(appPoolName);
                if (appPool.ProcessModel.IdentityType != identityType)
                {
                    appPool.ProcessModel.IdentityType = identityType;
                }

                if (appPoolPipelineMode != appPool.ManagedPipelineMode)
                {
                    appPool.ManagedPipelineMode = appPoolPipelineMode;
                }

                // The runtime is pinned to v4.0 before the single CommitChanges that writes all
                // settings.
                appPool.ManagedRuntimeVersion = "v4.0";
                serverManager.CommitChanges();
            }
        }

        /// <summary>
        /// 创建虚拟目录。如果虚拟目录已存在，则先删除。
        /// </summary>
        /// <param name="virDirName">虚拟目录名</param>
        /// <param name="physicalPath">虚拟目录的物理路径</param>
        /// <param name="webSiteName">虚拟目录所在网站名称</param>
        /// <param name="appPoolName">The app pool name.</param>
        /// <param name="webSitePort">虚拟目录所在网站端口号</param>
        public void CreateVirtualDirectory(string virDirName, string physicalPath, string webSiteName, string appPoolName, int webSitePort)
        {
            // Finds the site by port and maps virDirName as an application on it; an existing
            // entry of that name is reused and its properties overwritten. Failures are logged and
            // rethrown with advice, except ManagementExceptions whose code is not
            // InvalidNamespace, which are not rethrown.
            DirectoryEntry iisService = new DirectoryEntry("IIS://localhost/W3SVC");
            var webSite = iisService.Children.Cast<DirectoryEntry>().FirstOrDefault(t => t.Properties["ServerBindings"].Value!=null &&
                (t.Properties["ServerBindings"].Value.ToString().Contains(string.Format(":{0}:", webSitePort)) || t.Properties["ServerBindings"].Value.ToString() == "System.Object[]" && ((object[])t.Properties["ServerBindings"].Value).ToList().Any(t2 => t2!=null && t2.ToString().Contains(string.Format(":{0}:", webSitePort)))));

            if (webSite == null)
            {
                LogRecorder.AddEventRec("Installer.CreateVirtualDirectory", string.Format("网站[{0}](端口:{1})尚未创建", webSiteName, webSitePort));
                // Thrown outside the try block, so this message reaches the caller without the
                // advice wrappers.
                throw new Exception(string.Format("网站[{0}](端口:{1})尚未创建", webSiteName, webSitePort));
            }

            try
            {
                // Virtual directories hang under the site's Root node, which is created if
                // missing.
                DirectoryEntry rootDE = webSite.Children.Cast<DirectoryEntry>().FirstOrDefault(t => t.Name.ToLower() == "root");
                if (rootDE == null)
                {
                    rootDE = webSite.Children.Add("Root", "IIsWebVirtualDir");
                    rootDE.CommitChanges();
                }

                // Name comparison ignores case; a new entry takes Root's schema class.
                DirectoryEntry newDE = rootDE.Children.Cast<DirectoryEntry>().FirstOrDefault(t => t.Name.ToLower() == virDirName.ToLower()) ?? rootDE.Children.Add(virDirName, rootDE.SchemaClassName);
                newDE.CommitChanges();
                // Collapses doubled backslashes so a path like D:\\Shop\\WebShop is stored as
                // D:\Shop\WebShop.
                newDE.Properties["Path"][0] = physicalPath.Replace(@"\\", @"\");
                newDE.Properties["AuthFlags"][0] = 5; //AuthAnonymous + AuthNTLM
                newDE.Properties["AccessExecute"][0] = true;
                newDE.Properties["AccessRead"][0] = true;
                newDE.Properties["AccessWrite"][0] = false;
                newDE.Properties["AccessScript"][0] = true;
                newDE.Properties["ContentIndexed"][0] = true;
                newDE.Properties["DefaultDoc"][0] = "Login.aspx,Default.aspx";
                newDE.Properties["AppFriendlyName"][0] = virDirName;
                // 2 is the metabase value for running in a pooled process; AppPoolId then names
                // the pool.
                newDE.Properties["AppIsolated"][0] = 2;
                newDE.Properties["DontLog"][0] = true;
                newDE.Properties["AppPoolId"][0] = appPoolName;
                // Marks the directory as an IIS application before the properties are committed.
                newDE.Invoke("AppCreate", new object[] { true });
                newDE.CommitChanges();

                DirectoryEntry w3svc = new DirectoryEntry("IIS://LOCALHOST/W3SVC/INFO");
                int iisVersion = (int)w3svc.Properties["MajorIISVersionNumber"].Value;
                //设置Exe、Dll的脚本匹配,IIS6
                if (iisVersion == 6)
                {
                    // IIS 6 only: each string entry has both older runtime versions replaced with
                    // v4.0.30319; non-string entries are kept unchanged.
                    object[] scriptMaps = (object[])newDE.InvokeGet("ScriptMaps");
                    object[] newScriptMaps = new object[scriptMaps.Length];
                    for (int i = 0; i < scriptMaps.Length; i++)
                    {
                        newScriptMaps[i] = scriptMaps[i] is string ? scriptMaps[i].ToString().Replace(oldScriptVersion1, newScriptVersion).Replace(oldScriptVersion2, newScriptVersion) : scriptMaps[i];
                    }
                    newDE.Properties["ScriptMaps"].Value = newScriptMaps;
                }

                if (iisVersion == 7)
                {
                    // IIS 7 only (not later versions): sets the pool through the WMI
                    // WebAdministration provider; pipeline value 1 is Classic.
                    using (ManagementObject appPoolSettings = new ManagementObject(string.Format(@"\\.\root\WebAdministration:ApplicationPool.Name='{0}'", appPoolName)))
                    {
                        appPoolSettings.SetPropertyValue("ManagedRuntimeVersion", "v4.0");
                        appPoolSettings.SetPropertyValue("AutoStart", true);
                        appPoolSettings.SetPropertyValue("Enable32BitAppOnWin64", true);
                        appPoolSettings.SetPropertyValue("ManagedPipelineMode", 1);
                        appPoolSettings.Put();
                    }
                }

                //虚拟目录配置
                newDE.CommitChanges();
            }
            catch (ManagementException mex)
            {
                // InvalidNamespace means the WMI provider for IIS is absent, hence the advice to
                // add the IIS management scripts and tools role service.
                if (mex.ErrorCode == ManagementStatus.InvalidNamespace)
                {
                    LogRecorder.AddExceptionRec("Installer", "CreateVirtualDirectory", "",
                        string.Format("创建虚拟目录{0}失败:{1}。建议动作：Web服务器管理器IIS角色中添加角色服务，选择IIS管理脚本和工具，单击安装。", virDirName, mex.Message), mex);
                    throw new Exception(string.Format("创建虚拟目录{0}失败:{1}。请在Web服务器管理器IIS角色中添加角色服务，选择IIS管理脚本和工具，单击安装。", virDirName, mex.Message));
                }
            }
            catch (Exception ex)
            {
                // Any other failure is logged and rethrown with advice to reinstall IIS.
                LogRecorder.AddExceptionRec("Installer", "CreateVirtualDirectory", "",
                    string.Format("创建虚拟目录{0}失败:{1}，建议动作：重新安装IIS。", virDirName, ex.Message), ex);
                throw new Exception(string.Format("创建虚拟目录{0}失败:{1}，建议您重新安装IIS后再试。", virDirName, ex.Message));
            }
        }

        /// <summary>
        /// Recreates a site named webSiteName: deletes any site whose ServerComment equals the
        /// name, picks a port, and adds a new site with a Root application on physicalPath. The
        /// chosen port comes back through prefPort, and errMsg explains any change.
        /// </summary>
        private void CreateWebSite(string webSiteName, string physicalPath, string appPoolName, ref int prefPort, ref string errMsg)
        {
            errMsg = string.Empty;
            try
            {
                // Create new website
                DirectoryEntry baseEntry = new DirectoryEntry("IIS://localhost/W3SVC");

                // The match is exact and case-sensitive on ServerComment.
                DirectoryEntry webSite = baseEntry.Children.Cast<DirectoryEntry>().FirstOrDefault(t => (string)t.Properties["ServerComment"].Value == webSiteName);
                if (webSite != null)
                {
                    try
                    {
                        var webSitePath = string.Format("IIS://localhost/W3SVC/{0}", webSite.Name);
                        DirectoryEntry webSiteEntry = new DirectoryEntry(webSitePath);
                        // Removes the old site and everything under it; failures are ignored and
                        // creation proceeds.
                        webSiteEntry.DeleteTree();
                        webSiteEntry.CommitChanges();
                    }
                    catch (Exception)
                    {
                    }
                }
                // Example: 80 bound by another IIS site and 81 free gives port 81; if every port
                // up to 65535 is taken, prefPort is kept. Only IIS bindings are checked, so a port
                // held by a non-IIS program counts as free.
                int port = prefPort;
                //端口被占用,使用下一个可用的端口

                if (PortIsInUse(prefPort))
                    for (int i = port + 1; i < 65536; i++)
                        if (!PortIsInUse(i))
                        {
                            port = i;
                            break;
                        }

                // The site ID is the next number after the largest numeric child under W3SVC.
                int intAppNum = GetNextAvaAppNum("IIS://localhost/W3SVC");

                // Create a new Website
                DirectoryEntry rootDE = baseEntry.Children.Add(intAppNum.ToString(), "IIsWebServer");
                // Binds all addresses on the chosen port with no host header.
                rootDE.Properties["ServerBindings"].Value = ":" + port + ":";
                rootDE.Properties["ServerComment"][0] = webSiteName;
                rootDE.CommitChanges();

                // Non - Inheritable Properties ' created for the Virtual directory Exp
                DirectoryEntry VirtualDirectory = rootDE.Children.Add("Root", "IIsWebVirtualDir");
                // Trailing separators are trimmed so the root path has none.
                VirtualDirectory.Properties["Path"][0] = physicalPath.TrimEnd('\\', '/');
                VirtualDirectory.Invoke("AppCreate", new object[] { true });
                VirtualDirectory.CommitChanges();

                VirtualDirectory.Properties["AppPoolId"][0] = appPoolName;

                // Example: prefPort 80 moved to 81 sets the message naming both ports; prefPort is
                // then updated for the caller.
                if (prefPort != port) errMsg = string.Format(@"网站{2}端口号{0}被占用，现使用{1}", prefPort, port, webSiteName);
                prefPort = port;
            }
            catch (Exception ex)
            {
                LogRecorder.AddExceptionRec("Installer", "CreateWebSite", "",
                    string.Format(@"创建应用程序{0}网站失败:{1}", webSiteName, ex.Message), ex);
                throw new Exception(string.Format(@"创建应用程序{0}网站失败:{1}", webSiteName, ex.Message));
            }
        }

        /// <summary>
        /// Creates a site only when no IIS site binds WebSitePort; since PortIsInUse uses the same
        /// binding test, CreateWebSite keeps WebSitePort on this path.
        /// </summary>
        private void EnsureDefaultWebSite()
        {
            DirectoryEntry iisService = new DirectoryEntry("IIS://localhost/W3SVC");
            var webSite = iisService.Children.Cast<DirectoryEntry>().FirstOrDefault(t => t.Properties["ServerBindings"].Value!=null && 
                (t.Properties["ServerBindings"].Value.ToString().Contains(string.Format(":{0}:", WebSitePort)) || t.Properties["ServerBindings"].Value.ToString()=="System.Object[]" && ((object[])t.Properties["ServerBindings"].Value).ToList().Any(t2=>t2!=null && t2.ToString().Contains(string.Format(":{0}:",WebSitePort)))));

            if (webSite == null)
            {
                string retMsg = string.Empty;
                int webSitePort = WebSitePort;
                // The name gets the port appended except for 80; the root path is the configured
                // install location, not the test-suffixed one.
                CreateWebSite("蛙笑管理软件" + (webSitePort == 80 ? "" : webSitePort.ToString()), GlobalConfig.InstallLocation, DefaultAppPoolName, ref webSitePort, ref retMsg);
            }
        }
        #endregion

        /// <summary>
        /// Enables web service extensions for .dll and .exe files and for the 2.0 and 4.0 ASP.NET
        /// ISAPI DLLs, plus their 64-bit copies on 64-bit Windows; failures are logged only.
        /// </summary>
        private void ConfigIIS()
        {
            // iis下的虚拟目录中只有webshop的dll可以被隐藏，否则service编辑编辑窗体弹出不出来
            //看来这个方法会导出dll启用失败
            try
            {
                DirectoryEntry entry = new DirectoryEntry(@"IIS://LocalHost/W3SVC");
                // The root of the system directory, such as C:\, so the ISAPI paths become
                // C:\WINDOWS\Microsoft.NET\Framework\....
                var windir = Path.GetPathRoot(Environment.SystemDirectory);
                entry.Invoke("EnableExtensionFile", new object[] { @"*.dll" });
                entry.Invoke("EnableExtensionFile", new object[] { @"*.exe" });
            
                entry.Invoke("EnableExtensionFile", new object[] { Path.Combine(windir,@"WINDOWS\Microsoft.NET\Framework\v2.0.50727\aspnet_isapi.dll") });
                entry.Invoke("EnableExtensionFile", new object[] { Path.Combine(windir,@"WINDOWS\Microsoft.NET\Framework\v4.0.30319\aspnet_isapi.dll") });
                if (Environment.Is64BitOperatingSystem)
                {
                    entry.Invoke("EnableExtensionFile", new object[] { Path.Combine(windir,@"WINDOWS\Microsoft.NET\Framework64\v2.0.50727\aspnet_isapi.dll") });
                    entry.Invoke("EnableExtensionFile", new object[] { Path.Combine(windir,@"WINDOWS\Microsoft.NET\Framework64\v4.0.30319\aspnet_isapi.dll") });
                }
                entry.CommitChanges();
            }
            catch (Exception ex)
            {
                LogRecorder.AddExceptionRec("Installer", "ConfigIIS", "", "配置IIS中WEB服务扩展出现异常", ex);
            }
        }

        /// <summary>
        /// Runs aspnet_regiis -i for the 2.0 and then the 4.0 runtime, choosing Framework64 on
        /// 64-bit Windows; the &amp;&amp; short-circuits, so a first run that times out skips the
        /// second.
        /// </summary>
        private bool RegIIS()
        {
            bool ret = true;
            if (Environment.Is64BitOperatingSystem)
            {
                // Each run waits at most two minutes, that is 120000 ms.
                ret = ret && ExecuteCmdLine(@"%windir%\Microsoft.NET\Framework64\v2.0.50727\aspnet_regiis.exe -i", (int)TimeSpan.FromMinutes(2).TotalMilliseconds);
                ret = ret && ExecuteCmdLine(@"%windir%\Microsoft.NET\Framework64\v4.0.30319\aspnet_regiis.exe -i", (int)TimeSpan.FromMinutes(2).TotalMilliseconds);
            }
            else
            {
                ret = ret && ExecuteCmdLine(@"%windir%\Microsoft.NET\Framework\v2.0.50727\aspnet_regiis.exe -i", (int)TimeSpan.FromMinutes(2).TotalMilliseconds);
                ret = ret && ExecuteCmdLine(@"%windir%\Microsoft.NET\Framework\v4.0.30319\aspnet_regiis.exe -i", (int)TimeSpan.FromMinutes(2).TotalMilliseconds);
            }
            // False only for a timeout; the tool's exit code is not checked.
            return ret;
        }

        /// <summary>
        /// Runs the command through cmd /c so %windir% is expanded; returns whether it exited
        /// within the timeout, and a process still running then is left running.
        /// </summary>
        private bool ExecuteCmdLine(string command, int timeoutInMs = 120000)
        {
            using (Process process = new Process())
            {
                process.StartInfo.FileName = "cmd.exe";
                process.StartInfo.Arguments = "/c " + command;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.RedirectStandardOutput = true; //不显示输出  
                process.StartInfo.RedirectStandardError = true;  //不显示错误
                process.StartInfo.CreateNoWindow = true;
                process.Start();
                return process.WaitForExit(timeoutInMs);
            }
        }

        /// <summary>
        /// Copies WebShop\webctrl_client to \Inetpub\webctrl_client on the system drive only when
        /// that folder does not exist yet, so an existing copy is never updated; all errors are
        /// swallowed.
        /// </summary>
        private void CopyComponentToSysFolder()
        {
            try
            {
                string sourceDir = Path.Combine(InstallTargetDir, "WebShop\\webctrl_client");

                // 源程序指向的路径
                string driver = "C:";
                try
                {
                    // ExpandEnvironmentVariables returns an unknown variable unchanged instead of
                    // throwing; the catch covers other failures and keeps "C:".
                    driver = Environment.ExpandEnvironmentVariables(@"%SystemDrive%");
                }
                catch
                {
                }
                string dirFull = string.Format(@"{0}\Inetpub\webctrl_client",driver);
                if (!Directory.Exists(dirFull))
                {
                    Directory.CreateDirectory(dirFull);
                    FileHelper.CopyDirectory(sourceDir, dirFull);
                }
            }
            catch
            {
            }
        }

     
        #region Util Method
        /// <summary>
        /// Returns the first address of this host that is not IPv6 link-local, which may be IPv4 or
        /// IPv6 depending on the resolver's order, or the host name when none qualifies.
        /// </summary>
        public static string RetrieveIpAddress()
        {
            var ip = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(t => !t.IsIPv6LinkLocal);
            if (ip == null) return Dns.GetHostName();
            else return ip.ToString();
        }

        /// <summary>
        /// Writes the same .url shortcut into four places: the WebShop folder, the user's
        /// Favorites, the Desktop and a folder under the common Programs menu, which is created if
        /// missing. Each write has its own catch so one failure does not stop the rest.
        /// </summary>
        private void CreateShortcut()
        {
            var Edition = "";
            string loginUrl = "Login.aspx";
            // Most editions add a bracketed label to the shortcut name; only "zhj" switches the
            // page to index.html, and it adds no label.
            switch (MultiVersion.MultiVersion_Type)
            {
                case "mrhz":
                     Edition = "【美容化妆】"; break;
                case "my":
                    Edition = "【母婴】"; break;
                case "bld":
                    Edition = "【便利店】"; break;
                case "xxls":
                    Edition = "【食品】"; break;
                case "sg":
                    Edition = "【水果】"; break;
                case "nz":
                    Edition = "【农资】"; break;
                case "zhj":
                    loginUrl = "index.html"; break;
                default:
                    Edition = ""; break;
            }
            string productChsName = ConstConfig.ProdChsName + Edition;
            
            string url = string.Format(@"http://{0}:{1}/{2}/{3}",
                RetrieveIpAddress(), WebSitePort, RetrieveNodeValueInAppSettings(Path.Combine(InstallTargetDir, WebShopFolderName), WebShopVirFolderNameNodeName), loginUrl);

            var srcDir = Path.Combine(InstallTargetDir, WebShopFolderName);

            var shotcutSaveDir = Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
            Exception exception;
            try
            {
                CreateShortcutFile(productChsName, url, srcDir);
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            try
            {
                CreateShortcutFile(productChsName, url, shotcutSaveDir);
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            try
            {
                shotcutSaveDir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                CreateShortcutFile(productChsName, url, shotcutSaveDir);
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            try
            {
                shotcutSaveDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms),"Example Corp");
                if (!Directory.Exists(shotcutSaveDir))
                {
                    Directory.CreateDirectory(shotcutSaveDir);
                }
                CreateShortcutFile(productChsName, url, shotcutSaveDir);
            }
            catch (Exception ex)
            {
                exception = ex;
            }
        }

        //从AppSetting节点中获取某个节点的值，searchDirFullPath是Web.config所在的目录，nodeName是要查到的节点名
        protected string RetrieveNodeValueInAppSettings(string searchDirFullPath, string nodeName)
        {
            // Falls back to "WebShop" when the folder has no Web.config, the key is absent, or
            // reading fails.
            string ret = "WebShop";
            try
            {
                DirectoryInfo di2 = new DirectoryInfo(searchDirFullPath);
                foreach (var file2 in di2.GetFiles("Web.config", SearchOption.TopDirectoryOnly))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(file2.FullName);
                    XmlElement root = doc.DocumentElement;
                    XmlNodeList xnList = root.GetElementsByTagName("appSettings");
                    var targetNode = xnList.Item(0).ChildNodes.Cast<XmlNode>().FirstOrDefault(t=> t.Attributes!=null && t.Attributes["key"]!=null && t.Attributes["key"].Value==nodeName);

                    if (targetNode != null)
                    {
                        ret =targetNode.Attributes["value"].Value;
                    }
                }
            }
            catch
            {
            }
            return ret;
        }

        private void CreateShortcutFile(string fileName, string targetUrl, string targetDirPath)
        {
            // File.Create overwrites an existing shortcut of the same name.
            using (FileStream fs = File.Create(targetDirPath + "\\" + fileName + ".url"))
            {

                // ASCII encoding turns any non-ASCII character in the URL into '?', so a virtual
                // folder name with Chinese characters would not survive.
                StreamWriter sw = new StreamWriter(fs, Encoding.ASCII);
                sw.Write(string.Format("[InternetShortCut]\r\nURL={0}\r\n", targetUrl));
                sw.Close();
            }
        }
        #endregion Util Method

        #region IIS
        /// <summary>
        /// 检测计算机上的IIS是否已经使用传入端口侦听
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        private bool PortIsInUse(int port)
        {
            // Only IIS site bindings are checked, using the same ":port:" test as
            // CreateVirtualDirectory, so a port held by another program is reported free.
            DirectoryEntry iisService = new DirectoryEntry("IIS://localhost/W3SVC");
            return iisService.Children.Cast<DirectoryEntry>().Any(t => t.Properties["ServerBindings"].Value != null && 
                (t.Properties["ServerBindings"].Value.ToString().Contains( string.Format(":{0}:", port)) || t.Properties["ServerBindings"].Value.ToString() == "System.Object[]" && ((object[])t.Properties["ServerBindings"].Value).ToList().Any(t2 => t2 != null && t2.ToString().Contains(string.Format(":{0}:", port)))));
        }

        /// <summary>
        /// Returns a site ID not yet used under path: the largest all-digit child name plus one, or
        /// 1000001 when none exists; example children 1, 2 and 1000005 give 1000006.
        /// </summary>
        private int GetNextAvaAppNum(string path)
        {
            if (!DirectoryEntry.Exists(path))
            {
                // When path itself is missing, numbering starts at 1000000 and moves up past any
                // existing numbered entries.
                var modifier = 1000000; // 1百万开始
                while (DirectoryEntry.Exists(string.Format("{0}/{1}", path, modifier)))
                    modifier++;

                return modifier;
            }

            DirectoryEntry iisEntry = new DirectoryEntry(path);

            // The regex keeps only all-digit names, so entries such as AppPools, Info or Filters
            // are ignored.
            var availableNames = iisEntry.Children.Cast<DirectoryEntry>().Where(t => Regex.IsMatch(t.Name, @"^\d+$")).Select(t => int.Parse(t.Name)).ToList();

            var maxNumber = availableNames.Any() ? availableNames.Max() : 1000000;

            return maxNumber + 1;
        }
        #endregion IIS
        string DbServerName
        {
            get { return GlobalConfig.DbServerName; }
        }
        string DbName
        {
            // Example: "Shop" becomes "Shop_Test" in a test install, so each environment uses its
            // own database.
            get { return GlobalConfig.DbName + (IsInstallingTestEnv ? TestEnvPostfix : ""); }
        }
        string InstallTargetDir
        {
            // Trailing slashes, backslashes and spaces are trimmed before the suffix: "D:\Shop\"
            // becomes "D:\Shop_Test"; production returns the configured path unchanged.
            get { return IsInstallingTestEnv ? GlobalConfig.InstallLocation.TrimEnd('/', ' ').TrimEnd('\\', ' ') + TestEnvPostfix : GlobalConfig.InstallLocation; }
        }
        string WebShopVirFolderName
        {
            get
            {
                // Example: site name "Shop" gives "Shop_Test" in a test install; "WebShop" in
                // production maps to DefaultWebShopVirFolderName.
                string webSiteName = GlobalConfig.WebShopWebSiteName + (IsInstallingTestEnv ? TestEnvPostfix : "");
                return webSiteName == "WebShop" ? DefaultWebShopVirFolderName : webSiteName; 
            }
        }
        string WcfHostingVirDirName
        {
            get { 
                // Example: "Shop" in a test install gives "Shop_Test_wcf", the third part of the
                // wcfPort value.
                return GlobalConfig.WebShopWebSiteName + (IsInstallingTestEnv ? TestEnvPostfix : "") + "_wcf"; 
            }
        }
        int WebSitePort
        {
            // Both environments use the same port, so they share one IIS site and differ only by
            // virtual directory names.
            get { return GlobalConfig.WebSitePort; }
        }
        string TargetPosDirPath
        {
            get { return Path.Combine(InstallTargetDir, "Pos"); }
        }
        string TargetWcfDirPath
        {
            // WCF files live inside the WebShop folder rather than beside it.
            get { return Path.Combine(InstallTargetDir, "WebShop\\Wcf"); }
        }
        string WebShopWebConfig
        {
            // Full path of the Web.config edited by SaveWebConfig and
            // SaveUpgradePathSectionInConfig.
            get { return Path.Combine(Path.Combine(InstallTargetDir, WebShopFolderName), "Web.config"); }
        }
        string WebShopTrialDirPath
        {
            // Same path as TargetWebShopTrialDirPath; used for the access grant on the trial
            // folder.
            get { return Path.Combine(InstallTargetDir, WebShopTrialFolderName); }
        }
        string TargetWebShopDirPath
        {
            get { return Path.Combine(InstallTargetDir, WebShopFolderName); }
        }
        string TargetWebShopTrialDirPath
        {
            get { return Path.Combine(InstallTargetDir, WebShopTrialFolderName); }
        }
        string TargetWebShop_EmptyDirPath
        {
            // Target of CopyWebShop_Empty's "Temp" folder copy.
            get { return Path.Combine(InstallTargetDir, "Temp"); }
        }
        string ExeFullPath
        {
            // Directory of the running installer; the Pos, Wcf, WebShop and WxProduceSql sources
            // are resolved from here.
            get { return new FileInfo(Assembly.GetExecutingAssembly().Location).Directory.FullName; }
        }

        /// <summary>
        /// Must be set before Install; it changes every derived path and name and which optional
        /// steps run.
        /// </summary>
        public bool IsInstallingTestEnv { get => isInstallingTestEnv; set => isInstallingTestEnv = value; }

        /// <summary>
        /// Lazily creates one ProgressService per Installer, so each AutoIncProgress replaces the
        /// previous step's timer.
        /// </summary>
        private ProgressService CurrentProgressService
        {
            get
            {
                if (_progressService == null)
                {
                    _progressService = new ProgressService();
                }
                return _progressService;
            }
        }
    }
}
