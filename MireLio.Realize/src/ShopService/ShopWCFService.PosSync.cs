/*
 * Serves a point-of-sale client in two directions: pull methods return headers with their detail
 * rows for promotions, stock-out templates, hot keys, device addresses, print templates, limits,
 * recharge schemes, merchant scopes, transfers, assembly/split and delivery documents, and push
 * methods store retail, takeout, refund and member consumption records. Most pull methods send a
 * flowId cursor to a business-layer call, which returns a DataSet and reports the new cursor
 * through maxFlowId. Table 0 becomes the header entities through
 * Common.XmlSendResult.ToEntityList, and any later tables become detail lists attached to headers
 * whose id matches the detail's sheet id. Push methods pass lists to ShopSheetServ and treat a
 * null result as a duplicate document number. Nearly every method logs an exception asynchronously
 * and then rethrows it to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Activation;
using MireLio.Realize.ErrorHandler;
using MireLio.Contract.IShopService;
using System.Data;
using ElleRio.Sheet;
using ElleRio.BaseInfo;
using MireLio.BLL.Shop;
namespace MireLio.Realize.ShopService
{
    /// <summary>
    /// 门店流程服务
    /// </summary>
    public partial class ShopWCFService : IShopWCFService
    {
        #region 销售促销单
        /// <summary>
        /// 销售促销单
        /// </summary>
        /// <param name="flowId">当前ID</param>
        /// <param name="maxFlowId">数据库的最大ID</param>
        /// <returns>促销单集合</returns>
        public List<PromotionEntity> GetPromotionEntity(int flowId, out int maxFlowId, string key, string branchId)
        {
            // Starts as an empty list, so the caller gets an empty list rather than null when the
            // DataSet or its Tables collection is null.
            List<PromotionEntity> result = new List<PromotionEntity>();

            // These detail lists are replaced by the table conversions below; their empty values
            // only remain when the DataSet has too few tables.
            List<PromotionEntryEntity> details = new List<PromotionEntryEntity>();
            List<PromotionDayEntity> days = new List<PromotionDayEntity>();

            List<PromotionOutSideItemEntity> outsides = new List<PromotionOutSideItemEntity>();
            List<PromotionRulesEntry> ruleentrys = new List<PromotionRulesEntry>();
            List<SheetVipClsGrantEntity> vipclsdetails = new List<SheetVipClsGrantEntity>();
            List<PromotionGiftsEntity> promogifts = new List<PromotionGiftsEntity>();

            try
            {
                // Returns the promotion DataSet for flowId filtered by branchId, and sets
                // maxFlowId to the new cursor the client sends back on its next call.
                var ds = MireLio.BLL.Shop.ShopSheetServ.GetPromotion(flowId, out maxFlowId ,branchId);
                // Only the null checks guard table 0; each later table is read only when
                // Tables.Count shows that it exists.
                if (ds != null && ds.Tables != null)
                {
                    // Table 0 holds one row per promotion header, and each later table is matched
                    // back to these headers through its SheetId column.
                    result = Common.XmlSendResult.ToEntityList<PromotionEntity>(ds.Tables[0]);

                    //取明细
                    if (ds.Tables.Count >= 2)
                    {
                        // Table 1 holds the promotion entry lines.
                        details = Common.XmlSendResult.ToEntityList<PromotionEntryEntity>(ds.Tables[1]);
                        // Each header scans the whole detail list, so 3 headers and 10 detail rows
                        // make 30 comparisons; a header with no matching rows gets an empty list
                        // from FindAll, not null.
                        foreach (var item in result)
                        {
                            // Both ids are compared as the strings returned by VarToStr, so a
                            // header Id of 101 matches a detail whose SheetId converts to the same
                            // text "101".
                            item.Details = details.FindAll(
                                p => Quanerel.Core.BaseUtil.VarToStr(item.Id) == Quanerel.Core.BaseUtil.VarToStr(p.SheetId));
                        }
                    }

                    //取时间
                    if (ds.Tables.Count >= 3)
                    {
                        // Table 2 holds the day and time rows of each promotion, linked by SheetId
                        // in the same way as the entry lines.
                        days = Common.XmlSendResult.ToEntityList<PromotionDayEntity>(ds.Tables[2]);
                        foreach (var item in result)
                        {
                            item.Days = days.FindAll(
                                p => Quanerel.Core.BaseUtil.VarToStr(item.Id) == Quanerel.Core.BaseUtil.VarToStr(p.SheetId));
                        }
                    }

                    //--外品促销时
                    if (ds.Tables.Count >= 4)
                    {
                        // Table 3 holds the outside-item rows of a promotion.
                        outsides = Common.XmlSendResult.ToEntityList<PromotionOutSideItemEntity>(ds.Tables[3]);
                        foreach (var item in result)
                        {
                            item.OutsideItems = outsides.FindAll(
                                p => Quanerel.Core.BaseUtil.VarToStr(item.Id) == Quanerel.Core.BaseUtil.VarToStr(p.SheetId));
                        }
                    }

                    //--单品促销时
                    if (ds.Tables.Count >= 5)
                    {
                        // Table 4 holds the rule lines used by single-item promotions.
                        ruleentrys = Common.XmlSendResult.ToEntityList<PromotionRulesEntry>(ds.Tables[4]);
                        foreach (var item in result)
                        {
                            item.RuleDetails = ruleentrys.FindAll(
                                p => Quanerel.Core.BaseUtil.VarToStr(item.Id) == Quanerel.Core.BaseUtil.VarToStr(p.SheetId));
                        }

                        //取会员赠券级别
                        if (ds.Tables.Count >= 6)
                        {
                            // Table 5 holds the member class grant rows; this check sits inside
                            // the table 4 branch, and any DataSet with six tables also passes that
                            // outer check.
                            vipclsdetails = Common.XmlSendResult.ToEntityList<SheetVipClsGrantEntity>(ds.Tables[5]);
                            foreach (var item in result)
                            {
                                item.VipClsDetails = vipclsdetails.FindAll(
                                    p => Quanerel.Core.BaseUtil.VarToStr(item.Id) == Quanerel.Core.BaseUtil.VarToStr(p.SheetId));
                            }
                        }
                    }

                    //--满赠/买赠促销商品
                    if (ds.Tables.Count >= 7)
                    {
                        // Table 6 holds the gift items for spend-based and buy-based gift
                        // promotions.
                        promogifts = Common.XmlSendResult.ToEntityList<PromotionGiftsEntity>(ds.Tables[6]);
                        foreach (var item in result)
                        {
                            item.PromoGifts = promogifts.FindAll(
                                p => Quanerel.Core.BaseUtil.VarToStr(item.Id) == Quanerel.Core.BaseUtil.VarToStr(p.SheetId));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is queued for logging and then passed on, so the service fault still
                // reaches the client.
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

            // If a later table is missing, the matching property on each header is left unchanged
            // rather than set to an empty list.
            return result;
        }
        #endregion



        #region 估清模板下发
        /// <summary>
        /// 估清模板下发
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <returns></returns>
        public List<EnquiryTemplateEntity> GetEnquiryTemplateEntity(int flowId, out int maxFlowId, string key, string branchId)
        {
            // Returned empty when the DataSet or its Tables collection is null.
            List<EnquiryTemplateEntity> list = new List<EnquiryTemplateEntity>();

            List<EnquiryTemplateEntryEntity> details = new List<EnquiryTemplateEntryEntity>();

            try
            {
                // Unlike the promotion pull, this call takes no branchId, so the template set does
                // not depend on the calling store.
                var ds = MireLio.BLL.Shop.ShopSheetServ.GetEnquiryTemplate(flowId, out maxFlowId);
                if (ds != null && ds.Tables != null)
                {
                    list = Common.XmlSendResult.ToEntityList<EnquiryTemplateEntity>(ds.Tables[0]);

                    //取明细
                    if (ds.Tables.Count >= 2)
                    {
                        // Detail rows link to a template through TemplateId rather than SheetId.
                        details = Common.XmlSendResult.ToEntityList<EnquiryTemplateEntryEntity>(ds.Tables[1]);
                        foreach (var item in list)
                        {
                            // Each template gets every detail row whose TemplateId text equals its
                            // Id text, or an empty list when none match.
                            item.Details = details.FindAll(
                                p => Quanerel.Core.BaseUtil.VarToStr(item.Id) == Quanerel.Core.BaseUtil.VarToStr(p.TemplateId));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

            return list;
        }
        #endregion



        #region 系统参数-系统热键配置
        /// <summary>
        /// 热键定制配置
        /// </summary>
        /// <param name="validateKey"></param>
        /// <param name="maxFlowId"></param>
        /// <returns></returns>
        public List<SysHotKeyConfigEntity> GetSysHotKeyConfigEntityList(int validateKey, out int maxFlowId, string key, string branchId)
        {
            // The hot-key list is read in full with no cursor, so maxFlowId is fixed at -1 to give
            // the out parameter a value.
            maxFlowId = -1;
            List<SysHotKeyConfigEntity> list = new List<SysHotKeyConfigEntity>();

            try
            {
                // The incoming validateKey, key and branchId do not reach this call, so every
                // caller gets the same configuration list.
                list = MireLio.BLL.Shop.BaseInfoServ.GetSysHotKeyConfigEntityList();
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return list;
        }

        #endregion

        #region 门店mac地址管理
        /// <summary>
        /// POS机与门店信息
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <returns></returns>
        public List<SysMacAddrEntity> GetSysMacAddrEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {
            List<SysMacAddrEntity> list = new List<SysMacAddrEntity>();

            try
            {
                // Returns device and MAC address rows newer than flowId and reports the new cursor
                // through maxFlowId.
                DataSet ds = MireLio.BLL.Shop.BaseInfoServ.GetSysMacAddr(flowId, out maxFlowId);
                // No null check comes first, so a null DataSet or missing table raises an
                // exception, which the catch below logs and rethrows.
                list = Common.XmlSendResult.ToEntityList<SysMacAddrEntity>(ds.Tables[0]);
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return list;
        }
        #endregion


        #region POS小票打印模板
        /// <summary>
        /// POS小票打印模板
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <returns></returns>
        public List<POSTemplateEntity> GetPOSTemplateEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {
            List<POSTemplateEntity> list = new List<POSTemplateEntity>();

            try
            {
                // Reads only table 0; print templates have no detail tables.
                DataSet ds = MireLio.BLL.Shop.BaseInfoServ.GetSysPOSTemplate(flowId, out maxFlowId);
                list = Common.XmlSendResult.ToEntityList<POSTemplateEntity>(ds.Tables[0]);
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return list;
        }
        #endregion

        #region 门店总限额申请
        /// <summary>
        /// 门店总限额申请
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <returns></returns>
        public List<OverAlllimitEntity> GetOverAlllimitEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {
            List<OverAlllimitEntity> list = new List<OverAlllimitEntity>();

            try
            {
                // Store total-limit requests come back as single-table rows and are not split into
                // headers and details.
                DataSet ds = MireLio.BLL.Shop.BaseInfoServ.GetOverAlllimit(flowId, out maxFlowId);
                list = Common.XmlSendResult.ToEntityList<OverAlllimitEntity>(ds.Tables[0]);
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return list;
        }
        #endregion

        #region 门店电脑小票打印
        /// <summary>
        /// 门店电脑小票打印
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>

        public List<InvoicePrintTemplateEntity> GetInvoicePrintTemplateEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {
            List<InvoicePrintTemplateEntity> list = new List<InvoicePrintTemplateEntity>();

            try
            {
                // Same single-table cursor pattern as the POS receipt templates, here for the
                // templates the store computer uses to print receipts.
                DataSet ds = MireLio.BLL.Shop.BaseInfoServ.GetInvoicePrintTemplate(flowId, out maxFlowId);
                list = Common.XmlSendResult.ToEntityList<InvoicePrintTemplateEntity>(ds.Tables[0]);
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return list;
        }
        #endregion

        #region 充值方案管理
        /// <summary>
        /// 获取充值方案管理列表
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        public List<RechargeSchemeManageEntity> GetRechargeSchemeManageEntity(int flowId, out int maxFlowId, string key, string branchId)
        {
            List<RechargeSchemeManageEntity> list = new List<RechargeSchemeManageEntity>();

            try
            {
                // Filtered by branchId, so each store receives only the recharge schemes that
                // apply to it.
                var ds = MireLio.BLL.Shop.ShopSheetServ.GetRechargeSchemeManage(flowId, out maxFlowId, branchId);
                // Table 0 is converted here before the null check below, and then converted again
                // inside it; the second result replaces the first.
                list = Common.XmlSendResult.ToEntityList<RechargeSchemeManageEntity>(ds.Tables[0]);
                if (ds != null && ds.Tables != null)
                {
                    list = Common.XmlSendResult.ToEntityList<RechargeSchemeManageEntity>(ds.Tables[0]);

                    //取明细
                    if (ds.Tables.Count >= 2)
                    {
                        // Scheme detail rows link to their header through SheetId, matched against
                        // the header's SchemeId rather than an Id property.
                        List<RechargeSchemeEntityEntity> details = Common.XmlSendResult.ToEntityList<RechargeSchemeEntityEntity>(ds.Tables[1]);
                        foreach (var item in list)
                        {
                            item.Details = details.FindAll(p => Quanerel.Core.BaseUtil.VarToStr(item.SchemeId) == Quanerel.Core.BaseUtil.VarToStr(p.SheetId));
                        }
                    }
                    else
                    {
                        // Without a detail table each scheme still gets its own empty list, so
                        // callers can enumerate Details without checking for null.
                        foreach (var item in list)
                        {
                            item.Details = new List<RechargeSchemeEntityEntity>();
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return list;
        }
        

        /// <summary>
        /// 获取充值方案管理详细
        /// </summary>
        /// <param name="SchemeId"></param>
        /// <returns></returns>
        public System.Data.DataTable SelectRechargeSchemeEntity(string SchemeId)
        {
            DataTable dt = new DataTable();
            try
            {
                // Returns the detail rows of one scheme as a raw DataTable, not as entities, so
                // the caller reads columns by name.
                dt = MireLio.BLL.Shop.ShopSheetServ.SelectRechargeSchemeEntity(SchemeId);
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// 根据方案ID获取要送权益
        /// </summary>
        /// <param name="rechargeSchemeId">方案ID</param>
        /// <returns></returns>
        public int GetPresentGiftsById(string rechargeSchemeId)
        {
            // Has no try/catch, so an exception from the business layer reaches the caller without
            // being logged here.
            return ShopSheetServ.GetPresentGiftsById(rechargeSchemeId);
        }
        #endregion

        #region 门店入驻商家管理申请

        /// <summary>
        /// 门店入驻商家管理申请
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        public List<BranchManageScopeEntity> GetBranchManageScopeEntity(int flowId, out int maxFlowId, string key, string branchId)
        {
            List<BranchManageScopeEntity> list = new List<BranchManageScopeEntity>();

            try
            {
                // Returns only the merchant scope headers; the entry rows are fetched separately
                // through GetBranchManageScopeEntryEntity with its own cursor.
                var ds = MireLio.BLL.Shop.ShopSheetServ.GetBranchManageScope(flowId, out maxFlowId);

                if (ds != null && ds.Tables != null)
                {
                    // Only table 0 is read, even if the DataSet holds more tables.
                    list = Common.XmlSendResult.ToEntityList<BranchManageScopeEntity>(ds.Tables[0]);

                }
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return list;
        }

        /// <summary>
        /// 门店入驻商家管理明细
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        public List<BranchManageScopeEntryEntity> GetBranchManageScopeEntryEntity(int flowId, out int maxFlowId, string key, string branchId)
        {

            List<BranchManageScopeEntryEntity> list = new List<BranchManageScopeEntryEntity>();

            try
            {
                // Uses its own flowId cursor, separate from the header pull, so the client tracks
                // the headers and the entries with two positions.
                var ds = MireLio.BLL.Shop.ShopSheetServ.GetBranchManageScopeEntry(flowId, out maxFlowId);

                if (ds != null && ds.Tables != null)
                {
                    list = Common.XmlSendResult.ToEntityList<BranchManageScopeEntryEntity>(ds.Tables[0]);

                }
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return list;
        }

        #endregion


        #region 门店零售单
        /// <summary>
        /// 新增门店零售单
        /// </summary>
        /// <param name="Retail_OpenYs">启用预售开关</param>
        /// <param name="list"></param>
        /// <param name="RebateAmt">应收金额</param>
        /// <param name="RebateIntegral">应收积分</param>
        /// <param name="FinalAmt">折后金额</param>
        /// <param name="FinalIntegral">折后积分</param>
        /// <param name="isPos">是Pos端</param>
        /// <returns></returns>
        public List<RetailEntity> InsertRetailEntity(bool Retail_OpenYs, List<RetailEntity> list, string key, out double RebateAmt, out double RebateIntegral, out double FinalAmt, out double FinalIntegral,bool isPos=true)
        {
            try
            {
                // Retail_OpenYs turns on presale and isPos marks a call from the POS side; the
                // business layer sets the four amount and points totals as out values.
                var rtnlist = ShopSheetServ.InsertRetailEntity(Retail_OpenYs, list, out RebateAmt, out RebateIntegral, out FinalAmt, out FinalIntegral, isPos);
                // A null result from the business layer means the serial number already exists;
                // the message names only the Id of the first submitted record.
                if (rtnlist == null)
                {
                    // If the list is empty, First throws InvalidOperationException instead; either
                    // exception is logged once in the catch below and then rethrown.
                    throw new Exception("存在重复产生的流水单号" + list.First().Id);
                }
                else
                {
                    return rtnlist;
                }
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 获取最大的赠送金额
        /// </summary>
        /// <param name="amount">总额</param>
        /// <param name="vipId">vipId</param>
        /// <returns></returns>
        public double GetMaxPresentAmt(double amount, string vipId)
        {
            string rechargeSchemeId;
            // The business call also reports which recharge scheme gives the maximum amount, but
            // only the amount is returned to the client.
            return ShopSheetServ.GetMaxPresentAmt(amount,vipId,out rechargeSchemeId);
        }
        #endregion
        /// <summary>
        /// 新增外卖主表
        /// </summary>
        /// <param name="list"></param>
        /// <param name="key"></param>
        public List<YSOrderEntity> InsertYSOrderEntity(List<YSOrderEntity> list, string key)
        {
            try
            {
                // Stores the takeout order headers; a null return means an order number already
                // exists.
                var rtnlist = ShopSheetServ.InsertYSOrderEntity(list);
                if (rtnlist == null)
                {
                    // The message includes only the orderId of the first order in the list, even
                    // if the duplicate is a later one.
                    throw new Exception("存在重复产生的外卖单号" + list.First().orderId);
                }
                else
                {
                    return rtnlist;
                }
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }
        /// <summary>
        /// 新增退款单
        /// </summary>
        /// <param name="list"></param>
        /// <param name="key"></param>
        public List<YSReturnOrderEntity> InsertYSReturnOrderEntity(List<YSReturnOrderEntity> list, string key)
        {
            try
            {
                // Stores refund records; a null return is treated as a duplicate number and
                // reported with the first record's refundNo.
                var rtnlist = ShopSheetServ.InsertYSReturnOrderEntity(list);
                if (rtnlist == null)
                {
                    throw new Exception("存在重复产生的外卖单号" + list.First().refundNo);
                }
                else
                {
                    return rtnlist;
                }
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }
         /// <summary>
        /// 新增小顶点外卖单
        /// </summary>
        /// <param name="list"></param>
        /// <param name="key"></param>
        public List<EvtatixRetailEntity> InsertEvtatixRetailEntity(List<EvtatixRetailEntity> list, string key)
        {
            try
            {
                // A null result from storing these takeout retail records is reported with the
                // first record's id, turned into text.
                var rtnlist = ShopSheetServ.InsertEvtatixRetailEntity(list);
                if (rtnlist == null)
                {
                    throw new Exception("存在重复产生的外卖单号" + list.First().id.ToString());
                }
                else
                {
                    return rtnlist;
                }
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }
        /// <summary>
        /// 提交会员消费
        /// </summary>
        /// <param name="list"></param>
        /// <param name="key"></param>
        public List<VipCashFlowEntity> InsertVipCashFlowEntity(List<VipCashFlowEntity> list, string key)
        {
            try
            {
                // No null check here, so whatever the business layer returns, including null, is
                // passed straight to the caller.
                return ShopSheetServ.InsertVipCashFlowEntity(list);
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }


        #region 调拨单接收
        /// <summary>
        /// 调拨单接收
        /// </summary>
        /// <returns></returns>
        public List<TransferInternalEntity> GetTransferInternalEntity()
        {
            // Takes no cursor or branch argument; the business layer alone decides which transfer
            // documents are pending.
            List<TransferInternalEntity> list = new List<TransferInternalEntity>();
            List<TransferInternalEntryEntity> details = new List<TransferInternalEntryEntity>();

            try
            {
                // The DataSet must contain headers in table 0 and detail rows in table 1.
                var ds = MireLio.BLL.Shop.ShopSheetServ.GetTransferInternal();
                // Data is read only when there are more than two tables and both tables 0 and 1
                // have rows; otherwise an empty list is returned, so headers without any detail
                // rows are never sent.
                if (ds != null && ds.Tables != null && ds.Tables.Count > 2 && ds.Tables[0].Rows.Count > 0 &&
                    ds.Tables[1].Rows.Count > 0)
                {

                    // Only tables 0 and 1 are read; any further tables in the DataSet are ignored.
                    DataTable dtmaster = ds.Tables[0];
                    DataTable dtdetails = ds.Tables[1];

                    //取出下发数据集
                    list = Common.XmlSendResult.ToEntityList<TransferInternalEntity>(dtmaster);
                    details = Common.XmlSendResult.ToEntityList<TransferInternalEntryEntity>(dtdetails);


                    foreach (var item in list)
                    {
                        // Headers expose SheetID and details expose SheetId; the two are compared
                        // as the text returned by VarToStr.
                        item.Details = details.FindAll(
                            p => Quanerel.Core.BaseUtil.VarToStr(item.SheetID) == Quanerel.Core.BaseUtil.VarToStr(p.SheetId));
                    }

                }
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

            return list;
        }
        #endregion



        #region 商品组装拆件
        /// <summary>
        /// 商品组装拆件
        /// </summary>
        /// <returns></returns>
        public List<CombineSplitEntity> GetCombineSplitEntity()
        {
            List<CombineSplitEntity> list = new List<CombineSplitEntity>();
            List<CombineSplitEntryEntity> details = new List<CombineSplitEntryEntity>();

            try
            {
                // Uses the same pattern as the transfer pull: no parameters, headers in table 0,
                // lines in table 1.
                var ds = MireLio.BLL.Shop.ShopSheetServ.GetCombineSplit();
                // The same gate applies: more than two tables and rows in both of the first two,
                // or an empty list is returned.
                if (ds != null && ds.Tables != null && ds.Tables.Count > 2 && ds.Tables[0].Rows.Count > 0 &&
                    ds.Tables[1].Rows.Count > 0)
                {

                    DataTable dtmaster = ds.Tables[0];
                    DataTable dtdetails = ds.Tables[1];

                    //取出下发数据集
                    list = Common.XmlSendResult.ToEntityList<CombineSplitEntity>(dtmaster);
                    details = Common.XmlSendResult.ToEntityList<CombineSplitEntryEntity>(dtdetails);


                    foreach (var item in list)
                    {
                        // Each assembly or split header collects the entry rows whose SheetId text
                        // equals its SheetID.
                        item.Details = details.FindAll(
                            p => Quanerel.Core.BaseUtil.VarToStr(item.SheetID) == Quanerel.Core.BaseUtil.VarToStr(p.SheetId));
                    }

                }
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

            return list;
        }
        #endregion


        #region 物流光电接收
        /// <summary>
        /// 物流光电接收
        /// </summary>
        /// <returns></returns>
        public List<DeliveryReceivingEntity> GetDeliveryReceivingEntity()
        {
            List<DeliveryReceivingEntity> list = new List<DeliveryReceivingEntity>();
            List<DeliveryReceivingEntryEntity> details = new List<DeliveryReceivingEntryEntity>();

            try
            {
                // Returns pending delivery receiving documents, headers first and entry lines
                // second.
                var ds = MireLio.BLL.Shop.ShopSheetServ.GetDeliveryReceiving();
                // Receiving data comes back only when tables 0 and 1 both have rows; an empty
                // result is an empty list, not null.
                if (ds != null && ds.Tables != null && ds.Tables.Count > 2 && ds.Tables[0].Rows.Count > 0 &&
                    ds.Tables[1].Rows.Count > 0)
                {

                    DataTable dtmaster = ds.Tables[0];
                    DataTable dtdetails = ds.Tables[1];

                    //取出下发数据集
                    list = Common.XmlSendResult.ToEntityList<DeliveryReceivingEntity>(dtmaster);
                    details = Common.XmlSendResult.ToEntityList<DeliveryReceivingEntryEntity>(dtdetails);


                    foreach (var item in list)
                    {
                        // Links the lines to their receiving header by comparing SheetID with
                        // SheetId as VarToStr text.
                        item.Details = details.FindAll(
                            p => Quanerel.Core.BaseUtil.VarToStr(item.SheetID) == Quanerel.Core.BaseUtil.VarToStr(p.SheetId));
                    }

                }
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

            return list;
        }
        #endregion



        #region 物流光电退货
        /// <summary>
        /// 物流光电退货
        /// </summary>
        /// <returns></returns>
        public List<DeliveryReturningEntity> GetDeliveryReturningEntity()
        {
            List<DeliveryReturningEntity> list = new List<DeliveryReturningEntity>();
            List<DeliveryReturningEntryEntity> details = new List<DeliveryReturningEntryEntity>();

            try
            {
                // Return documents come from the same kind of two-table DataSet as the receiving
                // pull.
                var ds = MireLio.BLL.Shop.ShopSheetServ.GetDeliveryReturning();
                // Needs more than two tables and rows in both of the first two before any entity
                // is built.
                if (ds != null && ds.Tables != null && ds.Tables.Count > 2 && ds.Tables[0].Rows.Count > 0 && ds.Tables[1].Rows.Count > 0)
                {

                    DataTable dtmaster = ds.Tables[0];
                    DataTable dtdetails = ds.Tables[1];
                    //取出下发数据集
                    list = Common.XmlSendResult.ToEntityList<DeliveryReturningEntity>(dtmaster);
                    details = Common.XmlSendResult.ToEntityList<DeliveryReturningEntryEntity>(dtdetails);


                    foreach (var item in list)
                    {
                        // Return lines are matched on the header's ReSheetID, not SheetID, so a
                        // detail whose SheetId text equals ReSheetID belongs to that header.
                        item.Details = details.FindAll(
                            p => Quanerel.Core.BaseUtil.VarToStr(item.ReSheetID) ==
                                 Quanerel.Core.BaseUtil.VarToStr(p.SheetId));
                    }

                }
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }

            // Returns an empty list when the gate above fails; otherwise each header carries its
            // own list of return lines.
            return list;
        }
        #endregion
    }
}
