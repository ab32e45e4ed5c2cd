/*
 * Checks whether the licence platform's address gives any HTTP answer within three seconds.
 */
using System.Net;
using PelmeRa.Web.Auth.Evtatix;

namespace PelmeRa.Web.Classes.Auth.GlobalAuthAsset
{
    /// <summary>
    /// 授权平台（IDC）代理
    /// </summary>
    public class ArchiveAgent
    {
        /// <summary>
        /// 能否访问授权平台：appSettings AuthAddr 的地址在3秒内有HTTP应答（任何状态）即为能
        /// </summary>
        public bool CanAccessIdc()
        {
            // When no address is configured, the platform counts as unreachable.
            if (string.IsNullOrEmpty(EvtatixAuthPlat.ulr))
            {
                return false;
            }
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(EvtatixAuthPlat.ulr);
                // Timeout is in milliseconds, so 3000 is three seconds.
                request.Timeout = 3000;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException ex)
            {
                // An error status such as 404 still carries a response, so the platform counts as
                // reachable. Timeouts and failed connections carry no response and return false.
                return ex.Response != null;
            }
        }
    }
}
