#!/usr/bin/env bash
# The POS upgrade's own steps on a package made here:
#   bash EllaDex/example.sh [BUILD_OUTPUT_DIR]
# A POS program BravoVo.exe of version V10.2019.05.01.01 (only its AppVersion class, made by mcs:
# the POS program is not in the tree) goes into a package zipped with the upgrade's password;
# ZipService unpacks it, VersionRetriever reads the version from the unpacked exe, and
# UpgradeService.NeedUpgrade compares that server version with the client's V10.2019.04.30.01.
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
BIN=$(cd "${1:-$HERE/bin/Debug/net48}" && pwd)
D=$(mktemp -d /tmp/elladex.XXXX); cd $D
echo 'namespace BravoVo.UpgradeService { public class AppVersion { public string CurrentVersion { get { return "V10.2019.05.01.01"; } } } class P { static void Main() {} } }' > v.cs
mkdir pos && mcs -out:pos/BravoVo.exe v.cs
cat > run.csx <<'EOS'
using System.IO;
using System.Reflection;
using ICSharpCode.SharpZipLib.Zip;
var z = new ZipOutputStream(File.Create("EllaDex_Setup_V10.2019.05.01.01.zip")) { Password = "12345679" };
z.PutNextEntry(new ZipEntry("bin/BravoVo.exe") { AESKeySize = 0 }); var b = File.ReadAllBytes("pos/BravoVo.exe"); z.Write(b, 0, b.Length); z.Close();
var zip = new EllaDex.ZipService(EllaDex.Util.FileLogRecorder.Instance, EllaDex.Util.Notify.Instance);
zip.ProgressChanged += (o, e) => print(e.Title + " " + e.Progress.ToString("P0"));
zip.ExtractPackFile("EllaDex_Setup_V10.2019.05.01.01.zip", "unpacked", "12345679");
var pkg = EllaDex.VersionRetriever.GetClientPosVersionInAppDir("unpacked");
print("package version: " + pkg.ClientVersion);
var t = typeof(EllaDex.ZipService).Assembly.GetType("EllaDex.UpgradeService");
var s = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
var f = BindingFlags.NonPublic | BindingFlags.Instance;
t.GetProperty("ServerVersion", f).SetValue(s, new ElleRio.Upgrade.BaseInfo.ServerInfo { ServerVersion = pkg.ClientVersion, UpgradeType = ElleRio.Upgrade.Enums.UpgradeType.FORCE });
t.GetProperty("ClientVersion", f).SetValue(s, new ElleRio.Upgrade.BaseInfo.ClientInfo { ClientVersion = "V10.2019.04.30.01" });
t.GetProperty("LogRecorder", f).SetValue(s, EllaDex.Util.FileLogRecorder.Instance);
t.GetProperty("MessageNotify", f).SetValue(s, EllaDex.Util.Notify.Instance);
print("client V10.2019.04.30.01 needs the upgrade: " + t.GetProperty("NeedUpgrade", f).GetValue(s));
EOS
csharp -r:$BIN/EllaDex.dll -r:$BIN/ElleRio.Upgrade.dll -r:$BIN/ICSharpCode.SharpZipLib.dll -r:System.Runtime.Serialization run.csx
