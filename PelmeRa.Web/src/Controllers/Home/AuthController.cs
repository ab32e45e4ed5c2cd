/*
 * Registers this installation with a remote authorization platform and writes the returned
 * authorization into the local database. GetTokenStr gives the browser a compressed access token
 * as comma-separated byte values, and AddRegInfo turns it back into a token with
 * ResolveAccessToken. AddRegInfo then checks the reseller account, checks the SMS code if one was
 * supplied, gathers the client database server's identity, and posts the registration. UploadPic
 * sends a business-license image to OCR and keeps the file. FullInfo sends extra customer details.
 * Each outbound call builds a BaseRequest whose sign is computed while reqData is still unset.
 */
using PelmeRa.Model;
using PelmeRa.Web.App_Start;
using PelmeRa.Web.Auth;
using PelmeRa.Web.Auth.Evtatix;
using PelmeRa.Web.Auth.Evtatix.Model;
using PelmeRa.Web.Classes;
using PelmeRa.Web.Classes.Auth.Evtatix.Model;
using TellaVan.HttpCleint;
using PelmeRa.Web.Models;
using BelneFen;
using TellaVan.Model;
using LogConfig;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Home
{
    /// <summary>
    /// The controller keeps no state between calls; AddRegInfo expects its token in the exact
    /// format GetTokenStr produces.
    /// </summary>
    public class AuthController : ApiController
    {
        #region 在线注册
        public ObjResult GetTokenStr()
        {
            var result = new ObjResult();

            // The compressed token is URL-encoded and then decoded back to bytes, so
            // urlEncodeBinArr holds the raw compressed bytes rather than an escaped string.
            var cmprInfo = CompressionUtil.CompressObj(AuthUtil.GenAccessToken());
            var urlEncodeBinArr = HttpUtility.UrlDecodeToBytes(HttpUtility.UrlEncode(cmprInfo));

            // The bytes are joined as decimal text, for example bytes 12 and 200 become "12,200";
            // ResolveAccessToken splits on the same comma.
            string tokenStr = ListUtil.UnionToStr(urlEncodeBinArr.ToList(), ',');
            result.Status = 1;
            result.Data = tokenStr;
            return result;
        }

        [HttpPost]
        public ObjResult AddRegInfo(CustRegInfo custReginfo)
        {
            var result = new ObjResult();
            try
            {
                // A null or undecodable token yields null here, because ResolveAccessToken logs
                // the error and returns null instead of throwing.
                var accessToken = ResolveAccessToken(custReginfo.token);
                if (accessToken == null)
                {
                    result.Status = 0;
                    result.Msg = "无效访问，请刷新页面后重试";
                    return result;
                }

                string resellerOrgNo = "";
                try
                {
                    // On success, result.Data holds the reseller organization number returned by
                    // the platform. The same result object is reused as the response, so a
                    // successful registration still carries this Data unless the SMS check below
                    // replaces result.
                    result = ValidateResellerAccount(custReginfo.resellerId, custReginfo.pwd);
                    if (result.Status == 0)
                    {
                        return result;
                    }
                    // If the platform reports success with null data, ToString throws here and the
                    // catch below returns the reseller-validation error message.
                    resellerOrgNo = result.Data.ToString();
                }
                catch (Exception ex)
                {
                    result.Status = 0;
                    result.Msg = "验证经销商帐号出现异常，具体信息请查看日志文件";
                    LogHelper.SetErrorLogAsync(ex, 0);
                    return result;
                }

                // The SMS code is only checked when the client sends one; an empty code skips
                // verification.
                if (!string.IsNullOrEmpty(custReginfo.ValidateCode))
                {
                    result = ValidateMobileCode(custReginfo.contacterMobileNum, custReginfo.ValidateCode);
                    if (result.Status == 0)
                    {
                        return result;
                    }
                }

                // An empty edition setting falls back to the product id "Web1".
                string productId = _SysSetting.System_MultiVersion_Ident;
                if (string.IsNullOrEmpty(productId))
                {
                    productId = "Web1";
                }
                string busType = "标准版";
                // The edition letter selects the business-type label that is sent to the platform;
                // "Z", unknown letters and a null value all give the standard label.
                switch (_SysSetting.System_MultiVersion_Type)
                {
                    case "A":
                        busType = "化妆品"; break;
                    case "B":
                        busType = "食品"; break;
                    case "C":
                        busType = "母婴"; break;
                    case "D":
                        busType = "便利店"; break;
                    case "E":
                        busType = "水果"; break;
                    case "F":
                        busType = "农资"; break;
                    case "G":
                        busType = "京东云"; break;
                    case "Z":
                        busType = "标准版"; break;
                    case "H":
                        busType = "酒水"; break;
                    case "I":
                        busType = "食材"; break;
                    default:
                        busType = "标准版"; break;
                }

                BaseRequest request = new BaseRequest();
                request.custId = "";
                request.timestamp = AuthUtil.GetTimeStamp();
                request.sign = AuthUtil.GetSign(request);

                RegInfoAuth registerInfo = new RegInfoAuth();
                // The connection string from GetConnString(true, "") serves both the server
                // inspector and the auth-list reader, so hardware and database identity come from
                // the same client database.
                var dbSrvSpy = new DbSrvSpy(AuthUtil.GetConnString(true, ""));
                BelneFen.AuthListAnalysis authListAnalysis = new AuthListAnalysis(AuthUtil.GetConnString(true, ""), dbSrvSpy.GetAuthListOnClientDb());
                DbSrvInfo dbSrvInfoOnClient = dbSrvSpy.GetDbSrvInfoOnClientDb();

                registerInfo.bizLicenseImg = custReginfo.imgUrl;
                registerInfo.contacter = custReginfo.contacterName;
                registerInfo.contacterMobileNum = custReginfo.contacterMobileNum;
                registerInfo.custName = custReginfo.companyName;
                registerInfo.companyProvince = custReginfo.ProvinceName;
                registerInfo.businessType = custReginfo.businssType;
                registerInfo.custId = accessToken.CustId;
                registerInfo.dbNstanceName = dbSrvInfoOnClient.DbInstanceName;
                registerInfo.dbName = dbSrvInfoOnClient.DbName;
                registerInfo.dbVersion = dbSrvInfoOnClient.DbVersion;
                registerInfo.hardDiskCode = dbSrvInfoOnClient.HardDiskCode;
                // The login page URL falls back to an empty string when the client omits it.
                registerInfo.loginPageUrl = custReginfo.url == null ? "" : custReginfo.url;
                registerInfo.resellerId = resellerOrgNo;
                registerInfo.companyCity = custReginfo.CityName;
                registerInfo.dbsrvName = dbSrvInfoOnClient.DbSrvName;
                registerInfo.macAddr = dbSrvInfoOnClient.MacCode;
                registerInfo.productId = productId;
                // This overwrites the businessType copied from the form above, so the value sent
                // is always the label derived from System_MultiVersion_Type.
                registerInfo.businessType = busType;
                registerInfo.installDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                // These two values are read by key from the auth list stored in the client
                // database.
                registerInfo.coreDllHashCode = authListAnalysis.GetAuthEntryValue("CDHC");
                registerInfo.maskLoginPref = authListAnalysis.GetAuthEntryValue("MLP");
                registerInfo.custNo = "";
                authListAnalysis.GetTelVisitingResult();
                registerInfo.isFirstTimeSubmit = true;
                registerInfo.status = "1";
                registerInfo.opType = "1";
                registerInfo.operDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                registerInfo.prodVersion = "V21.39.9.20230228";
                registerInfo.scmBindCustId = "";

                #region 经销商部分
                // The reseller credentials go out a second time together with the organization
                // number returned by the earlier validation.
                var ReselerReq = new ResellerReqVO();
                ReselerReq.account = custReginfo.resellerId;
                ReselerReq.password = custReginfo.pwd;
                ReselerReq.mobileNum = custReginfo.contacterMobileNum;
                ReselerReq.resellerOrgId = resellerOrgNo;
                registerInfo.resellerReqVO = ReselerReq;
                #endregion

                request.reqData = registerInfo;

                string url = EvtatixAuthPlat.ulr + "/auth/addRegInfo";
                try
                {
                    var authResult = HttpClientUtil.Post<HttpResult<SNAuth>>(url, request, 10);

                    // The platform marks success with code 0; any other code returns its message
                    // and leaves the local authorization untouched.
                    if (authResult.code != 0)
                    {
                        result.Status = 0;
                        result.Msg = "在线注册失败:" + authResult.msg;
                        return result;
                    }

                    // Only after a successful response is the converted SN written into the local
                    // authorization list and the customer name setting, in that order.
                    TellaVan.Model.SN sn = AuthUtil.SNAuthToSN(authResult.data);
                    dbSrvSpy.SetSysSoftwareAuthListFromSn(sn, true);
                    dbSrvSpy.SetCustNameInSetting(sn.CustName);
                    result.Status = 1;
                }
                catch (Exception ex)
                {
                    result.Status = 0;
                    result.Msg = ex.Message;
                    LogHelper.SetErrorLogAsync(ex, 0);
                }
            }
            catch (Exception ex)
            {
                result.Status = 0;
                result.Msg = ex.Message;
                LogHelper.SetErrorLogAsync(ex, 0);
            }
            return result;
        }

        [HttpGet]
        public ObjResult GetValidateCode(string mobileNum)
        {
            var result = new ObjResult();
            try
            {
                string url = EvtatixAuthPlat.ulr + "/sms/sendSmsCode";

                ValidCode vc = new ValidCode();
                vc.mobile = mobileNum;

                BaseRequest request = new BaseRequest();
                request.custId = "";
                request.timestamp = AuthUtil.GetTimeStamp();
                request.sign = AuthUtil.GetSign(request);
                request.reqData = vc;

                var sendResult = HttpClientUtil.Post<HttpResult<string>>(url, request, 10);

                // The platform's message is passed back whether the send succeeded or failed.
                result.Status = sendResult.code == 0 ? 1 : 0;
                result.Msg = sendResult.msg;
            }
            catch (Exception ex)
            {
                result.Status = 0;
                result.Msg = ex.Message;
            }

            return result;
        }

        private ObjResult ValidateMobileCode(string mobileNum, string code)
        {
            var result = new ObjResult();

            try
            {
                string url = EvtatixAuthPlat.ulr + "/sms/verifySmsCode";

                ValidCode vc = new ValidCode();
                vc.mobile = mobileNum;
                vc.smsCode = code;

                BaseRequest request = new BaseRequest();
                request.custId = "";
                request.timestamp = AuthUtil.GetTimeStamp();
                request.sign = AuthUtil.GetSign(request);
                request.reqData = vc;

                var validateResult = HttpClientUtil.Post<HttpResult<string>>(url, request, 10);


                // The check passes only when the call succeeded and data reads "true" in any
                // letter case; code 0 with data "false" still returns status 0 with the platform
                // message.
                if (validateResult.code == 0 && validateResult.data != null && validateResult.data.ToLower() == "true")
                {
                    result.Status = 1;
                }
                else
                {
                    result.Status = 0;
                    result.Msg = validateResult.msg;
                }
            }
            catch (Exception ex)
            {
                result.Status = 0;
                LogHelper.SetErrorLogAsync(ex, 0);
                result.Msg = "验证码验证出现异常" + ex.Message;
            }

            return result;
        }

        [HttpPost]
        public object UploadPic()
        {
            // Only the first uploaded file is used, and any others are ignored.
            HttpFileCollection files = HttpContext.Current.Request.Files;
            if (files.Count > 0)
            {
                Byte[] bytes = new Byte[files[0].ContentLength];
                // The file is read into a buffer sized by ContentLength and then sent to OCR as
                // Base64.
                files[0].InputStream.Read(bytes, 0, files[0].ContentLength);
                string b64 = Convert.ToBase64String(bytes);

                HttpResult<BusinessLicense> http = BusinessLicenseOCR(b64);
                BusinessLicense businessLicense = new BusinessLicense();
                // When OCR fails, an empty BusinessLicense comes back with the platform message,
                // and nothing is saved to disk.
                if (http.code != 0)
                {
                    return new
                    {
                        status = false,
                        reqUrl = "",
                        result = businessLicense,
                        msg = http.msg
                    };
                }

                businessLicense = (BusinessLicense)http.data;
                // The upload folder sits under the application base directory and is created on
                // the first successful upload.
                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Upload", "BusinessPic");
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // A new GUID name with a .jpg extension is used whatever the real image format is,
                // so repeated uploads never overwrite each other.
                string specifiedFileName = string.Format("{0}.jpg", Guid.NewGuid().ToString());
                // The returned reqUrl is the site-relative path of this same file.
                File.WriteAllBytes(Path.Combine(dir, specifiedFileName), bytes);

                //最终返回
                return new
                {
                    status = true,
                    reqUrl = string.Format("/Upload/BusinessPic/{0}", specifiedFileName),
                    result = businessLicense
                };

            }
            else
                return new { status = false, msg = "请选择文件。" };
        }

        /// <summary>
        /// 营业执照识别
        /// </summary>
        private HttpResult<BusinessLicense> BusinessLicenseOCR(string imgbase64)
        {
            var httpResult = new HttpResult<BusinessLicense>();
            try
            {
                string url = EvtatixAuthPlat.ulr + "/ocr/businessLicenseOcr";

                BaseRequest request = new BaseRequest();
                request.custId = "";
                request.timestamp = AuthUtil.GetTimeStamp();
                request.sign = AuthUtil.GetSign(request);
                request.reqData = imgbase64;

                // OCR is given 30 in this argument, while the other calls pass 10.
                httpResult = HttpClientUtil.Post<HttpResult<BusinessLicense>>(url, request, 30);
            }
            catch (Exception ex)
            {
                // Code -1 makes UploadPic take its failure branch with this fixed message.
                httpResult.code = -1;
                httpResult.msg = "图像识别失败，无法访问服务器";
                LogHelper.SetErrorLogAsync(ex, 0);
            }
            return httpResult;
        }

        /// <summary>
        /// 验证经销商帐号
        /// </summary>
        /// <param name="account"></param>
        /// <param name="pwd"></param>
        /// <returns></returns>
        private ObjResult ValidateResellerAccount(string account, string pwd)
        {
            string url = EvtatixAuthPlat.ulr + "/auth/validateResellerAccount";
            var result = new ObjResult();
            try
            {
                BaseRequest request = new BaseRequest();
                request.custId = "";
                request.timestamp = AuthUtil.GetTimeStamp();
                request.sign = AuthUtil.GetSign(request);
                var acount = new ResellerAccount();
                acount.account = account;
                acount.password = pwd;
                request.reqData = acount;

                var userResult = HttpClientUtil.Post<HttpResult<string>>(url, request, 10);
                // On success, Data carries the platform's data string, which AddRegInfo uses as
                // the reseller organization number.
                if (userResult.code == 0)
                {
                    result.Status = 1;
                    result.Data = userResult.data;
                }
                else
                {
                    result.Status = 0;
                    result.Msg = userResult.msg;
                }
            }
            catch (Exception ex)
            {
                result.Status = 0;
                result.Msg = "验证经销商帐号出现异常" + ex.Message;
                LogHelper.SetErrorLogAsync(ex, 0);
            }
            return result;
        }
        #endregion

        #region 补充注册信息

        private TellaVan.Model.AccessToken ResolveAccessToken(string tokenStr)
        {
            try
            {
                // Each comma-separated part becomes one byte. A part that is not a number from 0
                // to 255 becomes 0, because TryParse sets its output to 0 on failure. A null
                // tokenStr throws at Split, which the catch turns into null.
                var tokenStr1Part01Arr = tokenStr.Split(',').ToArray();
                var tokenStr1Part02ByteArr = new List<byte>();

                foreach (var sub in tokenStr1Part01Arr)
                {
                    byte b = 0;
                    byte.TryParse(sub, out b);
                    tokenStr1Part02ByteArr.Add(b);
                }

                // The byte array is unpacked back into an AccessToken; corrupted bytes throw here
                // and also end in null.
                return CompressionUtil.DeZip<TellaVan.Model.AccessToken>(tokenStr1Part02ByteArr.ToArray());
            }
            catch (Exception ex)
            {
                LogHelper.SetErrorLogAsync(ex, 0);
                return null;
            }
        }

        [HttpPost]
        public ObjResult FullInfo(CustRegInfo custReginfo)
        {
            var result = new ObjResult();
            // FullInfo uses a freshly generated token rather than one from the client, and it puts
            // CustId in the request header as well as the payload.
            var accessToken = AuthUtil.GenAccessToken();
            if (accessToken == null)
            {
                result.Status = 0;
                result.Msg = "无效访问，请刷新页面后重试";
                return result;
            }

            try
            {
                BaseRequest request = new BaseRequest();
                request.custId = accessToken.CustId;
                request.timestamp = AuthUtil.GetTimeStamp();
                request.sign = AuthUtil.GetSign(request);

                RegInfoAuth registerInfo = new RegInfoAuth();
                registerInfo.custId = accessToken.CustId;
                registerInfo.custName = custReginfo.companyName;
                registerInfo.contacter = custReginfo.contacterName;
                registerInfo.companyProvince = custReginfo.ProvinceName;
                registerInfo.companyCity = custReginfo.CityName;
                registerInfo.bizLicenseImg = custReginfo.imgUrl;
                request.reqData = registerInfo;

                string url = EvtatixAuthPlat.ulr + "/auth/fullInfo";

                var httpResult = HttpClientUtil.Post<HttpResult<SNAuth>>(url, request, 10);

                // Success is judged by data being present, not by the response code; the local
                // authorization is then refreshed the same way AddRegInfo does.
                if (httpResult.data == null)
                {
                    result.Status = 0;
                    result.Msg = "补充注册信息出现异常，" + httpResult.msg;
                    return result;
                }

                var dbSrvSpy = new DbSrvSpy(AuthUtil.GetConnString(true, ""));
                TellaVan.Model.SN sn = AuthUtil.SNAuthToSN(httpResult.data);
                dbSrvSpy.SetSysSoftwareAuthListFromSn(sn, true);
                dbSrvSpy.SetCustNameInSetting(sn.CustName);
                result.Status = 1;
            }
            catch (Exception ex)
            {
                result.Status = 0;
                result.Msg = "补充注册信息出现异常，具体信息请查看日志文件";
                LogHelper.SetErrorLogAsync(ex, 0);
            }

            return result;
        }
        #endregion
    }
}
