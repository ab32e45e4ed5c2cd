using System;

namespace EllaDex.Util
{
    /// <summary>
    /// 日志记录器 (UpgradeService, ZipService, FileUtil write their steps and failures through it)
    /// </summary>
    public interface ILogRecorder
    {
        /// <summary>
        /// 记录一个事件
        /// </summary>
        void AddEventRec(string message, string source);

        /// <summary>
        /// 记录一个异常
        /// </summary>
        void AddExceptionRec(string className, string methodName, string parameters, string message, Exception ex);
    }

    /// <summary>
    /// 消息提醒器 (tells the person at the POS what went wrong during the upgrade)
    /// </summary>
    public interface IMessageNotify
    {
        void NotifyUi(string message);
    }
}
