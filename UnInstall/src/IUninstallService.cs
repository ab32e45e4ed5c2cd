using System;

namespace UnInstall
{
    /// <summary>
    /// 卸载管理
    /// </summary>
    public interface IUninstallService
    {
        /// <summary>
        /// 产品中文名
        /// </summary>
        string ProdChsName { get; }

        /// <summary>
        /// 确认卸载
        /// </summary>
        /// <returns>是否要提示信息框</returns>
        bool ConfirmUninstall();

        /// <summary>
        /// Starts the uninstall; progress and completion arrive through ProgressedChanged and
        /// Finished.
        /// </summary>
        void Start();
        /// <summary>
        /// Runs the checks before uninstalling; the result is reported through ValidationFinished.
        /// </summary>
        void Validate();

        /// <summary>
        /// 验证完成
        /// </summary>
        event EventHandler<ValidationEventArgs> ValidationFinished;
        /// <summary>
        /// 进度变化
        /// </summary>
        event EventHandler<UninstallEventArgs> ProgressedChanged;
        /// <summary>
        /// 卸载完成
        /// </summary>
        event EventHandler<UninstallEventArgs> Finished;
    }
}
