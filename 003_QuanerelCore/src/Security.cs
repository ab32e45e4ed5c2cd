namespace Quanerel.Core
{
    /// <summary>
    /// DES of the project's hidden strings (connection-string parts, passwords). The project's own
    /// cipher is not in this build: these hand on to ZalvoRa.Core.StreamUtil, so a plain string
    /// passes DecryptDES unchanged and encrypted text, like EncryptDES, is refused.
    /// </summary>
    public static class Security
    {
        public static string EncryptDES(string encryptString, string encryptKey)
        {
            return ZalvoRa.Core.StreamUtil.Encrypt(encryptString, encryptKey);
        }

        public static string DecryptDES(string decryptString, string decryptKey)
        {
            return ZalvoRa.Core.StreamUtil.Decrypt(decryptString, decryptKey);
        }
    }
}
