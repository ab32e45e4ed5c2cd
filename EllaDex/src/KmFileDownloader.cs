/*
 * Downloads every file listed in ServerInfo.Files into a local folder over a single WCF channel.
 * It requests each file in 512 KB pieces and appends every piece until the reported size is
 * reached, raising progress before each file and after every piece. The returned UpgradeEntry maps
 * each local path to an empty string.
 */
using System;
using System.IO;
using ElleRio.Upgrade.BaseInfo;
using EllaDex.Util;

namespace EllaDex
{
    /// <summary>
    /// 升级包下载器: fetches each package the server named in ServerInfo.Files through
    /// IWebPosUpgradeWCFService.DownLoadFile, piece by piece (the server hands back OffSet bytes from
    /// CurrentIndex, fewer at the end, and the file's size).
    /// </summary>
    public class KmFileDownloader
    {
        /// <summary>
        /// 512 * 1024 = 524288 bytes are asked for per request; a 1,200,000-byte file takes three
        /// calls, receiving 524288, 524288, then 151424 bytes.
        /// </summary>
        private const long BlockSize = 512 * 1024;

        public KmFileDownloader(ServerInfo serverInfo)
        {
            ServerInfo = serverInfo;
        }

        public ServerInfo ServerInfo { get; private set; }

        public event EventHandler<ProgressEventArgs> ProgressChanged;

        /// <summary>
        /// 下载到 downloadDir; the entry lists each local package with no unpack folder yet.
        /// </summary>
        public UpgradeEntry Download(string downloadDir)
        {
            var entry = new UpgradeEntry { ServerInfo = ServerInfo, ExtractRootDirPath = downloadDir };
            Directory.CreateDirectory(downloadDir);
            var service = ChannelService.UpgradeWcf;
            foreach (string serverFile in ServerInfo.Files)
            {
                // Only the file name is kept, so two server paths with the same name write to the
                // same local file, the later one replacing the earlier; the ContainsKey check then
                // keeps a single entry.
                string localPath = Path.Combine(downloadDir, new FileInfo(serverFile).Name);
                var file = new KMFile { FileName = new FileInfo(serverFile).Name, FielPath = serverFile, CurrentIndex = 0, OffSet = BlockSize };
                OnProgressChanged(file.FileName, 0);
                using (var fs = File.Create(localPath))
                {
                    do
                    {
                        KMFile part = service.DownLoadFile(file);
                        if (part == null || part.FileData == null)
                            throw new IOException(string.Format("服务器端升级包读取失败:{0}", serverFile));
                        fs.Write(part.FileData, 0, part.FileData.Length);
                        // CurrentIndex advances by the bytes actually received, not by BlockSize,
                        // so the next request starts right after the last byte written.
                        file.CurrentIndex += part.FileData.Length;
                        file.FileSize = part.FileSize;
                        file.OffSet = BlockSize;
                        // A FileSize of 0 reports 1 instead of dividing by zero; for example,
                        // 524288 of 1200000 bytes reports about 0.437.
                        OnProgressChanged(file.FileName, file.FileSize == 0 ? 1 : (float)file.CurrentIndex / file.FileSize);
                        // An empty piece ends the loop even while CurrentIndex is below FileSize,
                        // so an empty answer does not repeat the same request without end.
                        if (part.FileData.Length == 0)
                            break;
                    } while (file.CurrentIndex < file.FileSize);
                }
                if (!entry.DictPackPath.ContainsKey(localPath))
                    entry.DictPackPath.Add(localPath, "");
            }
            return entry;
        }

        private void OnProgressChanged(string fileName, float progress)
        {
            if (ProgressChanged != null)
                ProgressChanged(this, new ProgressEventArgs("下载升级包" + fileName, progress, UpgradeOperType.DownloadPack));
        }
    }
}
