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
        HasUpgrade = 99
    }
}
