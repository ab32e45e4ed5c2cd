/*
 * Records a manually confirmed payment for a ticket, handling a POST whose dynamic body supplies
 * the pay way, ticket, order, customer pay number, branch and page. It first checks the pay way
 * and ticket number. It then takes the amount either from the posted PayAmt or from the document
 * loaded by the ticket's two-letter prefix. Finally it inserts a pay-info record unless one
 * already exists for the ticket. Status is 1 on success; otherwise it stays 0, with a message for
 * rejected input and none when an exception was caught and logged.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using PelmeRa.Bll.Account;

namespace PelmeRa.Web.Controllers.Account
{
    public partial class AccountEvtatixPayController : Page.BasePageController
    {
        /// <summary>
        /// 人工确认享钱支付
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public ObjResult RGEvtatixPay(dynamic obj)
        {
            // Status starts at 0, so every early return below reports failure without setting it
            // again.
            var objResult = new ObjResult() { Status = 0 };
            string str_paywayId = BaseUtil.VarToStr(obj.PayWay);
            string str_ticketNo = BaseUtil.VarToStr(obj.TicketNo);
            string str_orderNo = BaseUtil.VarToStr(obj.OrderNo);
            string str_custPayNo = BaseUtil.VarToStr(obj.CustPayNo);
            string str_branchNo = BaseUtil.VarToStr(obj.BranchNo);
            string str_page = BaseUtil.VarToStr(obj.Page);
            try
            {
                #region 参数验证

                // The pay way must start with "X" in either case, so "x1" and "X2" pass while "A1"
                // is rejected.
                if (string.IsNullOrEmpty(str_paywayId) || string.IsNullOrEmpty(str_ticketNo) || !str_paywayId.StartsWith("X", StringComparison.CurrentCultureIgnoreCase))
                {
                    objResult.Msg = "支付方式为空。";
                    return objResult;

                }

                #endregion

                double dbtotalAmt = 0.0;
                // Uppercasing lets "yh123" match the "YH" case. A ticket number shorter than two
                // characters makes Substring throw, which the catch logs before returning Status
                // 0.
                string str_prefix = str_ticketNo.Substring(0, 2).ToUpper();

                // For the SalesTicket page the posted amount is used as is, so the prefix switch
                // and the document lookups are skipped and any prefix is accepted.
                if (str_page == "SalesTicket")
                {
                    dbtotalAmt = BaseUtil.VarToFloat(obj.PayAmt, 2);
                }
                else
                {
                    switch (str_prefix)
                    {
                        case "YH":
                            {
                                var enquiry = EnquiryRequestBiz.Proxy.Load(str_ticketNo);
                                if (enquiry == null)
                                {
                                    objResult.Msg = "单据不存在。";
                                    return objResult;
                                }
                                dbtotalAmt = BaseUtil.VarToFloat(enquiry.Amount, 2);
                                break;
                            }
                        case "CY":
                            {
                                var advReceipt = CustAdvReceiptBiz.Proxy.Load(str_ticketNo);
                                if (advReceipt == null)
                                {
                                    objResult.Msg = "单据不存在。";
                                    return objResult;
                                }
                                // Only details whose trimmed pay way is exactly "X1" or "X2"
                                // count.
                                var payDetails = advReceipt.Details.Where(x => BaseUtil.VarToStr(x.PayWay, "").Trim() == "X1" || BaseUtil.VarToStr(x.PayWay, "").Trim() == "X2").ToList();
                                if (payDetails == null || payDetails.Count < 1)
                                {
                                    objResult.Msg = "获取付款明细失败。";
                                    return objResult;
                                }
                                // When several details match, only the first one's amount is used.
                                dbtotalAmt = BaseUtil.VarToFloat(payDetails[0].PayAmt, 2);
                                break;
                            }
                        case "CS":
                            {
                                var settle = CustSettleBiz.Proxy.Load(str_ticketNo);
                                if (settle == null)
                                {
                                    objResult.Msg = "单据不存在。";
                                    return objResult;
                                }
                                dbtotalAmt = BaseUtil.VarToFloat(settle.SheetAmt, 2);
                                break;
                            }
                        default:
                            objResult.Msg = "当前单据不支持享钱支付。";
                            return objResult;
                    }
                }

                // The check keys on the ticket number alone, so a repeat confirmation inserts
                // nothing but still falls through to Status 1.
                if (!EvtatixAccoutBiz.Proxy.IsExistId(str_ticketNo))
                {
                    var payInfo = new evtatix_t_account_pay_info();
                    payInfo.sheetNo = str_ticketNo;
                    payInfo.orderNo = str_orderNo;
                    payInfo.tradeNo = "";
                    payInfo.evtatixTradeNo = str_custPayNo;
                    // The branch number arrives encoded and is decoded before it is stored.
                    payInfo.branchNo = BaseUtil.DecodeKeyAsStr(str_branchNo);
                    // The operator is the logged-in session user, not a value from the request.
                    payInfo.operId = Sess.User.ID;
                    payInfo.operData = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    payInfo.totalAmount = dbtotalAmt;
                    payInfo.payType = str_paywayId;
                    payInfo.payStatus = "1";
                    payInfo.payStatusMemo = "人工确认";
                    payInfo.payRealStatus = "0";
                    EvtatixAccoutBiz.Proxy.Insert(payInfo);
                }

                objResult.Status = 1;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the caller gets Status 0 with no Msg.
                LogConfig.LogHelper.SetDebugLogAsync("人工确认保存享钱支付结果 单号：" + str_ticketNo + "异常" + ex.Message);
            }

            return objResult;
        }
    }
}
