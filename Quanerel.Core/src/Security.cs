namespace Quanerel.Core
{
    /// <summary>
    /// DES of the project's data (connection-string parts, passwords): these hand on to
    /// ZalvoRa.Core.StreamUtil.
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
