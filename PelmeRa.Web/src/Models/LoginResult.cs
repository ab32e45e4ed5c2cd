/*
 * Login reply carrying a message, token, session user, version number and an OpenYs flag.
 */
namespace PelmeRa.Web.Models
{
    public class LoginResult
    {
        public string msg { get; set; }

        public string token { get; set; }

        public SessUser SessUser { get; set; }

        public string VersionNumber { get; set; }
        public bool OpenYs { get; set; }

    }
}
