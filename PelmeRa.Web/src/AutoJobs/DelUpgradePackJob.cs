using Quartz;
using System;
using System.IO;
using ZalvoRa.Core;
using ICSharpCode.SharpZipLib.Zip;
using System.Timers;
using System.Configuration;
using System.Linq;

namespace PelmeRa.Web.AutoJobs
{
    [DisallowConcurrentExecution]
    public class DelUpgradePackJob : IJob
    {
        public void Execute(IJobExecutionContext context)
        {
            try
            {
                // A missing posUpgradePackDir key or folder throws, and the exception is only
                // logged.
                var dir = new DirectoryInfo(ConfigurationManager.AppSettings["posUpgradePackDir"]);
                // The kept package is the one with the highest version in its name. If none match, this is null
                // and every top-level file is deleted.
                var lastFile = dir.GetFiles("PelmeRa_Setup_V*.zip", SearchOption.TopDirectoryOnly).OrderByDescending(c => GetPackVersion(c), StringComparer.Ordinal).ThenByDescending(c => c.Name).ToArray().FirstOrDefault();
                var rootFiles = dir.GetFiles();
                var dirs = dir.GetDirectories();
                foreach (var di in dirs)
                {
                    // Every subdirectory is deleted recursively, whatever its name.
                    di.Delete(true);
                }
                foreach (var fi in rootFiles)
                {
                    if (fi.Name != lastFile?.Name)
                    {
                        fi.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
            }
        }

        private static string GetPackVersion(FileInfo fi)
        {
            var text = Path.GetFileNameWithoutExtension(fi.Name).Substring("PelmeRa_Setup_V".Length);
            // Each number is padded, so 10 sorts above 9 whatever the count of parts (V10.2018.01.05.01 has five).
            return string.Join(".", text.Split('.').Select(p => p.PadLeft(10, '0')).ToArray());
        }
    }
}
