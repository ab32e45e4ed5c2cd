namespace Quanerel.Core
{
    using System;

    /// <summary>
    /// 加密处理。Decrypt, Encrypt and MD5 are those of ZalvoRa.Core.StreamUtil, which this name
    /// inherits (a plain string passes Decrypt unchanged, encrypted text and Encrypt are refused,
    /// MD5 is a real hash). The project's own cipher is not in this build.
    /// </summary>
    public class StreamUtil : ZalvoRa.Core.StreamUtil
    {
        /// <summary>
        /// 服务口令: the cipher of the serial number that a caller of the OSS services must send.
        /// Refused: no cipher in this build, so no service password is made.
        /// </summary>
        public static string GetServicePass(string serialNo)
        {
            throw new NotSupportedException("不能生成服务口令：本版本不含该加密算法 (no cipher in this build)");
        }
    }
}
