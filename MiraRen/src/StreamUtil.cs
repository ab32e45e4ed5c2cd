namespace MiraRen
{
    /// <summary>
    /// 加密处理
    /// </summary>
    public class StreamUtil
    {
        #region DES加密
        /// <summary>
        /// DES加密
        /// </summary>
        /// <param name="source_str">加密字符串</param>
        /// <param name="flag">系统序列号</param>
        /// <returns></returns>
        public static string Encrypt(string source_str, string flag)
        {
            return ZalvoRa.Core.StreamUtil.Encrypt(source_str, flag);
        }

        /// <summary>
        /// DES解密
        /// </summary>
        /// <param name="source_str">解密字符串</param>
        /// <param name="flag">系统序列号</param>
        /// <returns></returns>
        public static string Decrypt(string source_str, string flag)
        {
            return ZalvoRa.Core.StreamUtil.Decrypt(source_str, flag);
        }
        #endregion

        #region TEXT加密方法
        /// <summary>
        /// TEXT加密方法
        /// </summary>
        /// <param name="source_str"></param>
        /// <returns></returns>
        public static string f_encrypt_str(string source_str, string as_key)
        {
            return MiraRen.DataProtection.f_encrypt_str(source_str, as_key);
        }

        #endregion
    }
}
