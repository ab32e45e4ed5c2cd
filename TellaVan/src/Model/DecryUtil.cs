using System;

namespace TellaVan.Model
{
    /// <summary>
    /// Licence values (SysSoftWareAuth.Value with its EncryKey/EncryIndex) and the PB stream are
    /// kept enciphered by the licence scheme. This build holds no cipher for them: DecryString
    /// gives nothing back, so no check reading a licence value passes, and EncryPBString refuses.
    /// </summary>
    public static class DecryUtil
    {
        public static string DecryString(string value, string encryKey, int encryIndex)
        {
            return string.Empty;
        }

        public static string EncryPBString(string value, string encryKey)
        {
            throw new NotSupportedException("授权加密不可用");
        }
    }
}
