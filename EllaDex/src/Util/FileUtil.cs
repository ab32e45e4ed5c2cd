using System.IO;

namespace EllaDex.Util
{
    public static class FileUtil
    {
        /// <summary>
        /// 复制文件夹 (with all its subfolders). With childOnly every file is copied over the one
        /// there; without it only files missing in the target are copied. Same steps as the copy
        /// that UpgradeService.BackUpPosFiles does inline.
        /// </summary>
        public static void CopyFolder(string fromPath, string toPath, ILogRecorder logRecorder, bool childOnly)
        {
            if (!Directory.Exists(toPath))
            {
                Directory.CreateDirectory(toPath);
            }

            foreach (string childFile in Directory.GetFiles(fromPath))
            {
                FileInfo fileInfo = new FileInfo(childFile);
                string target = Path.Combine(toPath, fileInfo.Name);
                if (childOnly || !File.Exists(target))
                {
                    fileInfo.CopyTo(target, true);
                    logRecorder.AddEventRec("复制文件：" + fileInfo.Name, "CopyFolder");
                }
            }

            foreach (string childDir in Directory.GetDirectories(fromPath))
            {
                CopyFolder(childDir, Path.Combine(toPath, Path.GetFileName(childDir)), logRecorder, childOnly);
            }
        }
    }
}
