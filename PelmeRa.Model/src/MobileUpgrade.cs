/*
 * Holds data for opening an online account. OnlineParams carries the customer, app and contact
 * fields of a request. OpenOnlineJsonModel wraps a data object holding customer id, name and an
 * authorization block. The property names follow the nesting of a data/CustAuthorizationInfo
 * response.
 */
namespace PelmeRa.Model
{
    public class OnlineParams
    {
        public string online_custId { get; set; }
        public string online_custname { get; set; }
        public string online_AppId { get; set; }
        public string online_AppKey { get; set; }
        public string online_CustAuthKey { get; set; }
        public string companyName { get; set; }
        public string contacterName { get; set; }
        public string contacterMobileNum { get; set; }
        public string email { get; set; }
        public string resellerId{ get; set; }
        public string VersionType { get; set; }
    }

    public class OpenOnlineJsonModel
    {
        /// <summary>
        /// The lowercase name data is kept as is; renaming it would change how the wrapper lines up
        /// with a payload keyed that way.
        /// </summary>
        public Data data { get; set; }
    }

    public class Data
    {
        public string CustID { get; set; }
        public string CustName { get; set; }
        public CustAuthorizationInfo CustAuthorizationInfo { get; set; }
    }

    public class CustAuthorizationInfo
    {
        public string AppID { get; set; }
        public string AppSecret { get; set; }
        public string AuthLoginAESKey { get; set; }
    }
}
