/*
 * Exposes member-account operations to the point-of-sale client as Web API actions. Each action
 * takes query parameters or a posted request object, passes the values to a BaseInfoServ,
 * ShopSheetServ or VipBiz call, and reshapes the result for the reply. Query results that come
 * back as a DataSet or DataTable are turned into entity lists with ToEntityList. Single-record
 * lookups return the first row, or a new empty entity when nothing matches. Service calls that
 * report extra values through out or ref parameters have those values copied into a response
 * object. The Sync-style list endpoints return the rows together with the MaxFlowId that the
 * service reports.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.Http;
using ElleRio;
using ElleRio.Api;
using ElleRio.BaseInfo;
using ElleRio.Sheet;
using MireLio.BLL.Shop;
using MireLio.BLL.Vip;
using ZalvoRa.Core;

namespace PelmeRa.Web.PosApi.Controllers
{
    /// <summary>
    /// Holds no fields of its own, so each action works only from its arguments and the service it
    /// calls. No action depends on another action having run first.
    /// </summary>
    public class VipController : BaseApiController
    {
        /// <summary>
        /// 获取档口会员打印服务
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        [HttpGet]
        public string GetVipPrintService(string key)
        {
            // Passes the key through unchanged and returns the service's string without reading
            // it.
            return ShopSheetServ.GetVipPrintServ(key);
        }

        /// <summary>
        /// 积分兑换
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        public IntegralExchangeResponse IntegralExchange(IntegralExchangeRequest request)
        {
            // The initial empty list is only a placeholder. It is an out argument, so the service
            // must assign it before returning, and this starting value is never what the response
            // carries.
            List<string> GiftList = new List<string>();
            // Object initializer assignments run in the order written. Result is evaluated first,
            // which runs the exchange and fills GiftList through the out parameter. The GiftList
            // assignment below therefore picks up the list the service produced, for example the
            // gifts actually granted for the requested integral.
            return new IntegralExchangeResponse
            {
                Result = ShopSheetServ.IntegralExchange(request.BranchId, request.VipId,
                    request.Integral, request.OperId, request.GiftList, 
                    out GiftList, request.IsYs),
                GiftList = GiftList
            };
        }

        /// <summary>
        /// 发送验证码  
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public int SendAuthCode(SendAuthCodeResponse request)
        {
            // The posted body is bound to SendAuthCodeResponse, and its six fields are forwarded
            // in this order: operator, member, verification code, branch name, message type,
            // operation type name. The int the service returns goes back as it is.
            return BaseInfoServ.SendAuthCode(request.OperId, request.VipId, request.VerCode, request.BranchName,
                request.MessageType, request.OperateTypeName);
        }

        /// <summary>
        /// 获取流水充值优惠上限
        /// </summary>
        /// <param name="vipId"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetRechargeStagingLimitFlow(string vipId)
        {
            // Stays null unless the first table has at least one row. When the service finds no
            // limits, the client receives null rather than an empty table.
            DataTable result = null;
            DataSet ds = BaseInfoServ.GetRechargeStagingLimitFlow(vipId);
            // Only the first table of the set is used. Any further tables the service returns are
            // ignored.
            if (ds != null && ds.Tables != null && ds.Tables[0].Rows.Count > 0)
            {
                result = ds.Tables[0];
            }
            return result;
        }

        [HttpGet]
        public GetVipRetailIndentByStrResponse GetVipRetailIndentByStr(string str)
        {
            // Holds both the service data and the member id that the service resolves from the
            // input string.
            GetVipRetailIndentByStrResponse result = new GetVipRetailIndentByStrResponse();
            string VipId = string.Empty;
            // The service reports the member id through an out parameter while returning the
            // matching data. Both are copied into one response object, so the client gets them in
            // a single call.
            result.Data = BaseInfoServ.GetVipRetailIndentByStr(str, out VipId);
            result.VipId = VipId;
            return result;
        }

        [HttpGet]
        public DataTable GetGiftByIntegralExchange(string vipId, string branchId, string vipClsId, double integral, string strWhere,
            string itemBrandId, string itemClsId)
        {
            // All seven filters, including the free-form strWhere, are forwarded as received. The
            // resulting table is returned without conversion.
            return ShopSheetServ.GetGiftByIntegralExchange(vipId, branchId, vipClsId, integral, strWhere, itemBrandId, itemClsId);
        }

        [HttpGet]
        public double GetVipOnGiftNumberHasExchange(string branchId, string vipId, string itemid, string barcode)
        {
            // Starts at zero, but the value is replaced by the service result. On failure the
            // exception propagates, so this zero is not returned in that case.
            double giftnbr = 0;
            try
            {
                giftnbr = ShopSheetServ.GetVipOnGiftNumberHasExchange(branchId, vipId, itemid, barcode);
            }
            catch (Exception ex)
            {
                // Rethrows whatever the service raised, so the caller sees the failure instead of
                // a count.
                throw ex;
            }
            return giftnbr;
        }

        [HttpGet]
        public RetailCustomerEntity GetCusInfoByMobile(string Mobile)
        {
            // Starts empty so that the Count check below works even when the service returns no
            // rows.
            List<RetailCustomerEntity> list = new List<RetailCustomerEntity>();
            DataSet ds = BaseInfoServ.GetCusInfoByMobile(Mobile);
            if (ds != null && ds.Tables != null && ds.Tables[0].Rows.Count > 0)
            {
                list = MireLio.Common.XmlSendResult.ToEntityList<RetailCustomerEntity>(ds.Tables[0]);
            }
            // When no customer matches the mobile number, a new entity with default field values
            // is returned instead of null. If several rows match, only the first is returned.
            if (list.Count <= 0)
            {
                return new RetailCustomerEntity();
            }
            return list[0];
        }

        [HttpPost]
        public bool ReturnSmallChangeByVipId(ReturnSmallChangeByVipIdRequest request)
        {
            // The service call returns nothing that is checked here. Any failure shows up only as
            // an exception.
            ShopSheetServ.ReturnSmallChangeByVipId(request.VipId, request.SmallChange, request.OperId, request.BranchId);
            // True means only that the call completed without throwing.
            return true;

        }

        [HttpGet]
        public GetVipCostUserCountResponse GetVipCostUserCount(string sheetNo)
        {
            // Starts empty and is passed by ref, so the service can write an error message into
            // it. ErrMsg in the response is empty when the service leaves it untouched.
            string msg = string.Empty;
            // Data is assigned before ErrMsg, so msg has already been updated by the service when
            // ErrMsg reads it.
            return new GetVipCostUserCountResponse
            {
                Data = BaseInfoServ.GetVipCostUserCount(sheetNo, ref msg),
                ErrMsg = msg
            };
        }

        [HttpGet]
        public int GetVipConsumeItemDaySum(string VipId,string ItemId)
        {
            // Returns the service's count for the given member and item as it is, with no
            // conversion.
            return BaseInfoServ.GetVipConsumeItemDaySum(VipId, ItemId);
        }

        [HttpGet]
        public int GetVipTimesOnRechargeScheme(string vipId, string RechargeSchemeId)
        {
            // Forwards the member id and recharge scheme id and returns the service's int
            // directly.
            return BaseInfoServ.GetVipTimesOnRechargeScheme(vipId, RechargeSchemeId);
        }

        [HttpGet]
        public string GetVipPointTip(string VipId, string BranchId)
        {
            // Returns the tip text built by the service for this member and branch.
            return BaseInfoServ.GetVipPointTip(VipId, BranchId);
        }

        [HttpGet]
        public Dictionary<string, string> VipProInfoById(string vipId)
        {
            // The dictionary from the service is serialized as it is, with no filtering.
            return BaseInfoServ.VipProInfoById(vipId);
        }

        [HttpGet]
        public List<VipConsumeItemEntity> GetVipConsumeItem(string VipId)
        {
            // An empty list, never null, is returned when the table is null or has no rows.
            List<VipConsumeItemEntity> result = new List<VipConsumeItemEntity>();
            DataTable dt = BaseInfoServ.GetVipConsumeItem(VipId);
            // Converts to entities only when there is at least one row.
            if (dt != null &&dt.Rows.Count>0)
            {
                result = MireLio.Common.XmlSendResult.ToEntityList<VipConsumeItemEntity>(dt);
            }
            return result;
        }

        [HttpGet]
        public SyncListResponse<NoneMatterCardBranchVipEntity> GetNoneMatterCardBranchVip(int flowId, string key, string branchId)
        {
            // Filled by the service through an out parameter. It becomes the MaxFlowId of the
            // response.
            int maxFlowId = 0;
            var result = new SyncListResponse<NoneMatterCardBranchVipEntity>();
            // Only flowId reaches the service. The rows come from the first table of the returned
            // set.
            var dts = BaseInfoServ.GetNoneMatterCardBranchVip(flowId, out maxFlowId);
            result.List = MireLio.Common.XmlSendResult.ToEntityList<NoneMatterCardBranchVipEntity>(dts.Tables[0]);
            result.MaxFlowId = maxFlowId;
            return result;
        }

        [HttpGet]
        public bool ExistsRechargeStagingLimitFlow(string vipId)
        {
            // Returns the service's yes or no for whether this member has recharge limit records.
            return BaseInfoServ.ExistsRechargeStagingLimitFlow(vipId);
        }

        [HttpPost]
        public UploadPaidVipResponse UploadPaidVip(UploadPaidVipRequest request)
        {
            // These five locals receive the service's out values. The object initializer assigns
            // Result first, so each value is set before it is copied into the response.
            double VipReturnAmt;
            double VipFinalAmt;
            double VipReturnIntegral;
            double VipFinalIntegral;
            string VipGiftTicketIds;
            return new UploadPaidVipResponse
            {
                Result = BaseInfoServ.UploadPaidVip(request.Vip, request.OperId, out VipReturnAmt, out VipFinalAmt,
                                                    out VipReturnIntegral, out VipFinalIntegral, out VipGiftTicketIds),
                VipReturnAmt = VipReturnAmt,
                VipFinalAmt = VipFinalAmt,
                VipReturnIntegral = VipReturnIntegral,
                VipFinalIntegral = VipFinalIntegral,
                VipGiftTicketIds = VipGiftTicketIds
            };
        }

        [HttpGet]
        public bool UpdateVipFaceId(string vipId, string faceId)
        {
            // Both ids go to the service unchanged. The bool it returns is passed straight back.
            return BaseInfoServ.UpdateVipFaceId(vipId, faceId);
        }

        [HttpPost]
        public bool ChangeVipPwd(ChangeVipPwdRequest request)
        {
            // Only the member id and the new password from the request body are forwarded.
            return BaseInfoServ.ChangeVipPwd(request.VipId, request.NewPW);
        }

        [HttpGet]
        public List<VipPointPromotionEntity> GetVipPointList(string VipId, string BranchId)
        {
            // These three lists stay empty when the data set is missing or has no promotion rows,
            // and an empty promotion list is then returned.
            List<VipPointPromotionEntity> list = new List<VipPointPromotionEntity>();
            List<BuyItem> buyItems = new List<BuyItem>();
            List<GiftItem> giftItems = new List<GiftItem>();
            DataSet ds = BaseInfoServ.GetVipPoint(VipId, BranchId);
            // Needs at least three tables, holding promotions, buy items and gift items, and at
            // least one promotion row. Otherwise nothing is converted.
            if (ds != null && ds.Tables != null && ds.Tables.Count > 2 && ds.Tables[0].Rows.Count > 0)
            {
                DataTable dt = ds.Tables[0];
                DataTable dt1 = ds.Tables[1];
                DataTable dt2 = ds.Tables[2];
                list = MireLio.Common.XmlSendResult.ToEntityList<VipPointPromotionEntity>(dt);
                buyItems = MireLio.Common.XmlSendResult.ToEntityList<BuyItem>(dt1);
                giftItems = MireLio.Common.XmlSendResult.ToEntityList<GiftItem>(dt2);
                // Attaches to each promotion the buy and gift rows whose SheetId equals the
                // promotion Id. For example, promotion P01 with buy rows for sheets P01, P01 and
                // P02 gets two buy items. Each promotion scans both item lists in full.
                foreach (VipPointPromotionEntity entity in list)
                {

                    entity.BuyItems = buyItems.FindAll(p =>
                    {
                        // Both sides go through BaseUtil.VarToStr before comparing, so the match
                        // is done on their string forms.
                        return BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.SheetId);
                    });

                    entity.GiftItems = giftItems.FindAll(p =>
                    {
                        return BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.SheetId);
                    });
                }
            }
            return list;
        }


        [HttpPost]
        public int VipResetPW(VipResetPWRequest request)
        {
            // A missing NumType is replaced with an empty string before the call, so the service
            // never receives null for it.
            if (string.IsNullOrEmpty(request.NumType))
            {
                request.NumType = "";
            }
            // VipBiz, not BaseInfoServ, handles the reset. Its int result is returned unchanged.
            return VipBiz.VipResetPW(request.VipId, request.CardId, request.NewPW, request.NumType);
        }

        [HttpGet]
        public GetVipDayMonthRetailNumResponse GetVipDayMonthRetailNum(bool isGift, string ItemId, string Barcode, string VipId, 
            string PromotionId)
        {
            // These four locals start at zero and are then set by the service's out parameters.
            // They report day, month and between-period limit quantities and the limited-times
            // count for the item or barcode.
            double VipDayLimitNum = 0;
            double VipMonthLimitNum = 0;
            double VipBetweenLimitNum = 0;
            int LimitedTimes = 0;
            // The return value is not used. Only the out values reach the response.
            BaseInfoServ.GetVipDayMonthRetailNum(isGift, ItemId, Barcode, VipId, PromotionId, 
                out VipDayLimitNum, out VipMonthLimitNum, out VipBetweenLimitNum, out LimitedTimes);
            return new GetVipDayMonthRetailNumResponse
            {
                VipDayLimitNum = VipDayLimitNum,
                VipMonthLimitNum = VipMonthLimitNum,
                VipBetweenLimitNum = VipBetweenLimitNum,
                LimitedTimes = LimitedTimes
            };
        }

        [HttpGet]
        public VipMEntity GetVipInfoById(string VipId)
        {
            // Same lookup pattern as the customer lookup: the first matching row, or an empty
            // entity when the id matches nothing.
            List<VipMEntity> list = new List<VipMEntity>();
            DataTable dt = BaseInfoServ.GetVipInfoById(VipId);
            if (dt != null && dt.Rows.Count > 0)
            {
                list = MireLio.Common.XmlSendResult.ToEntityList<VipMEntity>(dt);
            }
            if (list.Count <= 0)
            {
                return new VipMEntity();
            }
            return list[0];
        }

        [HttpGet]
        public List<VipMEntity> GetVipByInputStr(string key, bool isIdentity = false, bool isNotByName = false, string Retail_Vip_ReaderCardFlag = "0", string mobile = "")
        {
            // Both an explicit empty value and a missing one become "0", the same value as the
            // parameter default.
            if (string.IsNullOrEmpty(Retail_Vip_ReaderCardFlag))
            {
                Retail_Vip_ReaderCardFlag = "0";
            }
            List<VipMEntity> list = new List<VipMEntity>();
            // All five search options are forwarded. Every matching row becomes an entity, in the
            // order the service returns them.
            DataTable dt = BaseInfoServ.GetVipByInputStr(key, isIdentity, isNotByName, Retail_Vip_ReaderCardFlag, mobile);
            if (dt != null && dt.Rows.Count > 0)
            {
                list = MireLio.Common.XmlSendResult.ToEntityList<VipMEntity>(dt);
            }
            return list;
        }

        [HttpPost]
        public string GiftUseById(GiftUseByIdRequest req)
        {
            // Forwards the posted gift list with the member and retail sheet ids. The string
            // returned by the service is passed back.
            return BaseInfoServ.GiftUseById(req.GiftList, req.VipId, req.RetailSheetId);
        }

        [HttpGet]
        public double GetMaxPresentAmt(double amount, string vipId)
        {
            // Receives the service's message through the out parameter. The message is not passed
            // on to the client, which gets only the amount.
            string msg;
            return ShopSheetServ.GetMaxPresentAmt(amount, vipId, out msg);
        }

        [HttpGet]
        public List<RechargeLimitSummaryEntity> GetRechargeLimitSummary(string vipId, bool isSelectAll)
        {
            // Stays empty unless the data set has at least two tables.
            List<RechargeLimitSummaryEntity> list = new List<RechargeLimitSummaryEntity>();
            List<RechargeAmountLimitEntity> limitList = new List<RechargeAmountLimitEntity>();
            DataSet ds = BaseInfoServ.GetRechargeLimitSummary(vipId, isSelectAll);
            // The first table holds the scheme summaries and the second holds the per-scheme limit
            // rows.
            if (ds != null && ds.Tables.Count > 1)
            {
                list = MireLio.Common.XmlSendResult.ToEntityList<RechargeLimitSummaryEntity>(ds.Tables[0]);
                limitList = MireLio.Common.XmlSendResult.ToEntityList<RechargeAmountLimitEntity>(ds.Tables[1]);
                // The limit rows are attached only when the second table produced at least one
                // entity. Otherwise each summary keeps the LimitDetail value that came out of the
                // conversion.
                if (limitList != null && limitList.Count > 0)
                {
                    foreach (RechargeLimitSummaryEntity summary in list)
                    {
                        summary.LimitDetail = new List<RechargeAmountLimitEntity>();
                        // Groups limit rows by RechargeSchemeId using string equality. For
                        // example, summaries for schemes A and B with limit rows A, A and C get
                        // two details and none.
                        var details = (from x in limitList
                                       where x.RechargeSchemeId == summary.RechargeSchemeId
                                       select x).ToList();
                        summary.LimitDetail = details;
                    }
                }
            }
            return list;
        }

        [HttpGet]
        public List<VipLimitCashFlowEntity> GetVipLimitCashFlow(string retailId)
        {
            // An empty list is returned when the data set is null or has no tables.
            List<VipLimitCashFlowEntity> lst = new List<VipLimitCashFlowEntity>();
            DataSet ds = BaseInfoServ.GetVipLimitCashFlow(retailId);
            if (ds != null && ds.Tables.Count > 0)
            {
                // Only the first table is converted. Rows are returned in the order the service
                // supplies them.
                lst = MireLio.Common.XmlSendResult.ToEntityList<VipLimitCashFlowEntity>(ds.Tables[0]);
            }
            return lst;
        }


        [HttpGet]
        public bool IsExistMobile(string vipId,string mobile)
        {
            // Returns the service's answer for this member id and mobile pair.
            return BaseInfoServ.IsExistMobile(vipId, mobile);
        }

        [HttpGet]
        public System.Data.DataTable GetVipOldByInputStr(string key)
        {
            // The raw table from the service is serialized as it is.
            return BaseInfoServ.GetVipOldByInputStr(key);
        }


        [HttpPost]
        public bool UpdateVipBalanceByIC(UpdateVipBalanceByICRequest req)
        {
            // The service result is not checked. Completion without an exception is the only
            // success signal.
            BaseInfoServ.UpdateVipBalanceByIC(req.VipId, req.Balance, req.Ebalance);
            return true;
        }

        [HttpGet]
        public List<VipGradientIntegralEntity> GetVipGradientIntegralList()
        {
            // Takes the table from the service and converts every row, with no parameters and no
            // row-count check.
            return MireLio.Common.XmlSendResult.ToEntityList<VipGradientIntegralEntity>(BaseInfoServ.GetVipGradientIntegralList());
        }

        [HttpPost]
        public List<VipRechargeEntity> InsertVipRechargeEntitys(InsertVipRechargeEntitysRequest req)
        {
            List<VipRechargeEntity> list = req.List;
            string key = req.Key;
            // Passed by ref as null. The service may replace it with the serial numbers it found
            // duplicated.
            List<string> duplicateList = null;//重证流水单号
            var lst = ShopSheetServ.InsertVipRechargeEntitys(list, ref duplicateList);
            // Any reported duplicate turns the whole call into an exception. The entities returned
            // by the service are then not sent back.
            if (duplicateList != null && duplicateList.Count > 0)
            {
                StringBuilder duplicateSb = new StringBuilder();
                // Builds the message body with one duplicate serial number per line, after a
                // leading newline.
                duplicateList.ForEach(t =>
                {
                    duplicateSb.AppendLine(t);
                });
                throw new Exception(string.Format("会员充值单存在重复产生的流水单号:{0}{1}", Environment.NewLine, duplicateSb));
            }
            return lst;
        }

        [HttpPost]
        public List<VipRechargeEntity> InsertVipRechargeEntity(InsertVipRechargeEntitysRequest req)
        {
            List<VipRechargeEntity> list = req.List;
            List<string> duplicateList = null;//重证流水单号
            // Same duplicate handling as the batch endpoint above, but this calls the singular
            // InsertVipRechargeEntity service method.
            var lst = ShopSheetServ.InsertVipRechargeEntity(list, ref duplicateList);
            if (duplicateList != null && duplicateList.Count > 0)
            {
                StringBuilder duplicateSb = new StringBuilder();
                duplicateList.ForEach(t =>
                {
                    duplicateSb.AppendLine(t);
                });
                throw new Exception(string.Format("会员充值单存在重复产生的流水单号:{0}{1}", Environment.NewLine, duplicateSb));
            }
            return lst;
        }

        [HttpGet]
        public bool IsCredit(string vipId, string operId)
        {
            // Returns the service's bool for this member and operator.
            return BaseInfoServ.IsCredit(vipId, operId);
        }

        [HttpPost]
        public bool ReturnCard(ReturnCardRequest req)
        {
            // Forwards the nine posted fields in this order: member, deposit, balance, refund paid
            // amount, integral, total consumption amount, operator, operator branch and duty time.
            return BaseInfoServ.ReturnCard(req.VipId, req.Deposit, req.BalanceAmt, req.ReturnPayAmt, req.Integral, req.TotalConsAmt, req.OperId, req.OperBranchId, req.DutyTime);
        }

        [HttpGet]
        public bool isFirstDeposit(string vipId)
        {
            bool result = false;
            try
            {
                // Returns the service's result when it succeeds.
                result = BaseInfoServ.isFirstDeposit(vipId);
            }
            catch (Exception ex)
            {
                result = false;
                // The false assigned just before is never returned, because the exception is
                // rethrown to the caller.
                throw ex;
            }
            return result;
        }

        [HttpPost]
        public bool InsertVipCashFlowAndUpdateBalance(VipCashFlowEntity vipCashFlow)
        {
            try
            {
                // Returns true only after the service call returns. A failure reaches the caller
                // as the rethrown exception.
                BaseInfoServ.InsertVipCashFlowAndUpdateBalance(vipCashFlow);
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        [HttpPost]
        public int ChangeVipCard(ChangeVipCardRequest req)
        {
            // Forwards the new and old member ids with the branch, operator, poundage and duty
            // time. The service's int is returned unchanged.
            return BaseInfoServ.ChangeVipCard(req.NewVipId, req.OldVipId,
                req.DispenseBranch, req.OperId, req.Poundage, req.DutyTime);
        }

        [HttpGet]
        public int ChangeVipCardByBak(string NewVipId, string OldVipId, string Integral, string DispenseBranch, string OperId, string BalanceAmt, string Num1)
        {
            // All seven values arrive as query strings, including Integral, BalanceAmt and Num1,
            // and go to the service without parsing.
            return BaseInfoServ.ChangeVipCardByBak(NewVipId, OldVipId, Integral, DispenseBranch, OperId, BalanceAmt, Num1);
        }


        [HttpGet]
        public List<RetailEntityS> GetVipConsumeDetailEntity(string VipId, string begindate, string EndDate, string BranchId, string OperId)
        {
            // Unlike the other list lookups, only null is checked here, so a table with no rows is
            // still passed to ToEntityList.
            List<RetailEntityS> list = new List<RetailEntityS>();
            DataTable dt = BaseInfoServ.GetVipConsumeDetailEntity(VipId, begindate, EndDate, BranchId, OperId);
            if (dt != null)
            {
                list = MireLio.Common.XmlSendResult.ToEntityList<RetailEntityS>(dt);
            }
            return list;
        }

        [HttpGet]
        public List<VipCashFlowEntity> GetVipCashFlow(string BeginDate, string EndDate, string operId, string VipId)
        {
            List<VipCashFlowEntity> list = new List<VipCashFlowEntity>();
            // An empty list is returned when the table is null or has no rows.
            DataTable dt = BaseInfoServ.GetVipCashFlow(BeginDate, EndDate, operId, VipId);
            if (dt != null && dt.Rows.Count > 0)
            {
                list = MireLio.Common.XmlSendResult.ToEntityList<VipCashFlowEntity>(dt);
            }
            return list;
        }

        [HttpGet]
        public System.Data.DataTable GetVipChangeFlow(string VipId, string BeginDate, string EndDate, string BranchId, string OperId)
        {
            // The table from the service is returned as it is, with all five filters forwarded.
            return BaseInfoServ.GetVipChangeFlow(VipId, BeginDate, EndDate, BranchId, OperId);
        }

        [HttpGet]
        public string CutoverVipInfo(string key)
        {
            // Forwards the key and returns the service's string unchanged.
            return BaseInfoServ.CutoverVipInfo(key);
        }

        [HttpGet]
        public DataSet GetVipList(string where)
        {
            // The where text goes to the service exactly as received. The whole data set is
            // returned.
            return BaseInfoServ.GetVipList(where);
        }

        [HttpGet]
        public VipMEntity GetVipBaseInfo(string VipId)
        {
            // Uses the first table of the set. The reply is the first row, or an empty entity when
            // no row matches.
            List<VipMEntity> list = new List<VipMEntity>();
            DataSet ds = BaseInfoServ.GetVipBaseInfo(VipId);
            if (ds != null && ds.Tables != null && ds.Tables[0].Rows.Count > 0)
            {
                list = MireLio.Common.XmlSendResult.ToEntityList<VipMEntity>(ds.Tables[0]);
            }
            if (list.Count <= 0)
            {
                return new VipMEntity();
            }
            return list[0];
        }

        [HttpPost]
        public OpenVipCardResponse OpenVipCard(OpenVipCardRequest req)
        {
            // The plain values and the Vip-prefixed values are two separate sets of out results
            // from the same call. Both sets are copied into the response after Result is
            // evaluated.
            double ReturnAmt, FinalAmt, ReturnIntegral, FinalIntegral;
            string GiftTicketIds;
            double VipReturnAmt, VipFinalAmt, VipReturnIntegral, VipFinalIntegral;
            string VipGiftTicketIds;
            return new OpenVipCardResponse
            {
                Result = BaseInfoServ.OpenVipCard
                (req.Vip, req.PaidFlag, req.OperId, out ReturnAmt, out FinalAmt, out ReturnIntegral, out FinalIntegral, 
                out GiftTicketIds, out VipReturnAmt, out VipFinalAmt, out VipReturnIntegral, out VipFinalIntegral, out VipGiftTicketIds),
                ReturnIntegral = ReturnIntegral,
                ReturnAmt = ReturnAmt,
                FinalIntegral = FinalIntegral,
                FinalAmt = FinalAmt,
                GiftTicketIds = GiftTicketIds,
                VipReturnAmt = VipReturnAmt,
                VipFinalAmt = VipFinalAmt,
                VipReturnIntegral = VipReturnIntegral,
                VipFinalIntegral = VipFinalIntegral,
                VipGiftTicketIds = VipGiftTicketIds
            };
        }

        [HttpGet]
        public System.Data.DataTable GetVipIntegralChange(string vipId, string branchId, string vipClsId, double integral)
        {
            try
            {
                // Returns the service table. Any exception is rethrown to the client.
                return ShopSheetServ.GetVipIntegralChange(vipId, branchId, vipClsId, integral);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        [HttpPost]
        public bool IntegralTransfer(IntegralTransferRequest request)
        {
            // The seven request fields are forwarded in the service's parameter order: branch,
            // member, integral, transfer amount, transfer flag, encrypted balance and operator.
            return ShopSheetServ.IntegralTransfer(request.branchId, request.vipId, request.integral, request.TransAmt,
                request.TransFlag, request.EncryBalance, request.operId);
        }

        [HttpPost]
        public bool MakeLost(MakeLostRequest req)
        {
            // Records the loss for this member with the operator, branch and reason from the
            // request.
            return BaseInfoServ.MakeLost(req.VipId, req.OperId, req.BranchId, req.Reason);
        }

        [HttpPost]
        public bool DeLost(DeLostRequest req)
        {
            // Takes the same four fields as MakeLost, but calls the DeLost service method.
            return BaseInfoServ.DeLost(req.VipId, req.OperId, req.BranchId, req.Reason);
        }

        [HttpPost]
        public int MergeVipCard(MergeVipCardRequest req)
        {
            // Passes the main card's id and balance together with the child card ids. The
            // service's int result is returned unchanged.
            return BaseInfoServ.MergeVipCard(req.MainVipId, req.MainVipBalance, req.ChildVipIds, req.BranchId, req.OperId, req.DutyTime);
        }

        [HttpGet]
        public List<VipMEntity> GetVipInfoByMobile(string VipId)
        {
            // Every matching row is returned, not only the first, so several entities can come
            // back for one input.
            List<VipMEntity> list = new List<VipMEntity>();
            DataTable dt = BaseInfoServ.GetVipInfoByMobile(VipId);
            if (dt != null && dt.Rows.Count > 0)
            {
                list = MireLio.Common.XmlSendResult.ToEntityList<VipMEntity>(dt);
            }
            return list;
        }

        [HttpPost]
        public bool UpdateVipPhotoInfo(UpdateVipPhotoInfoRequest req)
        {
            // Forwards the photo data and the Str field. The service's bool is returned.
            return BaseInfoServ.UpdateVipPhotoInfo(req.VipPhoto, req.Str);
        }

        [HttpPost]
        public OpenNoneMatterCardResponse OpenNoneMatterCard(OpenNoneMatterCardRequest req)
        {
            double ReturnAmt, FinalAmt, ReturnIntegral, FinalIntegral;
            string GiftTicketIds;
            double VipReturnAmt, VipFinalAmt, VipReturnIntegral, VipFinalIntegral;
            string VipGiftTicketIds;
            // The service returns the new member entity, which goes into VipEntity. The ten out
            // values are copied in after that call has run.
            return new OpenNoneMatterCardResponse
            {
                VipEntity = BaseInfoServ.OpenNoneMatterCard(req.Vip, req.PaidFlag, req.OperId, out ReturnAmt, out FinalAmt, out ReturnIntegral,
                    out FinalIntegral, out GiftTicketIds, out VipReturnAmt, out VipFinalAmt, out VipReturnIntegral, out VipFinalIntegral,
                    out VipGiftTicketIds),
                ReturnIntegral = ReturnIntegral,
                ReturnAmt = ReturnAmt,
                FinalIntegral = FinalIntegral,
                FinalAmt = FinalAmt,
                GiftTicketIds = GiftTicketIds,
                VipReturnAmt = VipReturnAmt,
                VipFinalAmt = VipFinalAmt,
                VipReturnIntegral = VipReturnIntegral,
                VipFinalIntegral = VipFinalIntegral,
                VipGiftTicketIds = VipGiftTicketIds
            };
        }

        [HttpPost]
        public bool ReturnVipConsumeItem(ReturnVipConsumeItemRequest req)
        {
            // Forwards the return list with member, operator and operator branch. The bool result
            // comes back unchanged.
            return BaseInfoServ.ReturnVipConsumeItem(req.VipId, req.OperId, req.OperBranchId, req.ReturnList);
        }

        [HttpPost]
        public int VipUpdateInfo(VipMEntity vipInfo)
        {
            // VipBiz performs the update. The int it returns is sent back as it is.
            return VipBiz.VipUpdateInfo(vipInfo);
        }

        [HttpPost]
        public bool VipSettleExec(System.Xml.Linq.XElement VipSettleXml)
        {
            // The posted XML element goes to the service without being inspected here.
            return BaseInfoServ.VipSettleExec(VipSettleXml);
        }


        [HttpGet]
        public string GetVipEntityList(int flowId, string key, string branchId)
        {
            int maxFlowId = 0;
            var result = new SyncListResponse<VipEntity>();
            var dts = BaseInfoServ.GetVip(flowId, out maxFlowId);
            result.List = MireLio.Common.XmlSendResult.ToEntityList<VipEntity>(dts.Tables[0]);
            result.MaxFlowId = maxFlowId;
            // Unlike the other sync endpoints, this one returns the response object compressed
            // with DataUtil.Compress as a string. The client must reverse that compression to read
            // List and MaxFlowId.
            return DataUtil.Compress(result);
        }

        /// <summary>
        /// 获取会员图片
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="key"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [HttpGet]
        public SyncListResponse<VipPhotoEntity> GetVipPhotoEntityList(int flowId, string key, string branchId)
        {
            int maxFlowId = 0;
            var result = new SyncListResponse<VipPhotoEntity>();
            // Same sync pattern as the other endpoints: flowId in, the highest flow id out, and
            // rows from the first table.
            var dts = BaseInfoServ.GetVipPhoto(flowId, out maxFlowId);
            result.List = MireLio.Common.XmlSendResult.ToEntityList<VipPhotoEntity>(dts.Tables[0]);
            result.MaxFlowId = maxFlowId;
            return result;
        }

        [HttpGet]
        public SyncListResponse<VipClsEntity> GetVipClsEntityList(int flowId, string key, string branchId)
        {
            int maxFlowId = 0;
            var result = new SyncListResponse<VipClsEntity>();
            var dts = BaseInfoServ.GetVipCls(flowId, out maxFlowId);
            result.List = MireLio.Common.XmlSendResult.ToEntityList<VipClsEntity>(dts.Tables[0]);
            result.MaxFlowId = maxFlowId;

            // Each class causes one more service call to load its discount rows. Five classes mean
            // six service calls in total.
            foreach (VipClsEntity cls in result.List)
            {
                List<VipClsDiscountEntity> list = new List<VipClsDiscountEntity>();
                DataSet ds = BaseInfoServ.GetVipClsDiscountEntity(cls.VipClsId);
                list = MireLio.Common.XmlSendResult.ToEntityList<VipClsDiscountEntity>(ds.Tables[0]);
                cls.VipClsDiscountList = list;
            }
            return result;
        }

        [HttpGet]
        public SyncListResponse<RechargeSchemeManageEntity> GetRechargeSchemeManageEntity(int flowId, string key, string branchId)
        {
            int maxFlowId = 0;
            var result = new SyncListResponse<RechargeSchemeManageEntity>();
            DataSet dts = ShopSheetServ.GetRechargeSchemeManage(flowId, out maxFlowId, branchId);
            // When the data set is null, the response keeps its default List and MaxFlowId, and
            // the maxFlowId reported by the service is not copied.
            if (dts != null && dts.Tables != null)
            {
                result.List = MireLio.Common.XmlSendResult.ToEntityList<RechargeSchemeManageEntity>(dts.Tables[0]);
                result.MaxFlowId = maxFlowId;
                // A second table holds the scheme details. Each scheme gets the detail rows whose
                // SheetId equals its SchemeId, compared through BaseUtil.VarToStr.
                if (dts.Tables.Count >= 2)
                {
                    var details = MireLio.Common.XmlSendResult.ToEntityList<RechargeSchemeEntityEntity>(dts.Tables[1]);
                    foreach (var entity in result.List)
                    {
                        entity.Details = details.FindAll(p =>
                        {
                            return BaseUtil.VarToStr(entity.SchemeId) == BaseUtil.VarToStr(p.SheetId);
                        });
                    }
                }
                else
                {
                    // With only one table, every scheme gets an empty detail list, so Details is
                    // never left unset in that case.
                    foreach (var entity in result.List)
                    {
                        entity.Details= new List<RechargeSchemeEntityEntity>();
                    }
                }
            }
            return result;
        }

        [HttpGet]
        public List<RechargeSchemeItemRecordEntity> GetRechargeSchemeItemRecordEntity(string schemeId, string planId, string branchId)
        {
            List<RechargeSchemeItemRecordEntity> list = new List<RechargeSchemeItemRecordEntity>();
            DataTable dt = ShopSheetServ.GetRechargeSchemeItemRecord(schemeId, planId, branchId);
            // Converts only when at least one row exists. Otherwise an empty list is returned.
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                list = MireLio.Common.XmlSendResult.ToEntityList<RechargeSchemeItemRecordEntity>(dt);
            }
            return list;
        }

        [HttpGet]
        public DataTable SelectRechargeSchemeEntity(string SchemeId)
        {
            // Returns the service table for the scheme id as it is.
            return ShopSheetServ.SelectRechargeSchemeEntity(SchemeId);
        }

        [HttpGet]
        public int GetPresentGiftsById(string rechargeSchemeId)
        {
            // Returns the service's int for the given recharge scheme id.
            return ShopSheetServ.GetPresentGiftsById(rechargeSchemeId);
        }

        [HttpPost]
        public List<VipCashFlowEntity> InsertVipCashFlowEntity(InsertVipCashFlowEntityRequest req)
        {
            List<VipCashFlowEntity> list = req.List;
            // The posted list goes to the service. The client receives whatever list the service
            // returns.
            return ShopSheetServ.InsertVipCashFlowEntity(list);
        }

        [HttpGet]
        public VipMEntity GetVipInfoByIdInBak(string VipId)
        {
            // Same first-row-or-empty pattern as GetVipInfoById, but reads through the Bak variant
            // of the service lookup.
            List<VipMEntity> list = new List<VipMEntity>();
            DataTable dt = BaseInfoServ.GetVipInfoByIdInBak(VipId);
            if (dt != null && dt.Rows.Count > 0)
            {
                list = MireLio.Common.XmlSendResult.ToEntityList<VipMEntity>(dt);
            }
            if (list.Count <= 0)
            {
                return new VipMEntity();
            }
            return list[0];
        }

        [HttpGet]
        public VipPhotoEntity GetVipPhotoInfo(string VipId)
        {
            // The reply is the first photo row, or an empty photo entity when the member has none.
            List<VipPhotoEntity> list = new List<VipPhotoEntity>();
            DataTable dt = BaseInfoServ.GetVipPhotoInfo(VipId);
            if (dt != null && dt.Rows.Count > 0)
            {
                list = MireLio.Common.XmlSendResult.ToEntityList<VipPhotoEntity>(dt);
            }
            if (list.Count <= 0)
            {
                return new VipPhotoEntity();
            }
            return list[0];
        }

        [HttpGet]
        public bool DeleteVipPhotoInfo(string VipId)
        {
            // Returns the service's bool from the delete call.
            return BaseInfoServ.DeleteVipPhotoInfo(VipId);
        }

        [HttpPost]
        public bool InsertVipPhotoInfo(VipPhotoEntity VipId)
        {
            // The posted photo entity, whose parameter is named VipId, is passed whole to the
            // service.
            return BaseInfoServ.InsertVipPhotoInfo(VipId);
        }

        [HttpGet]
        public int ValidateVipRetailByItem(string VipId, string ItemId)
        {
            // Returns the service's int for this member and item.
            return BaseInfoServ.ValidateVipRetailByItem(VipId, ItemId);
        }

        [HttpGet]
        public List<VipRechargeSynEntity> GetVipRechargeSynEntityFromBranch(string rndSeed, string branchId, string key)
        {
            List<VipRechargeSynEntity> list = new List<VipRechargeSynEntity>();
            // Only branchId reaches the service. The list is built from the first table of the
            // returned set.
            DataSet ds = ShopSheetServ.GetVipRecharge(branchId);
            if (ds != null && ds.Tables != null)
            {
                list = MireLio.Common.XmlSendResult.ToEntityList<VipRechargeSynEntity>(ds.Tables[0]);
            }
            return list;
        }

        [HttpGet]
        public SyncListResponse<VipClsBranchGrantEntity> GetVipClsBranchGrantEntityList(int flowId, string key, string branchId)
        {
            int maxFlowId = 0;
            var result = new SyncListResponse<VipClsBranchGrantEntity>();
            var dts = BaseInfoServ.GetVipClsBranchGrant(flowId, out maxFlowId);
            // Converts the first table and copies the service's maximum flow id into the response.
            result.List = MireLio.Common.XmlSendResult.ToEntityList<VipClsBranchGrantEntity>(dts.Tables[0]);
            result.MaxFlowId = maxFlowId;
            return result;
        }

        [HttpGet]
        public SyncListResponse<VipGroupRelationEntity> GetVipGroupRelationEntityList(int flowId, string key, string branchId)
        {
            int maxFlowId = 0;
            var result = new SyncListResponse<VipGroupRelationEntity>();
            var dts = BaseInfoServ.GetVipGroupRelation(flowId, out maxFlowId);
            // Follows the same flowId and MaxFlowId pattern as the other sync lists.
            result.List = MireLio.Common.XmlSendResult.ToEntityList<VipGroupRelationEntity>(dts.Tables[0]);
            result.MaxFlowId = maxFlowId;
            return result;
        }

        [HttpGet]
        public SyncListResponse<VipClsItemClsGrantEntity> GetVipClsItemClsGrantEntityList(int flowId, string key, string ItemClsId)
        {
            int maxFlowId = 0;
            var result = new SyncListResponse<VipClsItemClsGrantEntity>();
            // Only flowId is forwarded. ItemClsId and key are not passed to the service.
            var dts = BaseInfoServ.GetVipClsItemClsGrant(flowId, out maxFlowId);
            result.List = MireLio.Common.XmlSendResult.ToEntityList<VipClsItemClsGrantEntity>(dts.Tables[0]);
            result.MaxFlowId = maxFlowId;
            return result;
        }

        [HttpGet]
        public SyncListResponse<VipCreditBranchGrantEntity> GetVipCreditBranchGrantEntityList(int flowId, string key, string branchId)
        {
            int maxFlowId = 0;
            var result = new SyncListResponse<VipCreditBranchGrantEntity>();
            // Same sync pattern, here for credit-branch grants.
            var dts = BaseInfoServ.GetVipCreditBranchGrant(flowId, out maxFlowId);
            result.List = MireLio.Common.XmlSendResult.ToEntityList<VipCreditBranchGrantEntity>(dts.Tables[0]);
            result.MaxFlowId = maxFlowId;
            return result;
        }

        [HttpGet]
        public SyncListResponse<VipBaseIntegralEntity> GetVipBaseIntegralEntityList(int flowId, string key, string branchId)
        {
            int maxFlowId = 0;
            var result = new SyncListResponse<VipBaseIntegralEntity>();
            // Same sync pattern, here for base integral rows.
            var dts = BaseInfoServ.GetVipBaseIntegralEntityList(flowId, out maxFlowId);
            result.List = MireLio.Common.XmlSendResult.ToEntityList<VipBaseIntegralEntity>(dts.Tables[0]);
            result.MaxFlowId = maxFlowId;
            return result;
        }

        [HttpGet]
        public SyncListResponse<VipReferComSettingEntity> GetVipReferComSettingEntityList(int flowId, string key, string branchId)
        {
            int maxFlowId = 0;
            var result = new SyncListResponse<VipReferComSettingEntity>();
            // Same sync pattern, here for refer-com settings.
            var dts = BaseInfoServ.GetVipReferComSettingEntityList(flowId, out maxFlowId);
            result.List = MireLio.Common.XmlSendResult.ToEntityList<VipReferComSettingEntity>(dts.Tables[0]);
            result.MaxFlowId = maxFlowId;
            return result;
        }

        [HttpGet]
        public SyncListResponse<VipMultipleIntegralEntity> GetVipMultipleIntegralEntityList(int flowId, string key, string branchId)
        {
            int maxFlowId = 0;
            var result = new SyncListResponse<VipMultipleIntegralEntity>();
            // Same sync pattern, here for multiple-integral rows.
            var dts = BaseInfoServ.GetVipMultipleIntegral(flowId, out maxFlowId);
            result.List = MireLio.Common.XmlSendResult.ToEntityList<VipMultipleIntegralEntity>(dts.Tables[0]);
            result.MaxFlowId = maxFlowId;
            return result;
        }

        [HttpGet]
        public string GetVipClsCardFlagName(string vipClsCardFlag)
        {
            // Returns the name string the service gives for the card flag.
            return BaseInfoServ.GetVipClsCardFlagName(vipClsCardFlag);
        }

        [HttpGet]
        public bool ValidateRechargeScheme(string RechargeSchemeId)
        {
            // Returns the service's bool for the scheme id.
            return BaseInfoServ.ValidateRechargeScheme(RechargeSchemeId);
        }

        [HttpPost]
        public bool VipPointExchange(VipPointExchangeRequest req)
        {
            // Forwards member, branch, operator, promotion object, RT sheet id and gift. The bool
            // result is returned.
            return BaseInfoServ.VipPointExchange(req.VipId, req.BranchId, req.OperId, req.PromotionObj, req.RTSheetId, req.Gift);
        }

        [HttpGet]
        public List<CustomerPropertyEntity> GetCustomerPropertyEntity(string type)
        {
            // An empty list is returned when the table is null or has no rows.
            List<CustomerPropertyEntity> list = new List<CustomerPropertyEntity>();
            DataTable dt = ShopSheetServ.GetCustomerPropertyEntity(type);
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                list = MireLio.Common.XmlSendResult.ToEntityList<CustomerPropertyEntity>(dt);
            }
            return list;
        }

        [HttpGet]
        public DataTable GetVipProInfoData(string VipId)
        {
            // Returns the service table for the member as it is.
            return ShopSheetServ.GetVipProInfoData(VipId);
        }

        [HttpPost]
        public bool saveVipProEntityInfo(InsertVipProInfoRequest request)
        {
            // Passes the posted data and member id. The service's bool is returned.
            return ShopSheetServ.saveVipProEntityInfo(request.Data, request.VipId);
        }

    }
}
