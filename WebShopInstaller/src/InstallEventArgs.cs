/*
 * Reports install progress: each instance names the InstallStep being run, the overall fraction
 * done, an error flag with its message, and whether the target is a test environment.
 */
using System;


namespace WebShopInstaller
{
    /// <summary>
    /// Values 1 to 4 are explicit, the next five continue at 5 to 9, and Finish jumps to 16.
    /// </summary>
    public enum InstallStep
    { 
        CopyPos = 1,
        CopyWcf = 2,
        CopyWebShop = 3,
        SaveConfig = 4,
        CreateWebSite,
        CopySysComponent,
        CopyUninstallExe,
        RegIIS,
        SetProduceVer,
        Finish = 16
    }

    public class InstallEventArgs : EventArgs
    {
        public InstallEventArgs(InstallStep step, float progress, bool isTestEnv) : this(step, progress, false, "", isTestEnv) { }

        public InstallEventArgs(InstallStep step, float progress, bool hasError, string msg, bool isTestEnv)
        {
            // Progress is a fraction, not a percent: 0.5 is accepted, while 50 throws.
            if (progress < 0 || progress > 1)
            {
                throw new ArgumentOutOfRangeException("progress", "progress有效范围0~1");
            }

            Step = step;
            Progress = progress;
            HasError = hasError;
            // A null message is stored as an empty string.
            Message = msg ?? "";
            IsTestEnv = isTestEnv;
        }


        /// <summary>
        /// 是否测试环境
        /// </summary>
        public bool IsTestEnv { get; set; }


        /// <summary>
        /// 当前执行的安装步骤
        /// </summary>
        public InstallStep Step { get; set; }


        /// <summary>
        /// 是否执行出错
        /// </summary>
        public bool HasError { get; set; }


        /// <summary>
        /// 执行出错时的错误消息
        /// </summary>
        public string Message { get; set; }


        /// <summary>
        /// 总体进度
        /// </summary>
        public float Progress { get; set; }
    }
}
