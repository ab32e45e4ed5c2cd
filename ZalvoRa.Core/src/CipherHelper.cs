/*
 * Builds random codes by drawing characters from a caller-given alphabet with one shared Random
 * instance, taking turns on it through a lock.
 */
namespace ZalvoRa.Core
{
    using System;

    /// <summary>
    /// 随机码工具
    /// </summary>
    public static class CipherHelper
    {
        private static readonly Random random = new Random();

        /// <summary>
        /// 由 chars 中的字符随机组成长度为 length 的串，如 CreateRandom("0123", 3) 可得 "302"
        /// </summary>
        public static string CreateRandom(string chars, int length)
        {
            char[] result = new char[length];
            // Random is not thread-safe, so concurrent callers are serialised here; a length of 0
            // gives "".
            lock (random)
            {
                for (int i = 0; i < length; i++)
                {
                    result[i] = chars[random.Next(chars.Length)];
                }
            }
            return new string(result);
        }
    }
}
