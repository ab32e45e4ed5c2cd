using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace CybeLix
{
    public static class DataUtil
    {
        /// <summary>
        /// DataTable压缩
        /// </summary>
        public static string DataTableCompress(this DataSet dataSet)
        {
            string result = string.Empty;
            // A null set or one with no tables yields an empty string, which Decompress also maps
            // back to an empty string.
            if (dataSet != null && dataSet.Tables != null && dataSet.Tables.Count > 0)
            {
                // Only the first table is serialized; any other tables in the set are dropped.
                string serializeResult = JsonConvert.SerializeObject(dataSet.Tables[0]);
                GetCompressResult(out result, serializeResult);
                GC.Collect();
            }
            return result;

        }

        private static void GetCompressResult(out string result, string serializeResult)
        {
            byte[] data = System.Text.Encoding.UTF8.GetBytes(serializeResult);
            using (MemoryStream msOut = new MemoryStream())
            {
                // leaveOpen is true so msOut can still be read after the gzip stream is closed.
                using (GZipStream gzs = new GZipStream(msOut, CompressionMode.Compress, true))
                {
                    gzs.Write(data, 0, data.Length);
                    // Closing writes the remaining compressed data and the gzip trailer; reading
                    // msOut before this would give truncated output.
                    gzs.Close();
                    byte[] tmp = msOut.ToArray();
                    msOut.Close();
                    result = Convert.ToBase64String(tmp);
                }
            }
        }

        /// <summary>
        /// 将实体进行压缩。
        /// </summary>
        public static string Compress<T>(T data)
        {
            string result = string.Empty;
            if (data != null)
            {
                string serializeResult = JsonConvert.SerializeObject(data);
                GetCompressResult(out result, serializeResult);
                GC.Collect();
            }
            return result;
        }

        /// <summary>
        /// 解压已经压缩过的字符串
        /// </summary>
        /// <param name="compress"></param>
        /// <returns></returns>
        public static string Decompress(this string compress)
        {
            string result = string.Empty;
            if(!string.IsNullOrWhiteSpace(compress))
            {
                // Throws FormatException when the input is not valid Base64.
                byte[] bytes = Convert.FromBase64String(compress);

                using (MemoryStream msOut = new MemoryStream(bytes))
                {
                    using (GZipStream gzs = new GZipStream(msOut, CompressionMode.Decompress))
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            byte[] buffer = new byte[1024 * 1024];
                            // Reads in 1 MB chunks until Read returns 0, so output of any length
                            // is gathered in ms.
                            while (true)
                            {
                                int length = gzs.Read(buffer, 0, buffer.Length);
                                if (length <= 0) break;
                                ms.Write(buffer, 0, length);
                            }
                            result = System.Text.Encoding.UTF8.GetString(ms.ToArray());
                            //回收内存
                            buffer = null;
                            ms.Close();
                            gzs.Close();
                            msOut.Close();
                        }
                    }
                }
                GC.Collect();
            }
            return result;
        }
    }
}
