/*
 * Tests two parts of the EllaDex upgrade path. ZipService unpacks a password-protected upgrade zip
 * into a target folder, reporting progress and logging errors. The non-public
 * UpgradeService.NeedUpgrade compares the server's version and upgrade type with the client's
 * version. Recorder serves as both the log and the UI notifier and keeps every message, so
 * assertions can look for a message prefix. MakePack writes its zip into a fresh temp folder from
 * NewDir, and each extraction test deletes that folder at its end; a failing assertion skips the
 * deletion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using EllaDex;
using EllaDex.Util;
using ElleRio.Upgrade.BaseInfo;
using ElleRio.Upgrade.Enums;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Enterprise.Tests.EllaDexTests
{
    public class UpgradeTests
    {
        /// <summary>
        /// One list collects messages from both interfaces. Exceptions are stored as message,
        /// colon, exception message, so a prefix check on the message still matches.
        /// </summary>
        class Recorder : ILogRecorder, IMessageNotify
        {
            public readonly List<string> Lines = new List<string>();
            public void AddEventRec(string message, string source) { Lines.Add(message); }
            public void AddExceptionRec(string c, string m, string p, string message, Exception ex) { Lines.Add(message + ":" + ex.Message); }
            public void NotifyUi(string message) { Lines.Add(message); }
        }

        static string MakePack(string dir, params string[] names)
        {
            string zip = Path.Combine(dir, "EllaDex_Setup_V10.2019.05.01.01.zip");
            // The Password on the stream, together with AESKeySize 0 on each entry, makes
            // SharpZipLib encrypt the entries with traditional zip encryption instead of AES.
            using (var zos = new ZipOutputStream(File.Create(zip)) { Password = "12345679" })
            {
                foreach (string name in names)
                {
                    zos.PutNextEntry(new ZipEntry(name) { AESKeySize = 0 });
                    // Each entry's content is "content of " plus its own name, so the extraction
                    // test can tell the files apart by reading them back.
                    byte[] data = Encoding.UTF8.GetBytes("content of " + name);
                    zos.Write(data, 0, data.Length);
                }
            }
            return zip;
        }

        static string NewDir()
        {
            // The "N" format gives 32 hex digits without dashes, so each test gets its own folder
            // and parallel tests do not share files.
            string dir = Path.Combine(Path.GetTempPath(), "elladex_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void ExtractPackFileUnpacksAPasswordedPackage()
        {
            string dir = NewDir();
            string zip = MakePack(dir, "BravoVo.exe.config", "bin/Km.dll");
            var rec = new Recorder();
            var zipService = new ZipService(rec, rec);
            // Starts at -1 and ends up holding the last progress value reported; the assertion
            // only needs that value to be positive, which proves the event fired.
            float last = -1;
            zipService.ProgressChanged += (o, e) => last = e.Progress;

            // The "out" folder is not created beforehand, so ExtractPackFile must create it, along
            // with the bin subfolder for the "bin/Km.dll" entry.
            string target = Path.Combine(dir, "out");
            zipService.ExtractPackFile(zip, target, "12345679");

            Assert.Equal("content of bin/Km.dll", File.ReadAllText(Path.Combine(target, "bin", "Km.dll")));
            Assert.Equal("content of BravoVo.exe.config", File.ReadAllText(Path.Combine(target, "BravoVo.exe.config")));
            Assert.True(last > 0);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ExtractPackFileRefusesAnEntryOutsideTheTarget()
        {
            string dir = NewDir();
            // The entry name climbs one level, so if it were written it would land as evil.dll
            // directly in dir, beside "out".
            string zip = MakePack(dir, "../evil.dll");
            var rec = new Recorder();

            Assert.Throws<InvalidDataException>(() => new ZipService(rec, rec).ExtractPackFile(zip, Path.Combine(dir, "out"), "12345679"));
            // Besides the exception, no file may have been written before the refusal, and the
            // failure must be logged with the given prefix.
            Assert.False(File.Exists(Path.Combine(dir, "evil.dll")));
            Assert.Contains(rec.Lines, l => l.StartsWith("解压升级包写入出现异常"));
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Only a FORCE upgrade with a newer server counts as needed; the Normal row gives false
        /// with no message. Versions come in two forms, V10.yyyy.MM.dd.nn and
        /// V10.major.minor.yyyyMMdd. A server in the second form counts as newer than a client in
        /// the first, the reverse gives false with a message, and so does an empty client version.
        /// </summary>
        [Theory]
        [InlineData("V10.2019.05.01.01", UpgradeType.FORCE, "V10.2019.04.30.01", true, false)]
        [InlineData("V10.2019.05.01.01", UpgradeType.Normal, "V10.2019.04.30.01", false, false)]
        // a server older than the client is reported and not installed
        [InlineData("V10.2019.04.30.01", UpgradeType.FORCE, "V10.2019.05.01.01", false, true)]
        [InlineData("V10.3.2.20190501", UpgradeType.FORCE, "V10.3.1.20190430", true, false)]
        [InlineData("V10.3.2.20190501", UpgradeType.FORCE, "V10.2019.04.30.01", true, false)]
        [InlineData("V10.2019.05.01.01", UpgradeType.FORCE, "V10.3.1.20190430", false, true)]
        [InlineData("V10.2019.05.01.01", UpgradeType.FORCE, "", false, true)]
        public void NeedUpgradeComparesServerAndClientVersions(string server, UpgradeType type, string client, bool need, bool notified)
        {
            // UpgradeService is not public, so it is loaded by name, and GetUninitializedObject
            // skips every constructor. Only the four properties set below are filled, so
            // NeedUpgrade must rely on nothing else.
            Type t = typeof(ZipService).Assembly.GetType("EllaDex.UpgradeService");
            object service = FormatterServices.GetUninitializedObject(t);
            var rec = new Recorder();
            // Writes non-public instance properties; a renamed property makes GetProperty return
            // null, and the test then fails with a NullReferenceException.
            Action<string, object> set = (name, value) =>
                t.GetProperty(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(service, value);
            set("ServerVersion", new ServerInfo { ServerVersion = server, UpgradeType = type });
            set("ClientVersion", new ClientInfo { ClientVersion = client });
            set("LogRecorder", rec);
            set("MessageNotify", rec);

            // NeedUpgrade is a property, so reading it runs the comparison and may write the
            // version message to rec.
            object result = t.GetProperty("NeedUpgrade", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);

            Assert.Equal(need, (bool)result);
            Assert.Equal(notified, rec.Lines.Exists(l => l.StartsWith("服务器端离线POS版本号异常")));
        }
    }
}
