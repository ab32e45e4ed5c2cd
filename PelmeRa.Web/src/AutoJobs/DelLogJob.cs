/*
 * Archives older log files into zip folders by log level, then runs a batch file under Logs.
 * Execute makes sure the BackError, BackInfo, BackWarn and BackDebug folders exist. It calls
 * BackLogFile for the Error, Info, Warn and Debug folders and only then starts DelLog.bat with
 * hidden, redirected output. BackLogFile picks files by name and hands each one to ZipFile, which
 * writes an archive with a single entry. DisallowConcurrentExecution keeps Quartz from running
 * this job concurrently.
 */
using Quartz;
using System;
using System.Diagnostics;
using System.IO;
using ZalvoRa.Core;
using ICSharpCode.SharpZipLib.Zip;
using System.Timers;

namespace PelmeRa.Web.AutoJobs
{
    [DisallowConcurrentExecution]
    public class DelLogJob : IJob
    {
        public void Execute(IJobExecutionContext context)
        {
            Process _Process = null;
            try
            {
                string batPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs\\DelLog.bat");
                LogConfig.LogHelper.SetInfoLogAsync("备份删除日志开始--" + batPath);

                string zipErrorPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs\\BackError");
                if (!Directory.Exists(zipErrorPath))
                {
                    Directory.CreateDirectory(zipErrorPath);
                }
                string zipInfoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs\\BackInfo");
                if (!Directory.Exists(zipInfoPath))
                {
                    Directory.CreateDirectory(zipInfoPath);
                }
                string zipWarnPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs\\BackWarn");
                if (!Directory.Exists(zipWarnPath))
                {
                    Directory.CreateDirectory(zipWarnPath);
                }
                string zipDebugPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs\\BackDebug");
                if (!Directory.Exists(zipDebugPath))
                {
                    Directory.CreateDirectory(zipDebugPath);
                }

                string errorLogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs\\Error");
                string infoLogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs\\Info");
                string warnLogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs\\Warn");
                string debugLogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs\\Debug");

                // Any exception in these calls, such as a log file whose name has no dot, ends the
                // whole run in the catch below, so the remaining folders and the batch file are
                // skipped.
                BackLogFile(errorLogPath, zipErrorPath);
                BackLogFile(infoLogPath, zipInfoPath);
                BackLogFile(warnLogPath, zipWarnPath);
                BackLogFile(debugLogPath, zipDebugPath);

                _Process = new Process();

                #region 文件运行模式
                _Process.StartInfo = new ProcessStartInfo(batPath);
                _Process.StartInfo.RedirectStandardOutput = true;
                _Process.StartInfo.RedirectStandardError = true;
                _Process.StartInfo.RedirectStandardInput = true;
                _Process.StartInfo.UseShellExecute = false;
                _Process.StartInfo.CreateNoWindow = true;
                _Process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                #endregion

                string output = string.Empty;
                string error = string.Empty;

                // Output and error lines are appended without separators, so output of several
                // lines is logged as one run-together string.
                _Process.ErrorDataReceived += (sender, e) =>
                {
                    error += e.Data;
                };
                _Process.OutputDataReceived += (sender, e) =>
                {
                    output += e.Data;
                };

                _Process.Start();
                _Process.BeginOutputReadLine();
                _Process.BeginErrorReadLine();
                // Waits at most 30 s; the logs below are written even if the batch file is still
                // running, and Kill then stops it.
                _Process.WaitForExit(30000);

                var timespan = _Process.TotalProcessorTime.TotalMilliseconds;

                // Any text on standard error makes the run count as failed, and that text is
                // logged as an exception together with the output.
                if (string.IsNullOrWhiteSpace(error))
                {
                    LogConfig.LogHelper.SetInfoLogAsync("日志删除成功,完整命令：【" + output + "】", timespan);
                }
                else
                {
                    LogConfig.LogHelper.SetErrorLogAsync(new Exception(error + " 完整命令：【" + output + "】"), timespan);
                }
                if (!_Process.HasExited)
                {
                    _Process.Kill();
                }
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
            }
            finally
            {
                // Close runs on every path, including failures, to release the process handle.
                if (_Process != null)
                {
                    _Process.Close();
                }
            }
        }
       
