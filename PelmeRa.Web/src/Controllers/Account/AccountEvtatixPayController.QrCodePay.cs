/*
 * Asks an external payment gateway for a QR-code payment order and returns the code as a Base64
 * image. GetPayData checks the branch's Evtatix credentials and the chosen payment method, and
 * builds a JSON request. It signs the request by sorting two key sets into one string, appending
 * the key and upper-casing the EnMD5 result. It then posts the request and passes the returned
 * code_url to CreateQRCodeBmp. CreateQRCodeBmp wraps CreateQRCodeImage, which renders the URL with
 * ZXing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Http;
using PelmeRa.Bll;
using PelmeRa.Bll.Retail;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using Newtonsoft.Json;

namespace PelmeRa.Web.Controllers.Account
{
    public partial class AccountEvtatixPayController : Page.BasePageController
    {
        /// <summary>
        /// Returns Status 0 with Msg on every failure, and Status 1 with Data only when the whole
        /// try block completes.
        /// </summary>
        [HttpPost]
        public ObjResult GetPayData(dynamic obj)
        {
            ObjResult result = new ObjResult {Status = 0};
            string censorCode = ZalvoRa.Core.BaseUtil.VarToStr(obj.SheetId); //进入对应业务审核的Code
            string payWay = ZalvoRa.Core.BaseUtil.VarToStr(obj.PayWay);
            string mchCode = ZalvoRa.Core.BaseUtil.VarToStr(obj.BranchId); //门店Id
            string accountEvtatixCustBranchId = obj.Account_Evtatix_CustBranchId;
            //门店芯长useId
            string accountEvtatixCustKey = obj.Account_Evtatix_CustKey; //门店芯长密钥
            string defaultPayWayId = obj.Account_Evtatix_DefaultType;

            // Both the branch id and the key are needed, because the key is appended to the
            // signature string further down.
            if (ZalvoRa.Core.BaseUtil.IsEmpty(accountEvtatixCustBranchId) || ZalvoRa.Core.BaseUtil.IsEmpty(accountEvtatixCustKey))
            {
                // Sheet ids starting with "CS" (any case) get the retail-specific message; all
                // others get the settlement-settings message.
                if (censorCode.StartsWith("CS", StringComparison.CurrentCultureIgnoreCase))
                {
                    result.Msg = "零售-门店享钱设置中未配置对应门店的享钱信息，不允许使用享钱支付。";
                }
                else
                {
                    result.Msg = "结算设置中未配置享钱信息，不允许使用享钱支付。";
                }
                return result;
            }

            List<Payment> paymentList = EntityBiz<PaymentBiz, Payment>.Proxy.getAllPayment();
            string payWayText = "微信支付";
            if (paymentList == null || paymentList.Count < 1)
            {
                result.Msg = "未获取到付款方式信息,不允许使用多种享钱支付方式进行支付。";
                return result;
            }
            // SingleOrDefault throws if two payments share the same trimmed Id, and this happens
            // outside the try block.
            var payment = paymentList.Where(x => x.Id.Trim().Equals(payWay)).SingleOrDefault();
            if (payment == null)
            {
                result.Msg = "未获取到付款方式信息,不允许使用多种享钱支付方式进行支付。";
                return result;
            }

            string service = string.Empty;
            // The service is chosen by Id prefix "X" plus a name match. If neither check matches,
            // service stays empty and is sent that way, while payWayText keeps its default.
            if (payment.Id.StartsWith("X") &&  payment.Name.Contains("享钱-微信"))
            {
                service = "pay.wxpay.native";
                payWayText = "微信支付";
            }
            if (payment.Id.StartsWith("X") && payment.Name.Contains("享钱-支付宝"))
            {
                service = "pay.alipay.native";
                payWayText = "支付宝支付";
            }
            try
            {
                double amount = ZalvoRa.Core.BaseUtil.VarToFloat(obj.Amount);
                DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)); // 当地时区
                // The round trip through a seconds-only string drops fractions, so the value is
                // whole seconds since the local-time 1970 epoch.
                long timeStamp = (long) (ZalvoRa.Core.BaseUtil.VarToDate(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")) - startTime).TotalSeconds;
                string timestamp = timeStamp.ToString();
                string mch_code = ZalvoRa.Core.BaseUtil.VarToStr(accountEvtatixCustBranchId);
                //商城的RetailTradedtl.AcctCode中存放的是芯长useId

                string orderNo = Guid.NewGuid().ToString().Replace("-", "");
                // The gateway takes the amount in cents, so an amount of 12.5 becomes 1250.
                int total_amount = ZalvoRa.Core.BaseUtil.VarToInt(amount*100);
                // Reports the first address the host name resolves to as the creating IP.
                IPAddress ip = Dns.GetHostByName(Dns.GetHostName()).AddressList[0];
                string orgUrl = Request.RequestUri.AbsoluteUri;

                String notify_url = string.Empty; //异步通知
                // The query string is cut off, so ".../CustAdvReceiptInfo/X?a=1" becomes
                // ".../AccountEvtatixResultCode/X" after the Replace below.
                if (orgUrl.Contains('?')) //如果传入的URL带有参数，则截去？以后的参数
                {
                    int index = Request.RequestUri.AbsoluteUri.IndexOf('?');
                    notify_url = orgUrl.Substring(0, index);
                }
                else  //如果传入的URL不带参数，则按原来的URL返回
                {
                    notify_url = orgUrl;
                }
                //为以后异常时再次请求做准备---->
                notify_url = notify_url.Replace("CustAdvReceiptInfo", "AccountEvtatixResultCode");

                //业务参数 body
                var retBodyDic = new Dictionary<string, string>
                {
                    { "orderNo",  orderNo.ToString()},
                    { "orderNo_info",  payWayText.ToString()},
                    { "total_amount",  ZalvoRa.Core.BaseUtil.VarToStr(total_amount)},
                    { "mch_create_ip",  ip.ToString()},
                    { "notify_url",  notify_url.ToString()}
                };
                // The keys are sorted before concatenation, and the renaming to order_info happens
                // afterwards. Its position therefore follows the "orderNo_info" spelling.
                IOrderedEnumerable<KeyValuePair<string, string>> bodyTempOrderBy = from s in retBodyDic
                    orderby s.Key
                    select s;
                string orderForString = "";
                foreach (var t in bodyTempOrderBy)
                {
                    if(t.Key.Equals("total_amount"))
                    {
                        // total_amount is written as an unquoted JSON number and every other value
                        // as a quoted string, e.g. "total_amount":1250.
                        orderForString += string.Format("\"{0}\":{1},", t.Key, t.Value);
                    }
                    else
                    {
                        orderForString += string.Format("\"{0}\":\"{1}\",", t.Key, t.Value);
                    }
                }
                orderForString = orderForString.Trim(',');
                orderForString = "body={" + orderForString + "}";
                orderForString = orderForString.Replace("orderNo_info", "order_info");//orderNo_info是前台信息的标识,实际调用的时候是order_info

                //md5参数ary
                var dic = new Dictionary<string, string>
                {
                    { "ticket",  censorCode},
                    { "version",  "2.0"},
                    { "service",  service},
                    { "charset",  "UTF-8"},
                    { "sign_type",  "MD5"},
                    { "timestamp",  timestamp},
                    { "mch_code",  mch_code},
                };
                // These outer parameters are sorted by key as well and joined as key=value pairs
                // with "&", e.g.
                // charset=UTF-8&mch_code=...&service=...&sign_type=MD5&timestamp=...&ticket=...&version=2.0.
                IOrderedEnumerable<KeyValuePair<string, string>> tempOrderBy = from s in dic
                                                                               orderby s.Key
                                                                               select s;
                string tempForString = "";
                foreach (var t in tempOrderBy)
                {
                    tempForString += t.Key + "=" + t.Value + "&";
                }
                tempForString = tempForString.Trim('&');

                // The signed text is body={...}&<sorted params>&key=<branch key>, and the
                // upper-cased EnMD5 result becomes the sign. The JSON sent below must carry the
                // same values.
                string md5ToUpper = EvtatixCommon.EnMD5(orderForString + "&" + tempForString + "&" + string.Format("key={0}", accountEvtatixCustKey)).ToUpper();

                EvtatixSetInfo retInfo = new EvtatixSetInfo();
                retInfo.ticket = censorCode;
                retInfo.service = service;
                retInfo.timestamp = timestamp;
                retInfo.mch_code = mch_code;
                retInfo.sign = md5ToUpper;
                retInfo.body = new EvtatixSetQRcodeBody();
                ((EvtatixSetQRcodeBody)retInfo.body).orderNo = orderNo;
                ((EvtatixSetQRcodeBody)retInfo.body).orderNo_info = payWayText;
                ((EvtatixSetQRcodeBody)retInfo.body).total_amount = total_amount;
                ((EvtatixSetQRcodeBody)retInfo.body).mch_create_ip = ip.ToString();
                ((EvtatixSetQRcodeBody)retInfo.body).notify_url = notify_url;

                string retInfoJson = JsonConvert.SerializeObject(retInfo);
                // Applies the same renaming as the signed body string, so the serialized field
                // name matches what was signed.
                retInfoJson = retInfoJson.Replace("orderNo_info", "order_info");//orderNo_info是前台信息的标识,实际调用的时候是order_info

                var returnResult = EvtatixCommon.GetUrlPost("http://openapi.xiangqianpos.com/gateway", retInfoJson);
                // Treats a null response, an empty result_code, status 1 or result_code "1" as
                // failure. The gateway message is appended when a response exists.
                if (returnResult == null || string.IsNullOrEmpty(returnResult.result_code) || returnResult.status == 1 || returnResult.result_code.Equals("1"))
                {
                    result.Msg = "享钱支付失败。\n" + (returnResult == null ? "" : returnResult.message);
                    return result;
                }
                // code_url is the text encoded into the QR image.
                var cope = returnResult.body.code_url;

                // The payWayText field is filled from mchCode, the BranchId from the request, and
                // imgStr is empty if rendering failed.
                result.Data = new {authCode = censorCode, censorCode = censorCode, orderNo = orderNo, payWayText = mchCode, payMoney = amount, payWayId = payment.Id, payWayName = payment.Name, imgStr = CreateQRCodeBmp(orderNo, cope)};
            }
            catch (Exception ex)
            {
                // Any exception thrown while building, signing or posting ends here with its
                // message appended.
                result.Msg = "获取享钱支付审核失败。" + ex.Message;
                return result;
            }
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 生成二维码并返回Base64字符串
        /// </summary>
        /// <param name="orderNo">订单号</param>
        /// <returns></returns>
        public string CreateQRCodeBmp(string orderNo, string qrCodeStr)
        {
            ObjResult result = new ObjResult();
            result.Status = 0;
            result.Msg = "未支付";
            try
            {
                // Renders the QR bitmap and converts its bytes to Base64 for the JSON response.
                // orderNo is not used in this path.
                return Convert.ToBase64String(ZalvoRa.Core.ImageUtil.BitmapToBytes(CreateQRCodeImage(qrCodeStr)));
            }
            catch
            {
                // Any rendering or conversion error yields an empty string instead of an
                // exception, so GetPayData still reports success.
                return "";
            }
        }


        /// <summary>
        /// 返回图片流
        /// </summary>
        /// <param name="qrCodeStr"></param>
        /// <returns></returns>
        public Bitmap CreateQRCodeImage(string qrCodeStr)
        {
            ZXing.Common.EncodingOptions encodingOptions = null;
            // A 300x300 QR code with UTF-8 text and ECI disabled.
            encodingOptions = new ZXing.QrCode.QrCodeEncodingOptions()
            {
                DisableECI = true,
                CharacterSet = "UTF-8",
                Width = 300,
                Height = 300
            };
            var writer = new ZXing.BarcodeWriter();
            writer.Format = ZXing.BarcodeFormat.QR_CODE;
            writer.Options = encodingOptions;
            // Returns a new Bitmap that the caller owns.
            return writer.Write(qrCodeStr);
        }
    }
}
