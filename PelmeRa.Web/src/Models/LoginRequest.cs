/*
 * Carries login input: user name, password, MAC address, a POS-login flag, a code and a connection
 * id.
 */
namespace PelmeRa.Web.Models
{
    public class LoginRequest
    {
        public string userName { get; set; }

        public string password { get; set; }

        public string macaddress { get; set; }

        //登录pos点收银机时值才为true，其他为false
        public bool isPosLogin { get; set; }
        public string txtCode { get; set; }


        public string connectionId { get; set; }

    }
}
