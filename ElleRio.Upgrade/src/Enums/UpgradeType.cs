using System;

namespace ElleRio.Upgrade.Enums
{
    /// <summary>
    /// 升级包类型
    /// </summary>
    public enum UpgradeType
    {
        /// <summary>
        /// 没有升级
        /// </summary>
        NotUpgrade = 0,

        /// <summary>
        /// 校验升级版本失败
        /// </summary>
        CheckVersionFail = 1,

        /// <summary>
        /// 没有找到子文件夹
        /// </summary>
        NotFoundFolder = -1,

        /// <summary>
        /// 文件夹不存在任何文件
        /// </summary>
        NotFoundFiles = -2,

        /// <summary>
        /// 异常
        /// </summary>
        Exception = -3,

        /// <summary>
        /// 有升级
        /// </summary>
        HasUpgrade = 99,

        // The names the upgrade server (MireLio.Realize, PelmeRa.Web) and the POS client (EllaDex)
        // use for the same states; one value each, so what the server sends is what the client reads.
        NoUpgrade = NotUpgrade,
        latest = NotUpgrade,
        NEWEST = NotUpgrade,
        Normal = NotUpgrade,
        WEBSERVEREXCEPTION = CheckVersionFail,
        ERROR_NOUPGRADEFOLDER = NotFoundFolder,
        ERROR_NOZIPFILE = NotFoundFiles,
        exception = Exception,
        ERROR = Exception,
        UpgradeError = Exception,
        BravoVo = HasUpgrade,
        FORCE = HasUpgrade
    }
}
