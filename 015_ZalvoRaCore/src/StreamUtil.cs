namespace ZalvoRa.Core
{
    using System;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// 加密处理。The project's own cipher (DES with a system key) is not in this build: text in
    /// the form that cipher writes is refused, never decoded, and nothing is encrypted. MD5 is a
    /// plain hash and is computed.
    /// </summary>
    public class StreamUtil
    {
        // Base64 of whole 8-byte DES blocks, or a {...} part of a connection string.
        private static readonly Regex Base64Text = new Regex("^[A-Za-z0-9+/]+={0,2}$");
        private static readonly Regex EncryptedPart = new Regex("{[\\S]*?}");

        /// <summary>
        /// DES解密: a plain string comes back unchanged; encrypted text is refused.
        /// </summary>
        public static string Decrypt(string source_str, string flag)
        {
            if (IsEncrypted(source_str))
            {
                throw new NotSupportedException("加密内容不能解密：本版本不含该加密算法 (encrypted text is not decoded in this build)");
            }
            return source_str;
        }

        /// <summary>DES加密: refused, no cipher in this build.</summary>
        public static string Encrypt(string source_str, string flag)
        {
            throw new NotSupportedException("不能加密：本版本不含该加密算法 (no cipher in this build)");
        }

        /// <summary>TEXT加密方法: refused, no cipher in this build.</summary>
        public static string f_encrypt_str(string source_str, string as_key)
        {
            throw new NotSupportedException("不能加密：本版本不含该加密算法 (no cipher in this build)");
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

        private static bool IsEncrypted(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            if (EncryptedPart.IsMatch(text))
                return true;
            if (text.Length % 4 != 0 || !Base64Text.IsMatch(text))
                return false;
            int bytes = text.Length / 4 * 3 - (text.Length - text.TrimEnd('=').Length);
            return bytes % 8 == 0;
        }
    }
}
