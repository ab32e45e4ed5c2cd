namespace MireLio.Realize.SAPService
{
    /// <summary>
    /// 服务参数校验: the SAP caller sends the item id encrypted with the service key (WcfHashKey),
    /// and the service goes on only when it decrypts to that id; a text that does not decrypt under
    /// the key is refused.
    /// </summary>
    internal static class CipherHelper
    {
        internal static bool ServiceDecrypt(string hashCode, string text, string key)
        {
            try
            {
                return Quanerel.Core.StreamUtil.Decrypt(hashCode, key) == text;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
