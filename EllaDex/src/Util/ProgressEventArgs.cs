using System;

namespace EllaDex.Util
{
    /// <summary>
    /// 升级操作类型 (which step a progress report belongs to)
    /// </summary>
    public enum UpgradeOperType
    {
        DownloadPack,
        ExtractPack,
        CheckPackVersion,
        BackupPosFiles,
        ReplacePosFiles,
        LaunchPosApp
    }

    /// <summary>
    /// 升级进度: a title, the step's progress from 0 to 1, and the step.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(string title, float progress, UpgradeOperType operType)
        {
            Title = title;
            Progress = progress;
            OperType = operType;
        }

        public string Title { get; private set; }

        public float Progress { get; private set; }

        public UpgradeOperType OperType { get; private set; }
    }

    /// <summary>
    /// 异常信息精简: the message of the innermost exception, which is the one worth showing.
    /// </summary>
    public static class ExceptionAnalyst
    {
        public static string Simplify(Exception ex)
        {
            return ex == null ? "" : ex.GetBaseException().Message;
        }
    }
}
