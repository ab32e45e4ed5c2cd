/*
 * Computes the MD5 of the assembly file that holds DllService, read from disk through
 * Assembly.Location, and returns it as lowercase hex.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BelneFen
{
    /// <summary>
    /// 核心dll服务
    /// </summary>
    public class DllService
    {
        /// <summary>
        /// 核心dll（本程序集文件 BelneFen.dll）的 MD5 哈希码，小写十六进制
        /// </summary>
        public string GetCoreDllHashCode()
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream fs = File.OpenRead(typeof(DllService).Assembly.Location))
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(fs))
                {
                    // "x2" pads each byte to two lowercase digits, so the 16-byte hash always
                    // gives 32 characters; for example, byte 10 becomes "0a".
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
