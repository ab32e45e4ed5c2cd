/*
 * Runs one upgrade pass of the offline POS program and then ends the process. The constructor
 * reads the client version from the POS exe and gets the server's version from VersionRetriever.
 * StartUpgrade asks NeedUpgrade whether to go on; if so it gets the packages (by downloading them,
 * or by reusing a silently downloaded set), extracts them, checks the extracted version, backs up
 * the POS folder, copies the new files over it and launches the POS exe. The steps share
 * UpgradeEntry and the UpgradeHasError flag: each step returns at once when the flag is set, so
 * the first failure skips every later step, and setting the flag records a failure time in the
 * system settings. Progress from the downloader, the unzipper and the steps is raised through
 * ProgressChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ElleRio.Upgrade.BaseInfo;
using System.Diagnostics;
using ICSharpCode.SharpZipLib.Zip;
using EllaDex.Global;
using EllaDex.Util;
using MiraRen;
using System.Text.RegularExpressions;
using ServerInfo = ElleRio.Upgrade.BaseInfo.ServerInfo;

namespace EllaDex
{
    /// <summary>
    /// 升级服务
    /// </summary>
    class UpgradeService
    {
        #region 事件/回调

        /// <summary>
        /// 文件下载变化时间
        /// </summary>
        public event EventHandler<ProgressEventArgs> ProgressChanged;

        #region add private 方法名 to remove warning log

        /// <summary>
        /// 文件下载进度变化
        /// </summary>
        /// <param name="e">动态库文件事件</param>
        protected void OnProgressChanged(ProgressEventArgs e)
        {
            // Raises the event with this service as sender; does nothing when no handler is
            // attached.
            if (ProgressChanged != null) ProgressChanged(this, e);
        }

        /// <summary>
        /// 文件下载进度变化
        /// </summary>
        protected void OnProgressChanged(string title, float progress, UpgradeOperType operType)
        {
            // Wraps the title, a progress value from 0 to 1 and the step type into event args, so
            // each step can report its stage in one call.
            OnProgressChanged(new ProgressEventArgs(title, progress, operType));
        }

        #endregion

        #endregion

        #region 填充字段及属性

        /// <summary>
        /// 是否需要升级
        /// </summary>
        protected bool NeedUpgrade
        {
            // Classifies both versions with GetFormatOrder and compares them. An upgrade is needed
            // only when the server type is FORCE and, for comparable formats, the server version
            // is higher. Any exception, for example an int.Parse overflow on a long numeric part,
            // is caught below, logged, records a failure time and returns false.
            get
            {
                try
                {
                    // A non-FORCE type or an empty version on either side means no upgrade. Of
                    // these cases, only an empty version also notifies the UI.
                    if (ServerVersion.UpgradeType != ElleRio.Upgrade.Enums.UpgradeType.FORCE
                        || string.IsNullOrEmpty(ServerVersion.ServerVersion)
                        || string.IsNullOrEmpty(ClientVersion.ClientVersion))
                    {
                        if(string.IsNullOrEmpty(ServerVersion.ServerVersion)
                        || string.IsNullOrEmpty(ClientVersion.ClientVersion))
                        {//两个版本号中的一个为空表明异常了。
                         //2019-04-30增加提示
                            MessageNotify.NotifyUi(string.Format(string.Format("服务器端离线POS版本号异常:服务器端:{0}/客户端:{1}",  ServerVersion.ServerVersion, ClientVersion.ClientVersion)));

                        }

                        return false;
                    }

                    // Both versions are in format 1, so they are compared as single long integers.
                    if(GetFormatOrder(ServerVersion.ServerVersion,false)==1
                        && GetFormatOrder(ClientVersion.ClientVersion, false) == 1)
                    {//都是按升级号
                        // Example: V12.3456.78.90.12 becomes 123456789012 once the V and the dots
                        // are removed. Format 1 fixes the digit count of every group, so the
                        // numbers compare group by group and stay within twelve digits.
                        long iServerVersion = long.Parse(ServerVersion.ServerVersion.ToUpper().Replace("V", "").Replace(".", ""));
                        long iClientVersion = long.Parse(ClientVersion.ClientVersion.ToUpper().Replace("V", "").Replace(".", ""));
                        
                        // A server number lower than the client's is only logged and shown to the
                        // user. The return below is still false.
                        if(iServerVersion< iClientVersion)
                        {
                            LogRecorder.AddEventRec(string.Format("服务器端离线POS版本号异常:服务器端:{0}/客户端:{1}", ServerVersion.ServerVersion, ClientVersion.ClientVersion),
                                "UpgradeService.NeedUpgrade");

                            //2019-04-30增加提示
                            MessageNotify.NotifyUi(string.Format(string.Format("服务器端离线POS版本号异常:服务器端:{0}/客户端:{1}", ServerVersion.ServerVersion, ClientVersion.ClientVersion)));

                        }

                        // Equal numbers give false, so reinstalling the same version is never
                        // triggered.
                        return ServerVersion.UpgradeType == ElleRio.Upgrade.Enums.UpgradeType.FORCE && iServerVersion > iClientVersion;
                    }
                    else if (GetFormatOrder(ServerVersion.ServerVersion, false) ==2
                        && GetFormatOrder(ClientVersion.ClientVersion, false) == 1)
                    {                        
                        // A format 2 server against a format 1 client upgrades whenever the type
                        // is FORCE, without any numeric comparison.
                        return ServerVersion.UpgradeType == ElleRio.Upgrade.Enums.UpgradeType.FORCE;
                    }
                    else if (GetFormatOrder(ServerVersion.ServerVersion, false) ==2
                        && GetFormatOrder(ClientVersion.ClientVersion, false) == 2)
                    {//都是自动升级号  
                        // Both versions are in format 2. Only the second and third dot-separated
                        // parts are compared, in that order; the V group and the final eight-digit
                        // group are ignored. Example: server V10.4.2.12345678 against client
                        // V10.3.9.87654321 compares 4 > 3, so a FORCE server upgrades.
                        string[] arrSvr, arrCli;
                        arrSvr = ServerVersion.ServerVersion.Split('.');
                        arrCli = ClientVersion.ClientVersion.Split('.');

                        // A lower server version is only logged and notified. The FORCE check that
                        // follows still returns false for it.
                        if(int.Parse(arrSvr[1])<int.Parse(arrCli[1]) ||
                            (int.Parse(arrSvr[1]) == int.Parse(arrCli[1]) && int.Parse(arrSvr[2])<int.Parse(arrCli[2])))
                        {
                            LogRecorder.AddEventRec(string.Format("服务器端离线POS版本号异常:服务器端:{0}/客户端:{1}", ServerVersion.ServerVersion, ClientVersion.ClientVersion),
                                "UpgradeService.NeedUpgrade");

                            //2019-04-30增加提示
                            MessageNotify.NotifyUi(string.Format(string.Format("服务器端离线POS版本号异常:服务器端:{0}/客户端:{1}", ServerVersion.ServerVersion, ClientVersion.ClientVersion)));

                        }

                        // Upgrades only on a strictly higher (second, third) pair. Equal pairs
                        // return false.
                        return ServerVersion.UpgradeType == ElleRio.Upgrade.Enums.UpgradeType.FORCE &&
                            ( int.Parse(arrSvr[1]) > int.Parse(arrCli[1]) ||
                            (int.Parse(arrSvr[1]) == int.Parse(arrCli[1]) && int.Parse(arrSvr[2]) > int.Parse(arrCli[2])));
                    }
                    else
                    {//版本号格式不对。
                        // Every other pairing returns false after a log and a UI notice. This
                        // includes a format 1 server with a format 2 client, and any version in
                        // format 3.
                        LogRecorder.AddEventRec(string.Format("服务器端离线POS版本号异常:服务器端:{0}/客户端:{1}",  ServerVersion.ServerVersion, ClientVersion.ClientVersion),
                                "UpgradeService.NeedUpgrade");
                        //2019-04-30增加提示
                        MessageNotify.NotifyUi(string.Format(string.Format("服务器端离线POS版本号异常:服务器端:{0}/客户端:{1}", ServerVersion.ServerVersion, ClientVersion.ClientVersion)));

                        //2019-04-10,屏蔽手动升级
                        return false;
                    }
                }
                catch (System.Exception ex)
                {
                    // Writes the failure time directly, because this path does not go through the
                    // UpgradeHasError setter.
                    LogRecorder.AddExceptionRec("UpgradeService", "NeedUpgrade", "", "验证服务器端版本号确认是否需升级出现异常", ex);
                    //2018-01-30,增加升级失败写注册表功能，供重新启动路由 或 版本更新菜单中使用
                    WriteFailureTimeStampToReg();
                    return false;
                }
            }
        }

        /// <summary>
        /// 老版本写注册表的方式
        /// 升级是否出现错误
        /// </summary>
        protected bool UpgradeHasError
        {
            // Backs the flag that every step checks first.
            get { return _upgradeHasError; }
            set
            {
                // Only true triggers the failure-time record. Assigning false, as ResetFlage does,
                // just clears the flag.
                _upgradeHasError = value;
                if(value)
                {
                    //2018-01-30,增加升级失败写注册表功能，供重新启动路由 或 版本更新菜单中使用
                    WriteFailureTimeStampToReg();
                }
            }
        }

        /// <summary>
        /// 升级信息
        /// </summary>
        /// <value></value>
        protected UpgradeEntry UpgradeEntry { get; set; }

        /// <summary>
        /// 服务器端版本信息
        /// </summary>
        /// <value></value>
        protected ServerInfo ServerVersion { get; set; }

        /// <summary>
        /// 客户端版本信息
        /// </summary>
        /// <value></value>
        protected ClientInfo ClientVersion { get; set; }


        /// <summary>
        /// 下载文件文件目录
        /// </summary>
        /// <value></value>
        protected string DownloadDir { get; set; }

        /// <summary>
        /// 消息提醒器
        /// </summary>
        /// <value></value>
        protected IMessageNotify MessageNotify { get; set; }

        /// <summary>
        /// 日志记录器
        /// </summary>
        /// <value></value>
        protected ILogRecorder LogRecorder { get; set; }

        /// <summary>
        /// 离线POS程序备份文件夹名称
        /// </summary>
        protected string PosAppBackUpPath
        {
            get
            {
                // Computed on first read and cached in _posAppBackUpPath. BackUpPosFiles and the
                // restore in ReplacePosFiles therefore use the same timestamped folder.
                if (string.IsNullOrEmpty(_posAppBackUpPath))
                {
                    // Example: root D:\Pos with client V12.3456.78.90.12 gives
                    // D:\Pos_UpgradeBackUp_V12.3456.78.90.12_ followed by a yyyyMMddHHmmss stamp.
                    // The folder is a sibling of the root because PosAppRootPath carries no
                    // trailing separator.
                    _posAppBackUpPath = GlobalAsset.PosAppRootPath + "_UpgradeBackUp_"
                    + ClientVersion.ClientVersion
                    + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
                }
                return _posAppBackUpPath;
            }
        }

        /// <summary>
        /// 解压路径
        /// </summary>
        protected string ExtractPackPath
        {
            get
            {
                // Returns the extract folder of the first package entry, or "" when there is no
                // entry yet.
                if (UpgradeEntry == null || UpgradeEntry.DictPackPath.Keys.Count == 0)
                    return "";
                else
                    return UpgradeEntry.DictPackPath[UpgradeEntry.DictPackPath.Keys.ToList()[0]];
            }
        }

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造升级服务
        /// </summary>
        /// <param name="downloadDir">下载文件文件目录</param>
        public UpgradeService(string downloadDir)
            : this(downloadDir, Notify.Instance, FileLogRecorder.Instance)
        {
        }

        /// <summary>
        /// 构造升级服务
        /// </summary>
        /// <param name="downloadDir">下载文件文件目录</param>
        /// <param name="messageNotify">消息提醒器</param>
        /// <param name="logRecorder">日志记录器</param>
        public UpgradeService(string downloadDir, IMessageNotify messageNotify, ILogRecorder logRecorder)
        {
            DownloadDir = downloadDir;
            MessageNotify = messageNotify;
            LogRecorder = logRecorder;

            // Version lookup runs during construction, so ClientVersion and ServerVersion are set
            // before NeedUpgrade or StartUpgrade reads them.
            RetrieveVersionBeforeUpgrade();
        }

        #endregion

        #region 启动升级

        /// <summary>
        /// 启动升级
        /// </summary>
        public void StartUpgrade()
        {
            // When no upgrade is needed, the code goes straight to CloseUpgradeApp.
            if(NeedUpgrade)
            {
                try
                {
                    // Clears any earlier error so the step guards start from false.
                    ResetFlage();

                    //2018--01-30,增加静默下载功能
                    //如果静默下载功能设置成开启状态，
                    //且缓存中存在版本压缩包，
                    //且静默下载的压缩包版本与当前的serverversion一致(即静默后台需有检查最新版本接口)，
                    //则直接拷贝升级版本...，否则仍自己下载自己升级...
                    //备注:serverversion中的files改变...

                    string strDownloadZipPackageFlag = "1";//默认为1;
                    // The flag defaults to "1" and the version to "". If a read throws, values
                    // already read are kept, and an empty version then forces a download.
                    string strDownloadZipPackageVersion = "";

                    try
                    {
                        strDownloadZipPackageFlag = new SysSettingDao().GetSysSettingById("DownloadZipPackageFlag");
                        strDownloadZipPackageVersion = new SysSettingDao().GetSysSettingById("hasDownloadZipPackageVersion");
                    }
                    catch(Exception ex_files)
                    {
                        LogRecorder.AddEventRec("获取设置项失败", ex_files.Message);
                    }

                    LogRecorder.AddEventRec("判断是否需要下载升级包", "hasDownloadZipPackageVersion：" + strDownloadZipPackageVersion + ",ServerVersion.ServerVersion:" + ServerVersion.ServerVersion);

                    // The download is skipped only when the flag is exactly "1" and the stored
                    // version is non-empty and equal to ServerVersion. Any other combination
                    // downloads.
                    if (strDownloadZipPackageFlag != "1" || strDownloadZipPackageVersion == ""
                        || strDownloadZipPackageVersion != ServerVersion.ServerVersion)
                    {
                        // Clearing runs only on the download path, because it deletes DownloadDir,
                        // which on the other path holds the packages that are about to be used.
                        ClearTempExtractFolders();//清理升级前，压缩包解压文件夹     
                        DownloadUpgradeZipPackage();
                    }
                    else
                    {
                        //如果不需下载，直接复制文件...
                        UpgradeEntry = new UpgradeEntry()
                        {
                            ServerInfo = ServerVersion,
                            ExtractRootDirPath = DownloadDir//下载服务文件路径
                        };

                        // Rebuilds the entries the downloader would return. Each server file's
                        // name is joined to DownloadDir, with an empty extract folder that
                        // ExtractUpgradeZipPackage fills in. Files with the same name collapse
                        // into one key.
                        foreach (string strSvrPkgFile in ServerVersion.Files)
                        {
                            FileInfo oFileInfo = new FileInfo(strSvrPkgFile);
                            string localPath = Path.Combine(DownloadDir, oFileInfo.Name);
                            if (!UpgradeEntry.DictPackPath.ContainsKey(localPath))
                            {
                                UpgradeEntry.DictPackPath.Add(localPath, "");//本地文件，下载后存放的路径
                            }
                        }
                    }

                    //每次使用后，都要清空hasDownloadZipPackageVersion这个配置项
                    new SysSettingDao().UpdateSysSetting("hasDownloadZipPackageVersion", "", "静默下载的版本号", "", "静默下载的版本号");
                    
                    // The stored silent-download version was just cleared, so the next run
                    // downloads unless that setting is filled again. Order matters here:
                    // extraction fills the DictPackPath values that the check and the replace
                    // read, and the backup must exist before replacing so a failed copy can be
                    // restored.
                    ExtractUpgradeZipPackage();//解压升级包

                    CheckUpgradePackageVersion();//验证升级包版本是否正确

                    BackUpPosFiles();//备份删除旧的离线POS程序

                    ReplacePosFiles();//替换最新的离线POS程序

                    LaunchPosApp();//拷贝完成后，启动离线POS程序

                }
                catch (System.Exception ex)
                {
                    // Exceptions that escape a step, such as copy errors in BackUpPosFiles, are
                    // only logged here. UpgradeHasError is not set, so no failure time is written
                    // and the POS is not launched.
                    LogRecorder.AddEventRec("StartUpgrade升级报错", ex.Message);
                    //2017-11-07 出现错误直接终止升级软件,离线 POS 暂不 启动
                }
            }
            
            // Runs on every path, whether the upgrade was needed, succeeded or failed.
            CloseUpgradeApp();//关闭升级程序
        }

        #region 升级前准备&检查

        /// <summary>
        /// 获取升级信息
        /// </summary>
        private void RetrieveVersionBeforeUpgrade()
        {
            LogRecorder.AddEventRec("开始获取客户端版本信息", "UpgradeService.RetrieveVersionBeforeUpgrade");
            // The client version comes from BravoVo.exe under PosAppRootPath.
            ClientVersion = VersionRetriever.GetClientPosVersionInAppExeFile(GlobalAsset.PosAppExePath);
            LogRecorder.AddEventRec("客户端版本信息：" + ClientVersion.ClientVersion, "UpgradeService.RetrieveVersionBeforeUpgrade");


            LogRecorder.AddEventRec("开始获取服务端最新版本信息", "UpgradeService.RetrieveVersionBeforeUpgrade");
            //调用webService接口获取服务端版本号
            ServerVersion = VersionRetriever.GetServerVersion(ClientVersion);
            LogRecorder.AddEventRec("服务器端版本信息：" + ServerVersion.ServerVersion, "UpgradeService.RetrieveVersionBeforeUpgrade");

            // The switch only logs. NeedUpgrade later decides from the same UpgradeType.
            switch (ServerVersion.UpgradeType)
            {
                case ElleRio.Upgrade.Enums.UpgradeType.ERROR:
                    LogRecorder.AddEventRec("服务器端检查版本号出现异常", "UpgradeService.RetrieveVersionBeforeUpgrade");
                    break;
                case ElleRio.Upgrade.Enums.UpgradeType.ERROR_NOZIPFILE:
                    LogRecorder.AddEventRec(string.Format("服务器端的升级文件夹{0}中没有找到升级压缩包"
                        , ServerVersion.UpgradeFoder), "UpgradeService.RetrieveVersionBeforeUpgrade");
                    break;
                case ElleRio.Upgrade.Enums.UpgradeType.ERROR_NOUPGRADEFOLDER:
                    LogRecorder.AddEventRec(string.Format("服务器端的升级文件夹中没有找到升级文件夹{0}"
                        , ServerVersion.UpgradeFoder), "UpgradeService.RetrieveVersionBeforeUpgrade");
                    break;
                case ElleRio.Upgrade.Enums.UpgradeType.NEWEST:
                    LogRecorder.AddEventRec("客户端版本已经最新，不需要升级", "UpgradeService.RetrieveVersionBeforeUpgrade");
                    break;
                case ElleRio.Upgrade.Enums.UpgradeType.WEBSERVEREXCEPTION:
                    LogRecorder.AddEventRec("服务器端检查版本号失败", "UpgradeService.RetrieveVersionBeforeUpgrade");
                    break;
                case ElleRio.Upgrade.Enums.UpgradeType.FORCE:
                    LogRecorder.AddEventRec("客户端需要升级到版本：" + ServerVersion.ServerVersion, "UpgradeService.RetrieveVersionBeforeUpgrade");
                    break;
                default:
                    break;
            }
            
        }

        /// <summary>
        /// 重置标记符
        /// </summary>
        private void ResetFlage()
        {
            // Assigning false does not write a failure time.
            UpgradeHasError = false;
            LogRecorder.AddEventRec("开始升级...", "UpgradeService.ResetFlage");
        }

        /// <summary>
        /// 清理升级前，压缩包解压文件夹
        /// </summary>
        private void ClearTempExtractFolders()
        {
            // Skipped once an error is set. This is also the guard pattern every later step
            // follows.
            if (UpgradeHasError)
                return;

            try
            {
                //清除升级前，升级压缩包已经解压的文件夹
                if (Directory.Exists(DownloadDir))
                {
                    LogRecorder.AddEventRec("删除历史压缩包解压文件夹", "UpgradeService.ClearTempExtractFolders");
                    // The recursive delete removes everything under DownloadDir, including earlier
                    // ZipTemp_ folders created beside packages stored there.
                    Directory.Delete(DownloadDir, true);
                }

                LogRecorder.AddEventRec("创建压缩包解压文件夹", "UpgradeService.ClearTempExtractFolders");
                // Recreated empty so the downloader has a target folder.
                Directory.CreateDirectory(DownloadDir);
            }
            catch (IOException ex)
            {
                //有时出现文件被锁，无法清除
            }
            catch (System.Exception ex)
            {
                // Neither catch sets UpgradeHasError, so the upgrade continues after a failed
                // cleanup. A locked-file IOException is dropped without a log.
                LogRecorder.AddExceptionRec("UpgradeService", "ClearTempExtractFolders", "",
                    "删除历史压缩文件夹出现异常", ex);
            }
        }

        #endregion

        #region 第一步:下载升级压缩包
        /// <summary>
        /// 下载升级压缩包
        /// </summary>
        private void DownloadUpgradeZipPackage()
        {
            if (UpgradeHasError)
                return;

            try
            {
                LogRecorder.AddEventRec("开始下载升级压缩包", "UpgradeService.DownloadUpgradeZipPackage");

                //下载升级压缩包
                KmFileDownloader zipPackageDownloader = new KmFileDownloader(ServerVersion);
                // Forwards the downloader's progress unchanged to this service's subscribers.
                zipPackageDownloader.ProgressChanged += (o, args) => OnProgressChanged(args);

               
                //最后面传的是ExtractRootDir
                UpgradeEntry = zipPackageDownloader.Download(DownloadDir);
                // UpgradeEntry now maps each downloaded package path to an empty extract folder.
                LogRecorder.AddEventRec("升级压缩包下载完成", "UpgradeService.DownloadUpgradeZipPackage");
            }
            catch (System.Exception ex)
            {
                // Setting the flag records the failure time and makes the later steps return at
                // once.
                UpgradeHasError = true;
                LogRecorder.AddExceptionRec("UpgradeService", "StartUpgrade", "", "下载文件出现异常", ex);
                MessageNotify.NotifyUi(string.Format("下载升级压缩包出现异常:{0}", ExceptionAnalyst.Simplify(ex)));
            }
        }
        #endregion

        #region 第二步:解压升级包
        /// <summary>
        /// 解压升级包
        /// </summary>
        private void ExtractUpgradeZipPackage()
        {
            if (UpgradeHasError)
                return;

            try
            {
                ZipService zipService = new ZipService(LogRecorder, MessageNotify);
                zipService.ProgressChanged += (o, args) => OnProgressChanged(args);
                // Iterates over a copy of the entries, so writing extract folders into
                // DictPackPath inside the loop does not change the collection being enumerated.
                Dictionary<string, string> Dict = UpgradeEntry.DictPackPath.Keys.ToDictionary(key => key, key => UpgradeEntry.DictPackPath[key]);

                LogRecorder.AddEventRec("开始解压升级包", "UpgradeService.ExtractUpgradeZipPackage");

                foreach (string localFilePath in Dict.Keys)
                {
                    //解压目录
                    string ExtractTargetDir = GetExtractTargetDir(localFilePath);
                    // The extract folder is stored before extraction, so the check step can find
                    // it by package path.
                    UpgradeEntry.DictPackPath[localFilePath] = ExtractTargetDir;

                    //解压
                    zipService.ExtractPackFile(localFilePath, ExtractTargetDir, "12345679");
                }
                
                LogRecorder.AddEventRec("升级包解压完成", "UpgradeService.ExtractUpgradeZipPackage");
            }
            catch (System.Exception ex)
            {
                LogRecorder.AddExceptionRec("UpgradeService", "ExtractUpgradeZipPackage", "", "解压升级包出现异常", ex);
                UpgradeHasError = true;
            }
        }

        /// <summary>
        /// 获取解压目标路径
        /// </summary>
        /// <param name="zipFilePath">压缩文件名</param>
        /// <returns>解压后的目标路径</returns>
        private string GetExtractTargetDir(string zipFilePath)
        {
            if (UpgradeHasError)
                return "";

            // A missing package sets the error flag and notifies the user, but a target path is
            // still built and returned below.
            if (!File.Exists(zipFilePath))
            {
                UpgradeHasError = true;
                Exception ex = new FileNotFoundException(string.Format("压缩文件未找到:{0}", zipFilePath));
                LogRecorder.AddExceptionRec("UpgradeService", "GetExtractTargetDir", "", "获取解压目标路径出现异常", ex);
                MessageNotify.NotifyUi(string.Format("获取解压目标路径出现异常:{0}", ExceptionAnalyst.Simplify(ex)));
            }

            FileInfo packageFile = new FileInfo(zipFilePath);
            string extractRootDir = Path.GetDirectoryName(zipFilePath);
            // Example: D:\dl\pos.zip gives D:\dl\ZipTemp_pos.zip_ followed by a yyyyMMddHHmmss
            // stamp, a fresh folder beside the package on each run.
            string extractTargetDir = string.Format("{0}{1}_{2}","ZipTemp_",packageFile.Name
                , DateTime.Now.ToString("yyyyMMddHHmmss"));
            // The ?? "" covers a null directory name, which yields a relative folder name.
            return Path.Combine(extractRootDir ?? "", extractTargetDir);
        }


        /// <summary>
        /// 验证升级包版本
        /// </summary>
        private void CheckUpgradePackageVersion()
        {
            if (UpgradeHasError)
                return;

            // Progress is reported at 0, 0.5 and 1 within this check.
            OnProgressChanged("检验升级包版本信息", 0, UpgradeOperType.CheckPackVersion);

            LogRecorder.AddEventRec("开始验证下载的升级包的版本信息", "UpgradeService.CheckUpgradePackageVersion");

            // Holds the expected version; a bracket suffix may be trimmed from it below.
            string newManIpcVersion = ServerVersion.ServerVersion;

            var packKeyList = UpgradeEntry.DictPackPath.Keys;
            // No packages means nothing was downloaded or registered, so the upgrade is stopped.
            if (packKeyList.Count == 0)
            {
                Exception ex = new Exception("升级包的数目为0，未下载升级包");
                LogRecorder.AddExceptionRec("UpgradeService", "CheckUpgradePackageVersion", "", "判断升级包版本匹配出现异常", ex);
                MessageNotify.NotifyUi(string.Format("判断升级包版本匹配出现异常:{0}", ExceptionAnalyst.Simplify(ex)));
                UpgradeHasError = true;
            }
            else
            {
                // Only the first package's extract folder is verified.
                string extractPath = UpgradeEntry.DictPackPath[packKeyList.ToList()[0]];

                OnProgressChanged("检验升级包版本信息", 0.5f, UpgradeOperType.CheckPackVersion);

                if (extractPath != null && Directory.Exists(extractPath))
                {
                    ClientInfo pkgVersionInfo = VersionRetriever.GetClientPosVersionInAppDir(extractPath);
                    string strPkgVer = pkgVersionInfo.ClientVersion;

                    // Drops a bracketed suffix when "[" is not the first character. Example:
                    // "V10.1.2.12345678[x]" becomes "V10.1.2.12345678".
                    if (strPkgVer.IndexOf("[") > 0)
                        strPkgVer = strPkgVer.Substring(0, strPkgVer.IndexOf("["));

                    if (newManIpcVersion.IndexOf("[") > 0)
                        newManIpcVersion = newManIpcVersion.Substring(0, newManIpcVersion.IndexOf("["));

                    //2019-04-30 脚本修改
                    if (strPkgVer.Trim() != newManIpcVersion.Trim() 
                        && newManIpcVersion!= "V10.2019.04.30.01"
                        )
                    {
                        // Reached when the trimmed versions differ. A server version equal to
                        // V10.2019.04.30.01 is accepted without this comparison.
                        Exception ex = new Exception(string.Format("新版本号应该是 {0} ，实际是 {1}", newManIpcVersion, pkgVersionInfo.ClientVersion));
                        LogRecorder.AddExceptionRec("UpgradeService", "CheckUpgradePackageVersion", "", "下载的新版本与预期版本号不一致", ex);
                        MessageNotify.NotifyUi(string.Format("新版本有误:{0}", ExceptionAnalyst.Simplify(ex)));
                        UpgradeHasError = true;
                    }
                    else
                    {
                        LogRecorder.AddEventRec("升级包版本信息正常:" + pkgVersionInfo.ClientVersion, "UpgradeService.CheckUpgradePackageVersion");
                    }
                }
                else
                {
                    Exception ex = new Exception(string.Format("路径{0}没有找到解压后的升级包", extractPath));
                    LogRecorder.AddExceptionRec("UpgradeService", "CheckUpgradePackageVersion", "", "判断升级包版本匹配出现异常", ex);
                    MessageNotify.NotifyUi(string.Format("判断升级包版本匹配出现异常:{0}", ExceptionAnalyst.Simplify(ex)));
                    UpgradeHasError = true;

                }

                // Reached after both outcomes of the non-empty branch. The zero-package branch
                // reports no final progress.
                OnProgressChanged("检验升级包版本信息", 1, UpgradeOperType.CheckPackVersion);
            }
        }
        #endregion

        #region 第三步:备份&删除旧的离线POS程序
        /// <summary>
        /// 备份离线POS程序，并删除之前的备份
        /// </summary>
        private void BackUpPosFiles()
        {
            #region
            if (UpgradeHasError)
                return;
            // Progress is reported at 0, 0.5 and 1 while backing up.
            OnProgressChanged("备份程序", 0, UpgradeOperType.BackupPosFiles);

            LogRecorder.AddEventRec("开始备份离线POS升级包", "UpgradeService.BackUpPosFiles");

            // Without a POS folder there is nothing to back up or replace.
            if (!Directory.Exists(GlobalAsset.PosAppRootPath))
            {
                ArgumentException eAct = new ArgumentException(string.Format("未找到离线POS程序根目录:{0}", GlobalAsset.PosAppRootPath));
                LogRecorder.AddExceptionRec("UpgradeService", "BackUpPosFiles", "", "离线POS程序根目录不存在", eAct);
                MessageNotify.NotifyUi(string.Format("离线POS程序根目录不存在:{0}", ExceptionAnalyst.Simplify(eAct)));
                UpgradeHasError = true;
                return;
            }

            DirectoryInfo posAppRootDir = new DirectoryInfo(GlobalAsset.PosAppRootPath);
            // DirectoryInfo does not create the folder; it is created further below.
            DirectoryInfo posAppBackRootDir = new DirectoryInfo(PosAppBackUpPath);

            //之前缓存的离线POS备份程序
            DirectoryInfo posAppRootDirParent = posAppRootDir.Parent;
            // Parent is null only for a drive root. The backup is a sibling folder, so a parent is
            // required.
            if (posAppRootDirParent != null)
            {
                // Deletes every sibling directory whose name contains _UpgradeBackUp, so only this
                // run's backup remains afterwards.
                DirectoryInfo[] backUpDirs = posAppRootDirParent.GetDirectories("*_UpgradeBackUp*");

                foreach (var backupDir in backUpDirs)
                {
                    backupDir.Delete(true);
                }

                OnProgressChanged("备份程序", 0.5f, UpgradeOperType.BackupPosFiles);
            }
            else
            {
                ArgumentException eAct = new ArgumentException(string.Format("离线POS程序根目录:{0} 有误", GlobalAsset.PosAppRootPath));
                LogRecorder.AddExceptionRec("UpgradeService", "BackUpPosFiles", "", "离线POS程序根目录有误", eAct);
                MessageNotify.NotifyUi(string.Format("离线POS程序根目录有误:{0}", ExceptionAnalyst.Simplify(eAct)));
                UpgradeHasError = true;
                return;
            }
            //把最新的离线POS程序拷贝到离线POS备份文件夹中
            string rootPath = GlobalAsset.PosAppRootPath;
            string toPath = posAppBackRootDir.FullName;

            ILogRecorder logRecorder = FileLogRecorder.Instance;
            // Because childOnly is true, the existence test below never blocks a copy. Every
            // selected file is copied with overwrite.
            bool childOnly = true;

            if (!Directory.Exists(toPath))
            {
                Directory.CreateDirectory(toPath);
            }

            // Only files directly under the root are listed here. Subfolders are handled
            // separately below.
            string[] childFiles = Directory.GetFiles(rootPath);

            // Each whitelist pattern is matched case-insensitively against the full path. The
            // ReplaceFileWhiteList getter re-reads the configuration on every evaluation.
            IEnumerable<FileInfo> childFileInfos = childFiles.Where(
                fileName => !GlobalAsset.ReplaceFileWhiteList.Any(reg => Regex.IsMatch(fileName, reg, RegexOptions.IgnoreCase))
            ).Select(childFile => new FileInfo(childFile));

            foreach (FileInfo fileInfo in childFileInfos)
            {
                if (childOnly || !File.Exists(Path.Combine(toPath, fileInfo.Name)))
                {
                    logRecorder.AddEventRec(fileInfo.Name + "是否存在：" + File.Exists(Path.Combine(toPath, fileInfo.Name)), "CopyFolder");
                    fileInfo.CopyTo(Path.Combine(toPath, fileInfo.Name), true);
                    logRecorder.AddEventRec("复制文件：" + fileInfo.Name, "CopyFolder");
                }
            }

            //child folders:
            IEnumerable<string> childDirs = Directory.GetDirectories(rootPath).Where(
                    dirName => !GlobalAsset.ReplaceFileWhiteList.Any(reg => Regex.IsMatch(dirName, reg, RegexOptions.IgnoreCase))
                );
            // Whitelist matching is applied to folder paths in the same way.
            foreach (string childDir in childDirs)
            {
                // The folder name is the text after the last backslash. Folders whose path ends in
                // "print" are not backed up.
                if(!childDir.EndsWith("print")) FileUtil.CopyFolder(childDir, Path.Combine(toPath, childDir.Substring(childDir.LastIndexOf('\\') + 1)), FileLogRecorder.Instance, childOnly);
            }

            // The backup is complete only when the code gets here; a copy error before this point
            // throws out to StartUpgrade.
            OnProgressChanged("备份程序", 1f, UpgradeOperType.BackupPosFiles);
            LogRecorder.AddEventRec("离线POS升级包备份完成,备份路径:" + posAppBackRootDir.FullName, "UpgradeService.BackUpPosFiles");
            #endregion
        }
        #endregion

        #region 第四步:替换最新的离线POS程序
        /// <summary>
        /// 替换最新的离线POS程序
        /// </summary>
        private void ReplacePosFiles()
        {
            if (UpgradeHasError)
                return;

            OnProgressChanged("升级程序", 0, UpgradeOperType.ReplacePosFiles);

            LogRecorder.AddEventRec("开始替换离线POS程序", "UpgradeService.ReplacePosFiles");

            try
            {
                // Copies the first package's extract folder over the POS root.
                FileUtil.CopyFolder(UpgradeEntry.DictPackPath[UpgradeEntry.DictPackPath.Keys.ToList()[0]],
                GlobalAsset.PosAppRootPath, FileLogRecorder.Instance, true);
            }
            catch (System.Exception ex)
            {
                //复原回去以前备份的文件
                FileUtil.CopyFolder(PosAppBackUpPath,
                    GlobalAsset.PosAppRootPath, FileLogRecorder.Instance, false);

                // Logged after the backup has been copied back over the root with childOnly false.
                // If that restore throws, its exception leaves this method.
                LogRecorder.AddExceptionRec("UpgradeService", "ReplacePosFiles", "", "替换离线POS程序出现异常", ex);
                MessageNotify.NotifyUi(string.Format("升级程序出现异常:{0}", ExceptionAnalyst.Simplify(ex)));
                UpgradeHasError = true;
            }

            OnProgressChanged("升级程序", 1, UpgradeOperType.ReplacePosFiles);

            LogRecorder.AddEventRec("离线POS程序替换完成", "UpgradeService.ReplacePosFiles");
        }
        #endregion

        #region 第五步:启动离线POS程序
        /// <summary>
        /// 启动离线POS程序
        /// </summary>
        private void LaunchPosApp()
        {
            if (UpgradeHasError)
                return;

            OnProgressChanged("启动离线POS程序", 0, UpgradeOperType.LaunchPosApp);

            LogRecorder.AddEventRec("开始启动离线POS程序", "UpgradeService.LaunchPosApp");

            try
            {
                // Runs the same exe path the client version was read from.
                Process.Start(GlobalAsset.PosAppExePath);
                OnProgressChanged("启动离线POS程序", 1, UpgradeOperType.LaunchPosApp);
                LogRecorder.AddEventRec("已经启动离线POS程序", "UpgradeService.LaunchPosApp");
            }
            catch (Exception ex)
            {
                // A launch failure is reported but does not set UpgradeHasError, so no failure
                // time is written.
                LogRecorder.AddExceptionRec("UpgradeService", "LaunchPosApp", "", "启动离线POS程序出现异常", ex);
                MessageNotify.NotifyUi(string.Format("启动离线POS程序出现异常:{0}", ExceptionAnalyst.Simplify(ex)));
            }
        }
        #endregion

        #region 推出离线POS升级程序

        /// <summary>
        /// 关闭离线升级程序
        /// </summary>
        private void CloseUpgradeApp()
        {
            LogRecorder.AddEventRec("关闭离线POS升级程序", "UpgradeService.CloseUpgradeApp");
            // Ends the process with exit code 0 on every path. Code after the StartUpgrade call
            // never runs.
            System.Environment.Exit(0);
        }
        #endregion

        #endregion

        #region 版本号格式
        /// <summary>
        /// 返回格式化顺序
        /// </summary>
        /// <param name="versionNo"></param>
        /// <returns></returns>
        public int GetFormatOrder(String versionNo, bool throwEx = false)
        {
            //管控系统传过来的版本号格式:V10.2019.04.04.08
            //2019-04-30
            string regexDateVerison = "V[0-9]{2}\\.[1-9][0-9]{3}\\.[0-9]{2}\\.[0-9]{2}\\.[0-9]{2}$";

            // Format 1 is V, two digits, then four groups of 4, 2, 2 and 2 digits; the first group
            // cannot start with 0. Matching is anchored only at the end, e.g. V12.3456.78.90.12.
            if (Regex.IsMatch(versionNo, regexDateVerison))
            {
                return 1;
            }

            //2019-04-30
            string regexAutoVerison = "V[0-9]{2}\\.[0-9]+\\.[0-9]+\\.[1-9][0-9]{7}$";

            // Format 2 is V, two digits, two digit runs of any length, then eight digits not
            // starting with 0, e.g. V10.3.12.12345678.
            if (Regex.IsMatch(versionNo, regexAutoVerison))
            {
                return 2;
            }

            // Code that reaches here returns 3 rather than throwing, because NeedUpgrade passes
            // false.
            if (throwEx)
                throw new Exception("意外的版本号格式");
            else
                return 3;
        }

        #endregion

        #region 升级失败记录
        /// <summary>
        /// 升级失败写注册表，
        /// </summary>
        private void WriteFailureTimeStampToReg()
        {
            // Stores the current time as lastUpgradeFailure in the system settings through
            // SysSettingDao.
            new SysSettingDao().UpdateSysSetting("lastUpgradeFailure", DateTime.Now.ToString(
                    "yyyy-MM-dd HH:mm:ss"), "升级失败时间", "1", "升级失败时间");
        }
        #endregion


        #region 字段
        /// <summary>
        /// Read through UpgradeHasError; starts false.
        /// </summary>
        private bool _upgradeHasError;
        /// <summary>
        /// Null until PosAppBackUpPath is first read, then fixed for the process.
        /// </summary>
        private string _posAppBackUpPath;
        #endregion
    }
}
