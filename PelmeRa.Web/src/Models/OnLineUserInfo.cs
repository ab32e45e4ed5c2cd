/*
 * Records one online user by connection id, user id and MAC address, all plain settable strings.
 */
using System.Web;

namespace PelmeRa.Web.Models
{
    /// <summary>
    /// 在线用户信息
    /// </summary>
    public class OnLineUserInfo
    {
        /// <summary>
        /// 用户连接Id
        /// </summary>
        public string ConnectionId { get; set; }

        public string UserId { get; set; }

        public string Macaddress { get; set; }
    }
}
