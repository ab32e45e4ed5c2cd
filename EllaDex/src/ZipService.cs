/*
 * Extracts an upgrade package zip into a target directory, entry by entry, with SharpZipLib's
 * streaming reader. Before anything is written, each entry's destination is checked to lie inside
 * the target directory. File entries whose name matches a GlobalAsset.ReplaceFileWhiteList pattern
 * are skipped, so the existing file on disk is kept. Progress is raised through ProgressChanged as
 * entries are processed, and every error goes to the injected ILogRecorder and IMessageNotify
 * before it is rethrown to the caller.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Zip;
using EllaDex.Global;
using EllaDex.Util;

namespace EllaDex
{
    public class ZipService
    {
        /// <summary>
        /// ExtractPackFile uses both of these services on every failure.
        /// </summary>
        public ZipService(ILogRecorder logRecorder, IMessageNotify messageNotify)
        {
            LogRecorder = logRecorder;
            MessageNotify = messageNotify;
        }

        public void ExtractPackFile(string srcFilePath, string targetDirPath, string pwd)
        {
            // Listeners see 0 before the archive is opened, even if opening then fails.
            OnProgressChanged(0);
            try
            {
                using (FileStream fs = File.OpenRead(srcFilePath))
                using (ZipInputStream zis = new ZipInputStream(fs))
                {
                    // A null or empty password leaves the stream's own default in place.
                    zis.Password = string.IsNullOrEmpty(pwd) ? zis.Password : pwd;

                    // This is the absolute base for the containment checks. An empty target means
                    // the current directory.
                    var targetDirFullPath = Path.GetFullPath(string.IsNullOrEmpty(targetDirPath) ? "." : targetDirPath);
                    var totalLength = fs.Length;
                    var sumLength = 0L;
                    ZipEntry fileTeam = zis.GetNextEntry();
                    while (fileTeam != null)
                    {
                        // Entry names carry the path inside the archive. The directory part is
                        // joined to the target, and the file name is written within it.
                        var fileName = Path.GetFileName(fileTeam.Name);
                        var dirPath = Path.GetDirectoryName(fileTeam.Name);
                        var targetDirectoryPath = Path.Combine(targetDirPath, dirPath ?? "");

                        try
                        {
                            // The entry's directory and, for files, its full target path must both
                            // resolve inside the base. Otherwise the whole extraction stops with
                            // InvalidDataException.
                            if (!IsWithinDirectory(targetDirFullPath, targetDirectoryPath)
                                || (!fileTeam.IsDirectory && !string.IsNullOrEmpty(fileName)
                                    && !IsWithinDirectory(targetDirFullPath, Path.Combine(targetDirectoryPath, fileName))))
                            {
                                throw new InvalidDataException(string.Format("升级包中的文件路径超出解压目录:{0}", fileTeam.Name));
                            }

                            // Only file entries are skipped: those with no name, or whose name
                            // matches any whitelist regex case-insensitively. Directory entries
                            // are never skipped.
                            var isSkip = !fileTeam.IsDirectory
                                         && (string.IsNullOrEmpty(fileName)
                                             || !GlobalAsset.ReplaceFileWhiteList.All(t =>
                                                   !Regex.IsMatch(fileName, t, RegexOptions.IgnoreCase)));

                            //如果不跳过覆盖才进行相关操作
                            if (!isSkip)
                            {
                                if (!Directory.Exists(targetDirectoryPath))
                                {
                                    // Creates any missing parent directories in one call.
                                    var directoryInfo = Directory.CreateDirectory(targetDirectoryPath);
                                    var fileSysInfoS = directoryInfo.GetFileSystemInfos();
                                    foreach (var t in fileSysInfoS)
                                    {
                                        //去掉文件只读属性
                                        if ((t.Attributes & FileAttributes.ReadOnly) != 0)
                                            t.Attributes = FileAttributes.Normal;
                                    }
                                }

                                if (!fileTeam.IsDirectory)
                                {
                                    var targetFilePath = Path.Combine(targetDirectoryPath, fileName);
                                    // File.Create truncates an existing file at this path, so it
                                    // is overwritten.
                                    using (var fileStream = File.Create(targetFilePath))
                                    {
                                        var buffer = new byte[51200];
                                        // Reads only the current entry's data, 50 KB at a time.
                                        // Read returns 0 at the end of the entry.
                                        var curLength = zis.Read(buffer, 0, buffer.Length);
                                        while (curLength > 0)
                                        {
                                            fileStream.Write(buffer, 0, curLength);
                                            curLength = zis.Read(buffer, 0, buffer.Length);
                                        }
                                    }
                                    // Clears read-only and any other attributes on the written
                                    // file.
                                    File.SetAttributes(targetFilePath, FileAttributes.Normal);
                                }
                            }

                            // Size is -1 when unknown, so it is clamped to 0. Progress is the sum
                            // of entry sizes over the archive length: entries of 300 and 200 bytes
                            // in a 1000-byte archive report 0.3, then 0.5.
                            sumLength += Math.Max(fileTeam.Size, 0);
                            OnProgressChanged((float)sumLength / totalLength);
                            fileTeam = zis.GetNextEntry();
                        }
                        catch (Exception ex)
                        {
                            LogRecorder.AddExceptionRec("ZipService", "ExtractPackFile", "", "解压升级包写入出现异常", ex);
                            MessageNotify.NotifyUi(string.Format("解压升级包写入出现异常:{0}", ExceptionAnalyst.Simplify(ex)));
                            // The outer catch logs and notifies again under its own message, then
                            // rethrows to the caller.
                            throw;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogRecorder.AddExceptionRec("ZipService", "ExtractPackFile", "", "解压升级包读取出现异常", ex);
                MessageNotify.NotifyUi(string.Format("解压升级包读取出现异常:{0}", ExceptionAnalyst.Simplify(ex)));
                throw;
            }
        }

        /// <summary>
        /// A case-insensitive prefix test on full paths. Requiring a separator after the base stops
        /// C:\out from matching C:\outer\a. C:\out\..\x resolves to C:\x and fails.
        /// </summary>
        private static bool IsWithinDirectory(string baseFullPath, string path)
        {
            var fullPath = Path.GetFullPath(path);
            var basePath = baseFullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return string.Equals(fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), basePath, StringComparison.OrdinalIgnoreCase)
                   || fullPath.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        public event EventHandler<ProgressEventArgs> ProgressChanged;

        /// <summary>
        /// Raises the event only when there are subscribers. Each event carries the ExtractPack
        /// operation type.
        /// </summary>
        protected void OnProgressChanged(float progress)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(this,
                                new ProgressEventArgs("解压升级包", progress, UpgradeOperType.ExtractPack));
            }
        }

        #region 依赖服务

        public IMessageNotify MessageNotify { get; protected set; }
        public ILogRecorder LogRecorder { get; protected set; }

        #endregion
    }
}
