/*
 * Builds the data a client needs before it starts an Evtatix payment for a sheet, taking its input
 * from a dynamic request object. The single POST action checks the sheet id, the amount, the
 * caller-supplied customer keys and that an enabled payment method named 享钱支付 exists. It then
 * branches on the sheet id's first two characters to load the sheet and its branch, and to learn
 * whether pay info already exists for that sheet. On success it returns these in an anonymous
 * object in Data; every rejection returns early with a message instead.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Account;
using PelmeRa.Bll.Retail;
using PelmeRa.Model;
using PelmeRa.Model.Account;
using PelmeRa.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Account
{
    public partial class AccountEvtatixPayController : Page.BasePageController
    {
        /// <summary>
        /// Returns Status 0 with a message at the first failed check. On success it returns Status
        /// 1, and Data holds the payment choices, the sheet id, the branch as "[id]name", the
        /// amount, the pay-info flag, the default type and the caller's Evtatix settings echoed
        /// back.
        /// </summary>
        [HttpPost]
        public ObjResult GetSheetData(dynamic obj)
        {
            // Status starts at 0, so each early return reports failure without setting it again.
            var result = new ObjResult { Status = 0 };
            string ckey = obj.Account_Evtatix_CustBranchId;
            string bkey = obj.Account_Evtatix_CustKey;
            string defaultPayType = obj.Account_Evtatix_DefaultType;
            string page = obj.Page;
            string sheetId = BaseUtil.VarToStr(obj.SheetId);

            // At least two characters are needed because the prefix is cut with Substring(0, 2)
            // below; for example, "Y" is rejected here rather than throwing.
            if (sheetId.Length < 2)
            {
                result.Msg = "单据编码不能为空。";
                return result;
            }
            double payAmt = BaseUtil.VarToFloat(obj.PayAmt, 2);
            if (payAmt <= 0)
            {
                result.Msg = "支付金额必须大于0。";
                return result;
            }
            // The upper-cased prefix chooses the switch case; for example, "yh0001" becomes "YH".
            string sheetType = sheetId.Substring(0, 2).ToUpper();
            // Both customer keys must be non-empty. Only the message differs: CS sheets point to
            // the store setting and every other sheet type to the settlement setting.
            if (BaseUtil.IsEmpty(ckey) || BaseUtil.IsEmpty(bkey))
            {
                if (sheetType == "CS")
                {
                    result.Msg = "零售-门店享钱设置中未配置对应门店的享钱信息，不允许使用享钱支付。";
                    return result;
                }
                else
                {
                    result.Msg = "结算设置中未配置享钱信息，不允许使用享钱支付。";
                    return result;
                }
            }
            // An empty or null list and a list with no enabled match (checked below) give the same
            // message.
            List<Payment> payMents = EntityBiz<PaymentBiz, Payment>.Proxy.getAllPayment();
            if (payMents == null || payMents.Count < 1)
            {
                result.Msg = "请确认支付方式[享钱支付]已在后台开启。";
                return result;
            }
            // Requires an enabled payment whose Name equals the literal exactly. This list is used
            // only for the check.
            List<Payment> serverPayWay = payMents.Where(x => x.Flag && "享钱支付".Equals(x.Name)).ToList();
            if (serverPayWay == null || serverPayWay.Count < 1)
            {
                result.Msg = "请确认支付方式[享钱支付]已在后台开启。";
                return result;
            }
            // The default choices are the payments with id X1 or X2, compared case-insensitively.
            // The CS case replaces this list.
            List<Payment> evtatixPayWay = payMents.Where(x => x.Id.ToUpper() == "X1" || x.Id.ToUpper() == "X2").ToList();
            string evtatixDefaultPayWay = "";
            switch (sheetType)
            {
                case "YH":
                    {
                        EnquiryRequest info = EntityBiz<EnquiryRequestBiz, EnquiryRequest>.Proxy.Load(sheetId);
                        evtatixDefaultPayWay = "";
                        // Only an unapproved sheet continues. For YH the default type stays empty,
                        // and the amount returned is the sheet's own Amount rather than payAmt.
                        if (!info.ApproveFlag && payAmt > 0)
                        {
                            Branch bEntity = EntityBiz<BranchBiz, Branch>.Proxy.Load(info.BranchId);
                            bool IsExistBranchInfo = EntityBiz<EvtatixAccoutBiz, evtatix_t_account_pay_info>.Proxy.IsExistId(info.Id);
                            result.Data = new { PayWay = evtatixPayWay, SheetId = info.Id, BranchId = bEntity.Id, BranchName = "[" + bEntity.Id + "]" + bEntity.Name, Amount = info.Amount, IsExistBranchInfo = IsExistBranchInfo, DefaultType = evtatixDefaultPayWay, CustBranchId = obj.Account_Evtatix_CustBranchId, CustKey = obj.Account_Evtatix_CustKey, EvtatixDefaultType = obj.Account_Evtatix_DefaultType, DefaultPayType = defaultPayType };
                        }
                        else
                        {
                            result.Msg = "单据已审核或者金额为0。";
                            return result;
                        }

                    }
                    break;
                case "CY":
                    {
                        CustAdvReceipt info = EntityBiz<CustAdvReceiptBiz, CustAdvReceipt>.Proxy.Load(sheetId);
                        // Each detail's PayWay is trimmed before comparing, so " X1 " matches. A
                        // sheet with no such detail is rejected.
                        List<CustAdvReceiptEntry> infos = info.Details.Where(x => BaseUtil.VarToStr(x.PayWay, "").Trim() == "X1" || BaseUtil.VarToStr(x.PayWay, "").Trim() == "X2").ToList();
                        if (infos == null || infos.Count < 1)
                        {
                            result.Msg = "获取付款明细失败。";
                            return result;
                        }
                        else
                        {
                            // The first matching detail supplies the default type, taken from
                            // PayWay without trimming.
                            evtatixDefaultPayWay = infos[0].PayWay;
                        }
                        if (!info.ApproveFlag && payAmt > 0)
                        {
                            Branch bEntity = EntityBiz<BranchBiz, Branch>.Proxy.Load(info.BranchId);
                            bool IsExistBranchInfo = EntityBiz<EvtatixAccoutBiz, evtatix_t_account_pay_info>.Proxy.IsExistId(info.Id);
                            // Unlike YH, the amount returned here is the requested payAmt.
                            result.Data = new { PayWay = evtatixPayWay, SheetId = info.Id, BranchId = bEntity.Id, BranchName = "[" + bEntity.Id + "]" + bEntity.Name, Amount = payAmt, IsExistBranchInfo = IsExistBranchInfo, DefaultType = evtatixDefaultPayWay, CustBranchId = obj.Account_Evtatix_CustBranchId, CustKey = obj.Account_Evtatix_CustKey, EvtatixDefaultType = obj.Account_Evtatix_DefaultType, DefaultPayType = defaultPayType };
                        }
                        else
                        {
                            result.Msg = "单据已审核或者金额为0。";
                            return result;
                        }
                    }
                    break;
                case "CS":
                    {
                        CustSettle info = EntityBiz<CustSettleBiz, CustSettle>.Proxy.Find(sheetId);
                        // The SalesTicket page skips the approval check and the pay-info lookup.
                        // The branch and pay way come from the request, IsExistBranchInfo is
                        // false, and SheetId is echoed as sent.
                        if (page == "SalesTicket")
                        {
                          evtatixDefaultPayWay = obj.PayWay;
                          // The choices narrow to payments whose id equals the given pay way,
                          // ignoring case. If none match, the list is empty rather than an error.
                          evtatixPayWay = payMents.Where(x => x.Id.ToUpper() == evtatixDefaultPayWay.ToUpper()).ToList();
                          string bId = obj.BranchId;
                          Branch bEntity = EntityBiz<BranchBiz, Branch>.Proxy.Load(bId);
                          result.Data = new { PayWay = evtatixPayWay, SheetId = sheetId, BranchId = bEntity.Id, BranchName = "[" + bEntity.Id + "]" + bEntity.Name, Amount = payAmt, IsExistBranchInfo = false, DefaultType = evtatixDefaultPayWay, CustBranchId = obj.Account_Evtatix_CustBranchId, CustKey = obj.Account_Evtatix_CustKey, EvtatixDefaultType = obj.Account_Evtatix_DefaultType, DefaultPayType = defaultPayType };
                        }
                        else
                        {
                            if (!info.ApproveFlag && payAmt > 0)
                            {
                                // On other pages the pay way stored on the sheet becomes both the
                                // default type and the filter for the choices.
                                evtatixDefaultPayWay = info.PayWay;
                                evtatixPayWay = payMents.Where(x => x.Id.ToUpper() == evtatixDefaultPayWay.ToUpper()).ToList();
                                Branch bEntity = EntityBiz<BranchBiz, Branch>.Proxy.Load(info.BranchId);
                                bool IsExistBranchInfo = EntityBiz<EvtatixAccoutBiz, evtatix_t_account_pay_info>.Proxy.IsExistId(info.Id);
                                result.Data = new { PayWay = evtatixPayWay, SheetId = info.Id, BranchId = bEntity.Id, BranchName = "[" + bEntity.Id + "]" + bEntity.Name, Amount = payAmt, IsExistBranchInfo = IsExistBranchInfo, DefaultType = evtatixDefaultPayWay, CustBranchId = obj.Account_Evtatix_CustBranchId, CustKey = obj.Account_Evtatix_CustKey, EvtatixDefaultType = obj.Account_Evtatix_DefaultType, DefaultPayType = defaultPayType };
                            }
                            else
                            {
                                result.Msg = "单据已审核或者金额为0。";
                                return result;
                            }
                        }
                    }
                    break;
                // Any other prefix is rejected.
                default:
                    {
                        result.Msg = "当前单据不支持享钱支付。";
                        return result;
                    }
            }
            // Reached only after a case has assigned Data.
            result.Status = 1;
            return result;
        }
    }
}
