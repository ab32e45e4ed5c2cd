/*
 * Serves the login page's Web API endpoints: credential login with an optional captcha, device MAC
 * checks and licence validation, plus page-load data with a scan-to-log-in QR code, licence
 * details, database upgrade, online-user removal, temp-file cleanup and password change. Login is
 * the main path. Post may first replace the submitted credentials when
 * AuthUtil.AppIsRuningOnQuaneRel is true, then hands off to Login. Login checks the operator
 * record, then device and licence state, then password age, and only at Status 1 issues an
 * encrypted token and updates the session. ResetSn creates a default licence record when none
 * exists and is reached from both Login and ShowRegInfo. OffLine and RemoveAllRedis both rewrite
 * the same cached OnLineUserInfo list.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.Http;
using ThoughtWorks.QRCode.Codec;
using System.Threading;
using System.Security.Cryptography;
using Quanerel.Core;
using PelmeRa.Web.App_Start;
using PelmeRa.Web.Auth;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers
{
    /// <summary>
    /// Keeps no fields, so every action works only from its arguments, the session extension and
    /// the shared Bll proxies and AuthUtil statics.
    /// </summary>
    public class LoginController : ApiController
    {
        /// <summary>
        /// 登录
        /// </summary>
        public ObjResult Post(LoginRequest logObj)
        {
            //兼容新老登录页数据
            if (AuthUtil.AppIsRuningOnQuaneRel)
            {
                // When AppIsRuningOnQuaneRel is true, whatever the client sent is overwritten with
                // fixed values. Login's lookup and password comparison then run against those
                // values instead of the user's input.
                logObj.userName = logObj.userName = "9001";
                logObj.password = "9001";
            }
            // Post has no HTTP attribute, so Web API's naming convention routes POST requests to
            // it, while Login itself is marked HttpGet and can also be called directly.
            return Login(logObj);
        }
        
        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="logObj"></param>
        /// <returns></returns>
        [HttpGet]
        public ObjResult Login(LoginRequest logObj)
        {
            // Debug log only; the matching end marker is written only on the successful token path
            // further down.
            LogConfig.LogHelper.SetDebugLogAsync("开始登陆");
            string userName = logObj.userName;
            string password = logObj.password;
            string macaddress = logObj.macaddress;
            bool isPosLogin = logObj.isPosLogin;
            ObjResult result = new ObjResult();
            // The captcha is checked only when System_Oper_WeakPwdCheck is "1" and the request is
            // not a POS login. POS logins skip it whatever the setting.
            if (Bll.DataBiz<Bll.MiscBiz>.Proxy.GetSystemValue("System_Oper_WeakPwdCheck", "0") == "1" && !isPosLogin)
            {
                // The expected code is read from the process-wide
                // App_Start._SysSetting.VerifyCodeStr. An empty value fails the login even when
                // the user typed a code.
                var _value = App_Start._SysSetting.VerifyCodeStr; //验证码对象序列化值
                if (string.IsNullOrEmpty(_value))
                {
                    result.Msg = "验证码错误,请重新输入。";
                    return result;
                }
                else
                {
                    _value.ToString();
                    // The input is trimmed and lower-cased, then compared exactly with the stored
                    // value. A null or blank txtCode fails before any comparison.
                    if (string.IsNullOrEmpty(logObj.txtCode) || logObj.txtCode.Trim().ToLower() != _value.ToString())
                    {
                        result.Msg = "请输入正确的验证码。";
                        return result;
                    }
                }
            }
            //用户账号可以是ID可以是手机号
            string id = userName;
            string msg = "";
            PelmeRa.Web.Models.LoginResult logRes = new PelmeRa.Web.Models.LoginResult();
            // This version string goes back to the client only on paths that attach logRes to
            // result.Data.
            logRes.VersionNumber = "V21.39.9.20230228";
            // The account key may be an operator ID or a mobile number. After a successful lookup
            // the code continues with user.Id, so mobile logins work the same way from here on.
            var user = Bll.EntityBiz<Bll.SysManagement.OperatorBiz, Model.Operator>.Proxy.SearchByIdOrMobile(id);
            if (user != null)
            {
                // Only the exact empty string counts as a missing password here; any other value
                // goes on to be encrypted.
                if (password == "")
                {
                    msg = "请输入密码";
                }
                else
                {
                    // The plain password is encrypted with the same key used for stored passwords,
                    // so the check compares ciphertexts. From here on the local password holds the
                    // encrypted form, and that form is what later goes into the token.
                    password = StreamUtil.Encrypt(password, "CHANGEME");
                    // Checks run in a fixed order: password, then lock status ("0"), then
                    // OperatorFlag. Only the first failure is reported, so a locked user with a
                    // wrong password is told the password is wrong.
                    if (BaseUtil.VarToStr(user.Password).Trim() != password)
                    {
                        Share.Log("登录页", $"{userName}登录密码有误");
                        msg = "登录密码不正确!";
                    }
                    else if (user.Status == "0")
                    {
                        msg = "该用户已被锁定，请与管理员联系!";
                    }
                    else if (!user.OperatorFlag)
                    {
                        msg = "此用户无操作员权限，请重新输入。";
                    }
                    else
                    {
                        // OpenYs is set only when every check passed; it is true only when
                        // Retail_OpenYs is "1".
                        logRes.OpenYs = Bll.DataBiz<Bll.MiscBiz>.Proxy.GetSystemValue("Retail_OpenYs", "") == "1";
                        Share.Log("登录页", $"{userName}登录系统");
                    }
                }
            }
            else if (userName == "")
            {
                // An empty user name is reported only after the lookup found nothing. Any other
                // unknown value gets the "account does not exist" message.
                msg = "请输入用户名";
            }
            else
            {
                msg = "该账号不存在!";
            }

            // Any non-empty msg ends the login with Status 0. Beyond this point user is non-null
            // and msg is empty.
            if (!string.IsNullOrEmpty(msg))
            {
                result.Status = 0;
                result.Msg = msg;
                return result;
            }
            // From here userName holds the operator ID, so the MAC, role, session and token steps
            // use the ID even when the login came in by mobile number.
            userName = user.Id;
            //本地MAC地址免Token验证
            bool existsMac = new List<string> { "00-00-5E-00-53-01", "00-00-5E-00-53-02", "00-00-5E-00-53-03", "00-00-5E-00-53-04", "00-00-5E-00-53-04" }.Contains(macaddress);
            // existsMac is true only when the client-sent MAC matches the fixed list just above.
            // Such clients skip this block, including the MAC registration check, and later skip
            // AuthValidation in the licence step.
            if (!existsMac)
            {
                if (AuthUtil.AppIsRuningOnQuaneRel)
                {
                    // The token is built from two fixed values rather than the user's credentials,
                    // then the session ID, then a timestamp two days ahead written with DateTime's
                    // default culture-dependent format. All four parts are joined with '&' and
                    // encrypted together.
                    var session = this.SessionExt();
                    var token = $"{"9001"}&{"9001"}&{session.SessionId}&{DateTime.Now.AddDays(2)}";
                    logRes.token = StreamUtil.Encrypt(token, "CHANGEME");
                    logRes.SessUser = Share.UpdateSession(userName, session);
                    logRes.OpenYs = Bll.DataBiz<Bll.MiscBiz>.Proxy.GetSystemValue("Retail_OpenYs", "") == "1";
                    // Setting Status 1 here lets the final success block run. Because logRes.token
                    // is already set, that block will not build a second token.
                    result.Status = 1;
                }
                else
                {
                    // result is replaced by the licence validation result. If the MAC checks below
                    // do not return early, that Status is what the licence step works with.
                    result = AuthUtil.AuthValidation();
                    //非管理账户有效性卡控
                    int existsMacAddr = Bll.EntityBiz<Bll.SysMacAddrBiz, Model.SysMacAddr>.Proxy.ValidateRequireMacAddrByUser(userName, macaddress);
                    // The MAC registration check applies to non-POS logins, and to every login
                    // when System_MultiVersion_Ident starts with "YUN" (case-insensitive). A
                    // return value of 1 gives code 1003 with no message; 2 gives code 1004 with an
                    // "under review" message.
                    if (!isPosLogin || App_Start._SysSetting.System_MultiVersion_Ident.StartsWith("YUN", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // ApplyAuthLogin files a new SysMacAddr request only when this same check
                        // returns 1, so code 1003 marks the case where a device application can
                        // still be submitted.
                        if (existsMacAddr == 1)
                        {
                            result.Status = 0;
                            result.Code = "1003";
                            return result;
                        }
                        else if (existsMacAddr == 2)
                        {
                            result.Status = 0;
                            result.Code = "1004";
                            result.Msg = "您申请的安全机器MAC地址正在审核阶段，请联系管理员。";
                            return result;
                        }
                        else if (string.IsNullOrEmpty(macaddress) && "1,2".Contains(existsMacAddr.ToString()))
                        {
                            result.Status = 0;
                            result.Code = "1002";
                            return result;
                        }
                    }
                }
            }
            // If no licence record exists yet, a default one is created before validation. ResetSn
            // repeats the existence check itself, so calling it is harmless when a record appears
            // in between.
            if (!AuthUtil.AuthInfoExists())
            {
                ResetSn();
            }
            //检测授权有效性

            //检测是否有管理员角色
            var roleOper = Bll.EntityBiz<Bll.RoleOperRelationBiz, Model.RoleOperRelation>.Proxy.ListRoleByOper(userName)
                .Exists(u => u.RoleId == "admin");

            // The licence step runs only off QuaneRel. On QuaneRel the validation flag is simply
            // set to true.
            if (!AuthUtil.AppIsRuningOnQuaneRel)
            {
                string message = "";
                // A false return from ShowRegInfo gives code 1006 with AuthUtil's message, and
                // logRes is still attached so the client receives the version string.
                if (!AuthUtil.ShowRegInfo(ref message))
                {
                    result.Data = logRes;
                    result.Status = 0;
                    result.Code = "1006";//授权错误 且不是管理员
                    result.Msg = message;
                    return result;
                }
                // Allow-listed MACs are treated as validated: Status is forced to 1 and the static
                // flag is set directly, without calling AuthValidation.
                if (existsMac)
                {
                    result.Status = 1;
                    AuthUtil.validationSucceed = true;
                }
                else
                {
                    // Any earlier result, including the one from the MAC branch, is discarded and
                    // rebuilt from AuthValidation. Its Status alone decides whether the login
                    // continues.
                    result = AuthUtil.AuthValidation();   //定制化改为这里只验证授权状态
                }
                if (result.Status == 0)
                {
                    result.Data = logRes;
                    return result;
                }
            }
            else
            {
                // On QuaneRel the licence step always counts as passed.
                AuthUtil.validationSucceed = true;
            }
            // validationSucceed is a static member of AuthUtil, so the value read here is shared
            // by every request in the process.
            if (!AuthUtil.validationSucceed)
            {
                result.Data = logRes;
                result.Status = 0;
                return result;
            }

            #region 密码过期处理

            // isFirstLoginFlag stays false when the ID no longer exists, so the first-login block
            // further down cannot fire for that case.
            bool isFirstLoginFlag = false;
            if (Bll.EntityBiz<Bll.SysManagement.OperatorBiz, Model.Operator>.Proxy.IsExistId(userName))
            {
                Model.Operator oper = Bll.EntityBiz<Bll.SysManagement.OperatorBiz, Model.Operator>.Proxy.Load(userName);
                //操作员首次登陆
                isFirstLoginFlag = oper.IsFirstLoginFlag;

                //根据数据库的账户策略表中，上次修改密码时间+口令过期天数，进行口令过期处理
                if (!roleOper && !isFirstLoginFlag)
                {
                    // Password expiry applies only to operators without the "admin" role who are
                    // not on their first login. A PwdExpirationDays value of zero or less turns
                    // expiry off.
                    int intPwdExpirationDays = App_Start._SysSetting.PwdExpirationDays;
                    if (intPwdExpirationDays > 0)
                    {
                        DateTime dtLastEditPwd = oper.LastModifyPwdDate;
                        // serverdate is today at midnight, made by formatting Now as a short date
                        // and parsing it back. With 90 days, a password changed 90 days ago at
                        // 10:00 gives today 10:00, which is later than midnight, so it is not yet
                        // expired. One changed 91 days ago is expired.
                        DateTime serverdate = Convert.ToDateTime(System.DateTime.Now.ToShortDateString());
                        if (dtLastEditPwd.AddDays(intPwdExpirationDays) <= serverdate)
                        {
                            result.Status = 0;
                            result.Msg = "用户密码已经过期，请联系系统管理员处理";
                            return result;
                        }
                    }
                }
            }

            //只要是首次登陆，必须有修改密码功能  然后目前没有授权服务器，浏览器中登录时就可能因为没有拿到授权数据导致有授权校验问题
            if (isFirstLoginFlag && !AuthUtil.AppIsRuningOnQuaneRel)
            {
                // First-login operators must change their password before entering, signalled by
                // code 1007, except on QuaneRel. ExecSave clears the flag once the change
                // succeeds.
                result.Status = 0;
                result.Msg = "密码已过期，请修改密码。";
                result.Code = "1007";
                result.Data = logRes;
                return result;
            }
            #endregion
            logRes.msg = msg;
            result.Data = logRes;

            if (!string.IsNullOrEmpty(msg))
            {
                result.Msg = msg;
            }

            // Only a Status 1 result reaches token issue. A failed AuthValidation result that was
            // not returned earlier passes straight through with logRes attached.
            if (result.Status == 1)
            {
                try
                {
                    // Records this MAC's login date before the token is built. Any exception in
                    // this block turns the whole login into a failure.
                    Bll.DataBiz<Bll.CommonBiz>.Proxy.UpdateMacAddrLoginDate(macaddress);
                    LogConfig.LogHelper.SetDebugLogAsync("登陆结束");
                    Share.LogAction("登录页", $"{userName}登录系统");
                    // The token is built only when the QuaneRel branch has not already created
                    // one.
                    if (string.IsNullOrEmpty(logRes.token))
                    {
                        var session = this.SessionExt();
                        // The token joins four parts with '&': operator ID, the encrypted password
                        // (not the plain text), session ID, and an expiry two days ahead in
                        // yyyy-MM-dd HH:mm:ss form. The whole string is then encrypted.
                        var token = $"{userName}&{password}&{session.SessionId}&{DateTime.Now.AddDays(2).ToString("yyyy-MM-dd HH:mm:ss")}";
                        logRes.token = StreamUtil.Encrypt(token, "CHANGEME");
                        logRes.SessUser = Share.UpdateSession(userName, session);
                    }
                }
                catch (Exception ex)
                {
                    // result.Data already holds logRes at this point, so the client still receives
                    // it alongside the failure message.
                    result.Status = 0;
                    result.Msg = "登录失败,请联系管理员";
                    LogConfig.LogHelper.SetErrorLogAsync(ex);
                    return result;
                }

            }
            return result;
        }

        /// <summary>
        /// Supplies the login page with a UI variant, a project name, a customer-name notice, an
        /// optional QR image with its GUID, and System_MultiVersion_Ident. It reads
        /// Sess.User.OrganNo to choose the settings.
        /// </summary>
        [HttpGet]
        public object GetLoadData()
        {
            string base64 = "";
            string uuid = "";
            string QrMsg = "";
            string version = "";
            string projectname = "";
            var sysSetV = Bll.EntityBiz<Bll.SysSettingBiz,Model.SysSetting>.Proxy.LoadByKey("System_MultiVersion_Type", Sess.User.OrganNo);
            if(sysSetV != null && !string.IsNullOrWhiteSpace(sysSetV.Value))
            {
                // Maps the System_MultiVersion_Type letter, case-insensitively, to a variant name.
                // Letters without a case, and a missing or blank setting, leave version empty.
                switch (sysSetV.Value.ToUpper())
                {
                    case "A":
                        version = "makeup";
                        break;
                    case "B":
                        version = "snack";
                        break;
                    case "C":
                        version = "baby";
                        break;
                    case "D":
                        version = "store";
                        break;
                    case "E":
                        version = "fruit";
                        break;
                    case "F":
                        version = "nz";
                        break;
                    case "H":
                        version = "js";
                        break;
                    case "I":
                        version = "sc";
                        break;
                    case "G":
                        version = "jdcloud";
                        break;
                    default:
                        version = "";
                        break;
                }
            }
            var sysSetN = Bll.EntityBiz<Bll.SysSettingBiz, Model.SysSetting>.Proxy.LoadByKey("System_Project_Name", Sess.User.OrganNo);
            
            if (sysSetN != null && !string.IsNullOrWhiteSpace(sysSetN.Value))
            {
                // A non-blank System_Project_Name overrides any variant chosen above with "Custom"
                // and passes the name through as projectname.
                version = "Custom";
                projectname = sysSetN.Value;
            }

            // warnMess carries the licensed customer name. When that name is empty, it becomes a
            // prompt to add the business licence in the back office.
            string warnMess = AuthUtil.GetAuthListAnalysis().GetCustName();
            if (string.IsNullOrEmpty(warnMess)) {
                warnMess = "请在后台“授权证书”补充营业执照";
            }
            #region 获取二维码角色
            string url = "https://erpapi.cloud.example/api/ERPApi/ScanEntry/PageGrantAuth?parameter=";
            string guid = Guid.NewGuid().ToString();
            string authType = "00";
            string sCustNo = Bll.DataBiz<Bll.MiscBiz>.Proxy.GetSystemValue("Boss_CustNo","");
            // Without Boss_CustNo no QR code is produced: base64 and uuid stay empty and QrMsg
            // asks for the assistant to be configured.
            if (string.IsNullOrEmpty(sCustNo))
            {
                base64 = "";
                QrMsg = "请配置最新云商助手。";
            }
            else
            {

                string CustNo = "00000";
                // Builds five comma-joined fields: "0", the fresh GUID, the customer number,
                // authType "00" and the fixed "00000". They are appended to the URL without URL
                // encoding.
                string parameter = "0" + "," + guid + "," + sCustNo + "," + authType + "," + CustNo;

                url = url + parameter;
                //URL二维码地址
                QRCodeEncoder qrcodeEncoder = new QRCodeEncoder();
                qrcodeEncoder.QRCodeVersion = 0; //设置二维码的版本号
                System.Drawing.Bitmap image = qrcodeEncoder.Encode(url, Encoding.UTF8);
                MemoryStream ms = new MemoryStream();
                image.Save(ms, ImageFormat.Jpeg);
                // The stream is rewound and copied in full into an array sized to its length, then
                // Base64-encoded into a data URI.
                byte[] bytes = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(bytes, 0, (int)ms.Length);
                ms.Close();
                string base64str = Convert.ToBase64String(bytes);
                ms.Dispose();
                base64str = "data:image/png;base64," + base64str;
                // The same GUID is embedded in the QR URL and returned as uuid. GetConfirmState
                // sends such a GUID as LoginGuid to ask whether the scan was confirmed.
                uuid = guid;
                base64 = base64str;

            }
            #endregion
          
            string system_MultiVersion_Ident= Bll.DataBiz<Bll.MiscBiz>.Proxy.GetSystemValue("System_MultiVersion_Ident", "");
            return new
            {
                version= version,
                projectname= projectname,
                warnMess, 
                base64, 
                uuid, 
                QrMsg = QrMsg,
                system_MultiVersion_Ident = system_MultiVersion_Ident
            };
        }

        /// <summary>
        /// MD5加密
        /// </summary>
        public string MD5Encrypt(string password)
        {
            // Returns the MD5 of the GB2312 bytes of the input as lowercase hex. Each of the 16
            // hash bytes becomes two digits, so the result is always 32 characters.
            MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
            byte[] hashedDataBytes;
            hashedDataBytes = md5Hasher.ComputeHash(Encoding.GetEncoding("gb2312").GetBytes(password));
            StringBuilder tmp = new StringBuilder();
            foreach (byte i in hashedDataBytes)
                tmp.Append(i.ToString("x2"));
            return tmp.ToString();
        }

        /// <summary>
        /// 扫码是否成功
        /// </summary>
        /// <param name="LoginGuid"></param>
        /// <returns></returns>
        [HttpPost]
        public object GetConfirmState(string LoginGuid)
        {
            // Returns the remote service's raw reply as code, or "" when LoginGuid is empty or the
            // request failed, since HttpPost returns null on any exception.
            string code = "";
            string resp = "";
            string uuid = LoginGuid;
            
            #region 判断扫码是否
            if (!string.IsNullOrEmpty(uuid))
            {
                string signstr = "<SIGN_SALT>" + uuid;
                string geturl = "https://erpapi.cloud.example/api/ERPApi/ScanEntry/ConfirmState";
                // The form body holds the GUID and a Sign, which is MD5Encrypt of the fixed salt
                // followed by the GUID, so the remote side can recompute and compare it. Neither
                // value is URL-encoded.
                string postDataStr = "GuidStr=" + uuid + "&Sign=" + MD5Encrypt(signstr);
                resp = HttpPost(geturl, postDataStr);
              
            }
            #endregion

            if (string.IsNullOrEmpty(resp) )
            {
                code = "";
            }
            else
            {
                code = resp;
            }

            return new
            {
                code = code,
            };
        }

        [HttpGet]
        public object GetOperator(string OpenId)
        {
            // Looks up an operator by the given OpenId. code is "" when there is no match or the
            // match has an empty Id.
            string code = "";
            string resp = "";
            string weixinId = OpenId;
            var opeerator = Bll.EntityBiz<Bll.SysManagement.OperatorBiz, Model.Operator>.Proxy.SearchByWeixinId(weixinId);
            if (opeerator != null && ! string.IsNullOrEmpty(opeerator.Id))
            {
                string pass = StreamUtil.Decrypt(opeerator.Password, "CHANGEME");
                // Builds the JSON by string concatenation with the stored password decrypted back
                // to plain text, so the caller receives Id, Password and WeixinPhoto as one
                // string.
                resp = "{\"Id\":\"" + opeerator.Id + "\",\"Password\":\"" + pass + "\",\"WeixinPhoto\":\"" + opeerator.WeixinPhoto + "\"}";
            }

            if (string.IsNullOrEmpty(resp))
            {
                code = "";
            }
            else
            {
                code = resp;
            }

            return new
            {
                code ,
            };
        }

        /// <summary>
        /// Sends a form-encoded POST and returns the whole response body, or null on any exception,
        /// including network, HTTP error and encoding failures.
        /// </summary>
        public static string HttpPost(string Url, string postDataStr)
        {
            try
            {
                System.Net.HttpWebRequest MyWebRequest = (HttpWebRequest)WebRequest.Create(Url);
                MyWebRequest.Method = "POST";
                // Timeout is in milliseconds, so 6000000 allows up to 100 minutes.
                MyWebRequest.Timeout = 6000000;
                MyWebRequest.ContentType = "application/x-www-form-urlencoded";
                // ContentLength is the character count. The body is written as ASCII at one byte
                // per character, so the two always agree.
                MyWebRequest.ContentLength = postDataStr.Length;
                using (System.IO.StreamWriter MyWebRequestWriter = new System.IO.StreamWriter(MyWebRequest.GetRequestStream(), System.Text.Encoding.ASCII))
                {
                    MyWebRequestWriter.Write(postDataStr);
                    MyWebRequestWriter.Flush();
                }
                using (HttpWebResponse MyWebResponse = (HttpWebResponse)MyWebRequest.GetResponse())
                {
                    string encoding = MyWebResponse.ContentEncoding;
                    // When the response has no Content-Encoding header, the body is decoded as
                    // UTF-8.
                    if (encoding == null || encoding.Length < 1)
                    {
                        encoding = "UTF-8"; //默认编码  
                    }

                    using (System.IO.StreamReader sr = new System.IO.StreamReader(MyWebResponse.GetResponseStream(), Encoding.GetEncoding(encoding))) //utf-8  
                    {
                        string code = sr.ReadToEnd();
                        return code;
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 处理登录页保存设备信息申请
        /// </summary>
        public ObjResult ApplyAuthLogin(dynamic obj)
        {
            // obj is read dynamically: LoginUser.Value is the account and AnthMmac.Value the MAC.
            // A missing member throws at run time.
            string userName = obj.LoginUser.Value;

            Model.SysMacAddr entity = new Model.SysMacAddr();
            entity.MACAddr = obj.AnthMmac.Value;
            ObjResult resultData = new ObjResult();

            // A request row is inserted only when the MAC check returns 1 and the operator exists.
            // Any other check result gets the "under review" message and nothing is written.
            if (Bll.EntityBiz<Bll.SysMacAddrBiz, Model.SysMacAddr>.Proxy.ValidateRequireMacAddrByUser(userName, entity.MACAddr) == 1)
            {
                if (Bll.EntityBiz<Bll.SysManagement.OperatorBiz, Model.Operator>.Proxy.IsExistId(BaseUtil.VarToStr(userName)))
                {
                    entity.OperId = BaseUtil.VarToStr(userName);
                    // OperName is filled with the operator's Id. The operator is loaded once for
                    // this field and again for BranchId.
                    entity.OperName = Bll.EntityBiz<Bll.SysManagement.OperatorBiz, Model.Operator>.Proxy.Load(BaseUtil.VarToStr(userName)).Id;
                    entity.OperBranchId = Bll.EntityBiz<Bll.SysManagement.OperatorBiz, Model.Operator>.Proxy.Load(BaseUtil.VarToStr(userName)).BranchId;
                    entity.OperDate = DateTime.Now;
                    entity.Memo = "登录页提交的授权申请。";
                    Bll.EntityBiz<Bll.SysMacAddrBiz, Model.SysMacAddr>.Proxy.Insert(entity);
                }
                resultData.Msg = "您的申请已通知管理员，请耐心等待。";
            }
            else
            {
                resultData.Msg = "您申请的安全机器MAC地址正在审核阶段，请联系管理员。";
            }
            // Code is always "1", and Status is never set, so the client cannot tell from Code
            // whether a row was inserted.
            resultData.Code = "1"; //不管操作是否成功 做通知处理 允许前端再次跳转到登录页

            return resultData;
        }

        /// <summary>
        /// 注册信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ObjResult ShowRegInfo()
        {
            // Status is always 1 here; the licence outcome is the boolean in Data, and any
            // explanation is in Msg.
            string msg = "";
            return new ObjResult { Status = 1, Data = ShowRegInfo(ref msg), Msg = msg };
        }

        /// <summary>
        /// Creates a default licence when none exists and AuthUtil.BuildAuthWhileNotFound allows
        /// it. It then makes sure the SysLocalSoftAuth table exists, and finally returns true on
        /// QuaneRel or the result of AuthUtil's check otherwise.
        /// </summary>
        private bool ShowRegInfo(ref string msg)
        {
            if (!AuthUtil.AuthInfoExists() && AuthUtil.BuildAuthWhileNotFound())
            {
                LogConfig.LogHelper.SetDebugLogAsync("Page_Load 重置授权信息");
                ResetSn();
            }
            // The SQL creates the table only when SQL Server's sysobjects has no user table ('U')
            // of that name, so running it on every call is harmless.
            Bll.EntityBiz<Bll.LocalAuth.SysLocalSoftAuthBiz, Model.LocalAuth.SysLocalSoftAuth>.Proxy.LocalAuthExecute(@"
            if not exists (select 1  from  sysobjects where  id = object_id('SysLocalSoftAuth') and   type = 'U')
               begin
                    create table SysLocalSoftAuth (
                       Name                 varchar(40)          not null,
                       ShortName            varchar(200)         null,
                       Value                varchar(200)         null,
                       EncryKey             varchar(10)          null,
                       EncryIndex           int                  null,
                       constraint PK_SYSLOCALSOFTWAREAUTH primary key (Name)
                    )
               end
               ");
            //定制化修改 .net支持授权管理接口
            if (AuthUtil.AppIsRuningOnQuaneRel)
            {
                return true;
            }
            else
            {
                return AuthUtil.ShowRegInfo(ref msg);
            }
        }

        [HttpGet]
        public object ShowAuthInfo()
        {
            // Collects licence details from AuthListAnalysis for display. result.Status becomes 1
            // once everything has been read; an exception along the way leaves the method before
            // any response is built.
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };
            BelneFen.AuthListAnalysis auth = AuthUtil.GetAuthListAnalysis();
            string authcount = auth.GetAuthCount();
            string authType = TellaVan.Model.EnumUtil.GetDescription(auth.GetAuthType());

            string modules = auth.GetModuleIds();

            string derivativeAuth = auth.GetDerivativeAuth();
            string aichatAutoReply = "0";
            TellaVan.Model.CustStatus custStatus = auth.GetCustStatus();
          
            // aichatAutoReply defaults to "0" and takes the AI20 entry from the derivative licence
            // string when that entry is non-empty.
            var ai20Val = AuthUtil.GetDerivativeAuth(derivativeAuth, "AI20");
            if (!string.IsNullOrEmpty(ai20Val))
            {
                aichatAutoReply = ai20Val;
            }
            string custstatus = "正式使用";
            // Both trial states map to the trial label and Stop to the disabled label. Formal and
            // any other state keep the formal label.
            switch (custStatus)
            {
                case TellaVan.Model.CustStatus.Tried:
                case TellaVan.Model.CustStatus.TryEnd:
                    custstatus = "试用";
                    break;
                case TellaVan.Model.CustStatus.Formal:
                    custstatus = "正式使用";
                    break;
                case TellaVan.Model.CustStatus.Stop:
                    custstatus = "禁止使用";
                    break;
                default:
                    break;
            }
            string custid = auth.GetCustIdInSysSoftWareAuth();
            string custname = auth.GetCustName();
            DateTime expiredate = ZalvoRa.Core.BaseUtil.VarToDate(auth.GetExpireDate());
            string resellername = auth.GetResellerName();
            string contatername = auth.GetValidationContaterName();
            string contatermobilenum = auth.GetValidationContaterMobileNum();
            DateTime installDate = ZalvoRa.Core.BaseUtil.VarToDate(auth.GetInstallDate());
            string _expiredate = expiredate.ToString("yyyy-MM-dd");
            string _installdate = ZalvoRa.Core.BaseUtil.VarToDate(installDate).ToString("yyyy-MM-dd");
            int newauthcount = Quanerel.Core.BaseUtil.VarToInt(auth.GetNewAuthCountString());
            string strbatchauthcount = "";

            // On the city platform with a formal licence, authcount is reduced by the expired
            // batch count. For example, "10" minus "3" is reported as "7", and strbatchauthcount
            // carries the 3.
            if (CustomWebConfigRetriever.AppIsCityPaltForm() && custStatus== TellaVan.Model.CustStatus.Formal)
            {
                // 获取城市平台授权信息
                PelmeRa.Web.Classes.Auth.GlobalAuthAsset.LocalBatchAuth batchap = new Classes.Auth.GlobalAuthAsset.LocalBatchAuth();
                strbatchauthcount = batchap.GetExpireBatchAuthCount();
                authcount = Quanerel.Core.BaseUtil.VarToStr(Quanerel.Core.BaseUtil.VarToInt(authcount) - Quanerel.Core.BaseUtil.VarToInt(strbatchauthcount));
            }

            result.Status = 1;
            return new
            {
                result,
                custname,      
                custstatus,
                authcount,
                strbatchauthcount,
                _installdate,
                _expiredate,
                resellername,
                custid,
                aichatAutoReply,
                newauthcount
            };
        }

        /// <summary>
        /// Writes a default licence record built from the database server's details, and only when
        /// no licence record exists yet.
        /// </summary>
        public void ResetSn()
        {
            if (AuthUtil.AuthInfoExists())
            {
                return;
            }

            var spy = AuthUtil.GetSrvSpy();
            DateTime serverTime = AuthUtil.GetDbSrvDateTime();
            BelneFen.DbSrvInfo dbInfo = spy.GetDbSrvInfoOnClientDb();
            string coreDllHashCode = AuthUtil.GetAuthListAnalysis().ValidateCoreDllHashCode().RealValue;

            // The encryption key is the first four characters of a freshly generated random key.
            var encryKey = TellaVan.Model.EncryKeyUtil.GenRandomEncryKey().Substring(0,4);

            // Arguments are positional. The database name, instance, server name, version, disk
            // and MAC codes come from the client database server, and one expiry argument is the
            // database server time plus 30 days.
            TellaVan.Model.SN sn = new TellaVan.Model.SN(DateTime.MinValue, "Web1", "0","2","", dbInfo.DbName, dbInfo.DbInstanceName, serverTime,
                DateTime.MinValue, "0", "5", serverTime.AddDays(30), coreDllHashCode, "", "", "", "", "", "", dbInfo.HardDiskCode,
                dbInfo.MacCode, encryKey, dbInfo.DbSrvName, dbInfo.DbVersion, "", "", "", "0", "", "","0","",0);

            // On QuaneRel the record is marked as a trial customer with registration expiry equal
            // to ExpireDate, status "1", 5 authorisations and IgnoreOnValidationError "1".
            if (AuthUtil.AppIsRuningOnQuaneRel)
            {
                sn.CustName = "官网试用用户";
                sn.RegExpireDate = sn.ExpireDate;
                sn.CustStatus = "1";
                sn.AuthCount = "5";
                sn.IgnoreOnValidationError = "1";
            }

            spy.SetSysSoftwareAuthListFromSn(sn, false);
        }

        /// <summary>
        /// 判断是否有SQL 升级脚本 单独处理 需要增加门店云登录
        /// </summary>
        [RequstVersionAuthorize]
        [HttpGet]
        public ObjResult IsUpgradeSql()
        {
            // Status stays 0 unless both the Redis probe and the upgrade check succeed.
            ObjResult result = new ObjResult() { Status = 0 };
            //检测Redis状态
            var session = new SessionRedis.Session(Guid.NewGuid().ToString());
            try
            {
                // Probes Redis by writing a value into a throwaway session with a new GUID. Any
                // exception is reported as a Redis service problem.
                session.Set("testRedis", new CheckRedisStatus { Status = 0 });
                session.Quit();
            }
            catch (Exception ex)
            {
                result.Status = 0;
                result.Msg = "redis异常，请检查redis服务是否安装或启动";
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                return result;
            }
            // IsNeedUpgrade returns null on error, and then yes is reported as false with the
            // error text in Msg. quanerelAP is returned either way.
            var dbUpgradNeeded = UpgradeService.IsNeedUpgrade(out string errMessage);
            result.Data = new { yes = dbUpgradNeeded ?? false, quanerelAP = AuthUtil.AppIsRuningOnQuaneRel };

            if (dbUpgradNeeded == null)
            {
                result.Msg = errMessage;
                return result;
            }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 升级脚本服务入口
        /// </summary>
        [HttpPost]
        public ObjResult UpgradeSql()
        {
            // Status is 1 both when no upgrade was needed and when one completed; every failure
            // returns 0 with a message.
            ObjResult result = new ObjResult { Status = 0 };
            //升级库 加互斥 避免多快上并发
            var redisDistributedlock = new SessionRedis.Redislock("DbUpgrade");
            // The named Redis lock keeps concurrent callers from upgrading at the same time. The
            // check below runs again under the lock, so a caller that waited finds no upgrade
            // needed and returns 1.
            redisDistributedlock.SetBlock(TimeSpan.FromSeconds(1), 60);
            try
            {
                var dbUpgradNeeded = UpgradeService.IsNeedUpgrade(out string errMessage);
                if (dbUpgradNeeded == null)
                {
                    result.Msg = errMessage;
                    return result;
                }

                if (dbUpgradNeeded == false)
                {
                    result.Status = 1;
                    return result;
                }
                //升级用户库结构
                //内部检测 是否存在服务侧UpgradeSQL文件夹  如果存在 将服务侧sql脚本同步到本地
                if (!UpgradeService.UpgradeDb(HostingEnvironment.MapPath("~/").Replace("\\", "/") + @"/UpgradeSQL", out string readErrMessage))
                {
                    result.Msg = readErrMessage;
                    return result;
                }
            }
            catch (Exception ex)
            {
                result.Msg = "升级异常：" + ex.Message;
                return result;
            }
            finally
            {
                // The lock is released on every exit, including the early returns inside the try.
                redisDistributedlock.Release();
            }

            result.Status = 1;
            return result;
        }

        // GET api/<controller>
        public IEnumerable<string> Get()
        {
            // Returns fixed strings; nothing is read or changed.
            return new string[] { "value1", "value2" };
        }

        // GET api/<controller>/5
        public string Get(int id)
        {
            return "value";
        }

        /// <summary>
        /// 踢下线
        /// </summary>
        /// <param name="connectionId"></param>
        [HttpGet]
        public bool OffLine(string connectionId)
        {
            // Holds the same lock object as MessageHub, so this read-modify-write of the cached
            // list cannot interleave with other code that takes it.
            lock (SignalR.MessageHub._OnLineUserLock)
            {
            var cacheUsers = SessionRedis.CacheManager.Get<List<OnLineUserInfo>>("OnLineUserInfo");
            if (cacheUsers != null)
            {
                // SingleOrDefault throws if two cached entries share the connection ID. A missing
                // entry leaves the cache untouched.
                var currentUser = cacheUsers.SingleOrDefault(u => u.ConnectionId == connectionId);
                if (currentUser != null)
                {
                    cacheUsers.Remove(currentUser);
                    // The list is written back under the same key with a two-hour expiry.
                    SessionRedis.CacheManager.Set("OnLineUserInfo", cacheUsers, new TimeSpan(2,0,0));
                }
            }
            }
            //销毁session
            this.SessionExt().RemoveSession("User");
            return true;
        }

        /// <summary>
        /// 清除redis
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public bool RemoveAllRedis()
        {
            // Empties the OnLineUserInfo list and stores the empty list back with a two-hour
            // expiry. This lock-free path does not touch any other Redis key.
            var cacheUsers = SessionRedis.CacheManager.Get<List<OnLineUserInfo>>("OnLineUserInfo");
            if (cacheUsers != null)
            {
                cacheUsers.RemoveRange(0, cacheUsers.Count);
                SessionRedis.CacheManager.Set("OnLineUserInfo", cacheUsers, new TimeSpan(2, 0, 0));
            }
            return true;
        }


        [HttpGet]
        public ObjResult LoginGeneralReport()
        {
            ObjResult result = new ObjResult();
            // Data is set only when a customer ID comes back; otherwise Status and Data keep their
            // defaults. The signed string also needs Sess.User.ID.
            string custId = Bll.EntityBiz<Bll.SysManagement.OperatorBiz, Model.Operator>.Proxy.LoginGeneralReport();
            if (!string.IsNullOrEmpty(custId))
            {
                string signKey = "<SIGN_KEY>";
                DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
                // The timestamp is in milliseconds since the Unix epoch taken in local time. Ticks
                // are 100 ns, so dividing their difference by 10000 gives milliseconds.
                string timestamp = ((DateTime.Now.Ticks - dtStart.Ticks) / 10000).ToString();//时间戳
                string strSign = "custid=" + custId + "&operid=" + Sess.User.ID + "&timestamp=" + timestamp;
                // The signature is EnMD5 of the query string with "&key=" and the key appended.
                // Only the query string and the signature are returned, never the key.
                string sign = EnMD5(strSign + "&key=" + signKey);
                result.Data = strSign + "&sign=" + sign;
                result.Status = 1;
            }
            return result;

        }
        [HttpGet]
        public ObjResult GetWeakPwdCheck()
        {
            // Data is true only when System_Oper_WeakPwdCheck is exactly "1".
            return new ObjResult
            {
                Data = Bll.DataBiz<Bll.MiscBiz>.Proxy.GetSystemValue("System_Oper_WeakPwdCheck", "0") == "1"?true:false,
                Status=1
            };
        }

        /// <summary>
        /// 清理临时文件夹
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ObjResult DeleteTempRubbishFiles()
        {
            ObjResult obj = new ObjResult();
            // Cleanup runs on a separate thread, so Status 1 is returned at once and says nothing
            // about what was deleted.
            Thread td = new Thread(DeleteTempFiles);
            td.Start();
            obj.Status = 1;
            return obj;
        }
        public static string EnMD5(string str)
        {

            // Hashes the UTF-8 bytes and writes each byte as hex padded to two digits. For
            // example, 0x0A becomes "a", then "0a", and is upper-cased to "0A" at the end.
            byte[] b = System.Text.Encoding.GetEncoding("UTF-8").GetBytes(str);

            b = new MD5CryptoServiceProvider().ComputeHash(b);

            string ret = "";

            for (int i = 0; i < b.Length; i++)

                ret += b[i].ToString("x").PadLeft(2, '0');
            if (ret.Length > 32)
            {
                ret = ret.Substring(0, 32);
            }
            return ret.ToUpper();

        }

        private void DeleteTempFiles()
        {
            try
            {
                // Only files directly in the process temp folder are counted, and deletion is
                // triggered once there are more than 400 of them.
                string strDir = Path.GetTempPath();

                DirectoryInfo di = new DirectoryInfo(strDir);
                FileInfo[] fis = di.GetFiles();
                if (fis.Length > 400)
                {
                    Classes.Global.FileHelp.DeleteAllFiles(strDir, true);
                }

            }
            catch (Exception ex)
            {
                // Errors are only logged; the request that started the thread has already
                // returned.
                LogConfig.LogHelper.SetErrorLogAsync(ex);
            }
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        [HttpPost]
        public object ExecSave(LoginChangePWModel entity)
        {
            PelmeRa.Web.Models.ObjResult result = new PelmeRa.Web.Models.ObjResult();

            // The password-strength rules apply only when System_Oper_WeakPwdCheck is "1". The new
            // password must pass the weak-password test and must not appear in filterPwd.txt at
            // the site root.
            if (Bll.DataBiz<Bll.MiscBiz>.Proxy.GetSystemValue("System_Oper_WeakPwdCheck", "0") == "1")
            {
                if (Quanerel.Core.StrUtil.IsWeakPwd(entity.NewPwd))
                {
                    result.Msg = "口令必须包含字母和数字且大于6位。";
                    return result;
                }
                var path = HttpContext.Current.Server.MapPath("~/") + "filterPwd.txt";
                if (Quanerel.Core.StrUtil.IsFilterPwd(entity.NewPwd, path))
                {
                    result.Msg = "口令密码为常用密码已被过滤，请重新输入。";
                    return result;
                }
            }
            try
            {
                Model.Operator oper = Bll.EntityBiz<Bll.SysManagement.OperatorBiz, Model.Operator>.Proxy.Load(entity.UserId);
                string _pwd = oper.Password;
                // The old password is checked by encrypting it and comparing it with the stored
                // ciphertext after trimming.
                if (StreamUtil.Encrypt(entity.OldPwd, "CHANGEME") != _pwd.Trim())
                {
                    result.Msg = "原有密码填写不正确。";
                    return result;
                }
                string newPwd = StreamUtil.Encrypt(entity.NewPwd, "CHANGEME");
                Bll.EntityBiz<Bll.SysManagement.OperatorBiz, Model.Operator>.Proxy.UpdatePsw(entity.UserId, newPwd);
                Share.Log("修改密码", "[" + entity.UserId + "]修改密码成功");
                // A first-login change clears the flag and returns Status 2 with no message, so
                // the caller can tell it apart from a normal change, which returns Status 1.
                if (oper.IsFirstLoginFlag)
                {
                    Bll.EntityBiz<Bll.SysManagement.OperatorBiz, Model.Operator>.Proxy.UpdateIsFirstLoginFlag(entity.UserId, "0");
                    result.Status = 2;
                    return result;
                }
                result.Msg = "密码更改成功，修改后的密码在下次登录时生效。";
                result.Status = 1;
                return result;
            }
            catch (Exception ex)
            {
                // Failures keep the default Status and append the exception message to the
                // user-facing text.
                result.Msg = "更改失败，请联系系统管理员。" + ex.Message;
                return result;
            }
        }
    }
}
