namespace Quanerel.Core
{
    using System;

    /// <summary>
    /// 加密处理。Decrypt, Encrypt, f_encrypt_str and MD5 are those of ZalvoRa.Core.StreamUtil, which
    /// this name inherits.
    /// </summary>
    public class StreamUtil : ZalvoRa.Core.StreamUtil
    {
        /// <summary>
        /// 服务口令: the serial number's pass that a caller of the OSS (registration) services must
        /// send. That is the licence's serial-number check, which stays in force: no pass is made.
        /// </summary>
        public static string GetServicePass(string serialNo)
        {
            throw new NotSupportedException("不能生成服务口令：注册服务的序列号校验不在本版本 (the serial-number check is not in this build)");
        }
    }
}
