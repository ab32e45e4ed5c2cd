/*
 * Exposes item, member, payment, stocktaking, settings, label-printing, authorisation and
 * recharge-limit queries as service operations by forwarding each call to BaseInfoServ or
 * ShopSheetServ. Methods returning entities convert a DataTable with ToEntityList. Where further
 * tables hold detail rows, those rows are attached to each master by matching id strings. The
 * flowId and out maxFlowId pairs pass an incremental position to the data layer unchanged. Most
 * catch blocks log through LogConfig.LogHelper.SetErrorLogAsync and rethrow, so callers still see
 * the failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel.Activation;
using MireLio.Realize.ErrorHandler;
using MireLio.Contract.IShopService;
using ElleRio.BaseInfo;
using MireLio.BLL.Shop;
using ElleRio.Sheet;
using MireLio.Common;
using Quanerel.Core;
using ElleRio;



namespace MireLio.Realize.ShopService
{
    public partial class ShopWCFService : IShopWCFService
    {
        #region 商品操作

        /// <summary>
        /// 获取散货包围信息
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="maxFlowId"></param>
        /// <param name="key"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        public List<BulkItemEntryEntity> GetBulkItemEntryEntityList(int flowId, out int maxFlowId, string key, string branchId)
        {
            BulkItemEntryEntity entity = new BulkItemEntryEntity();
            List<BulkItemEntryEntity> list = new List<BulkItemEntryEntity>();
            try
            {
                // Only the first table of the DataSet is mapped to entities. maxFlowId is assigned
                // by the BaseInfoServ call itself, before the table is read.
                list = BaseInfoServ.GetBulkItemEntryEntityList(flowId, out maxFlowId).Tables[0].ToEntityList<BulkItemEntryEntity>();
            }
            catch (Exception err)
            {
                // The log call does not stop the rethrow, so the caller receives the exception
                // rather than a list.
                LogConfig.LogHelper.SetErrorLogAsync(err);
                throw err;
            }
            return list;
        }
        public List<ItemCombineEntity> GetItemCombineEntity(int flowId, out int maxFlowId, string key, string branchId)
        {
            List<ItemCombineEntity> list = new List<ItemCombineEntity>();
            List<ItemCombineEntryEntity> Details = new List<ItemCombineEntryEntity>();
            try
            {
                // Table 0 holds the combine masters and table 1, when present, holds their entry
                // rows. branchId goes to the data layer together with flowId.
                DataSet ds = ShopSheetServ.GetItemCombine(flowId, out maxFlowId, branchId);
                if (ds != null && ds.Tables != null)
                {
                    list = ds.Tables[0].ToEntityList<ItemCombineEntity>();
                    // With only one table, the masters are returned with Details left at whatever
                    // ToEntityList gave them.
                    if (ds.Tables.Count >= 2)
                    {
                        Details = ds.Tables[1].ToEntityList<ItemCombineEntryEntity>();
                        foreach (ItemCombineEntity entity in list)
                        {
                            // Each master gets the entries whose CombineId string equals its Id
                            // string; e.g. master Id 5 collects every entry with CombineId 5, and
                            // a master with no match gets an empty list. The whole entry list is
                            // scanned once per master.
                            entity.Details = Details.FindAll(p => entity.Id.VarToStr() == p.CombineId.VarToStr());
                        }
                    }
                }
            }
            catch (Exception err)
            {
                LogConfig.LogHelper.SetErrorLogAsync(err);
                throw err;
            }
            return list;
        }
        public List<ItemTareEntity> GetItemTareEntity(int flowId, out int maxFlowId, string key, string branchId)
        {
            List<ItemTareEntity> list = new List<ItemTareEntity>();
            try
            {
                // Tare data come from ShopSheetServ rather than BaseInfoServ, and only table 0 is
                // mapped.
                list = ShopSheetServ.GetItemTare(flowId, out maxFlowId).Tables[0].ToEntityList<ItemTareEntity>();
            }
            catch (Exception err)
            {
                LogConfig.LogHelper.SetErrorLogAsync(err);
                throw err;
            }
            return list;
        }
        #endregion
        #region 会员操作
        /// <summary>
        /// 会员积分兑换
        /// </summary>
        /// <param name="VipId"></param>
        /// <param name="BranchId"></param>
        /// <param name="OperId"></param>
        /// <param name="PromotionObj"></param>
        /// <param name="RTSheetId"></param>
        /// <param name="gift"></param>
        /// <returns> true/false </returns>  
        public bool VipPointExchange(string VipId, string BranchId, string OperId, VipPointPromotionEntity PromotionObj, string RTSheetId, List<GiftItem> gift = null)
        {
            // Passes straight through with no try/catch, so exceptions reach the caller without
            // being logged. gift is null when omitted.
            return BaseInfoServ.VipPointExchange(VipId, BranchId, OperId, PromotionObj, RTSheetId, gift);
        }
        /// <summary>
        ///  获取会员卡积分兑换信息
        /// </summary>
        /// <param name="VipId"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public List<VipPointPromotionEntity> GetVipPointList(string VipId, string BranchId)
        {
            List<VipPointPromotionEntity> PointList = new List<VipPointPromotionEntity>();
            List<BuyItem> BuyItemList = new List<BuyItem>();
            List<GiftItem> GiftItemList = new List<GiftItem>();
            try
            {
                DataSet ds = BaseInfoServ.GetVipPoint(VipId, BranchId);
                // All three tables must exist (Count > 2) and the master table must have rows.
                // Otherwise the empty list is returned and the detail tables are ignored.
                if (ds != null && ds.Tables != null && ds.Tables.Count > 2 && ds.Tables[0].Rows.Count > 0)
                {
                    DataTable dtMaster = ds.Tables[0];
                    DataTable dtBuyItem = ds.Tables[1];
                    DataTable dtGiftItem = ds.Tables[2];
                    PointList = dtMaster.ToEntityList<VipPointPromotionEntity>();
                    BuyItemList = dtBuyItem.ToEntityList<BuyItem>();
                    GiftItemList = dtGiftItem.ToEntityList<GiftItem>();
                    foreach (VipPointPromotionEntity entity in PointList)
                    {
                        // Buy rows and gift rows both link to a promotion by SheetId equal to its
                        // Id, compared as strings; e.g. promotion P1 receives every buy row and
                        // every gift row whose SheetId is P1.
                        entity.BuyItems = BuyItemList.FindAll(p => entity.Id.VarToStr() == p.SheetId.VarToStr());
                        entity.GiftItems = GiftItemList.FindAll(p => entity.Id.VarToStr() == p.SheetId.VarToStr());
                    }
                }
            }
            catch (Exception err)
            {
                LogConfig.LogHelper.SetErrorLogAsync(err);
                throw err;
            }
            return PointList;
        }
        /// <summary>
        ///  获取会员卡积分兑换提示
        /// </summary>
        /// <param name="VipId"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        public string GetVipPointTip(string VipId, string BranchId)
        {
            return BaseInfoServ.GetVipPointTip(VipId, BranchId);
        }
        #endregion
        #region 获取支付交易信息
        /// <summary>
        /// 读取支付交易信息
        /// </summary>
        public string GetPosTransInfo()
        {
            return BaseInfoServ.GetPosTransInfo();
        }
        #endregion
        #region 获取附件
        public List<ItemPicEntity> GetDownLoadPicture(List<string> files)
        {
            List<ItemPicEntity> entityList = new List<ItemPicEntity>();
            try
            {
                // A null or row-less table yields an empty list rather than null, so callers can
                // iterate without a null check.
                DataTable dt = BaseInfoServ.GetDownLoadPicture(files);
                if (dt == null || dt.Rows.Count == 0)
                {
                    return entityList;
                }
                entityList = dt.ToEntityList<ItemPicEntity>();
                return entityList;
            }
            catch (Exception err)
            {
                throw err;
            }
        }
        #endregion
        #region 微信交易
        /// <summary>
        /// 获得小票支持微信返回支付银联信息
        /// </summary>
        /// <param name="sheetId">原小票号</param>
        /// <returns></returns>
        public DataTable GetWXReturnPayInfo(string sheetId)
        {
            // Stays null when nothing is found, so callers receive null rather than an empty
            // table.
            DataTable dt = null;
            try
            {
                DataSet myds = BaseInfoServ.GetWXReturnPayInfo(sheetId);
                // Only the first table is examined; whether it has rows decides between returning
                // that table and returning null.
                if (myds != null && myds.Tables != null && myds.Tables[0].Rows.Count > 0)
                {
                    dt = myds.Tables[0];
                }
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// 获得小票支持微信返回支付银联信息
        /// </summary>
        /// <param name="leftsheetNo">消费小票</param>
        /// <param name="operDate">操作时间</param>
        public DataTable GetRetailSheetNo(string leftsheetNo,DateTime operDate)
        {
            DataTable dt = null;
            try
            {
                // Looks up by the sale ticket number together with the operation time. It follows
                // the same null-on-empty rule as GetWXReturnPayInfo.
                DataSet myds = BaseInfoServ.GetRetailSheetNo(leftsheetNo, operDate);
                if (myds != null && myds.Tables != null && myds.Tables[0].Rows.Count > 0)
                {
                    dt = myds.Tables[0];
                }
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return dt;
        }
        #endregion
        #region 散货盘点查询盘点库存
        /// <summary>
        /// 盘点单保存 获取盘点库存
        /// </summary>
        /// <returns></returns>
        public List<BulkItemStocktakingEntryEntity> GetBulkItemStocktInfo(string operId, string branchId, List<BulkItemStocktakingEntryEntity> bulkItems, DateTime OperDate, ref List<string> messages) 
        {
            try
            {
                // messages is passed by ref, so whatever list BaseInfoServ leaves in it is what
                // the caller sees afterwards. The returned list comes entirely from BaseInfoServ.
                return BaseInfoServ.GetBulkItemStocktInfo(operId, branchId, bulkItems,OperDate,ref messages);
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 保存并审核散货盘点单
        /// </summary>
        /// <param name="bulkItemSheet"></param>
        /// <returns></returns>
        public bool SaveAndApproveBulkItemStocktaking(BulkItemStocktakingEntity bulkItemSheet)
        {
            try
            {
                // Saving and approving happen in one BaseInfoServ call. A false result is returned
                // as is, while exceptions are logged and rethrown.
                return BaseInfoServ.SaveAndApproveBulkItemStocktaking(bulkItemSheet);
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }

        /// <summary>
        /// 供应商进货商品匹配（通过供应商ID获取对应的商品ID）
        /// </summary>
        /// <param name="SupplierId"></param>
        /// <returns></returns>
        public List<string> GetItemBySupplierId(string SupplierId)
        {
            try
            {
                // Each row's Id column is read as a string and trimmed; e.g. "1001  " becomes
                // "1001". Every row needs a non-null Id, because Field<string> gives null for
                // DBNull and Trim would then throw.
                return ShopSheetServ.GetItemBySupplierId(SupplierId).AsEnumerable().Select(r => r.Field<string>("Id").Trim()).ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        #endregion

        /// <summary>
        /// 获取配送批发价
        /// </summary>
        /// <param name="sheetType">单据类型</param>
        /// <param name="branchId">分部id</param>
        /// <param name="dcBranchId">配送中心id</param>
        /// <param name="itemId">商品Id</param>
        /// <param name="barCode">商品Barcode</param>
        /// <returns></returns>
        public double GetItemDeliveryPrice(string sheetType, string branchId, string dcBranchId, string itemId, string barCode)
        {
            try
            {
                // The price is exactly what BaseInfoServ returns for the sheet type, branch,
                // dcBranchId, item and barcode. Failures are rethrown here without logging.
                return BaseInfoServ.GetItemDeliveryPrice(sheetType, branchId, dcBranchId, itemId, barCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region 优惠券
        /// <summary>
        /// 保存优惠券
        /// </summary>
        /// <param name="entity">优惠券</param>
        /// <param name="CouponInfos">优惠券</param>
        /// <returns></returns>
        public string InsertCouponRetail(CouponRetailEntity entity, out string CouponInfos)
        {
            // CouponInfos is filled by ShopSheetServ alongside the returned string, and there is
            // no exception handling at this level.
            return ShopSheetServ.InsertCouponRetail(entity, out CouponInfos);
        }
        #endregion 优惠券

        #region 基础资料上传和下载
        /// <summary>
        /// 系统参数设置
        /// </summary>
        /// <param name="listUpload">上传信息</param>
        public bool UpLoadSysSetting(List<SysSettingEntity> listUpload)
        {
            // A null or empty upload list is answered with false before any data-layer call is
            // made.
            if (listUpload == null || listUpload.Count < 1)
            {
                return false;
            }
            return BaseInfoServ.UpLoadSysSetting(listUpload);
        }
        /// <summary>
        /// 获取系统参数下载
        /// </summary>
        /// <returns></returns>
        public DataTable GetDownLoadSysSetting()
        {
            DataTable dt = null;
            try
            {
                // Returns null, not an empty table, when the first table has no rows.
                DataSet myds = BaseInfoServ.GetDownLoadSysSetting();
                if (myds != null && myds.Tables != null && myds.Tables[0].Rows.Count > 0)
                {
                    dt = myds.Tables[0];
                }
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// 是否存在需要一级审核的单据
        /// </summary>
        /// <param name="branchId"></param>
        /// <param name="sheetType"></param>
        /// <param name="approveOper"></param>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        public bool HasMuApproveOneLever(string branchId, string sheetType, string approveOper, ref string errorMsg)
        {
            try
            {
                // errorMsg is passed by ref, so BaseInfoServ can change the caller's string in
                // addition to returning the bool.
                return BaseInfoServ.HasMuApproveOneLever(branchId, sheetType, approveOper, ref errorMsg);
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }
        #endregion
        #region 标签打印
        /// <summary>
        /// 获取标签打印的XML格式数据
        /// </summary>
        /// <param name="itemIdList">打印标签商品Id</param>
        /// <param name="branchId">本次打印标签分店</param>
        /// <returns></returns>
        public string GetBarcodePrintDataBrServices(string itemIdList, string branchId, string sheetId)
        {
            try
            {
                // itemIdList is a single string passed on unchanged. Building the XML is left
                // entirely to BaseInfoServ.
                return BaseInfoServ.GetBarcodePrintDataBrServices(itemIdList, branchId, sheetId);
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }
        #endregion

        #region 权限认证
        /// <summary>
        /// 获取操作员认证信息(判断在该功能模块下操作员是否有权修改单据)
        /// </summary>
        /// <param name="type">1-修改 2-作废</param>
        /// <param name="branchId">分店ID</param>
        /// <param name="operId">操作员ID</param>
        public List<OperatorEntity> GetAuthOperatorByType(string type, string branchId, string operId)
        {
            List<OperatorEntity> listEntity = new List<OperatorEntity>();
            try
            {
                // Both a null table and a row-less table leave the list empty, so callers cannot
                // tell those two cases apart.
                DataTable dt = BaseInfoServ.GetAuthOperatorByType(type, branchId, operId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    listEntity = dt.ToEntityList<OperatorEntity>();
                }
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return listEntity;
        }
        /// <summary>
        /// 发送授权码
        /// </summary>
        /// <param name="OperId">操作员编号</param>
        /// <param name="VipId">会员编号</param>
        /// <param name="VerCode">授权码</param>
        /// <param name="BranchName">分店名称</param>
        /// <param name="MessageType">0：短信、1：邮件</param>
        public int SendAuthCode(string OperId, string VipId, string VerCode, string BranchName, string MessageType, string OperateTypeName = "")
        {
            // The int result comes straight from BaseInfoServ. MessageType and OperateTypeName are
            // forwarded unchanged, and OperateTypeName defaults to an empty string.
            return BaseInfoServ.SendAuthCode(OperId, VipId, VerCode, BranchName, MessageType, OperateTypeName);
        }
        #endregion
        #region 充值限制
        /// <summary>
        /// 会员是否需要获取充值分期额度
        /// </summary>
        /// <param name="vipId"></param>
        /// <returns></returns>
        public bool ExistsRechargeStagingLimitFlow(string vipId)
        {
            return BaseInfoServ.ExistsRechargeStagingLimitFlow(vipId);
        }
        /// <summary>
        /// 获取会员最近一次的充值分期申请单,审核通过并未进行额度转入
        /// </summary>
        /// <param name="vipId"></param>
        /// <returns></returns>
        public DataTable GetRechargeStagingLimitFlow(string vipId)
        {
            DataTable dt = null;
            try
            {
                // Same null-on-empty rule: the first table is returned only when it has rows.
                DataSet myds = BaseInfoServ.GetRechargeStagingLimitFlow(vipId);
                if (myds != null && myds.Tables != null && myds.Tables[0].Rows.Count > 0)
                {
                    dt = myds.Tables[0];
                }
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
            return dt;
        }
        /// <summary>
        /// 获取会员充值限制
        /// </summary>
        /// <param name="vipId"></param>
        /// <param name="isSelectAll"></param>
        /// <returns></returns>
        public List<RechargeLimitSummaryEntity> GetRechargeLimitSummary(string vipId, bool isSelectAll)
        {
            List<RechargeLimitSummaryEntity> list = new List<RechargeLimitSummaryEntity>();
            List<RechargeAmountLimitEntity> LimitList = new List<RechargeAmountLimitEntity>();
            try
            {
                DataSet dt = BaseInfoServ.GetRechargeLimitSummary(vipId, isSelectAll);
                // Both the summary table and the limit table are needed; with fewer than two
                // tables, the empty list is returned.
                if (dt != null && dt.Tables.Count > 1)
                {
                    list = dt.Tables[0].ToEntityList<RechargeLimitSummaryEntity>();
                    LimitList = dt.Tables[1].ToEntityList<RechargeAmountLimitEntity>();
                    // When the limit table is empty, summaries keep whatever LimitDetail
                    // ToEntityList gave them.
                    if (LimitList != null && LimitList.Count > 0)
                    {
                        foreach (RechargeLimitSummaryEntity summary in list)
                        {
                            summary.LimitDetail = new List<RechargeAmountLimitEntity>();
                            // Each summary receives the limit rows whose RechargeSchemeId equals
                            // its own, compared with == rather than as strings; e.g. scheme S1
                            // gets only S1's rows, or an empty list if there are none.
                            List<RechargeAmountLimitEntity> ral = LimitList.Where(x => x.RechargeSchemeId == summary.RechargeSchemeId).ToList();
                            summary.LimitDetail = ral;
                        }
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }
        /// <summary>
        /// 获取会员额度使用流水
        /// </summary>
        /// <param name="retailId"></param>
        /// <returns></returns>
        public List<VipLimitCashFlowEntity> GetVipLimitCashFlow(string retailId)
        {
            List<VipLimitCashFlowEntity> list = new List<VipLimitCashFlowEntity>();
            try
            {
                DataSet dt = BaseInfoServ.GetVipLimitCashFlow(retailId);
                // Unlike the null-on-empty methods above, this returns an empty list when the
                // DataSet or its tables are missing.
                if (dt != null && dt.Tables.Count > 0)
                {
                    list = dt.Tables[0].ToEntityList<VipLimitCashFlowEntity>();
                }
                return list;
            }
            catch (Exception ex)
            {
                LogConfig.LogHelper.SetErrorLogAsync(ex);
                throw ex;
            }
        }
        #endregion
        #region 优优AI接口
        /// <summary>
        /// 获取优优AI识别小程序商品数据
        /// </summary>
        /// <param name="branchId">总部编号</param>
        /// <returns></returns>
        public List<ObnoRioAIRecognitionItem> GetObnoRioAIItem(string branchId)
        {
            List<ObnoRioAIRecognitionItem> list = new List<ObnoRioAIRecognitionItem>();
            DataTable dt = new DataTable();
            // There is no try/catch here, so exceptions from BaseInfoServ propagate without being
            // logged.
            dt = BaseInfoServ.GetObnoRioAIItem(branchId);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Columns are mapped by hand rather than with ToEntityList. stock, price,
                    // price_type and is_on are converted with VarToInt, so price carries whatever
                    // integer VarToInt yields for that column.
                    ObnoRioAIRecognitionItem item = new ObnoRioAIRecognitionItem
                    {
                        plu_code = dr["plu_code"].VarToStr(),
                        name = dr["name"].VarToStr(),
                        stock = dr["stock"].VarToInt(),
                        price = dr["price"].VarToInt(),
                        price_type = dr["price_type"].VarToInt(),
                        is_on = dr["is_on"].VarToInt()
                    };
                    list.Add(item);
                }
            }
            return list;
        }
        #endregion
    }
}
