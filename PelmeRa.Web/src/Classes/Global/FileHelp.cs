using System.IO;

namespace PelmeRa.Web.Classes.Global
{
    /// <summary>
    /// 文件帮助: LoginController.DeleteTempRubbishFiles empties the temp folder through it. It had
    /// no source here; written from that caller.
    /// </summary>
    public static class FileHelp
    {
        /// <summary>
        /// 删除目录下的文件(不含子目录); skipLocked: a file in use is left and the rest go on
        /// </summary>
        public static void DeleteAllFiles(string dir, bool skipLocked)
        {
            foreach (string file in Directory.GetFiles(dir))
            {
                try
                {
                    File.Delete(file);
                }
                catch (IOException)
                {
                    if (!skipLocked)
                        throw;
                }
                catch (System.UnauthorizedAccessException)
                {
                    if (!skipLocked)
                        throw;
                }
            }
        }
    }
}
