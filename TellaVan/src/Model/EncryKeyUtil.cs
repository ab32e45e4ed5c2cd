using System;

namespace TellaVan.Model
{
    /// <summary>
    /// The key a new SN's licence values are enciphered with. This build makes no licence key:
    /// asking for one fails, so no local SN can be written.
    /// </summary>
    public static class EncryKeyUtil
    {
        public static string GenRandomEncryKey()
        {
            throw new NotSupportedException("授权密钥不可用");
        }
    }
}
