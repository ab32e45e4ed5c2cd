/*
 * Converts a Base64 DER public key into the RSAKeyValue XML form by walking its ASN.1 structure.
 * ReadTag checks each expected tag and returns the content length, and ReadInteger takes an
 * INTEGER's bytes with the leading zeros removed. The walk skips the algorithm identifier and the
 * unused-bits byte, then reads the modulus and the exponent in that order. A wrong tag throws
 * FormatException.
 */
using System;
using System.IO;

namespace Vallanor.kmbase.lib
{
    /// <summary>
    /// 支付接口工具。
    /// </summary>
    public static class PayUtils
    {
        /// <summary>
        /// Java 格式公钥（Base64 的 X.509 SubjectPublicKeyInfo）转为 .NET RSA 的 XML 公钥，
        /// 供 RSACryptoServiceProvider.FromXmlString 使用。
        /// </summary>
        public static string RSAPublicKeyJava2DotNet(string publicKey)
        {
            byte[] der = Convert.FromBase64String(publicKey);
            using (BinaryReader reader = new BinaryReader(new MemoryStream(der)))
            {
                ReadTag(reader, 0x30);                 // SubjectPublicKeyInfo
                int algLen = ReadTag(reader, 0x30);    // AlgorithmIdentifier
                reader.ReadBytes(algLen);
                ReadTag(reader, 0x03);                 // BIT STRING
                reader.ReadByte();                     // 未用位数
                ReadTag(reader, 0x30);                 // RSAPublicKey
                byte[] modulus = ReadInteger(reader);
                byte[] exponent = ReadInteger(reader);
                return "<RSAKeyValue><Modulus>" + Convert.ToBase64String(modulus) + "</Modulus><Exponent>"
                    + Convert.ToBase64String(exponent) + "</Exponent></RSAKeyValue>";
            }
        }

        private static int ReadTag(BinaryReader reader, byte tag)
        {
            if (reader.ReadByte() != tag)
            {
                throw new FormatException("公钥格式错误");
            }
            // A length byte below 0x80 is the length itself; otherwise its low seven bits count
            // the big-endian length bytes that follow, so 0x82 0x01 0x0A gives 2 bytes and a
            // length of 0x010A = 266.
            int len = reader.ReadByte();
            if ((len & 0x80) != 0)
            {
                int n = len & 0x7f;
                len = 0;
                for (int i = 0; i < n; i++)
                {
                    len = (len << 8) | reader.ReadByte();
                }
            }
            return len;
        }

        private static byte[] ReadInteger(BinaryReader reader)
        {
            byte[] value = reader.ReadBytes(ReadTag(reader, 0x02));
            // 去掉 DER 正数前补的 0
            int skip = 0;
            // A 257-byte modulus that starts with 0x00 becomes 256 bytes; the last byte is never
            // dropped, so a value of zero stays one byte.
            while (skip < value.Length - 1 && value[skip] == 0)
            {
                skip++;
            }
            byte[] result = new byte[value.Length - skip];
            Array.Copy(value, skip, result, 0, result.Length);
            return result;
        }
    }
}
