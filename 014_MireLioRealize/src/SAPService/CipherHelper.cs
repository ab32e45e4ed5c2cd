namespace MireLio.Realize.SAPService
{
    /// <summary>
    /// 服务参数校验: the SAP caller sends a hash of the item id made with the service key, and the
    /// service goes on only when it checks out. The cipher is not in this build, so no hash is
    /// checked as good: the check stays in force and refuses.
    /// </summary>
    internal static class CipherHelper
    {
        internal static bool ServiceDecrypt(string hashCode, string text, string key)
        {
            return false;
        }
    }
}
