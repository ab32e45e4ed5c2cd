namespace PelmeRa.Web.Classes.Auth.Evtatix.Model
{
    /// <summary>
    /// 经销商帐号 (reqData of the auth platform's /auth/validateResellerAccount, sent by the
    /// register page and by the clear-sheet-data page).
    /// </summary>
    public class ResellerAccount
    {
        public string account { get; set; }

        public string password { get; set; }
    }
}
