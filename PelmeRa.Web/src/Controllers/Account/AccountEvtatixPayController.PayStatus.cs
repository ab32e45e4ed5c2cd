/*
 * Polls a payment gateway for the result of a scanned-code payment and records it when it has
 * succeeded. GetEvtatixPayStatus reads order, ticket and merchant settings from the posted dynamic
 * object. It builds an MD5-signed unified.trade.query request, posts it as JSON and deserializes
 * the reply. When the reply reports PAY_SUCCESS and no record exists yet for the ticket, it
 * inserts one pay-info row tagged with the session user. The gateway reply is returned to the
 * caller in the result's Data.
 */
using Aspose.Cells;
using ICSharpCode.SharpZipLib.Zip;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Account;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Account
{
    public partial class AccountEvtatixPayController : Page.BasePageController
    {
        /// <summary>
        /// 享钱, 获取扫码支付结果
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ObjResult GetEvtatixPayStatus(dynamic obj)
        {
            // Status stays 0 only if parsing the reply or saving the record throws. Otherwise it
            // becomes 1 even when the payment has not succeeded, so callers must inspect Data.
            ObjResult result = new ObjResult() { Status = 0 };
            
            string orderNo = BaseUtil.VarToStr(obj.payResult.OrderNo);
            string payBarcodeOrderNo = BaseUtil.VarToStr(obj.payResult.PayBarcodeOrderNo);
            string ticket = BaseUtil.VarToStr(obj.payResult.TicketNo);
            string branchNo = BaseUtil.VarToStr(obj.payResult.BranchNo);
            string payWay = BaseUtil.VarToStr(obj.payResult.PayWay);
            // payEntity supplies the merchant id, sent and signed as mch_code, and the key that is
            // appended when signing.
            string Account_Evtatix_CustBranchId = obj.payEntity.Account_Evtatix_CustBranchId;
            string Account_Evtatix_CustKey = obj.payEntity.Account_Evtatix_CustKey;
            string Account_Evtatix_DefaultType = obj.payEntity.Account_Evtatix_DefaultType;

            // A barcode order number, when present, takes precedence over OrderNo for both the
            // query and the saved record.
            if (!string.IsNullOrEmpty(payBarcodeOrderNo))
            {
                orderNo = payBarcodeOrderNo;
            }

            string strQuerryBizType = "unified.trade.query";
            DateTime dtStartTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            // Seconds since the Unix epoch, both taken in local time; the format string drops any
            // sub-second part.
            long timestamp = (long)(BaseUtil.VarToDate(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")) - dtStartTime).TotalSeconds;//时间锉
            string timestamp1 = timestamp.ToString();

            string body = "body={" + string.Format("\"{0}\":\"{1}\"", "orderNo", orderNo) + "}";//支付成功交易号 Body参数字符串                
            // Every entry is signed even when its value is empty; the body string is signed
            // separately as a prefix.
            var dicSign = new Dictionary<string, string> { { "ticket", ticket }, { "version", "2.0" }, { "service", strQuerryBizType }, { "charset", "UTF-8" }, { "sign_type", "MD5" }, { "timestamp", timestamp1 }, { "mch_code", Account_Evtatix_CustBranchId } };//参与签名参数

            //按推送参数的键排序
            var dic = from objDic in dicSign
                      orderby objDic.Key
                      select objDic;

            string temp = "";//将推送参数拼接成字符串
            foreach (KeyValuePair<string, string> kv in dic)
            {
                // After sorting, the string reads
                // charset=UTF-8&mch_code=...&service=unified.trade.query&sign_type=MD5&ticket=...&timestamp=...&version=2.0&.
                // The trailing & is trimmed next.
                temp += kv.Key + "=" + kv.Value + "&";
            }
            temp = temp.Trim('&');

            // The digest covers body, the sorted pairs and key=<merchant key> joined by &, and is
            // then uppercased. The serialized request below must carry the same ticket, service,
            // timestamp and mch_code that were signed here.
            string sign = EvtatixCommon.EnMD5(body + "&" + temp + "&" + string.Format("key={0}", Account_Evtatix_CustKey)).ToUpper();

            //实例化推送对象
            EvtatixSetInfo serverInfo = new EvtatixSetInfo() { ticket = ticket, service = strQuerryBizType, timestamp = timestamp1, mch_code = Account_Evtatix_CustBranchId, sign = sign, body = new EvtatixSetQuerryInfoBody() };
            //实例化推送对象Body
            ((EvtatixSetQuerryInfoBody)serverInfo.body).orderNo = orderNo;

            //将对象序列化成JSON
            string strQuerryInfo = Newtonsoft.Json.JsonConvert.SerializeObject(serverInfo);

            string url = "http://openapi.xiangqianpos.com/gateway";//生产接口地址        
            string resultPost = EvtatixCommon.GetUrlPostResult(url, strQuerryInfo);//获取推送结果
            // Exceptions from deserializing, reading the reply or inserting the record are logged,
            // and Status is left at 0.
            try
            {
                EvtatixGetQuerryResultInfo queryResult = JsonConvert.DeserializeObject<EvtatixGetQuerryResultInfo>(resultPost);
                // Every check must pass, and PAY_SUCCESS is matched case-insensitively. A null
                // result_code throws here and is caught below.
                if (queryResult != null && queryResult.status == 0 && queryResult.result_code.Equals("0") && queryResult.body != null && !string.IsNullOrEmpty(queryResult.body.pay_status) && "PAY_SUCCESS".Equals(queryResult.body.pay_status.ToUpper()))
                {
                    //判断当前支付流水是否存在, 不存在则增加记录, 存在则不用增加
                    if (!EvtatixAccoutBiz.Proxy.IsExistId(ticket))
                    {
                        // Existence is checked by ticket, so repeated polls for the same ticket
                        // insert at most one row.
                        evtatix_t_account_pay_info model = new evtatix_t_account_pay_info();
                        model.sheetNo = ticket;
                        model.orderNo = orderNo;
                        model.tradeNo = queryResult.body.trade_no;
                        model.evtatixTradeNo = queryResult.body.evtatix_trade_no;
                        model.branchNo = branchNo;
                        model.operId = Sess.User.ID;
                        model.operData = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        // The reply amount is divided by 100, so a total_amount of 1250 is stored
                        // as 12.5.
                        model.totalAmount = BaseUtil.VarToFloat(queryResult.body.total_amount) / 100.0d;//转正
                        model.payType = payWay;
                        model.payStatus = "1";//TRADE_SUCCESS: 交易成功,且可对该交易做操作，如：多级分润、退款等
                        model.payStatusMemo = "系统确认";
                        model.payRealStatus = "1";
                        EvtatixAccoutBiz.Proxy.Insert(model);
                    }
                }
                result.Status = 1;

                // Data carries the deserialized gateway reply, which may show an unpaid order even
                // though Status is 1.
                result.Data = queryResult;
            }
            catch(Exception ex)
            {
                // The log entry names the ticket and the order number, so a failed poll can be
                // matched to its payment.
                LogConfig.LogHelper.SetDebugLogAsync("查询或保存享钱支付结果 单号:" + ticket + " orderNo:" + orderNo + " 异常:" + ex.Message);
            }
            
            return result;
        }

       
    }
}
