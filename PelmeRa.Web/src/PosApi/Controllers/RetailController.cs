/*
 * Serves POS clients over Web API: it records retail sales, coupon sales, deposits and
 * cash-reconciliation flows, and answers queries for sheets, reports, shift handovers and
 * incremental sync data. Most actions pass their parameters to ShopSheetServ or BaseInfoServ and
 * return the service result almost unchanged. Where a service returns a DataSet, many actions
 * unwrap its first table and return an empty DataTable when none comes back; a few return null
 * instead. The sync actions pair the converted rows with the maximum flow id the service reports
 * through an out parameter. The delivery and pick-up updates hold the most logic: they classify
 * the order as online, refuse orders that are refunded or already completed, run the update, and
 * may then call WxVipCostReturnCash.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using ElleRio;
using ElleRio.BaseInfo;
using ElleRio.Sheet;
using ElleRio.Api;
using MireLio.BLL.Shop;
using MireLio.Common;
using ZalvoRa.Core;
using Newtonsoft.Json.Linq;
namespace PelmeRa.Web.PosApi.Controllers
{
    /// <summary>
    /// Holds no fields of its own, so each action works only from its arguments and the static
    /// service calls it makes.
    /// </summary>
    public class RetailController : BaseApiController
    {
        /// <summary>
        /// 获取流水号
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        [HttpGet]
        public string GetSheetIdService(string key)
        {
            // The key is passed straight through, and the serial number the service generates is
            // returned unchanged.
            return ShopSheetServ.GetSheetIdServ(key);
        }

        /// <summary>
        /// 线下扫码，支付宝支付, Pos收银
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public InsertRetailEntityResponse InsertRetailEntity(InsertRetailEntityRequest request)
        {
            bool IsRetailOpenYs = request.IsRetailOpenYs;
            List<RetailEntity> list = request.List;
            
            string signMsg = request.Key;
            bool IsPos = request.IsPos;

            // The request is unpacked into locals first. The four totals are then filled by the
            // service through out parameters, so the zeros assigned below are always overwritten.
            InsertRetailEntityResponse response = new InsertRetailEntityResponse();
            double RebateAmt = 0;
            double RebateIntegral = 0;
            double FinalAmt = 0;
            double FinalIntegral = 0;
            // ShopSheetServ stores the sales and returns the resulting list. Through out
            // parameters it also reports the rebate amount, rebate integral, final amount and
            // final integral, which are copied onto the response.
            List<RetailEntity> newList = ShopSheetServ.InsertRetailEntity(IsRetailOpenYs, list, out RebateAmt, out RebateIntegral, out FinalAmt, out FinalIntegral, IsPos);
            response.List = newList;
            response.RebateAmt = RebateAmt;
            response.RebateIntegral = RebateIntegral;
            response.FinalAmt = FinalAmt;
            response.FinalIntegral = FinalIntegral;
            // A null list from the service is reported as a duplicate serial number. The response
            // fields filled above are then discarded, because the exception replaces the return
            // value. The message uses the first entry's Id, so the request list needs at least one
            // element here, or First throws InvalidOperationException instead.
            if (newList == null)
            {
                throw new Exception("存在重复产生的流水单号" + list.First().Id);
            }
            return response;
        }

        [HttpPost]
        public InsertCouponRetailResponse InsertCouponRetail(CouponRetailEntity entity)
        {
            string tjInfos = string.Empty;
            // The service returns the new sheet id and reports coupon information text through
            // tjInfos. Both are returned together; tjInfos starts empty only to satisfy the call.
            string sheetId = ShopSheetServ.InsertCouponRetail(entity, out tjInfos);
            return new InsertCouponRetailResponse() { SheetId = sheetId, CouponInfos = tjInfos };
        }

        /// <summary>
        /// 上传押金
        /// </summary>
        /// <param name="depositObj"></param>
        /// <returns></returns>
        [HttpPost]
        public bool UploadDeposit(DepositEntity depositObj)
        {
            // Returns the service's success flag for storing the deposit as is.
            return BaseInfoServ.UploadDeposit(depositObj);
        }
        /// <summary>
        /// 获取押金对应的零售单
        /// </summary>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetRetailByDeposit(string SheetId)
        {
            return BaseInfoServ.GetRetailByDeposit(SheetId);
        }
        /// <summary>
        /// 获取营业员是否日结 true 日结
        /// </summary>
        /// <param name="branchId">门店</param>
        /// <param name="operId">营业员</param>
        /// <param name="datetime">日期</param>
        /// <returns></returns>
        [HttpGet]
        public bool GetCheckAccountFlag(string branchId, string operId, string datetime)
        {
            // Passes the date string through untouched, so its format must match what the service
            // parses.
            return BaseInfoServ.GetAccountFlag(branchId, operId, datetime);
        }
        /// <summary>
        /// 收银差异实体门店插入
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public List<PayAndCheckAccountFlowEntity> InsertPayAndCheckAccountFlowByPos(InsertPayAndCheckAccountFlowByPosRequest request)
        {
            // The six request fields are forwarded in this order. The service returns the stored
            // flow entities, and that list is passed back to the POS unchanged.
            List<PayAndCheckAccountFlowEntity> List = request.List;
            string BranchId = request.BranchId;
            string OperId = request.OperId;
            string Date = request.Date;
            string DutyTime = request.DutyTime;
            string Retail_PayAccount_Flag = request.Retail_PayAccount_Flag;

            return ShopSheetServ.InsertPayAndCheckAccountFlowEntity(List, BranchId, OperId, Date, DutyTime, Retail_PayAccount_Flag);

        }

        /// <summary>
        /// 获取会员账户流水
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="str"></param>
        /// <param name="dtStart"></param>
        /// <param name="dtEnd"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetVipDepositFlow(string BranchId, String str, string dtStart, string dtEnd)
        {
            return BaseInfoServ.GetVipDepositFlow(BranchId, str, dtStart, dtEnd);
        }

        /// <summary>
        /// 查找零售单流水
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public DataTable SearchRetailByPrint(string SheetId, string BeginDate, string EndDate, string BranchNo,bool IsHasReturnRetail,string OperId, string SheetType,bool IsOnlineOrder, string POSId)
        {
            // All nine filters go to the service. Only the first table of the returned DataSet is
            // used.
            DataSet results = BaseInfoServ.SearchRetailByPrint(SheetId, BeginDate, EndDate, BranchNo, IsHasReturnRetail,OperId, SheetType,IsOnlineOrder,POSId);

            DataTable dt = new DataTable();

            // When the service returns null or a DataSet with no tables, an empty DataTable with
            // no columns is returned, so the caller never receives null from this action.
            if (results != null && results.Tables.Count > 0)
            {
                dt = results.Tables[0];
            }

            return dt;
        }

        /// <summary>
        /// 获取零售单商品表
        /// </summary>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetRetailItemTableBySheet(string SheetId)
        {
            // Uses the same first-table unwrap as SearchRetailByPrint: item rows for the sheet, or
            // an empty table when the DataSet is null or has no tables.
            DataSet results = BaseInfoServ.GetRetailItemTableBySheet(SheetId);

            DataTable dt = new DataTable();

            if (results != null && results.Tables.Count > 0)
            {
                dt = results.Tables[0];
            }

            return dt;
        }

        /// <summary>
        /// 获取零售单付款表
        /// </summary>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetRetailPayTableBySheet(string SheetId)
        {
            // Payment rows are unwrapped the same way. A missing DataSet gives an empty,
            // column-less table rather than null.
            DataSet results = BaseInfoServ.GetRetailPayTableBySheet(SheetId);

            DataTable dt = new DataTable();

            if (results != null && results.Tables.Count > 0)
            {
                dt = results.Tables[0];
            }

            return dt;
        }

        /// <summary>
        /// 获取零售单会员表
        /// </summary>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetRetailCustomerTableBySheet(string SheetId)
        {
            // The customer table for the sheet is unwrapped the same way, with an empty table as
            // the fallback.
            DataSet results = BaseInfoServ.GetRetailCustomerTableBySheet(SheetId);

            DataTable dt = new DataTable();

            if (results != null && results.Tables.Count > 0)
            {
                dt = results.Tables[0];
            }

            return dt;
        }

        /// <summary>
        /// 获取零售单Table表
        /// </summary>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetRetailTableBySheet(string SheetId)
        {
            // Returns the sheet header table, or an empty table under the same null or no-table
            // condition.
            DataSet results = BaseInfoServ.GetRetailTableBySheet(SheetId);

            DataTable dt = new DataTable();

            if (results != null && results.Tables.Count > 0)
            {
                dt = results.Tables[0];
            }

            return dt;
        }

        /// <summary>
        /// 判断 电商退订单
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public bool IsExistEvtatixRetail(string EvtatixId)
        {
            // The boolean comes straight from the service; no lookup happens in the controller.
            return BaseInfoServ.IsExistEvtatixRetail(EvtatixId);
        }

        /// <summary>
        /// 判断 退订单
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public bool IsExistEvtatixReturnRetail(string Id)
        {
            return BaseInfoServ.IsExistEvtatixReturnRetail(Id);
        }

        /// <summary>
        /// 获取退订单 付款 数据
        /// </summary>
        /// <param name="EvtatixId"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetEvtatixRetailEntryTableById(string EvtatixId)
        {
            // The payment entry rows of the return order are unwrapped from the first table, with
            // an empty table as the fallback.
            DataSet results = BaseInfoServ.GetEvtatixRetailEntryTableById(EvtatixId);

            DataTable dt = new DataTable();

            if (results != null && results.Tables.Count > 0)
            {
                dt = results.Tables[0];
            }

            return dt;
        }

        /// <summary>
        /// 获取退订单表
        /// </summary>
        /// <param name="EvtatixId"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetEvtatixRetailTableById(string EvtatixId)
        {
            DataSet results = BaseInfoServ.GetEvtatixRetailTableById(EvtatixId);

            DataTable dt = new DataTable();

            if (results != null && results.Tables.Count > 0)
            {
                dt = results.Tables[0];
            }

            return dt;
        }

        /// <summary>
        /// 获取退订单 商品数据
        /// </summary>
        /// <param name="EvtatixId"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetEvtatixRetailItemTableByEvtatixId(string EvtatixId)
        {
            // Item rows of the return order are looked up by the same id and unwrapped the same
            // way.
            DataSet results = BaseInfoServ.GetEvtatixRetailItemTableByEvtatixId(EvtatixId);

            DataTable dt = new DataTable();

            if (results != null && results.Tables.Count > 0)
            {
                dt = results.Tables[0];
            }

            return dt;
        }
        /// <summary>
        /// 根据单号获取退货入库单表头表身
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="branchs"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetReturnMoneyById(string SheetId, string branchs)
        {
            try
            {
                // The service builds the DataTable from the sheet id and the branch list string.
                return ShopSheetServ.GetReturnMoneyById(SheetId, branchs);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 查找退货零售单表
        /// </summary>
        /// <param name="RetailId"></param>
        /// <param name="StorageId"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable WcfSearchReturnRetail(string RetailId, string StorageId)
        {
            // Follows the same pattern: the first table of the service DataSet, or an empty table
            // when there is none.
            DataSet result = BaseInfoServ.SearchReturnRetail(RetailId, StorageId);
            DataTable dt = new DataTable();
            if (result != null && result.Tables.Count > 0)
            {
                dt = result.Tables[0];
            }
            return dt;
        }

        /// <summary>
        ///  获取微信退款明细数据
        /// </summary>
        /// <param name="sheetId"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetWXReturnPayInfo(string sheetId)
        {
            DataTable table = null;
            DataSet result = BaseInfoServ.GetWXReturnPayInfo(sheetId);
            // Unlike the unwrap used by the other sheet queries, this one returns null rather than
            // an empty table when the first table has no rows. Callers must handle null.
            if (result != null && result.Tables != null && result.Tables[0].Rows.Count > 0)
            {
                table = result.Tables[0];
            }
            return table;
        }

        /// <summary>
        /// 按时间段获取商品销售明细（时间段最多31天）
        /// </summary>
        /// <param name="OperId">营业员编码</param>
        /// <param name="CashierId">收银员编码</param>
        /// <param name="BeginDate">开始时间</param>
        /// <param name="EndDate">结束时间</param>
        /// <param name="BranchId">门店编码</param>
        /// <param name="ItemId">商品编码</param>
        /// <param name="AssistantId">导购</param>
        /// <param name="ItemClsId">分类编码</param>
        /// <param name="ClsLevel">分类级数</param>
        /// <param name="ComboFlag">是否套餐</param>
        /// <returns>商品销售明细</returns>
        [HttpGet]
        public DataTable GetSaleDetail(string OperId, string CashierId, string BeginDate, string EndDate, string BranchId, string ItemId, string AssistantId, string ItemClsId, string ClsLevel, string ComboFlag)
        {
            DataTable dtResult = new DataTable();

            #region 检查参数合法性
            // Null or empty class ids become an empty string, so the service always receives a
            // non-null value.
            if (String.IsNullOrEmpty(ItemClsId))
            {
                ItemClsId = "";
            }
            // A missing classification level defaults to "1". For example, ClsLevel=null and
            // ItemClsId=null reach the service as "1" and "".
            if (String.IsNullOrEmpty(ClsLevel))
            {
                ClsLevel = "1";
            }
            #endregion
            // The remaining eight arguments, including the dates, are forwarded as given.
            return BaseInfoServ.GetSaleDetail(OperId, CashierId, BeginDate, EndDate, BranchId, ItemId, AssistantId, ItemClsId, ClsLevel, ComboFlag);
           
        }

        /// <summary>
        /// 按时间班次获取时间段 BeginDutyTime, String EndDutyTime, String OperId, String BranchId
        /// </summary>
        /// <param name="BeginDutyTime"></param>
        /// <param name="EndDutyTime"></param>
        /// <param name="OperId"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetDutyTimeBeginEndDate(string BeginDutyTime, String EndDutyTime, String OperId, String BranchId)
        {
            // Forwards both shift bounds, the operator and the branch to the service and returns
            // its table directly.
            return BaseInfoServ.GetDutyTimeBeginEndDate(BeginDutyTime, EndDutyTime, OperId, BranchId);
        }

        /// <summary>
        /// 获取门店日汇总
        /// </summary>
        /// <param name="OperId">营业员</param>
        /// <param name="CashierId">收银员</param>
        /// <param name="BeginDate">开始日期</param>
        /// <param name="EndDate">结束日期</param>
        /// <param name="BranchId">门店</param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetSaleSum(string OperId, string CashierId, string BeginDate, string EndDate, String BranchId)
        {
            DataTable dtTemp = new DataTable();

            // The table comes directly from the service.
            return BaseInfoServ.GetSaleSum(OperId, CashierId, BeginDate, EndDate, BranchId);
        }

        /// <summary>
        /// 门店汇总查询带柜组 BranchRptCounter
        /// </summary>
        /// <param name="OperId">营业员</param>
        /// <param name="CashierId">收银员</param>
        /// <param name="BeginDate">开始日期</param> 
        /// <param name="EndDate">结束日期</param> 
        /// <param name="BranchId">门店</param> 
        /// <returns></returns>
        [HttpGet]
        public DataTable GetSaleSumByAssistant(string OperId, string CashierId, string BeginDate, string EndDate, String BranchId)
        {
            DataTable dtTemp = new DataTable();

            // Uses the same parameters as GetSaleSum but a service query that also breaks the
            // totals down by counter.
            return BaseInfoServ.GetSaleSumByAssistant(OperId, CashierId, BeginDate, EndDate, BranchId);
        }

        /// <summary>
        /// 获取收银日汇总
        /// </summary>
        /// <param name="OperId">营业员</param>
        /// <param name="BeginDate">开始班次（时间格式允许到分钟；默认从2000-01-01开始）</param>
        /// <param name="EndDate">结束班次（时间格式允许到分钟；默认时间为当前时间）</param>
        /// <param name="BranchId">门店</param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetCashierDaysum(string OperId, string BeginDate, string EndDate, String BranchId)
        {
            DataTable dtTemp = new DataTable();
 
            // Any defaults for empty dates described in the summary are left to the service; the
            // controller passes the strings unchanged.
            return BaseInfoServ.GetCashierDaysum(OperId, BeginDate, EndDate, BranchId);
        }

        /// <summary>
        /// 获取门店收银交接表(按营业日)
        /// </summary>
        /// <param name="OperId">营业员</param>
        /// <param name="BeginDate">开始时间（时间格式允许到分钟；默认从2000-01-01开始）</param>
        /// <param name="EndDate">结束时间（时间格式允许到分钟；默认时间为当前时间）</param>
        /// <param name="BranchId">门店</param>
        /// <returns></returns>
        [HttpGet]
        public DataSet GetPosHandoverDay(string OperId, string BeginDate, string EndDate, String BranchId)
        {
            

            // Returns the whole DataSet, not just its first table, so the client receives every
            // table the service builds for the handover.
            return BaseInfoServ.GetPosHandoverDay(OperId, BeginDate, EndDate, BranchId);
        }

        /// <summary>
        /// 获取门店收银交接表(按班次)
        /// </summary>
        /// <param name="OperId">营业员</param>
        /// <param name="DutyTime">班次</param>
        /// <param name="BranchId">门店</param>
        /// <returns></returns>
        [HttpGet]
        public DataSet GetPosHandoverClass(string OperId, string DutyTime, string BranchId)
        {
            // Returns the full DataSet for a single shift rather than a date range.
            return BaseInfoServ.GetPosHandoverClass(OperId, DutyTime, BranchId);
        }

        /// <summary>
        /// 获取班次信息
        /// </summary>
        /// <param name="BranchId">门店</param>
        /// <param name="StorageId">柜组</param>
        /// <param name="DutyTime">班次：如果写着“当前”，则直接读取当前写着班次</param>
        /// <param name="OperId">营业员</param>
        /// <returns></returns>
        [HttpGet]
        public DataSet GetUserClassInfo(string BranchId, string StorageId, string DutyTime, string OperId)
        {
            // The "current" shift keyword described in the summary is passed through as text for
            // the service to interpret.
            return BaseInfoServ.GetUserClassInfo(BranchId, StorageId, DutyTime, OperId);
        }

        /// <summary>
        /// 更新 atb_shop_sheetid  lg 0,1/xz 0 ,2/vipid 0/atb_shop_retail  Print_Sum 0/DepositFlag 0 /atb_shop_deliverynote 0/AuditSign 0
        /// </summary>
        [HttpPost]
        public UpdateOnDeliveryStatusResponse UpdateOnDeliveryStatus(UpdateOnDeliveryStatusRequest req)
        {
            // Stays false unless the order is classified as online below. It gates the points
            // return at the end.
            bool IsOnlineSend = false;
            RetailEntity retail = req.Retail;

            bool IsNew = req.IsNew;
            string PayFlag = req.PayFlag;
            bool IsSendMsg = req.IsSendMsg;
            string SendMsg = req.SendMsg;
            // Filled by the service through a ref argument and echoed back to the client.
            string outPrintRetailId = "";

            UpdateOnDeliveryStatusResponse response = new UpdateOnDeliveryStatusResponse();
            // A VoucherId longer than 18 characters after trimming marks an online order. For
            // example, a 20-character voucher takes this branch, while a 12-character one skips
            // the refund check and leaves IsOnlineSend false.
            if (retail.VoucherId.Trim().Length > 18)
            {   //支付宝线上
                //验证是否存在退款订单
                if (BaseInfoServ.checkOnDelivery(IsNew ? retail.O2oOrderno : retail.VoucherId) > 0)
                {
                    response.Info = "线上送货单存在对应的退款申请，不能更新状态。";
                    return response;
                }
                IsOnlineSend = true;
            }
            // The completion check uses status "0". New-style orders are keyed by O2oOrderno;
            // other orders are keyed by the Id of the first DeliveryNoteList entry, so that list
            // must be non-empty. Any positive count stops the update.
            if (BaseInfoServ.checkOnDeliveryOrderStatus(IsNew ? retail.O2oOrderno : retail.DeliveryNoteList.First().Id, "0", IsNew) > 0)
            {
                // The two refusals differ only in wording: new-style orders mention both delivery
                // and pick-up.
                if (IsNew)
                {
                    response.Info = "送货单已经送货/提货完成，不能更新状态。";
                    return response;
                }
                response.Info = "送货单已经送货完成，不能更新状态。";
                return response;
            }

            // The update runs only after both checks pass. Its result string becomes
            // response.Info, and "1" is treated as success below.
            response.Info = BaseInfoServ.updateOnDeliveryStatus(retail, ref outPrintRetailId, IsSendMsg, SendMsg, IsNew);
            response.OutPrintRetailId = outPrintRetailId;
            // Points are returned only when all three hold: the update reported "1", the order was
            // online, and the caller asked to send a message. The non-short-circuit & on plain
            // booleans gives the same result as &&.
            if (response.Info == "1" & IsOnlineSend & IsSendMsg)
            {   //微信 退回积分
                WxVipCostReturnCash(retail, "0");
            }
            return response;
        }

        /// <summary>
        /// Shared by both update paths. Type "0" comes from the delivery-status update and "1" from
        /// the pick-up.
        /// </summary>
        public void WxVipCostReturnCash(RetailEntity retail, string type)
        {
            ShopSheetServ.WxVipCostReturnCash(retail, type);
        }

        /// <summary>
        /// 获取实体 RetailEntity
        /// </summary>
        /// <param name="id">零售单号</param>
        /// <returns></returns>
        [HttpGet]
        public RetailEntity GetRetailEntityById(string id)
        {

            return ShopSheetServ.GetRetailEntityById(id);
        }
        /// <summary>
        /// 营业员提货 lg
        /// </summary>
        [HttpPost]
        public string InsertRetailPayInfoByPick(InsertRetailPayInfoByPickRequest req)
        {
            bool IsOnlineSend = false;
            RetailEntity retail = req.Entity;
            string ReceiveBranchId = req.ReceiveBranchId;
            bool IsSendMsg = req.IsSendMsg;
            // A null or empty message is normalised to an empty string before it reaches the
            // service.
            string SendMsg = (string.IsNullOrEmpty(req.SendMsg)) ? "" : req.SendMsg;

            // Here the online test uses O2oOrderno rather than VoucherId, and no refund check
            // follows.
            if (retail.O2oOrderno.Trim().Length > 18)
            {   //支付宝线上
                IsOnlineSend = true;
            }

            // Uses status "1" with the retail Id and IsNew false. A positive count means the
            // pick-up already finished, and the message is returned in place of a result code.
            if (BaseInfoServ.checkOnDeliveryOrderStatus(retail.Id, "1", false) > 0)
            {
                return "提货单已经提货完成，不能更新状态。";
            }
            // The order number is cleared after it has been used for classification, so the
            // service receives the retail with a null O2oOrderno. IsOnlineSend was captured
            // beforehand and still drives the points return below.
            retail.O2oOrderno = null;
            string result = ShopSheetServ.InsertRetailPayInfoByPick(retail, ReceiveBranchId, IsSendMsg, SendMsg);
            // Same gate as the delivery update: result "1", an online order and IsSendMsg all
            // required. Here the type passed is "1".
            if (result == "1" & IsOnlineSend & IsSendMsg)
            {   //微信 退回积分
                WxVipCostReturnCash(retail, "1");
            }
            return result;
        }

        /// <summary>
        /// 更新 返款状态
        /// </summary>
        /// <param name="req"></param>
        /// <returns></returns>
        [HttpPost]
        public bool UpdateStateByReturnId(UpdateStateByReturnIdRequest req)
        {
            // The service result is not inspected. This action returns true whenever the call
            // completes and fails only if an exception propagates.
            string id = req.ReturnAmtIdNum;
            ShopSheetServ.UpdateStateByReturnId(id);

            return true;
        }

        /// <summary>
        /// 获取送货单数据 表体 atb_shop_deliverynoteentry
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="branchs"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetDeliveryNoteEntryById(string SheetId, string branchs)
        {
            try
            {
                return ShopSheetServ.GetDeliveryNoteEntryById(SheetId, branchs);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取退货单数据 表体 atb_shop_deliverynoteentry
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="branchs"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetRetailIndentEntityById(string SheetId, string branchs)
        {
            // Passes the sheet id and branch list to the service and returns its table without
            // unwrapping.
            return ShopSheetServ.GetRetailIndentEntityById(SheetId, branchs);
        }

        [HttpGet]
        public string IsExistRetailId(string sheetId, double Amount, string VipId)
        {
            // The string answer from the service is returned as is. Sheet id, amount and vip id
            // are all part of the lookup.
            return BaseInfoServ.IsExistRetailId(sheetId, Amount, VipId);
        }

        /// <summary>
        /// 获取某空间前单号
        /// </summary>
        /// <param name="leftsheetNo"></param>
        /// <param name="operDate"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetRetailSheetNo(string leftsheetNo, DateTime operDate)
        {
            DataTable table = null;
            DataSet result = BaseInfoServ.GetRetailSheetNo(leftsheetNo, operDate);
            // Like GetWXReturnPayInfo, this returns null rather than an empty table when the first
            // table has no rows.
            if (result != null && result.Tables != null && result.Tables[0].Rows.Count > 0)
            {
                table = result.Tables[0];
            }
            return table;
        }

        #region 支付宝数据同步
        /// <summary>
        /// 获取支付宝 数据
        /// </summary>
        /// <param name="SheetId"></param>
        /// <param name="PayType"></param>
        /// <returns></returns>
        [HttpGet]
        public List<ZFBRetailEntryEntity> GetZFBRetailEntry(string SheetId,string PayType)
        {
            List<ZFBRetailEntryEntity> resultLEntity = new List<ZFBRetailEntryEntity>();
            DataSet result = BaseInfoServ.GetZFBRetailEntry(SheetId, PayType);
            // The first table is converted row by row into entities by XmlSendResult.ToEntityList,
            // replacing the empty list created above.
            resultLEntity = XmlSendResult.ToEntityList<ZFBRetailEntryEntity>(result.Tables[0]);

            return resultLEntity;
        }

        [HttpGet]
        public List<RetailPayEntity> GetTkRetailPayListById(string id)
        {
            List<RetailPayEntity> resultLEntity = new List<RetailPayEntity>();
            DataSet result = BaseInfoServ.GetTkRetailPayListById(id);
            // Converts the first table of refund payment rows into RetailPayEntity objects the
            // same way.
            resultLEntity = XmlSendResult.ToEntityList<RetailPayEntity>(result.Tables[0]);

            return resultLEntity;
        }
        #endregion

        /// <summary>
        /// 获取货币类型数据集
        /// </summary>
        /// <param name="flowId">最大流水号</param>
        /// <returns></returns>
        [HttpGet]
        public SyncListResponse<CurrencyEntity> GetCurrencyEntityList(int flowId, string key, string branchId)
        {
            SyncListResponse<CurrencyEntity> sync = new SyncListResponse<CurrencyEntity>();

            int maxFlowid = 0;
            // The client's last flow id goes in, and the service reports the new maximum through
            // maxFlowid. That maximum is returned with the rows so the caller has a point to
            // continue from.
            DataSet result = BaseInfoServ.GetCurrency(flowId, out maxFlowid);
            sync.List = XmlSendResult.ToEntityList<CurrencyEntity>(result.Tables[0]);
            sync.MaxFlowId = maxFlowid;

            return sync;
        }

        /// <summary>
        /// 获取POS模板
        /// </summary>
        /// <param name="flowId">最大流水号</param>
        /// <returns></returns>
        [HttpGet]
        public SyncListResponse<POSTemplateEntity> GetPOSTemplateEntityList(int flowId, string key, string branchId)
        {
            int maxFlowid = 0;
            SyncListResponse<POSTemplateEntity> sync = new SyncListResponse<POSTemplateEntity>();

            // Uses the same incremental pattern: the rows after flowId plus the maximum flow id
            // the service reports.
            DataSet result = BaseInfoServ.GetSysPOSTemplate(flowId, out maxFlowid);
            sync.List = XmlSendResult.ToEntityList<POSTemplateEntity>(result.Tables[0]);
            sync.MaxFlowId = maxFlowid;

            return sync;
        }
        /// <summary>
        /// 获取小票模板
        /// </summary>
        /// <param name="flowId">最大流水号</param>
        /// <returns></returns>
        [HttpGet]
        public SyncListResponse<InvoicePrintTemplateEntity> GetInvoicePrintTemplateEntityList(int flowId, string key, string branchId)
        {
            int maxFlowid = 0;
            SyncListResponse<InvoicePrintTemplateEntity> sync = new SyncListResponse<InvoicePrintTemplateEntity>();

            // Invoice templates are synced with the same flow id handshake as currencies and POS
            // templates.
            DataSet result = BaseInfoServ.GetInvoicePrintTemplate(flowId, out maxFlowid);
            sync.List = XmlSendResult.ToEntityList<InvoicePrintTemplateEntity>(result.Tables[0]);
            sync.MaxFlowId = maxFlowid;

            return sync;
        }

        /// <summary>
        /// 获取零售单及其明细、付款数据集
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public List<JMDRetailEntity>  GetJMDRetailEntity()
        {
            List<JMDRetailEntity> List = new List<JMDRetailEntity>();
            List<JMDRetailEntryEntity> ListDetails = new List<JMDRetailEntryEntity>();
            List<JMDRetailPayEntity> ListRetailPay = new List<JMDRetailPayEntity>();

            DataSet result = ShopSheetServ.GetJMDRetail();
            // Entities are built only when the DataSet has exactly three tables and both the
            // header and detail tables have rows. The payment table may be empty. In any other
            // case the empty list created above is returned.
            if (result != null && result.Tables != null && result.Tables.Count == 3 && result.Tables[0].Rows.Count > 0 && result.Tables[1].Rows.Count > 0)
            {
                var resultTAble = result.Tables[0];
                var resultDetails = result.Tables[1];
                var resultRetailPay = result.Tables[2];
                List = XmlSendResult.ToEntityList<JMDRetailEntity>(resultTAble);
                ListDetails = XmlSendResult.ToEntityList<JMDRetailEntryEntity>(resultDetails);
                ListRetailPay = XmlSendResult.ToEntityList<JMDRetailPayEntity>(resultRetailPay);
                // Attaches details and payments to each header by comparing string forms of the
                // header Id and each row's SheetId. For example, header "R001" collects every
                // detail and payment row whose SheetId converts to "R001". Each FindAll scans the
                // whole list, so the work grows with headers times rows.
                foreach (var entity in List)
                {

                    entity.Details = ListDetails.FindAll((p) =>
                    {
                        return BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.SheetId);
                    });

                    entity.RetailPayDetails = ListRetailPay.FindAll((p) =>
                    {
                        return BaseUtil.VarToStr(entity.Id) == BaseUtil.VarToStr(p.SheetId);
                    });
                }
            }
            return List;
        }


        /// <summary>
        /// 获取零售单数据集
        /// </summary>
        /// <param name="flowId">最大流水号</param>
        /// <returns></returns>
        [HttpGet]
        public SyncListResponse<RetailSynEntity> GetRetailSynEntity(int flowId)
        {
            int maxFlowid = 0;
            SyncListResponse<RetailSynEntity> sync = new SyncListResponse<RetailSynEntity>();

            // The retail rows after flowId are requested, and the new maximum flow id comes back
            // through the out parameter.
            DataSet result = ShopSheetServ.GetRetail(flowId, out maxFlowid);
            // When the service returns null, the response goes back with its List and MaxFlowId as
            // SyncListResponse initialised them, so the client's position is not advanced.
            if (result != null && result.Tables != null)
            {
                var resultTAble = result.Tables[0];
                sync.List = XmlSendResult.ToEntityList<RetailSynEntity>(resultTAble);
                sync.MaxFlowId = maxFlowid;
            }

            return sync;
        }

        [HttpGet]
        public List<RetailSynEntity> GetRetailSynEntityFromBranch(string rndSeed, string branchId, string key)
        {
            List<RetailSynEntity> list = new List<RetailSynEntity>();
            // Only branchId selects the rows. When the DataSet is null the empty list is returned.
            DataSet result = ShopSheetServ.GetRetail(branchId);
            if (result != null && result.Tables != null)
            {
                list = XmlSendResult.ToEntityList<RetailSynEntity>(result.Tables[0]);
            }
            return list;
        }

        /// <summary>
        /// 获取是否存在可与现金抵用
        /// </summary>
        /// <param name="SchemeId"></param>
        /// <param name="BranchId"></param>
        /// <param name="VipId"></param>
        /// <returns></returns>
        [HttpGet]
        public bool ValidateUnDepositItem(string SchemeId, string BranchId, string VipId)
        {
            // Answers whether the scheme allows a cash offset for this branch and vip, straight
            // from the service.
            return BaseInfoServ.ValidateUnDepositItem(SchemeId, BranchId, VipId);
        }
        /// <summary>
        /// 实收统计
        /// </summary>
        /// <param name="OperId">营业员</param>
        /// <param name="BeginDate">开始日期</param>
        /// <param name="EndDate">结束日期</param>
        /// <param name="BranchId">门店</param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetCashStatistics(string OperId, string BeginDate, string EndDate, String BranchId)
        {
            DataTable dtTemp = new DataTable();
            // Forwards operator, dates and branch to the service and returns its statistics table.
            return BaseInfoServ.GetCashStatistics(OperId, BeginDate, EndDate, BranchId);
        }

        /// <summary>
        /// 获取要货订单列表
        /// </summary>
        /// <param name="O2OId"></param>
        /// <param name="BranchIds"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable SelectRetailIndent(string O2OId, string BranchIds)
        {
            DataTable dtTemp = new DataTable();

            // The indent list comes straight from the service for the given order id and branch
            // list.
            return BaseInfoServ.SelectRetailIndent(O2OId, BranchIds);
        }

        /// <summary>
        /// 根据ID 获取详细信息 刷新数据使用
        /// </summary>
        /// <param name="SheetId"></param>
        /// <returns></returns>
        [HttpGet]
        public DataTable SelectRetailIndentEntry(string SheetId)
        {
            DataTable dtTemp = new DataTable();

            // Re-reads the entry rows of one indent by id so the client can refresh its view.
            return BaseInfoServ.SelectRetailIndentEntry(SheetId);
        }

        /// <summary>
        /// 获取退货单信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public DataSet wcf_RetailIndentInfo(string RetailId)
        {
            // Returns the full DataSet from the service for the retail id.
            return ShopSheetServ.RetailIndentInfo(RetailId);
        }

        /// <summary>
        /// 获取线上变更订单
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public DataSet RetailIndentO2OInfo(string O2OId)
        {
            // Returns every table the service builds for the online order id.
            return ShopSheetServ.RetailIndentO2OInfo(O2OId);
        }

        #region POS模版图片
        /// <summary>
        /// 获取POS模板图片
        /// </summary>
        /// <param name="flowId">最大流水号</param>
        /// <returns></returns>
        [HttpGet]
        public SyncListResponse<POSTemplatePicEntity> GetPOSTemplatePicEntityList(int flowId, string key, string branchId)
        {
            int maxFlowid = 0;
            SyncListResponse<POSTemplatePicEntity> sync = new SyncListResponse<POSTemplatePicEntity>();

            // Template pictures are synced with the same flow id pattern as the templates
            // themselves.
            DataSet result = BaseInfoServ.GetSysPOSTemplatePic(flowId, out maxFlowid);
            sync.List = XmlSendResult.ToEntityList<POSTemplatePicEntity>(result.Tables[0]);
            sync.MaxFlowId = maxFlowid;

            return sync;
        }
        #endregion

        /// <summary>
        /// 获取班次应清款项
        /// </summary>
        /// <param name="OperId">营业员</param>
        /// <param name="DutyTime">班次</param>
        /// <param name="BranchId">门店</param>
        /// <param name="IsDaySum">是否日结</param>
        /// <returns></returns>
        [HttpGet]
        public DataTable GetCashierDaysumDate(string OperId, string DutyTime, String BranchId, bool IsDaySum)
        {
            // IsDaySum is passed with the shift so the service can return either shift amounts or
            // day-end amounts.
            return BaseInfoServ.GetCashierDaysumDate(OperId, DutyTime, BranchId, IsDaySum);
        }
    }
}
