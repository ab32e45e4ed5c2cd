namespace PelmeRa.Web.Classes.Auth.Evtatix.Model
{
    /// <summary>
    /// 短信验证码请求 (reqData of the auth platform's send/validate code calls in
    /// AuthController): the mobile number, and the code the user typed when validating.
    /// </summary>
    public class ValidCode
    {
        public string mobile { get; set; }

        public string smsCode { get; set; }
    }
}
