using System.IO;

namespace WebShopInstaller
{
    /// <summary>
    /// 文件夹复制
    /// </summary>
    public class FileHelper
    {
        /// <summary>
        /// Copies the files and subfolders of sourceDir into targetDir, creating it when missing and
        /// overwriting files already there. A missing sourceDir throws before anything is created.
        /// </summary>
        public static void CopyDirectory(string sourceDir, string targetDir)
        {
            string[] files = Directory.GetFiles(sourceDir);
            Directory.CreateDirectory(targetDir);
            foreach (string file in files)
            {
                File.Copy(file, Path.Combine(targetDir, Path.GetFileName(file)), true);
            }
            foreach (string dir in Directory.GetDirectories(sourceDir))
            {
                CopyDirectory(dir, Path.Combine(targetDir, Path.GetFileName(dir)));
            }
        }
    }
}
