/*
 * Takes a scanned payment barcode from the posted object and charges it through the gateway's
 * micropay service. It builds a signed request from a fresh order number, the amount in cents and
 * the merchant's id and key. On a reported success it saves a payment record for the sheet if none
 * exists yet. The generated order number is always returned in Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using ZalvoRa.Core;
using PelmeRa.Bll.Account;
using PelmeRa.Model;
using PelmeRa.Model.EvtatixPay;
using Newtonsoft.Json;

namespace PelmeRa.Web.Controllers.Account
{
    public partial class AccountEvtatixPayController : PelmeRa.Web.Controllers.Page.BasePageController
    {
        /// <summary>
        /// The dynamic argument must carry payResult (Barcode, BranchNo, PayAmt, SheetNo, PayWay)
        /// and payEntity (the merchant id, key and default type fields).
        /// </summary>
        [HttpPost]
        public PelmeRa.Web.Models.ObjResult PayBarcode(dynamic obj)
        {
            var ret = new PelmeRa.Web.Models.ObjResult() { Status = 0 };
            var payResult = BaseUtil.VarToStr(obj.payResult.Barcode);
            var branchNo = BaseUtil.VarToStr(obj.payResult.BranchNo);
            var payAmt = BaseUtil.VarToFloat(obj.payResult.PayAmt);
            var sheetNo = BaseUtil.VarToStr(obj.payResult.SheetNo);

            var payWay = BaseUtil.VarToStr(obj.payResult.PayWay);

            string custBranchId = obj.payEntity.Account_Evtatix_CustBranchId;

            string custKey = obj.payEntity.Account_Evtatix_CustKey;

            string defaultType = obj.payEntity.Account_Evtatix_DefaultType;

            var startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));

            // Now is formatted to whole seconds and parsed back, so fractional seconds are dropped
            // before subtracting the epoch taken as local time.
            var timestamp = (long)(BaseUtil.VarToDate(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")) - startTime).TotalSeconds;

            var timeStamp = timestamp.ToString();

            var mch_code = BaseUtil.VarToStr(custBranchId).Trim(); //商户号

            var guid = Guid.NewGuid();

            // Removing the dashes from the GUID leaves only hex letters and digits, as the
            // order-number rule requires.
            var orderNo2 = guid.ToString().Replace("-", "");

            var orderNo_info = "付款码支付";

            // Amount is converted to cents; for example a PayAmt of 12.5 gives 1250.
            int total_amount = BaseUtil.VarToInt(payAmt * 100); //付款分，开发者测试可用1分，生产系统用户应当传应付金额*100
            //维护线上系统的开发者务必确保该值大于0

            var mch_create_ip = System.Net.Dns.GetHostByName(System.Net.Dns.GetHostName()).AddressList[0];

            var parm = new Dictionary<string, string>()
            {
                { "orderNo", orderNo2.ToString() },  //订单号,8-30 位数字和字母，不能有“_”或“-”符号。
                { "auth_code" ,payResult } ,     //支付授权码, 当 service 为 unified.trade.micropay 下建议使用,条码规则：18位纯数字，以10、11、12、13、14、15开头
                { "orderNo_info",orderNo_info.ToString()},   //订单描述
                { "total_amount" ,BaseUtil.VarToStr(total_amount) }, //付款分，开发者测试可用1分，生产系统用户应当传应付金额*100
                                                                     //维护线上系统的开发者务必确保该值大于0

                { "mch_create_ip" ,mch_create_ip.ToString() }  //调用接口机器 IP 地址
            };
            var body = "";
            // Keys are sorted before joining, because the signature covers this exact text;
            // total_amount is written unquoted as a JSON number and every other value is quoted.
            foreach (var dicParm in parm.OrderBy(s => s.Key))
            {
                if (dicParm.Key.Equals("total_amount"))
                {
                    body += string.Format("\"{0}\":{1},", dicParm.Key, dicParm.Value);
                }
                else
                {
                    body += string.Format("\"{0}\":\"{1}\",", dicParm.Key, dicParm.Value);
                }
            }
            body = body.Trim(',');
            // With sample values this yields
            // body={"auth_code":"…","mch_create_ip":"…","orderNo":"…","orderNo_info":"…","total_amount":1250}.
            body = "body={" + body + "}";
            // The rename happens after sorting, so order_info keeps the position where
            // orderNo_info sorted.
            body = body.Replace("orderNo_info", "order_info");
            var parm1 = new Dictionary<string, string>()
            {
                { "ticket", sheetNo },
                { "version","2.0" }, // 版本号
                { "service","unified.trade.micropay" },//请求服务或接口名字
                { "charset","UTF-8" },//字符集
                { "sign_type","MD5" }, //签名方式
                { "timestamp",timeStamp }, //时间戳 
                { "mch_code",mch_code } //商户号
            };
            var parmStr = "";
            // Sorted keys give charset, mch_code, service, sign_type, ticket, timestamp, version,
            // joined as key=value pairs with "&".
            foreach (var dicParm in parm1.OrderBy(s => s.Key))
            {
                parmStr += dicParm.Key + "=" + dicParm.Value + "&";
            }
            parmStr = parmStr.Trim('&');
            // The signed string is the body text, then the header pairs, then key=custKey, joined
            // by "&"; the hash is upper-cased.
            var sign = EvtatixCommon.EnMD5(body + "&" + parmStr + "&" + string.Format("key={0}", (custKey))).ToUpper();
            var evtatixSet = new EvtatixSetInfo();
            evtatixSet.ticket = sheetNo;
            evtatixSet.service = "unified.trade.micropay";
            evtatixSet.timestamp = timeStamp;
            evtatixSet.mch_code = mch_code;
            evtatixSet.sign = sign;
            // The body object holds the same values that were signed, so the sent JSON and the
            // signature agree.
            evtatixSet.body = new EvtatixSetBarcodeBody();
            (evtatixSet.body as EvtatixSetBarcodeBody).orderNo = orderNo2;
            (evtatixSet.body as EvtatixSetBarcodeBody).orderNo_info = orderNo_info;
            (evtatixSet.body as EvtatixSetBarcodeBody).total_amount = total_amount;
            (evtatixSet.body as EvtatixSetBarcodeBody).mch_create_ip = mch_create_ip.ToString();
            (evtatixSet.body as EvtatixSetBarcodeBody).auth_code = payResult;
            var requestJson = JsonConvert.SerializeObject(evtatixSet);
            // The same rename as on the signed body, so the serialized field name matches the
            // signed text.
            requestJson = requestJson.Replace("orderNo_info", "order_info");
            // This call is outside the try block, so an exception here reaches the caller instead
            // of being logged.
            var t = EvtatixCommon.GetUrlPostResult("http://openapi.xiangqianpos.com/gateway", requestJson);
            try
            {
                var getModel = JsonConvert.DeserializeObject<EvtatixGetQuerryResultInfo>(t);
                //PaySuccess
                if (getModel != null && getModel.status == 0 && getModel.result_code.Equals("0") && getModel.body != null && !string.IsNullOrEmpty(getModel.body.pay_status) && "PAY_SUCCESS".Equals(getModel.body.pay_status.ToUpper()))
                {
                    // A record is inserted only when none exists for sheetNo, so a repeated
                    // success for the same sheet adds no duplicate.
                    if (!PelmeRa.Bll.Account.EvtatixAccoutBiz.Proxy.IsExistId(sheetNo))
                    {
                        PelmeRa.Model.evtatix_t_account_pay_info pay = new PelmeRa.Model.evtatix_t_account_pay_info();
                        pay.sheetNo = sheetNo;
                        pay.orderNo = orderNo2;
                        pay.tradeNo = getModel.body.trade_no;
                        pay.evtatixTradeNo = getModel.body.evtatix_trade_no;
                        pay.branchNo = branchNo;
                        pay.operId = @Sess.User.ID;
                        pay.operData = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        // The gateway reports the amount in cents; dividing by 100 converts it
                        // back, so 1250 becomes 12.5.
                        pay.totalAmount = BaseUtil.VarToFloat(getModel.body.total_amount) / 100;
                        pay.payType = payWay;
                        pay.payStatus = "1";
                        pay.payStatusMemo = "系统确认";
                        pay.payRealStatus = "1";
                        EvtatixAccoutBiz.Proxy.Insert(pay);
                    }
                }
                // Status becomes 1 whenever the response parses and any insert finishes, even if
                // the payment did not report success.
                ret.Status = 1;

            }
            catch (Exception Ex)
            {
                // Parse or insert errors are only logged with the sheet and order numbers, and
                // Status stays 0.
                LogConfig.LogHelper.SetDebugLogAsync("查询或保存享钱支付结果  单号：" + sheetNo + "  orderNo:" + orderNo2 + "  异常：" + Ex.Message);
            }
            // The order number is returned whatever the outcome.
            ret.Data = orderNo2;
            return ret;
        }
    }
}
