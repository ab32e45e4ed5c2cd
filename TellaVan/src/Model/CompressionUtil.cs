/*
 * Converts any object to UTF-8 JSON, GZip-compresses it into a byte array, and reverses both steps
 * to rebuild a typed object.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json;

namespace TellaVan.Model
{
    /// <summary>
    /// 对象压缩：JSON 文本经 GZip 压缩为字节，DeZip 还原。
    /// </summary>
    public static class CompressionUtil
    {
        public static byte[] CompressObj(object obj)
        {
            byte[] raw = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj));
            using (MemoryStream ms = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress))
                {
                    zip.Write(raw, 0, raw.Length);
                }
                // ToArray runs only after the GZipStream is disposed, because disposing writes the
                // final block and the GZip footer; reading the stream earlier would give truncated
                // data.
                return ms.ToArray();
            }
        }

        public static T DeZip<T>(byte[] data)
        {
            using (GZipStream zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (StreamReader sr = new StreamReader(zip, Encoding.UTF8))
            {
                // JSON fields that T lacks are ignored, and members of T missing from the JSON
                // keep their defaults.
                return JsonConvert.DeserializeObject<T>(sr.ReadToEnd());
            }
        }
    }
}