        public string ZipFile(string FileToZip, string ZipedPath, string ZipedFileName = "", int CompressionLevel = 5, int BlockSize = 2048, bool IsEncrypt = false)
        {
            if (!File.Exists(FileToZip))
            {
                throw new FileNotFoundException("指定要压缩的文件: " + FileToZip + " 不存在!");
            }

            // The archive is ZipedPath\<ZipedFileName>.zip, or ZipedPath\<source file name>.zip
            // when no name is given; e.g. Logs\Error\x.log gives BackError\x.log.zip. BackLogFile
            // checks for this same path, so the two must build it the same way.
            string ZipFileName = string.IsNullOrEmpty(ZipedFileName) ? ZipedPath + @"\" + new FileInfo(FileToZip).Name + ".zip" : ZipedPath + @"\" + ZipedFileName + ".zip";

            Exception zipError = null;
            using (FileStream ZipFile = File.Create(ZipFileName))
            {
                using (ZipOutputStream ZipStream = new ZipOutputStream(ZipFile))
                {
                    using (FileStream StreamToZip = new FileStream(FileToZip, FileMode.Open, FileAccess.Read))
                    {
                        // The entry name is the part after the last backslash, so the archive
                        // holds the bare file name without its folders.
                        string fileName = FileToZip.Substring(FileToZip.LastIndexOf("\\") + 1);
                        ZipEntry ZipEntry = new ZipEntry(fileName);
                        if (IsEncrypt)
                        {
                            ZipStream.Password = "ZIP_PASSWORD_PLACEHOLDER";  //设置压缩文件密码
                        }
                        ZipStream.PutNextEntry(ZipEntry);
                        ZipStream.SetLevel(CompressionLevel);
                        byte[] buffer = new byte[BlockSize];
                        int sizeRead = 0;
                        try
                        {
                            // The loop runs until Read returns 0; the final Write of zero bytes
                            // adds nothing.
                            do
                            {
                                sizeRead = StreamToZip.Read(buffer, 0, buffer.Length);
                                ZipStream.Write(buffer, 0, sizeRead);
                            }
                            while (sizeRead > 0);
                        }
                        catch (Exception ex)
                        {
                            // A read or write failure is logged; the partial zip is removed below,
                            // so a later run zips the file again.
                            LogConfig.LogHelper.SetErrorLogAsync(ex);
                            zipError = ex;
                        }
                        StreamToZip.Close();
                    }
                    ZipStream.Finish();
                    ZipStream.Close();
                }
                ZipFile.Close();
            }
            if (zipError != null)
            {
                File.Delete(ZipFileName);
            }
            // The path is returned even when the archive was deleted, so callers must check that
            // the file exists.
            return ZipFileName;
        }

        public void BackLogFile(string logPath, string backPath)
        {
            if (Directory.Exists(logPath))
            {
                var logdir = new DirectoryInfo(logPath);
                foreach (FileInfo fi in logdir.GetFiles())
                {
                    // The name up to the first dot is compared with today's date in yyyyMMdd form.
                    // A name with no dot makes IndexOf return -1, and Substring then throws.
                    var fileName = fi.Name.Substring(0, fi.Name.IndexOf("."));
                    // A file is zipped only if it is not today's and no archive of it exists yet,
                    // so each earlier file is zipped once across runs.
                    if (DateTime.Now.ToString("yyyyMMdd") != fileName && !File.Exists(Path.Combine(backPath + "\\" + fi.Name + ".zip")))
                    {
                        string zipPath = ZipFile(fi.FullName, backPath, "", 5, 2048, false);
                        if (File.Exists(zipPath))
                        {
                            FileInfo zipInfo = new FileInfo(zipPath);
                            // The archive takes the source file's creation, write and access
                            // times, both local and UTC, so it carries the log's own dates.
                            zipInfo.CreationTime = fi.CreationTime;
                            zipInfo.CreationTimeUtc = fi.CreationTimeUtc;
                            zipInfo.LastWriteTime = fi.LastWriteTime;
                            zipInfo.LastWriteTimeUtc = fi.LastWriteTimeUtc;
                            zipInfo.LastAccessTime = fi.LastAccessTime;
                            zipInfo.LastAccessTimeUtc = fi.LastAccessTimeUtc;
                        }
                    }
                }
            }
        }
    }
}
