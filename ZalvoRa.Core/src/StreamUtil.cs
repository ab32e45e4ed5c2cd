namespace ZalvoRa.Core
{
    using System;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// 加密处理: the DES of the project's data (balances, passwords, tickets, POS requests, the
    /// {...} parts of connection strings) under the key that the caller names, in the form of the
    /// project's own DES (PelmeRa.Web OnlineController.Encrypt): the key made 8 characters (a
    /// character other than a letter or digit as '$', padded with '@'), its ASCII bytes both key and
    /// IV, the text's Unicode bytes in, Base64 out. MD5 is a plain hash.
    /// </summary>
    public class StreamUtil
    {
        /// <summary>
        /// DES解密: the text that Encrypt made under the same key. An empty value stays empty; any
        /// other text (plain text, another key's cipher) throws FormatException or
        /// CryptographicException, so the callers that catch refuse it (a plain ticket gets 401).
        /// </summary>
        public static string Decrypt(string source_str, string flag)
        {
            if (string.IsNullOrEmpty(source_str))
                return source_str;
            byte[] data = Convert.FromBase64String(source_str);
            return Encoding.Unicode.GetString(Des(flag, false).TransformFinalBlock(data, 0, data.Length));
        }

        /// <summary>DES加密</summary>
        public static string Encrypt(string source_str, string flag)
        {
            byte[] data = Encoding.Unicode.GetBytes(source_str);
            return Convert.ToBase64String(Des(flag, true).TransformFinalBlock(data, 0, data.Length));
        }

        private static ICryptoTransform Des(string flag, bool encrypt)
        {
            byte[] key = Encoding.ASCII.GetBytes(Regex.Replace(flag, "[^0-9a-zA-Z]", "$").PadRight(8, '@').Substring(0, 8));
            DES des = new DESCryptoServiceProvider();
            return encrypt ? des.CreateEncryptor(key, key) : des.CreateDecryptor(key, key);
        }

        /// <summary>
        /// TEXT加密方法 (as DataProtection.f_encrypt_str of the POS and GalvaVio.Web): each character
        /// gives the last digit of 256 + the key's character at its place (the key repeated) - it.
        /// </summary>
        public static string f_encrypt_str(string source_str, string as_key)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < source_str.Length; i++)
            {
                string digits = Convert.ToString(256 + as_key[i % as_key.Length] - source_str[i]);
                result.Append(digits[digits.Length - 1]);
            }
            return result.ToString();
        }

        /// <summary>MD5 of the UTF-8 bytes, 32 upper-case hex digits.</summary>
        public static string MD5(string source_str)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(source_str ?? ""));
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }
    }
}
