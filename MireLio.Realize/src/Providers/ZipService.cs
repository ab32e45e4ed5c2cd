using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace MireLio.Realize.Providers
{
    /// <summary>
    /// 升级包压缩与解压 (WebPosUpgradeWCFService: unpack the setup package, pack the changed files).
    /// </summary>
    public class ZipService
    {
        /// <summary>
        /// 解压安装包到目标文件夹
        /// </summary>
        public void ExtractPackFile(string zipFilePath, string targetDir)
        {
            new FastZip().ExtractZip(zipFilePath, targetDir, null);
        }

        /// <summary>
        /// 将文件夹(含子目录)压缩为zip文件
        /// </summary>
        public void ZipFile(string sourceDir, string zipFilePath)
        {
            new FastZip().CreateZip(zipFilePath, sourceDir, true, null);
        }
    }
}
