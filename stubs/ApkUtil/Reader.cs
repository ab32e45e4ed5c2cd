// Stand-in for the ApkUtil library: reads versionCode and versionName from the binary
// AndroidManifest.xml inside an .apk (a zip). Only the members its callers use.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace ApkUtil
{
    public class ApkInfo
    {
        public string VersionCode { get; set; }

        public string VersionName { get; set; }
    }

    public class Reader
    {
        private const int AttrVersionCode = 0x0101021b;
        private const int AttrVersionName = 0x0101021c;

        public ApkInfo GetApkInfo(string apkPath)
        {
            byte[] xml;
            using (ZipArchive zip = ZipFile.OpenRead(apkPath))
            {
                ZipArchiveEntry entry = zip.GetEntry("AndroidManifest.xml");
                if (entry == null)
                    throw new InvalidDataException("AndroidManifest.xml not found in " + apkPath);
                using (Stream s = entry.Open())
                using (MemoryStream ms = new MemoryStream())
                {
                    s.CopyTo(ms);
                    xml = ms.ToArray();
                }
            }
            return ReadManifest(xml);
        }

        /// <summary>Walks the chunks of the binary XML up to the attributes of the manifest element.</summary>
        private static ApkInfo ReadManifest(byte[] b)
        {
            if (b.Length < 8 || U16(b, 0) != 0x0003)
                throw new InvalidDataException("AndroidManifest.xml is not binary XML");
            string[] strings = new string[0];
            int[] resIds = new int[0];
            int pos = U16(b, 2);
            while (pos + 8 <= b.Length)
            {
                int type = U16(b, pos), headerSize = U16(b, pos + 2), size = I32(b, pos + 4);
                if (size <= 0) break;
                if (type == 0x0001)
                    strings = ReadStringPool(b, pos);
                else if (type == 0x0180)
                {
                    resIds = new int[(size - headerSize) / 4];
                    for (int i = 0; i < resIds.Length; i++) resIds[i] = I32(b, pos + headerSize + i * 4);
                }
                else if (type == 0x0102 && Str(strings, I32(b, pos + 20)) == "manifest")
                {
                    ApkInfo info = new ApkInfo();
                    int attrStart = pos + headerSize + U16(b, pos + 24), attrSize = U16(b, pos + 26), count = U16(b, pos + 28);
                    for (int i = 0; i < count; i++)
                    {
                        int a = attrStart + i * attrSize;
                        int nameIdx = I32(b, a + 4), raw = I32(b, a + 8), dataType = b[a + 15], data = I32(b, a + 16);
                        string name = Str(strings, nameIdx);
                        int resId = nameIdx >= 0 && nameIdx < resIds.Length ? resIds[nameIdx] : 0;
                        string value = dataType == 0x03 ? Str(strings, raw) : (raw >= 0 ? Str(strings, raw) : data.ToString());
                        if (name == "versionCode" || resId == AttrVersionCode) info.VersionCode = value;
                        else if (name == "versionName" || resId == AttrVersionName) info.VersionName = value;
                    }
                    return info;
                }
                pos += size;
            }
            throw new InvalidDataException("no manifest element in AndroidManifest.xml");
        }

        private static string[] ReadStringPool(byte[] b, int chunk)
        {
            int count = I32(b, chunk + 8), flags = I32(b, chunk + 16), start = chunk + I32(b, chunk + 20);
            bool utf8 = (flags & 0x100) != 0;
            string[] result = new string[count];
            for (int i = 0; i < count; i++)
            {
                int p = start + I32(b, chunk + U16(b, chunk + 2) + i * 4);
                if (utf8)
                {
                    p += (b[p] & 0x80) != 0 ? 2 : 1;
                    int len = b[p];
                    if ((len & 0x80) != 0) { len = ((len & 0x7f) << 8) | b[p + 1]; p += 2; } else p += 1;
                    result[i] = Encoding.UTF8.GetString(b, p, len);
                }
                else
                {
                    int len = U16(b, p);
                    if ((len & 0x8000) != 0) { len = ((len & 0x7fff) << 16) | U16(b, p + 2); p += 4; } else p += 2;
                    result[i] = Encoding.Unicode.GetString(b, p, len * 2);
                }
            }
            return result;
        }

        private static string Str(string[] strings, int i)
        {
            return i >= 0 && i < strings.Length ? strings[i] : null;
        }

        private static int U16(byte[] b, int p)
        {
            return b[p] | (b[p + 1] << 8);
        }

        private static int I32(byte[] b, int p)
        {
            return b[p] | (b[p + 1] << 8) | (b[p + 2] << 16) | (b[p + 3] << 24);
        }
    }
}
