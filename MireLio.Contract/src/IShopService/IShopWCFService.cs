  using ElleRio;
  using ElleRio.BaseInfo;
  using ElleRio.Sheet;
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.ServiceModel;
  using System.Xml.Linq;

namespace MireLio.Contract.IShopService
{
    /// <summary>
    /// 提供操作 商家 数据的服务
    /// </summary>
    [ServiceContract]
    public interface IShopWCFService
    {
        /// <summary>
        /// Each member marked [OperationContract] is published under its method name in the
        /// contract's default namespace. Renaming a method, or only changing its case, breaks
        /// clients built against the old name. WCF also needs operation names to be unique within
        /// one contract, so an overload of an existing name needs its own Name on the attribute.
        /// </summary>
        [OperationContract]
        string GetCustId();

        #region/* 数据资料表 */
        #region 获得资料表 获得基本数据
        /// <summary>
        /// Unlike the list calls below, this takes only a branch id. It has no flowId to start from
        /// and returns no maxFlowId.
        /// </summary>
        [OperationContract]
        List<RecommendPackageEntity> GetEffectRecommendPackage(string branchId);
        /// <summary>
        /// In this and the following list calls, flowId is sent in the request. maxFlowId is an out
        /// value that is carried only in the reply, so the service never sees what the caller held
        /// before the call. If the call faults, maxFlowId is not written.
        /// </summary>
        [OperationContract]
        List<RecommendPackageEntity> GetRecommendPackageEntity(int flowId, out int maxFlowId, string key,string branchId);
        /// <summary>
        /// Parameter names become the element names of the request message. key and branchId must
        /// keep these exact names and this order to stay compatible with clients already built
        /// against the contract.
        /// </summary>
        [OperationContract]
        List<AssistantEntity> GetAssistantEntityList(int flowId, out int maxFlowId, string key,string branchId);
        [OperationContract]
        List<BranchEntity> GetBranchEntityList(int flowId, out int maxFlowId, string key,string branchId);

        [OperationContract]
        List<CurrencyEntity> GetCurrencyEntityList(int flowId, out int maxFlowId, string key, string branchId);
        [OperationContract]
        List<DictTableEntity> GetDictTableEntityList(int flowId, out int maxFlowId, string key, string branchId);
        [OperationContract]
        List<ItemEntity> GetItemEntityList(int flowId, out int maxFlowId, string key, string branchId);
        [OperationContract]
        List<ItemBranchEntity> GetItemBranchEntityList(int flowId, out int maxFlowId, string key, string branchId);
        [OperationContract]
        List<ItemBrandEntity> GetItemBrandEntityList(int flowId, out int maxFlowId, string key, string branchId);
        [OperationContract]
        List<ItemBarcodeEntity> GetItemBarcodeEntityList(int flowId, out int maxFlowId, string key, string branchId);
        [OperationContract]
        List<ItemSupEntity> GetItemSupEntityList(int flowId, out int maxFlowId, string key, string branchId);
        [OperationContract]
        List<SupplierEntity> GetSupplierEntityList(int flowId, out int maxFlowId, string key, string branchId);
        [OperationContract]
        List<ItemClsEntity> GetItemClsEntityList(int flowId, out int maxFlowId, string key, string branchId);
        [OperationContract]
        List<ItemBarcodeUnitEntity> GetItemBarcodeUnitEntityList(int flowId, out int maxFlowId, string key, string branchId);
        [OperationContract]
        List<ItemBarcodeUnitBranchEntity> GetItemBarcodeUnitBranchEntityList(int flowId, out int maxFlowId, string key, string branchId);
        [OperationContract]
        List<ItemPicEntity> GetItemPicEntityList(int flowId, out int maxFlowId, string key, string branchId);
        [OperationContract]
        List<OperatorEntity> GetOperatorEntityList(int flowId, out int maxFlowId, string key, string branchId);
        [OperationContract]
        List<PaymentEntity> GetPaymentEntityList(int flowId, out int maxFlowId, string key, string branchId);
        [OperationContract]
        List<SysSettingEntity> GetSysSettingEntityList(int flowId, out int maxFlowId, string key, string branchId);
        [OperationContract]
        List<UnitEntity> GetUnitEntityList(int flowId, out int maxFlowId, string key, string branchId);
        [OperationContract]
        List<VipEntity> GetVipEntityList(int flowId, out int maxFlowId, string key, string branchId);

        
        /// <summary>
        /// This looks up a single id with no flowId paging. The whole list comes back in one reply
        /// and is bounded by the binding's maximum received message size.
        /// </summary>
        [OperationContract]
        List<RetailPayEntity> GetRetailPayListById(string id);

        [OperationContract]
        List<VipPhotoEntity> GetVipPhotoEntityList(int flowId, out int maxFlowId, string key, string branchId);
        [OperationContract]
        List<VipClsEntity> GetVipClsEntityList(int flowId, out int maxFlowId, string key, string branchId);
        [OperationContract]
        List<SysMacAddrEntity> GetSysMacAddrEntityList(int flowId, out int maxFlowId, string key, string branchId);
        [OperationContract]
        List<POSTemplateEntity> GetPOSTemplateEntityList(int flowId, out int maxFlowId, string key, string branchId);

        [OperationContract]
        List<OverAlllimitEntity> GetOverAlllimitEntityList(int flowId, out int maxFlowId, string key, string branchId);

        [OperationContract]
        List<InvoicePrintTemplateEntity> GetInvoicePrintTemplateEntityList(int flowId, out int maxFlowId, string key, string branchId);

        [OperationContract]
        List<BranchManageScopeEntity> GetBranchManageScopeEntity(int flowId, out int maxFlowId, string key, string branchId);

        [OperationContract]
        List<BranchManageScopeEntryEntity> GetBranchManageScopeEntryEntity(int flowId, out int maxFlowId, string key, string branchId);

        [OperationContract]
        List<PromotionEntity> GetPromotionEntity(int flowId, out int maxFlowId, string key, string branchId);

        [OperationContract]
        List<EnquiryTemplateEntity> GetEnquiryTemplateEntity(int flowId, out int maxFlowId, string key, string branchId);

        [OperationContract]
        List<RechargeSchemeManageEntity> GetRechargeSchemeManageEntity(int flowId, out int maxFlowId, string key, string branchId);

        /// <summary>
        /// 获得储值方案的相关细项
        /// </summary>
        /// <param name="SchemeId"></param>
        /// <returns></returns>
        [OperationContract]
        DataTable SelectRechargeSchemeEntity(string SchemeId);

        /// <summary>
        /// 获得储值方案送几次几次
        /// </summary>
        /// <param name="rechargeSchemeId"></param>
        /// <returns></returns>
        [OperationContract]
        int GetPresentGiftsById(string rechargeSchemeId);

        /// <summary>
        /// The blank line after the attribute does not detach it; it still marks
        /// GetGiftTicketClsEntityList as an operation.
        /// </summary>
        [OperationContract]

        List<GiftTicketClsEntity> GetGiftTicketClsEntityList(int flowId, out int maxFlowId, string key, string branchId);

        /// <summary>
        /// This takes no branch, key or flowId, so the caller cannot narrow or page the result.
        /// </summary>
        [OperationContract]
        List<VipGradientIntegralEntity> GetVipGradientIntegralList();
        #endregion

        #region 获得同步单据
        /// <summary>
        /// This is paged by flowId like the list calls above, but it has no key or branchId to
        /// scope the request.
        /// </summary>
        [OperationContract]
        List<RetailSynEntity> GetRetailSynEntity(int flowId, out int maxFlowId);

        /// <summary>
        /// 同步销售订单
        /// </summary>
        /// <param name="rndSeed"></param>
        /// <param name="branchId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        [OperationContract]
        List<RetailSynEntity> GetRetailSynEntityFromBranch(string rndSeed, string branchId, string key);
        
        /// <summary>
        /// 同步储值单
        /// </summary>
        /// <param name="rndSeed"></param>
        /// <param name="branchId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        [OperationContract]
        List<VipRechargeSynEntity> GetVipRechargeSynEntityFromBranch(string rndSeed, string branchId, string key);
        /// <summary>
        /// 会员订货，查询合作单位
        /// </summary>
        /// <param name="Mobile"></param>
        /// <returns></returns>
        [OperationContract]
        RetailCustomerEntity GetCusInfoByMobile(string Mobile);

        /// <summary>
        /// Here the first parameter is named validateKey, not flowId as in the sibling calls. That
        /// name is the request element, so a client must send it under this name.
        /// </summary>
        [OperationContract]
        List<SysHotKeyConfigEntity> GetSysHotKeyConfigEntityList(int validateKey, out int maxFlowId, string key, string branchId);

        /// <summary>
        /// 库存调拨通知
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        List<TransferInternalEntity> GetTransferInternalEntity();

        /// <summary>
        /// This call and the parameterless Get...Entity calls after it take no branch, key or
        /// flowId. The caller cannot page or scope what comes back.
        /// </summary>
        [OperationContract]
        List<CombineSplitEntity> GetCombineSplitEntity();

        [OperationContract]
        List<DeliveryReceivingEntity> GetDeliveryReceivingEntity();

        [OperationContract]
        List<DeliveryReturningEntity> GetDeliveryReturningEntity();

        [OperationContract]
        List<EnquiryRequestEntity> GetEnquiryRequestEntity();

        [OperationContract]
        List<RetailEntity> GetRetailEntity();

        [OperationContract]
        List<JMDRetailEntity> GetJMDRetailEntity();

        [OperationContract]
        List<StockAdjustEntity> GetStockAdjustEntity();

        [OperationContract]
        List<StocktakingEntity> GetStocktakingEntity();

        [OperationContract]
        List<TransferInEntity> GetTransferInEntity();

        [OperationContract]
        List<TransferOutEntity> GetTransferOutEntity();

        [OperationContract]
        List<StorePayEntity> GetStorePayEntity();
        #endregion
        #endregion

        #region/* 其他服务 */
        
        /// <summary>
        /// 重置传输标识
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        void ResetTransFlag(string sheetId, string tableName);

        /// <summary>
        /// 重置传输时间
        /// </summary>
        /// <param name="sheetId"></param>
        /// <param name="tableName"></param>
        /// <param name="key"></param>
        [OperationContract]
        void ResetTransDate(string sheetId, string tableName,string key);

        /// <summary>
        /// 根据商品ID和门店IDZ得到门店对应库存
        /// </summary>
        /// <param name="ItemId"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        [OperationContract]
        double GetBranchStockNum(string ItemId, string BranchId);

        /// <summary>
        /// 根据商品ID和门店IDZ得到门店对应的存放位置的冗余字段
        /// </summary>
        /// <param name="ItemId"></param>
        /// <param name="BranchId"></param>
        /// <returns></returns>
        [OperationContract]
        string GetBranchItemShelfName(string ItemId, string BranchId);
        
        /// <summary>
        /// 根据POS机的商品ID和门店ID 得到门店综合库存（实仓+生鲜库存） 
        /// </summary>
        /// <param name="ItemId">商品ID</param>
        /// <param name="BranchId">门店ID</param>
        /// <returns>门店库存数量</returns>
        [OperationContract]
        double GetPosBranchAndDeliveryStock(string ItemId, string BranchId, ref double DeliveryQty);
        
        /// <summary>
        /// 根据单据类型，单据日期获取单据信息
        /// </summary>
        /// <param name="sheetType">单据类型</param>
        /// <param name="operDate">日期</param>
        /// <returns>存在单据-List<SheetEntity> 不存在-null</returns>
        [OperationContract]        
        List<SheetEntity> GetSheetEntity(string sheetType, string operDate);  
        #region 单据组
        /// <summary>
        /// 获得零售提交数据
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        [OperationContract]
        List<RetailEntity> InsertRetailEntity(bool Retail_OpenYs,List<RetailEntity> list, string key, out double RebateAmt, out double RebateIntegral, out double FinalAmt, out double FinalIntegral, bool isPos = true);      

        /// <summary>
        /// 获得储值最大赠送金额
        /// </summary>
        /// <param name="amount">储值金额</param>
        /// <param name="vipId">储值卡卡号</param>
        /// <returns>储值最大赠送金额</returns>      
        [OperationContract]
        double GetMaxPresentAmt(double amount, string vipId);

         /// <summary>
        /// 获得外卖提交数据
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        [OperationContract] 
        List<EvtatixRetailEntity> InsertEvtatixRetailEntity(List<EvtatixRetailEntity> list, string key);

         /// <summary>
        /// 获得微商城订单提交数据
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        [OperationContract] 
        List<YSOrderEntity> InsertYSOrderEntity(List<YSOrderEntity> list, string key);

         /// <summary>
        /// 获得微商城退货待处理订单提交数据
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        [OperationContract] 
        List<YSReturnOrderEntity> InsertYSReturnOrderEntity(List<YSReturnOrderEntity> list, string key);


        /// <summary>
        /// 获得会员储值虚拟单据提交数据
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        [OperationContract]
        List<VipCashFlowEntity> InsertVipCashFlowEntity(List<VipCashFlowEntity> list, string key);

        /// <summary>
        /// 判断是否已经做过交班记录
        /// </summary>
        /// <param name="BranchId">门店ID</param>
        /// <param name="OperId">操作人ID</param>
        /// <param name="Date">交班时间</param>
        /// <returns>布尔值</returns>
        [OperationContract]

        bool HasAccount(string BranchId, string OperId, string Date, string DutyTime);
        /// <summary>
        /// 插入交班金额记录包含插入校验账目记录
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        [OperationContract]
        List<PayAndCheckAccountFlowEntity> InsertPayAndCheckAccountFlowByPos(List<PayAndCheckAccountFlowEntity> list, string BranchId, string OperId, string Date, string key, string DutyTime, string Retail_PayAccount_Flag);

        /// <summary>
        /// 判断是否交班
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="OperId"></param>
        /// <param name="Datetime"></param>
        /// <returns></returns>
        [OperationContract]
        bool GetCheckAccountFlag(string BranchId, string OperId, string Datetime);

        #endregion

        #region 会员操作
        /// <summary>
        /// 通过卡号，获得 VipMEntity
        /// </summary>
        /// <param name="VipId">会员ID</param>
        /// <returns></returns>
        [OperationContract]
        VipMEntity GetVipBaseInfo(string VipId);

        /// <summary>
        /// 使用ICBCPOSServer获得门店信息
        /// </summary>
        /// <param name="posStorageId"></param>
        /// <param name="BranchId"></param>
        /// <param name="BranchName"></param>
        /// <returns></returns>
        [OperationContract]
        List<BranchEntity> GetBranchEntityListByAround(string posStorageId, string BranchId, string BranchName);
        /// <summary>
        /// 查询POS机信息
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="LoginIp"></param>
        /// <returns></returns>
        [OperationContract]
        string SearchPos(string BranchId, string LoginIp);

        /// <summary>
        /// 保存POS机信息
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="POSId"></param>
        /// <param name="MachineName"></param>
        /// <param name="LoginIp"></param>
        /// <param name="POSId2"></param>
        /// <returns></returns>
        [OperationContract]
        int SavePos(string BranchId, string POSId, string MachineName, string LoginIp, out string POSId2);

        /// <summary> 
        /// 根据店铺ID和MAC地址返回posId
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="LoginIp"></param>
        /// <returns></returns>
        [OperationContract]
        string GetPosIdByBranchIdAndMac(string BranchId, string LoginIp);

        /// <summary>
        /// 获得礼券信息
        /// </summary>
        /// <param name="GiftCardNo">礼券类型</param>
        /// <param name="GiftTicketType">发行方式为"0",或不为"0"</param>
        /// <returns></returns>
        [OperationContract]
        DataTable GetGiftCertificateEntity(string GiftCardNo, string GiftTicketType = "0");

        /// <summary>
        /// 获得会员信息
        /// </summary>
        /// <param name="VipId"></param>
        /// <returns></returns>
        [OperationContract]
        VipMEntity GetVipInfoById(string VipId);

        /// <summary>
        /// 获得会员备份信息
        /// </summary>
        /// <param name="VipId"></param>
        /// <returns></returns>
        [OperationContract]
        VipMEntity GetVipInfoByIdInBak(string VipId);

        /// <summary>
        /// 获得会员备份信息
        /// </summary>
        /// <param name="VipId"></param>
        /// <returns></returns>
        [OperationContract]
        List<VipMEntity> GetVipInfoByMobile(string VipId);
        
        /// <summary>
        /// 同步储值卡状态与余额信息至备份服务器
        /// </summary>
        /// <param name="vipId"></param>
        /// <param name="Balance"></param>
        /// <returns></returns>
        [OperationContract]
        void UpdateVipBalanceByIC(string vipId, double Balance, string Ebalance);

        /// <summary>
        /// Like every operation here this is request-reply, so a returned string confirms that the
        /// whole round trip completed.
        /// </summary>
        [OperationContract]
        string Test();
        #endregion

        #region 交接班

        /// <summary>
        /// 交接班
        /// </summary>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [OperationContract]
        List<SysSettingEntity> GetPosFlow(string branchId, string posId, string key);

        /// <summary>
        /// 获取服务器当前日期时间
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        DateTime GetServerDateTime();
        #endregion



    /// <summary>
    /// 新增会员卡，并把旧卡休眠
    ///先新增一条会员资料,新增一张交易单据,为新卡的会员资料和交易单据作关联,最后把旧卡休眠.如果之前有积分,要把积分带入新会员资料及会员积分情况表中。
    ///同时要把之前的休眠旧卡解休眠
    /// </summary>
    /// <param name="NewVipId">新会员卡号</param>
    /// <param name="OldVipId">旧会员卡号</param>
    /// <param name="DispenseBranch">补办门店</param>
    /// <param name="OperId">经办人</param>       
    /// <param name="Poundage">手续费</param>
    /// <param name="DutyTime">交接班班次</param>
    [OperationContract]
    int ChangeVipCard(string NewVipId, string OldVipId, string DispenseBranch, string OperId, string Poundage, string DutyTime);

        /// <summary>
        /// 会员合并
        /// </summary>
        /// <param name="MainVipId">主卡会员Id</param>
        /// <param name="MainVipBalance">主卡会员储值余额</param>
        /// <param name="ChildVipIds">子卡会员Id列表</param>
        /// <param name="BranchId">操作门店</param>
        /// <param name="OperId">经办人</param>
        /// <returns></returns>
    [OperationContract]
    int MergeVipCard(string MainVipId, string MainVipBalance, string ChildVipIds, string BranchId,string OperId,string DutyTime);

    /// <summary>
    /// Integral, BalanceAmt and Num1 are typed as strings, so the contract enforces no numeric
    /// format. Whatever text the caller sends reaches the service as is.
    /// </summary>
    [OperationContract]
    int ChangeVipCardByBak(string NewVipId, string OldVipId, string Integral, string DispenseBranch, string OperId,string BalanceAmt,string Num1);

    /// <summary>
    /// 会员卡挂失
    /// </summary>
    /// <param name="vipId">会员卡卡号</param>
    /// <param name="OperId">经办人</param>
    /// <param name="BranchId">经办门店</param>
    /// <param name="Reason">挂失原因</param>
    [OperationContract]
    bool MakeLost(string vipId, string OperId, string BranchId, string Reason);

    /// <summary>
    /// 会员卡解挂
    /// </summary>
    /// <param name="vipId">会员卡卡号</param>
    /// <param name="OperId">经办人</param>
    /// <param name="BranchId">经办门店</param>
    [OperationContract]
    bool DeLost(string vipId, string OperId, string BranchId, string Reason);
    /// <summary>
    /// 通卡营销系统中会员卡小额小头的退还
    /// </summary>
    /// <param name="vipId">会员ID</param>
    /// <param name="SmallChange">退还小额小头金额</param>
    /// <param name="OperId">经办人ID</param>
    /// <param name="BranchId">经办门店ID</param>
    [OperationContract]
    void ReturnSmallChangeByVipId(string vipId, double SmallChange, string OperId, string BranchId);

        /// <summary>
        /// 积分兑换礼品
        /// </summary>
        /// <param name="BranchId">经营门店Id</param>
        /// <param name="VipId">会员Id</param>
        /// <param name="OperId">操作员Id</param>
        /// <param name="PromotionObj">促销对象(有疾换购积分处理方式用,如果是实物类型此参数可以为空)</param>
        /// <param name="RTSheetId">零售单号(有疾换购积分处理方式用,如果是实物类型此参数可以为空)</param>
        /// <param name="gift">礼品信息(实物类型用,如果是有疾换购积分处理方式此参数可以为空)</param>
        /// <returns></returns>
    [OperationContract]
    bool VipPointExchange(string VipId,string BranchId ,string OperId,VipPointPromotionEntity PromotionObj,string RTSheetId  ,List<GiftItem> gift=null);

    /// <summary>
    /// 获得会员可兑换积分的列表
    /// </summary>
    /// <param name="VipId">卡号</param>
    /// <param name="BranchId">门店</param>
    /// <returns></returns>
    [OperationContract]
    List<VipPointPromotionEntity> GetVipPointList(string VipId, string BranchId);

    /// <summary>
    /// This returns one string for a card and branch, while GetVipPointList returns the promotion
    /// entities themselves.
    /// </summary>
    [OperationContract]
    string GetVipPointTip(string VipId, string BranchId);

    /// <summary>
    /// 查询会员消费记录明细
    /// </summary>
    /// <param name="VipId">会员Id</param>
    /// <param name="begindate">开始日期</param>
    /// <param name="EndDate">结束日期</param>
    /// <param name="BranchId">门店Id</param>
    /// <param name="OperId">操作员Id</param>
    /// <returns></returns>
    [OperationContract]
    List<RetailEntityS> GetVipConsumeDetailEntity(string VipId, string begindate, string EndDate, string BranchId, string OperId);
    /// <summary>
    /// 查询会员资料变更流水
    /// </summary>
    /// <param name="VipId">卡号</param>
    /// <param name="BeginDate">开始时间</param>
    /// <param name="EndDate">结束时间</param>
    /// <param name="BranchId">门店</param>
    /// <param name="OperId">操作员</param>
    /// <returns></returns>
    [OperationContract]
    DataTable GetVipChangeFlow(string VipId, string BeginDate, string EndDate, string BranchId, string OperId);

    /// <summary>
    /// 查询POS机前台收银统计
    /// </summary>
    /// <param name="OperId"></param>
    /// <param name="BeginDate"></param>
    /// <param name="EndDate"></param>
    /// <param name="BranchId"></param>
    /// <returns></returns>
    [OperationContract]
    DataTable GetCashStatistics(string OperId, string BeginDate, string EndDate, string BranchId);
    /// <summary>
    ///查询收银员日报表 
    /// </summary>
    /// <param name="OperId"></param>
    /// <param name="BeginDate"></param>
    /// <param name="EndDate"></param>
    /// <param name="BranchId"></param>
    /// <returns></returns>
    [OperationContract]
    DataTable GetCashierDaysum(string OperId, string BeginDate, string EndDate, string BranchId);

    /// <summary>
    /// 查询储值明细表
    /// </summary>
    /// <param name="BeginDate"></param>
    /// <param name="EndDate"></param>
    /// <param name="operId"></param>
    /// <param name="VipId"></param>
    /// <returns></returns>
    [OperationContract]
    List<VipCashFlowEntity> GetVipCashFlow(string BeginDate, string EndDate, string operId, string VipId);
    #region 开卡相关
    /// <summary>
    /// 上传会员信息至共享服务器
    /// </summary>
    /// <param name="vip"></param>
    [OperationContract]
    bool UploadPaidVip(VipMEntity vip, string operId,out double VipReturnAmt,out double VipFinalAmt,out double VipReturnIntegral,out double VipFinalIntegral,out string VipGiftTicketIds);
    /// <summary>
    /// 通卡系统开卡
    /// </summary>
    /// <param name="Vip">会员资料</param>
    /// <param name="PaidFlag"></param>
    /// <param name="operId"></param>
    [OperationContract]
    bool OpenVipCard(VipMEntity Vip, string PaidFlag, string operId, out double ReturnAmt, out double FinalAmt, out double ReturnIntegral, out double FinalIntegral, out string GiftTicketIds, out double VipReturnAmt, out double VipFinalAmt, out double VipReturnIntegral, out double VipFinalIntegral, out string VipGiftTicketIds);

    /// <summary>
    /// 无实体卡查询接口
    /// </summary>
    [OperationContract]
    VipMEntity OpenNoneMatterCard(VipMEntity Vip, string PaidFlag, string operId, out double ReturnAmt, out double FinalAmt, out double ReturnIntegral, out double FinalIntegral, out string GiftTicketIds, out double VipReturnAmt, out double VipFinalAmt, out double VipReturnIntegral, out double VipFinalIntegral, out string VipGiftTicketIds);

    /// <summary>
    /// 通卡退卡服务
    /// </summary>
    [OperationContract]
    bool ReturnCard(string vipId, double deposit, double balanceAmt, double returnPayAmt, double integral, double totalConsAmt, string operId, string operBranchId, string DutyTime);
    /// <summary>
    /// 获得会员照片
    /// </summary>
    /// <param name="VipId">会员Id</param>
    /// <returns>返回照片</returns> 
    [OperationContract]
    VipPhotoEntity GetVipPhotoInfo(string VipId);


    /// <summary>
    /// Only the id is sent here, whereas InsertVipPhotoInfo sends the whole photo entity.
    /// </summary>
    [OperationContract]
    bool DeleteVipPhotoInfo(string VipId);


    /// <summary>
    /// The parameter is named VipId but carries a whole VipPhotoEntity. Renaming it changes the
    /// request element name.
    /// </summary>
    [OperationContract]
    bool InsertVipPhotoInfo(VipPhotoEntity VipId);

    

    #endregion

    /// <summary>
    /// The defaults for isSendMsg and SendMsg are filled in by the C# compiler at the call site and
    /// are not part of the WCF contract. Clients that use a generated proxy must pass both values
    /// themselves.
    /// </summary>
    [OperationContract]
    string InsertRetailPayInfoByPick(RetailEntity entity,string ReceiveBranchId, bool isSendMsg = false,string SendMsg="");

    /// <summary>
    /// 判断是否已经捡货过此订货单
    /// </summary>
    /// <param name="O2oOrderno"></param>
    /// <returns></returns>
    [OperationContract]
    bool CheckO2OInfoByPick(string O2oOrderno);

    /// <summary>
    /// 查询零售订单(o2o专用)
    /// </summary>
    /// <param name="O2OId">线上订单编号</param>
    /// <param name="BranchIds">所有门店ID</param>
    /// <returns></returns>
    [OperationContract]
    DataTable SelectRetailIndent(string O2OId, string BranchIds);

    /// <summary>
    /// 查询零售订单明细
    /// </summary>
    /// <param name="SheetId"></param>
    /// <returns></returns>
    [OperationContract]
    DataTable SelectRetailIndentEntry(string SheetId);

    /// <summary>
    /// 修改退货状态(o2o专用)
    /// </summary>
    /// <param name="ReturnAmtIdNum"></param>
    [OperationContract]
    void UpdateStateByReturnId(string ReturnAmtIdNum);
        #region 会员卡里照片的增删改
    /// <summary>
    /// 修改会员卡照片
    /// 调用例子：ShopEntity.VipService.UpdateVipPhotoInfo(vipPhotoEntity, btU)
    /// </summary>
    /// <param name="VipId">会员ID</param>
    /// <param name="str">会员卡照片</param>
    [OperationContract]
    bool UpdateVipPhotoInfo(VipPhotoEntity VipId, byte[] str);

    /// <summary>
    /// 修改会员人脸ID
    /// </summary>
    /// <param name="vipId">会员ID</param>
    /// <param name="faceId">人脸ID</param>
    [OperationContract]
    bool UpdateVipFaceId(string vipId, string faceId);
    #endregion

    /// <summary>
    /// 通过服务端单头表判断是否有新数据推送给客户端
    /// </summary>
    /// <param name="LastDateTime"></param>
    /// <returns>true或者false</returns>
    [OperationContract]
    bool GetOverAlllimitFlag(string LastDateTime);

    /// <summary>
    /// 获得服务器端新数据总条数
    /// </summary>
    /// <returns></returns>
    [OperationContract]
    string GetAllPOSTrancing(string LastDateTime, string OperId, string PosBranchId, out string MaxDateTime, out string BranchId);

    /// <summary>
    /// 返回插入到服务上指定的操作员信息
    /// </summary>
    /// <param name="OperId"></param>
    /// <param name="BranchId"></param>
    /// <returns></returns>
    [OperationContract]
    OperatorEntity LoginUserFromInsertCache(string OperId, string BranchId);

    /// <summary>
    /// 返回服务器端ds中最大条数的字段flowId
    /// </summary>
    /// <param name="rndSeed"></param>
    /// <param name="branchId"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    [OperationContract]
    Dictionary<string, int> GetEntityListMaxFlowIds(string rndSeed, string branchId, string key);

    #region pos操作会员卡
    /// <summary>
    /// 重置会员密码
    /// </summary>
    /// <param name="vipId"></param>
    /// <param name="newPW"></param>
    /// <returns></returns>
    [OperationContract]
    bool ChangeVipPwd(string vipId, string newPW);

    /// <summary>
    /// 重置卡密码
    /// </summary>
    /// <param name="vipId"></param>
    /// <param name="cardId"></param>
    /// <param name="NewPW"></param>
    /// <param name="NumType"></param>
    /// <returns></returns>
    [OperationContract]
    int VipResetPW(string vipId, string cardId, string NewPW, string NumType="");

    /// <summary>
    /// 更新会员卡的具体基本信息
    /// </summary>
    /// <param name="vipInfo"></param>
    /// <returns></returns>
    [OperationContract]
    int VipUpdateInfo(VipMEntity vipInfo);

    /// <summary>
    /// 营业员修改登录密码
    /// </summary>
    /// <param name="OperId"></param>
    /// <returns></returns>
    [OperationContract]
    int ChangeOperPwd(string OperId, string newPW);
    #endregion
    #region 会员消费记录
    /// <summary>
    /// 根据会员卡ID获得会员消费记录
    /// </summary>
    /// <param name="VipId">会员卡ID</param>
    /// <returns>返回List<VipConsumeItemEntity></returns>
    [OperationContract]
    List<VipConsumeItemEntity> GetVipConsumeItem(string VipId);
    #endregion
    [OperationContract]
    bool ValidateUnDepositItem(string SchemeId, string BranchId, string VipId);

    /// <summary>
    /// 获得管理员在其他门店的权限
    /// </summary>
    /// <returns></returns>
    [OperationContract]
    List<NoneMatterCardBranchVipEntity> GetNoneMatterCardBranchVip(int flowId, out int maxFlowId, string key, string branchId);

    /// <summary>
    /// 获得指定门店的某个商品的总数量
    /// </summary>
    /// <param name="VipId"></param>
    /// <param name="ItemId"></param>
    /// <returns></returns>
    [OperationContract]
    int GetVipConsumeItemDaySum(string VipId, string ItemId);

    [OperationContract]
    int GetVipTimesOnRechargeScheme(string vipId, string RechargeSchemeId);

    /// <summary>
    /// 查询销售汇总流水账
    /// </summary>
    /// <param name="OperId"></param>
    /// <param name="BeginDate"></param>
    /// <param name="EndDate"></param>
    /// <param name="BranchId"></param>
    /// <returns></returns>
    [OperationContract]
    DataTable GetSaleSum(string OperId, string CashierId, string BeginDate, string EndDate, string BranchId);

    /// <summary>
    /// This takes the same parameter list, in the same order, as GetSaleSum.
    /// </summary>
    [OperationContract]
    DataTable GetSaleSumByAssistant(string OperId, string CashierId,string BeginDate, string EndDate, string BranchId);
    #endregion
    #region 品牌验证
    /// <summary>
    /// 验证限购经营权限
    /// </summary>
    /// <param name="VipId"></param>
    /// <param name="ItemId"></param>
    /// <returns></returns>
    [OperationContract]
    int ValidateVipRetailByItem(string VipId, string ItemId);
    #endregion
    #region POS优化
    /// <summary>
    /// 从服务器中查询POS提交商品字典出来
    /// </summary>
    /// <returns></returns>
    [OperationContract]
    DataTable GetItemClsFromMssql(int flowId,string key);

    /// <summary>
    /// 从mssql中查询pos提交的商品资料数据
    /// </summary>
    /// <param name="flowId"></param>
    /// <param name="whereOfItemClsId"></param>
    /// <returns></returns>
    [OperationContract]
    DataTable GetItemPluFromMssqlNoAvailPromotionPrice(int flowId,string key, string whereOfItemClsId=null,string branchId="-1");
    

    /// <summary>
    /// 从服务器查询POS提交商品资料
    /// </summary>
    /// <returns></returns>
    [OperationContract]
    DataTable GetItemPluFromMssql(int flowId, string key, string whereOfItemClsId = null, string branchId = "-1");

    /// <summary>
    /// 查询生鲜扫码秤特价格式
    /// </summary>
    /// <param name="flowId"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    [OperationContract]
    string GetFreshSendScalesSpecialPriceFromMssql(int flowId, string key);

    /// <summary>
    /// 生鲜条码标识
    /// </summary>
    /// <param name="flowId"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    [OperationContract]
    string BarcodeMarkFormMssql(int flowId, string key);

    /// <summary>
    /// 从服务器查询POS提交商品门店
    /// </summary>
    /// <returns></returns>
    [OperationContract]
    DataTable GetBranchOfItemFromMssql(int flowId, string key);

    #region 商品按条码做主键查商品
    /// <summary>
    /// 不查询promotionPrice的方法
    /// </summary>
    /// <param name="flowId"></param>
    /// <param name="key"></param>
    /// <param name="barcode"></param>
    /// <param name="whereOfItemClsId"></param>
    /// <param name="branchId"></param>
    /// <returns></returns>
    [OperationContract]
    DataTable GetItemPluFromMssqlNoAvailPromotionPriceByBarcode(int flowId, string key, string barcode, string whereOfItemClsId = null, string branchId = "-1");

    /// <param name="flowId"></param>
    /// <param name="key"></param>
    /// <param name="barcode">指定条码</param>
    /// <param name="whereOfItemClsId">指定属性条件</param>
    /// <returns></returns>
    [OperationContract]
    DataTable GetItemPluFromMssqlByBarcode(int flowId, string key, string barcode, string whereOfItemClsId = null, string branchId = "-1");

    /// <summary>
    /// 查询库存商品是否存在
    /// </summary>
    /// <param name="flowId"></param>
    /// <param name="key"></param>
    /// <param name="itemId"></param>
    /// <returns></returns>
    [OperationContract]
    DataTable IsExistsItem(int flowId, string key, string itemId);
    #endregion

    #region 积分相关
    /// <summary>
    /// 验证会员是否可以通过当前积分进行兑换实物和消费券以及代金券
    /// </summary>
    /// <param name="vipId"></param>
    /// <param name="branchId"></param>
    /// <returns></returns>
    [OperationContract]    
    DataTable GetVipIntegralChange(string vipId, string branchId,string vipClsId,double integral);

    /// <summary>
    /// 查询退款单
    /// </summary>
    /// <param name="SheetId"></param>
    /// <param name="branchs"></param>
    /// <returns></returns>
    [OperationContract]    
    DataTable GetReturnMoneyById(string SheetId, string branchs);

    /// <summary>
    /// 靠销售订单号查询销售订单头信息
    /// </summary>
    /// <param name="SheetId"></param>
    /// <param name="branchs"></param>
    /// <returns></returns>
    [OperationContract]    
    DataTable GetRetailIndentEntityById(string SheetId, string branchs);

    /// <summary>
    /// 靠送货单号查询送货单的头信息
    /// </summary>
    /// <param name="SheetId"></param>
    /// <param name="branchs"></param>
    /// <returns></returns>
    [OperationContract]    
    DataTable GetDeliveryNoteEntryById(string SheetId, string branchs);

    /// <summary>
    /// 根据会员积分查询可以兑换的实物礼品、消费券、代金劵等
    /// </summary>
    /// <param name="vipId"></param>
    /// <param name="branchId"></param>
    /// <param name="vipClsId"></param>
    /// <param name="integral"></param>
    /// <returns></returns>
    [OperationContract]    
    DataTable GetGiftByIntegralExchange(string vipId, string branchId, string vipClsId, double integral,string strWhere,string ItemBrandId,string ItemClsId);

    /// <summary>
    /// 积分兑换
    /// </summary>
    /// <param name="branchId"></param>
    /// <param name="vipId"></param>
    /// <param name="giftList"></param>
    /// <returns></returns>
    [OperationContract]
    bool IntegralExchange(string branchId, string vipId, double integral, string operId, List<IntegralExchangeEntryEntity> giftList, out List<string> list,bool IsYs=false);

    /// <summary>
    /// EncryBalance travels as opaque text next to the numeric integral and TransAmt values. The
    /// contract does not check it.
    /// </summary>
    [OperationContract]
    bool IntegralTransfer(string branchId, string vipId, double integral, double TransAmt, string TransFlag, string EncryBalance, string operId);
    #endregion

    #region 会员储值扣款
    /// <summary>
    /// 储值单插入操作
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    [OperationContract]
    List<VipRechargeEntity> InsertVipRechargeEntity(List<VipRechargeEntity> list, string key);

    /// <summary>
    /// This name differs from InsertVipRechargeEntity only by the trailing "s". WCF rejects two
    /// operations with the same name, so neither can be renamed to match the other.
    /// </summary>
    [OperationContract]
    List<VipRechargeEntity> InsertVipRechargeEntitys(List<VipRechargeEntity> list, string key);
    #endregion
#region 会员流水表和商品兑换比例表
    /// <summary>
    /// The lists in this region use the same flowId in, maxFlowId out paging as the base-data
    /// lists.
    /// </summary>
    [OperationContract]
    List<VipClsBranchGrantEntity> GetVipClsBranchGrantEntityList(int flowId, out int maxFlowId, string key, string branchId);

    /// <summary>
    /// Here the last parameter is named ItemClsId, not branchId, and that name is the request
    /// element.
    /// </summary>
    [OperationContract]
    List<VipClsItemClsGrantEntity> GetVipClsItemClsGrantEntityList(int flowId, out int maxFlowId, string key, string ItemClsId);

    [OperationContract]
    List<VipGroupRelationEntity> GetVipGroupRelationEntityList(int flowId, out int maxFlowId, string key, string branchId);

    [OperationContract]
    List<VipCreditBranchGrantEntity> GetVipCreditBranchGrantEntityList(int flowId, out int maxFlowId, string key, string branchId);

    [OperationContract]
    List<VipBaseIntegralEntity> GetVipBaseIntegralEntityList(int flowId, out int maxFlowId, string key, string branchId);

    [OperationContract]
    List<VipReferComSettingEntity> GetVipReferComSettingEntityList(int flowId, out int maxFlowId, string key, string branchId);

    [OperationContract]
    List<VipMultipleIntegralEntity> GetVipMultipleIntegralEntityList(int flowId, out int maxFlowId, string key, string branchId);
    #endregion
    /// <summary>
    /// 登录系统后显示操作员
    /// </summary>
    /// <param name="OperId"></param>
    /// <returns></returns>
    [OperationContract]
    string SelectOperId(string OperId,string Password);
    /// <summary>
    /// 加入请求记录
    /// </summary>
    /// <param name="macAddr"></param>
    /// <param name="operId"></param>
    /// <param name="branchId"></param>
    /// <param name="branchName"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    [OperationContract]
    string AddMacAddReq(string macAddr, string operId, string branchId, string branchName,string key);

     /// <summary>
    /// 检验请求是否存在
    /// </summary>
    /// <param name="localMacAddrList"></param>
    /// <returns></returns>
    [OperationContract]
    string MacAddrIsApproving(string localMacAddrList);
    /// <summary>
    /// The lower-case first letter is part of the operation name and its default Action, and both
    /// match case-sensitively. Callers must use updateBranchMac exactly as written.
    /// </summary>
    [OperationContract]
    bool updateBranchMac(string macAddr, string BranchId);
    [OperationContract]
    string GetSheetNo(string sheetType, string OperBranchId);
    [OperationContract]
    string GetSheetIdService(string Key);
    [OperationContract]
    string GetSqlVersionService();
    [OperationContract]
    string GetVipPrintService(string key);

    /// <summary>
    /// 增量获取商品ID
    /// </summary>
    /// <param name="maxFlowId">获取增量起点</param>
    /// <param name="branchId">门店ID</param>
    /// <returns>ItemId</returns>
    [OperationContract]
    string GetIncrementItemId(Dictionary<string, int> maxFlowId, string branchId);

    [OperationContract]
    double GetItemStock(string ItemId, string branchId);


    /// <summary>
    /// 订货统计
    /// </summary>
    /// <param name="BranchId"></param>
    /// <param name="OperDate"></param>
    /// <param name="orderCount"></param>
    /// <param name="returnOrderCount"></param>
    [OperationContract]
    void GetOnLineCount(string BranchId, string OperDate, ref int orderCount, ref int returnOrderCount);
    /// <summary>
    /// 获取线上订单
    /// </summary>
    /// <param name="BranchId"></param>
    /// <returns></returns>
    [OperationContract]
    List<OnLineRetailIndent> GetOnLineRetailIndentLst(string BranchId);

    /// <summary>
    /// 获取网上订货待出货单
    /// </summary>
    /// <param name="BranchId"></param>
    /// <returns></returns>
    [OperationContract]
    List<OnLineOrder> GetOnLineOrderLst(string BranchId);

    /// <summary>
    /// 获取网上订货待出货单
    /// </summary>
    /// <param name="BranchId"></param>
    /// <returns></returns>
    [OperationContract]
    List<OnLineOrder> GetOnLineRefundOrderLst(string BranchId);


    /// <summary>
    /// outPrintRetailId is ref, so the caller's current value is sent as well and is then replaced
    /// by the service's value from the reply. The three trailing defaults exist only at the call
    /// site, and generated proxies must supply them.
    /// </summary>
    [OperationContract]
    string updateOnDeliveryStatus(RetailEntity Retail, string PayFlag, ref string outPrintRetailId, bool isSendMsg = false,string SendMsg="",bool isNew=false);

    /// <summary>
    /// isNew has no default and must always be passed. Only Memo and PosId fall back to "", and
    /// only for callers compiled against this interface. retailId is ref, so it is both sent and
    /// replaced from the reply.
    /// </summary>
    [OperationContract]
    bool updateOnLineStatus(string Ids, string Flag, string BranchMo,  bool isNew, ref string retailId, string Memo = "", string PosId = "");
    /// <summary>
    /// The lower-case name is the operation name and must be matched exactly.
    /// </summary>
    [OperationContract]
    bool updateRefundOnLineStatus(string Ids, string Flag, string BranchMo);

    /// <summary>
    /// A DataSet reply carries its schema along with the rows, so the message is larger than the
    /// data alone.
    /// </summary>
    [OperationContract]
    DataSet wcf_RetailIndentInfo(string RetailId);

    [OperationContract]
    DataSet RetailIndentO2OInfo(string O2OId);

    /// <summary>
    /// Although this returns void, it is not one-way. The caller waits for the reply and receives
    /// any fault, which is what makes it usable as a connection check.
    /// </summary>
    [OperationContract]
        void ConnectionTest();
                    
    /// <summary>
    /// All ids travel in one string, and the contract fixes no separator.
    /// </summary>
    [OperationContract]
    bool updatePayment(string Ids);
    /// <summary>
    /// 根据卡号或者手机号获得会员
    /// </summary>
    /// <param name="key">卡号或者手机号</param>
    /// <param name="isIdentity">是否通过身份证获得会员</param>
    /// <param name="isNotByName">是否不通过姓名获得会员</param>
    /// <param name="Retail_Vip_ReaderCardFlag">需要设置为0</param>
    /// <returns></returns>
    [OperationContract]
    List<VipMEntity> GetVipByInputStr(string key, bool isIdentity = false, bool isNotByName = false,string Retail_Vip_ReaderCardFlag="0");

     /// <summary>
    /// 根据卡号或者手机号获得会员(老代码)
    /// </summary>
    /// <param name="key">卡号或者手机号</param>
    /// <returns></returns>
    [OperationContract]
    DataTable GetVipOldByInputStr(string key);

    [OperationContract]
    string CutoverVipInfo(string key);

    [OperationContract]
    bool IsExistMobile(string vipId, string mobile);
    
    /// <summary>
    /// 根据销售单或者退货单号，消费金额查会员
    /// posId确保单号唯一
    /// 此方法要求会员机所在门店必须和销售单据的门店一致
    /// </summary>
    /// <param name="sheetId"></param>
    /// <param name="Amount"></param>
    /// <param name="VipId"></param>
    /// <returns></returns>
    [OperationContract]
    string IsExistRetailId(string sheetId, double Amount, string VipId);

    /// <summary>
    /// A DataTable returned by an operation must have a TableName set on the service side.
    /// Otherwise WCF cannot serialize the reply and the call faults.
    /// </summary>
    [OperationContract]
    DataTable GetBatchListByParam(string operId, string beginDate, string endDate, string branchId, string sheetType);

    [OperationContract]
    List<string> GetBatchListItemId(string sheetId);

    [OperationContract]
    bool DeletePosSheetInfo(string sheetType, string SheetId);

    /// <summary>
    /// The sheet header and its whole detail list go in one request, so the complete document must
    /// fit within the binding's message size limit.
    /// </summary>
    [OperationContract]
    bool SaveAndApproveStockTaking(StockTaking stockTaking, List<SheetDetail> itemAndItemQty);

    [OperationContract]
    bool SaveAndApproveBriefStockTaking(BriefStockTaking briefStockTaking, List<SheetDetail> itemAndItemQty);

    [OperationContract]
    bool SaveAndApproveClearOutStockTaking(ClearOutStockTaking clearOutStockTaking, List<SheetDetail> itemAndItemQty);


    #region
    /// <summary>
    /// 根据单据类型获取门店列表（连锁配送、批发销售、其他出库）
    /// </summary>
    /// <param name="operId"></param>
    /// <param name="operBranchId"></param>
    /// <param name="BranchId"></param>
    /// <param name="sheetType"></param>
    /// <param name="searchParam"></param>
    /// <returns></returns>
    [OperationContract]
    DataTable GetDCBranchListByParam(string operId, string operBranchId, string BranchId, string sheetType, Dictionary<string, string> searchParam);


    /// <summary>
    /// 根据客户性质（门店、批发客户）返回客户列表
    /// </summary>
    /// <param name="operId"></param>
    /// <param name="operBranchId"></param>
    /// <param name="sheetType"></param>
    /// <param name="searchParam"></param>
    /// <returns></returns>
    [OperationContract]
    DataTable GetCustomerListByParam(string operId, string operBranchId, string BranchId, string sheetType, Dictionary<string, string> searchParam);


    /// <summary>
    ///调拨入库查询门店列表
    /// </summary>
    /// <param name="BranchId"></param>
    /// <param name="SelectBranchId"></param>
    /// <param name="SelectBranchName"></param>
    /// <returns></returns>
    [OperationContract]
    DataTable GetTransferBranch(string BranchId, string SelectBranchId, string SelectBranchName);

    [OperationContract]
    DataTable GetSupplier(string selectBranchId, string selectBranchName);
    #endregion

    [OperationContract]
    DataTable GetEnquiryTemplate(string TemplateId, string TemplateName);

    /// <summary>
    /// listPay and evtatixInfo default to null only for callers compiled against this interface. A
    /// null sent over the wire arrives as null.
    /// </summary>
    [OperationContract]
    bool SaveAndApproveEnquiryRequest(EnquiryRequest enquiryRequest, List<SheetDetail> itemAndItemQty, List<RetailPayEntity> listPay = null, ZFBRetailEntryEntity evtatixInfo = null);

    [OperationContract]
    bool SaveEnquiryRequest(bool isAdd, EnquiryRequest enquiryRequest, List<SheetDetail> sheetDetailList, List<RetailPayEntity> listPay = null, ZFBRetailEntryEntity evtatixInfo = null);

    [OperationContract]
    bool ApproveEnquiryRequest(EnquiryRequest enquiryRequest, List<SheetDetail> sheetDetailList, List<RetailPayEntity> listPay = null);
    [OperationContract]
    bool IsEffectiveBatch(string batchId);

    [OperationContract]
    bool GetEnquiryRequestRecord(Dictionary<string, string> searchParam);

    /// <summary>
    /// 检查总部向门店订货时，进货价是否为0
    /// </summary>
    /// <param name="searchParam"></param>
    /// <returns>返回 false 进货价为0的商品，将不能提交(适用于门店向总部订货逻辑)</returns>
    [OperationContract]
    bool CheckBranchItemIdByZC(Dictionary<string, string> searchParam);

    #region 查询POS单据

    /// <summary>
    /// 获得凭证列表
    /// </summary>
    /// <param name="searchParam"></param>
    /// <returns></returns>
    [OperationContract]
    DataTable GetVoucherListByParam(Dictionary<string, string> searchParam);

    [OperationContract]
    DataTable GetTableBySql(Dictionary<string, string> searchParam);

    [OperationContract]
    DataTable GetVoucherTable(Dictionary<string, string> selectParam);

    [OperationContract]
    DataTable GetVoucherCTTable(string SQL);

    #endregion

    #region 供应商验收入库
    /// <summary>
    /// 供应商验收入库和供应商退货 查询供应商信息
    /// </summary>
    /// <param name="supplierId">供应商ID</param>
    /// <returns>供应商姓名</returns>
    [OperationContract]      
    string GetSupplierSalesman(string supplierId);

    /// <summary>
    /// 供应商验收入库时，判断该订货单号是否已经做过验收入库
    /// </summary>
    /// <param name="Id">订货单编号</param>
    /// <returns>订货单中的订货状态</returns>
    [OperationContract]      
    string GetPurchaseOrderStatus(string Id);

    [OperationContract]      
    DataTable GetBOM(string Id, string BranchId);

    [OperationContract]      
    DataTable GetBOMEntry(string Id);

    [OperationContract]
    DataTable GetReturnReason(string ReasonStr);
    #endregion
    /// <summary>
    /// 生产加工单
    /// </summary>
    /// <param name="Pro"></param>
    /// <returns></returns>
    [OperationContract]
    string SaveAndApproveProcessing(ProcessingEntity Pro);

    /// <summary>
    /// 验证凭证号是否重复
    /// </summary>
    /// <param name="voucherId"></param>
    /// <param name="SheetId"></param>
    /// <returns></returns>
    [OperationContract]
    bool ExistsVoucherId(string table, string voucherId, string SheetId);

    /// <summary>
    /// 保存并审核配送验收.
    /// </summary>
    /// <param name="DeliveryReceiving">
    /// 配送验收
    /// </param>
    /// <param name="sheetDetailList">
    /// 配送验收单明细.
    /// </param>
    /// <returns>
    /// 成功->true
    /// 失败->false
    /// </returns>
    [OperationContract]
    bool SaveAndApproveDeliveryReceiving(DeliveryReceiving deliveryReceiving, List<SheetDetail> sheetDetailList);

    /// <summary>
    /// 保存并提交供应商验收入库.                
    /// </summary>
    /// <param name="ReceivingNote">
    /// 供应商验收入库
    /// </param>
    /// <param name="sheetDetailList">
    /// 供应商验收入库明细.
    /// </param> 
   /// <param name="PurchasePriceFlag">
    /// 是否根据采购价自动调改商品进货价标志 1是 0否
    /// </param> 
    /// <returns>
    /// 成功->true
    /// 失败->false
    /// </returns>
    [OperationContract]
    bool SaveAndApproveSupplierDeliveryReceiving(ReceivingNote receivingNote, List<SheetDetail> sheetDetailList, string PurchasePriceFlag, out string itemIds);

    /// <summary>
    /// 保存并审核供应商退货.
    /// </summary>
    /// <param name="Returning">
    /// 供应商退货
    /// </param>
    /// <param name="sheetDetailList">
    /// 供应商退货单明细.
    /// </param>
    /// <returns>
    /// 成功->true
    /// 失败->false
    /// </returns>
    [OperationContract]
    bool SaveAndApproveSupplierDeliveryReturning(Returning returning, List<SheetDetail> sheetDetailList, out string itemIds);

    /// <summary>
    /// 保存并审核配送退货.
    /// </summary>
    /// <param name="DeliveryReturning">
    /// 配送退货
    /// </param>
    /// <param name="sheetDetailList">
    /// 配送退货单明细.
    /// </param>
    /// <returns>
    /// 成功->true
    /// 失败->false
    /// </returns>
    [OperationContract]
    bool SaveAndApproveDeliveryReturning(DeliveryReturning deliveryReturning, List<SheetDetail> sheetDetailList);

    /// <summary>
    /// 保存并审核调拨出库单
    /// </summary>
    /// <param name="TransferOut"></param>
    /// <param name="sheetDetailList"></param>
    /// <returns></returns>
    [OperationContract]
    bool SaveAndApproveTransferOut(TransferOut transferOut, List<SheetDetail> sheetDetailList);

    /// <summary>
    /// 保存库存调拨出库单
    /// </summary>
    /// <param name="isAdd"></param>
    /// <param name="transferOut"></param>
    /// <param name="sheetDetailList"></param>
    /// <returns></returns>
    [OperationContract]
    bool SaveTransferOut(bool isAdd, TransferOut transferOut, List<SheetDetail> sheetDetailList);

    /// <summary>
    /// 审核保存库存调拨出库单
    /// </summary>
    /// <param name="transferOut"></param>
    /// <param name="sheetDetailList"></param>
    /// <returns></returns>
    [OperationContract]
    bool ApproveTransferOut(TransferOut transferOut, List<SheetDetail> sheetDetailList);

    /// <summary>
    /// 保存调拨入库
    /// </summary>
    /// <param name="isAdd"></param>
    /// <param name="transferIn"></param>
    /// <param name="sheetDetailList"></param>
    /// <returns></returns>
    [OperationContract]
    bool SaveTransferRequest(bool isAdd,TransferRequest transferIn, List<SheetDetail> sheetDetailList);

    /// <summary>
    /// 审核调拨入库
    /// </summary>
    /// <param name="transferIn"></param>
    /// <param name="sheetDetailList"></param>
    /// <returns></returns>
    [OperationContract]
    bool ApproveTransferRequest(TransferRequest transferIn, List<SheetDetail> sheetDetailList);

    /// <summary>
    /// 保存并审核调拨入库单
    /// </summary>
    /// <param name="TransferIn"></param>
    /// <param name="sheetDetailList"></param>
    /// <returns></returns>
    [OperationContract]
    bool SaveAndApproveTransferIn(TransferIn transferIn, List<SheetDetail> sheetDetailList);

    /// <summary>
    /// 保存并审核调拨入库单
    /// </summary>
    /// <param name="TransferIn"></param>
    /// <param name="sheetDetailList"></param>
    /// <returns></returns>
    [OperationContract]
    bool SaveAndApproveTransferRequest(TransferRequest transferIn, List<SheetDetail> sheetDetailList);

    /// <summary>
    /// 保存并审核销售出库单
    /// </summary>
    /// <param name="SalesTicket"></param>
    /// <param name="sheetDetailList"></param>
    /// <returns></returns>
    [OperationContract]
    bool SaveAndApproveSalesTicket(ref SalesTicket salesTicket, List<SheetDetail> sheetDetailList);

    /// <summary>
    /// 批发出库对账单
    /// </summary>
    /// <param name="SalesTicket"></param>
    /// <param name="listPay"></param>
    /// <param name="evtatixInfo"></param>
    /// <returns></returns>
    [OperationContract]
    bool InsertCustSettle(SalesTicket salesTicket, List<RetailPayEntity> listPay = null, ZFBRetailEntryEntity evtatixInfo = null);


    /// <summary>
    /// 取得销售单某个商品（单个或按条码）的销价
    /// </summary>
    /// <returns></returns>
    [OperationContract]
    double GetItemSalesPrice(string sheetType, string customerId, string branchId, string itemId, string barCode);

    /// <summary>
    /// 取得某个采购入库商品（单个或按条码）的进价
    /// </summary>
    /// <returns></returns>
    [OperationContract]
    double GetItemPurchasePrice(string sheetType, string supplierId, string branchId, string itemId, string barCode);

    /// <summary>
    /// 保存并审核配送退货要求
    /// </summary>
    /// <param name="DeliveryReturnRequest"></param>
    /// <param name="sheetDetailList"></param>
    /// <returns></returns>
    [OperationContract]
    bool SaveAndApproveDeliveryReturnRequest(DeliveryReturnRequest deliveryReturnRequest, List<SheetDetail> sheetDetailList);

    /// <summary>
    /// 保存并审核 库存盘点 并按正负差异自动生成库存调整单
    /// </summary>
    /// <param name="stockAdjust"></param>
    /// <returns></returns>
    [OperationContract]
    bool SaveAndApproveStockAdjust(ElleRio.Stock.StockAdjust stockAdjust, List<SheetDetail> sheetDetailList);

    /// <summary>
    /// 保存库存调整
    /// </summary>
    /// <param name="isAdd"></param>
    /// <param name="StockAdjust"></param>
    /// <param name="sheetDetailList"></param>
    /// <returns></returns>
    [OperationContract]
    bool SaveStockAdjust(bool isAdd,ElleRio.Stock.StockAdjust stockAdjust, List<SheetDetail> sheetDetailList);

    /// <summary>
    /// 审核库存调整
    /// </summary>
    /// <param name="StockAdjust"></param>
    /// <param name="sheetDetailList"></param>
    /// <returns></returns>
    [OperationContract]
    bool ApproveStockAdjust(ElleRio.Stock.StockAdjust stockAdjust, List<SheetDetail> sheetDetailList);

    /// <summary>
    /// 保存价格调整
    /// </summary>
    /// <param name="priceAdjust"></param>
    /// <param name="itemBranchEntityList"></param>
    /// <returns></returns>
   [OperationContract]
    bool SaveAndApprovePriceAdjust(PriceAdjust priceAdjust, List<ItemBranchEntity> itemBranchEntityList);

   /// <summary>
   /// 开卡收失败后读会员是否有最新储值的储值方案
   /// </summary>
   /// <param name="vipId"></param>
   /// <returns></returns>
    [OperationContract]
    bool isFirstDeposit(string vipId);

    /// <summary>
    /// 插入会员储值流水和更新会员余额
    /// </summary>
    /// <param name="vipCashFlow"></param>
    [OperationContract]
    void InsertVipCashFlowAndUpdateBalance(VipCashFlowEntity vipCashFlow);

    /// <summary>
    /// 记录操作员ID，菜单名称，门店ID到操作员登录表
    /// </summary>
    /// <param name="data"></param>
    /// <param name="BranchId"></param>
    /// <returns></returns>
    [OperationContract]
    bool WcfInsertUserLog(Dictionary<string, string> data, string BranchId);

    /// <summary>
    /// 根据标识获取相对应的名称
    /// </summary>
    /// <param name="vipClsCardFlag"></param>
    /// <returns></returns>
    [OperationContract]
    string GetVipClsCardFlagName(string vipClsCardFlag);

    /// <summary>
    /// 根据销售单ID获取商品表
    /// </summary>
    /// <param name="SheetId"></param>
    /// <returns></returns>
    [OperationContract]
    DataTable GetRetailItemTableBySheet(string SheetId);

    /// <summary>
    /// 根据销售单ID获取支付表
    /// </summary>
    /// <param name="SheetId"></param>
    /// <returns></returns>
    [OperationContract]
    DataTable GetRetailTableBySheet(string SheetId);

    /// <summary>
    /// 查移动退货商品
    /// </summary>
    /// <param name="RetailId"></param>
    /// <param name="StorageId"></param>
    /// <returns></returns>
    [OperationContract]
    DataTable WcfSearchReturnRetail(string RetailId, string StorageId);

    [OperationContract]
    bool IsSAAS();

    [OperationContract]
    int GetSocketServerPost();

    [OperationContract]
    string GetSocketServerIp();

    [OperationContract]
    bool IsExistMobileNum(string custId);

    [OperationContract]
    void UpLoadPosVersion(string branchId, string posId, string currentVersion);

    /// <summary>
    /// The lower-case first letter is part of the operation name.
    /// </summary>
    [OperationContract]
    bool saveGiftTicketActivityEntry(List<PromotionGiftEntity> pGiftEntityList, List<RetailEntryEntity> retailEntityList);

    [OperationContract]
    string GiftUseById(List<string> GiftList, string VipId, string retailSheetId);
    /// <summary>
    /// 判断是否销售员，是否具备赊购权限
    /// </summary>
    /// <param name="vipId"></param>
    /// <param name="operId"></param>
    /// <returns></returns>
    [OperationContract]
    bool IsCredit(string vipId, string operId);

    /// <summary>
    /// nowDate is a string rather than a DateTime, so the contract enforces no date format.
    /// </summary>
    [OperationContract]
    string NowMaxGiftId(string sysId,string posId,string nowDate);
    /// <summary>
    /// 获得可以退货的门店
    /// </summary>
    /// <returns>返回DataTable</returns>
    [OperationContract]
    DataTable GetRetailBranch();

        /// <summary>
        /// 是否有可用的出库单
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        bool WcfIsExistsNoUseSheet(string BranchId);

        /// <summary>
        /// The first parameter is spelled banchId. That spelling is the request element name, and a
        /// client must match it.
        /// </summary>
        [OperationContract]
        double GetAlliedShopSheetNeedPayAmt(string banchId, string operId);

        [OperationContract]
        double GetDeliveryAmtByList(string BranchId, string DestBranchId, List<SheetDetail> sheetDetailList, string SheetType);

        [OperationContract]
        double GetSumAliedShopAdvReceiptAmt(string BranchId, string DCBranchId);

        [OperationContract]
        bool GetNoStockFlag(string BranchId, string ItemId, double ActualQty);

        /// <summary>
        /// VipId is an out value filled only from the reply. The table and the id arrive together
        /// in one response.
        /// </summary>
        [OperationContract]
        DataTable GetVipRetailIndentByStr(string str, out string VipId);

        [OperationContract]
        DataTable GetRetailByDeposit(string SheetId);

        [OperationContract]
        DataTable GetVipDepositFlow(string BranchId, string str, string dtStart, string dtEnd);

        #region 登陆服务器获取会员备份信息并检验其合法性

        [OperationContract]
        DataSet GetUserClassInfo(string BranchId, string StorageId, string DutyTime, string OperId);
        #endregion

        #region 店铺端获得会员最新信息
        /// <summary>
        /// 返回会员信息对象
        /// </summary>
        /// <param name="VipId"></param>
        /// <returns></returns>
        [OperationContract]
        Dictionary<string, string> VipProInfoById(string VipId);
        #endregion

        #region 版本控制
        [OperationContract]
        string ServerMultiVersion_Type();
        #endregion

        #region 系统调整单自动订货专用
        [OperationContract]
        DataTable GetAutoReplementList(string BranchId,string Mode,string BeginDate,string EndDate);

        /// <summary>
        /// Here MaxFlowId is an input int, not an out value as in the paged list calls.
        /// </summary>
        [OperationContract]
        DataTable GetBulletinContent(string BranchId, int MaxFlowId);

        /// <summary>
        /// All four limit values are ref. The caller's current values are sent, and each is
        /// replaced by the service's value from the reply. On a fault none of them is replaced.
        /// </summary>
        [OperationContract]
        void GetVipDayMonthRetailNum(bool isGift, string ItemId, string  Barcode, string VipId, string PromotionId, ref double VipDayLimitNum, ref double VipMonthLimitNum, ref double VipBetweenLimitNum, ref int LimitedTimes);
        /// <summary>
        /// 获得POS机支付方式
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        List<string> GetPosPayMentList();
        #endregion

        #region 唯一同步服务，最新的会员销售明细
        /// <summary>
        /// 获得XML
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        DataSet GetFirstTranToXml(string sqlStr);

        /// <summary>
        /// 会员结算
        /// </summary>
        /// <param name="VipSettleXml">会员结算提交需要的XMl</param>
        /// <returns></returns>
        [OperationContract]
        bool VipSettleExec(XElement VipSettleXml);

        [OperationContract]
        bool UploadDeposit(DepositEntity depositObj);
        #endregion
        /// <summary>
        /// 报溢验收确认
        /// </summary>
        /// <param name="BranchId"></param>
        /// <param name="POSStorageId"></param>
        /// <param name="OperId"></param>
        /// <param name="dic"></param>
        /// <returns></returns>
        [OperationContract]
        bool ItemReceive(string BranchId, string POSStorageId, string OperId, Dictionary<string, double> dic);

        [OperationContract]
        bool ExistsApproveReceiving(string deliveryId);

        /// <summary>
        /// The whole file info goes in one buffered message, so it is bounded by the binding's
        /// message size and array-length quotas.
        /// </summary>
        [OperationContract]
        string UpLoadFileInfo(CustomFileInfo fileInfo);

        /// <summary>
        /// The returned list is a new deserialized instance, not the caller's list, even though it
        /// has the same element type.
        /// </summary>
        [OperationContract]
        List<SysLogEntity> InsertSysLogEntity(List<SysLogEntity> list, string key);


        [OperationContract]
        List<EvtatixRefundQuestionEntity> InsertEvtatixRefundQuestionEntity(List<EvtatixRefundQuestionEntity> list, string key);

        #region POS打印模板

        /// <summary>
        /// This is paged by flowId and maxFlowId like the other base-data lists.
        /// </summary>
        [OperationContract]
        List<POSTemplatePicEntity> GetPOSTemplatePicEntityList(int flowId, out int maxFlowId, string key, string branchId);

        #endregion

        [OperationContract]
        DataTable GetDutyTimeBeginEndDate(string BeginDutyTime, string EndDutyTime, string OperId, string BranchId);

        /// <summary>
        /// msg is ref, so the caller's text is sent and then overwritten with the service's text
        /// from the reply.
        /// </summary>
        [OperationContract]
        bool IsPosVoucherHasQuote(string sheetType, string voucherId,ref string msg);

        /// <summary>
        /// msg is ref in the same way: it is sent, then replaced by the value from the reply.
        /// </summary>
        [OperationContract]
        bool GetRedStateFlag(string sheetId, ref string msg);

        [OperationContract]
        List<ZFBRetailEntryEntity> GetZFBRetailEntry(string SheetId, string PayType);

        [OperationContract]
        List<RetailPayEntity> GetTkRetailPayListById(string id);

        [OperationContract]
        RetailEntity GetRetailEntityById(string Id);

        [OperationContract]
        List<GiftTicketClsEntity> GetGiftTicket(string VipId, string BranchId);
        /// <summary>
        /// message is ref, so its value after the call is the one the service put in the reply.
        /// </summary>
        [OperationContract]
        bool GetSysSoftWareAuthInfo(ref string message);

        /// <summary>
        /// 会员资料共享同步
        /// </summary>
        /// <param name="where">会员ID</param>
        /// <returns></returns>
        [OperationContract]
        DataSet GetVipList(string where);

        /// <summary>
        /// 通过Id或Name获取基本信息
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="filter">where条件</param>
        /// <param name="state">状态</param>
        /// <param name="where">ID或Name</param>
        /// <returns></returns>
        [OperationContract]
        DataSet GetBaseInfoByIdOrName(string type, string filter, string state, string where);

        /// <summary>
        /// 查字典表
        /// </summary>
        /// <param name="type">字典表类型</param>
        /// <returns></returns>
        [OperationContract]
        DataSet GetDictTableByType(string type);

        /// <summary>
        /// 保存新品申请单
        /// </summary>
        /// <param name="newItem"></param>
        [OperationContract]
        bool SaveNewItemApplyEntity(NewItemApplyEntity newItem, ref string errMsg);

        /// <summary>
        /// 储值单据是否有未删除存储金额时的附属品
        /// </summary>
        /// <param name="RechargeSchemeId"></param>
        /// <returns></returns>
        [OperationContract]
         bool ValidateRechargeScheme(string RechargeSchemeId);

 /// <summary>
        /// 退卡时返还以前累计的量贩金额和商品数量
        /// </summary>
        /// <param name="VipId"></param>
        /// <returns></returns>
        [OperationContract]
        bool ReturnVipConsumeItem(string VipId, string OperId, string OperBranchId, List<VipConsumeItemEntity> returnList);
        
        /// <summary>
        /// 获得全款商品
        /// </summary>
        /// <param name="branchId">门店ID</param>
        /// <returns></returns>
        [OperationContract]
        DataTable GetEvtatixFullOrSoldOutByBranchId(string branchId);

        /// <summary>
        /// 根据门店ID和商品ID更新外卖沽清情况
        /// </summary>
        /// <param name="branchId"></param>
        /// <param name="itemId"></param>
        [OperationContract]
        bool UpdateEvtatixItemStockFlag(string branchId, string itemId);

        /// <summary>
        /// 获得客显的图片
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        List<DoubleScreenFileEntity> GetDoubleScreenFileEntity(int flowId, out int maxFlowId, string key, string branchId);

        /// <summary>
        /// 根据微信得到店员账户
        /// </summary>
        /// <param name="WeixinId"></param>
        /// <returns></returns>
        [OperationContract]
        OperatorEntity SearchOperatorByWeixinId(string WeixinId);

        /// <summary>
        /// 专柜收银保存流水表
        /// </summary>
        /// <param name="list"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        [OperationContract]
        string InsertNonBusinessFlowEntity(List<NonBusinessFlowEntity> list, string key);

        /// <summary>
        /// 验证量贩单号是否重复录入
        /// </summary>
        /// <param name="sheetNo"></param>
        /// <param name="errorStr"></param>
        /// <returns></returns>
        [OperationContract]
        DataTable GetVipCostUserCount(string sheetNo, ref string errorStr);

        /// <summary>
        /// 获得全款商品
        /// </summary>
        /// <param name="flowId">时间戳</param>
        /// <param name="maxFlowId">时间戳</param>
        /// <param name="key"></param>
        /// <param name="branchId">门店ID</param>
        /// <returns></returns>
        [OperationContract]
        List<BulkItemEntryEntity> GetBulkItemEntryEntityList(int flowId, out int maxFlowId, string key, string branchId);

        /// <summary>
        /// 获得组合单
        /// </summary>
        /// <param name="flowId">时间戳</param>
        /// <param name="maxFlowId">时间戳</param>
        /// <param name="key"></param>
        /// <param name="branchId">门店ID</param>
        /// <returns></returns>
        [OperationContract]
        List<ItemCombineEntity> GetItemCombineEntity(int flowId, out int maxFlowId, string key, string branchId);


        /// <summary>
        /// 获得最新的零售单销售时间，经办人，门店
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        string GetPosTransInfo();

        /// <summary>
        /// The whole ItemPicEntity list returns in one reply, bounded by the binding's maximum
        /// received message size.
        /// </summary>
        [OperationContract]
        List<ItemPicEntity> GetDownLoadPicture(List<string> files);


        [OperationContract]
        DataTable GetWXReturnPayInfo(string sheetId);

         /// <summary>
         /// The DataContractSerializer keeps the DateTime Kind. A Local value is written with the
         /// caller's UTC offset and is converted on arrival, while an Unspecified value is written
         /// without an offset.
         /// </summary>
         [OperationContract]
        DataTable GetRetailSheetNo(string leftsheetNo, DateTime operDate);

          /// <summary>
          /// messages is ref, so the caller's list is sent and the caller's variable then points to
          /// a new list deserialized from the reply. bulkItems is passed by value, so any change
          /// the service makes to it never reaches the caller.
          /// </summary>
          [OperationContract]
          List<BulkItemStocktakingEntryEntity> GetBulkItemStocktInfo(string operId, string branchId, List<BulkItemStocktakingEntryEntity> bulkItems, DateTime OperDate, ref List<string> messages);

        /// <summary>
        /// 审核并保存
        /// </summary>
        /// <param name="bulkItemSheet"></param>
        [OperationContract]
        bool SaveAndApproveBulkItemStocktaking(BulkItemStocktakingEntity bulkItemSheet);

        //根据商品供应商id查出门店内勾选指定关系为“配送商品”的商品
        [OperationContract]
        List<string> GetItemBySupplierId(string SupplierId);

        /// <summary>
        /// 配货单据获取DC进价
        /// </summary>
        /// <param name="sheetType">单据类型</param>
        /// <param name="branchId">门店</param>
        /// <param name="dcBranchId">DCID</param>
        /// <param name="itemId">商品ID</param>
        /// <param name="barCode">条码</param>
        /// <returns></returns>
        [OperationContract]
        double GetItemDeliveryPrice(string sheetType, string branchId, string dcBranchId, string itemId, string barCode);

        /// <summary>
        /// 保存电子券
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="CouponInfos"></param>
        /// <returns></returns>
        [OperationContract]
        string InsertCouponRetail(CouponRetailEntity entity, out string CouponInfos);

        [OperationContract]
        bool UpLoadSysSetting(List<SysSettingEntity> listUpload);
        [OperationContract]
        DataTable GetDownLoadSysSetting();

        /// <summary>
        /// errorMsg is ref, so it is sent and then replaced by the service's value from the reply.
        /// </summary>
        [OperationContract]
        bool HasMuApproveOneLever(string branchId,string sheetType,string approveOper,ref string errorMsg);


        /// <summary>
        /// itemIdList is a single string, and the contract fixes no separator for the ids inside
        /// it.
        /// </summary>
        [OperationContract]
        string GetBarcodePrintDataBrServices(string itemIdList, string branchId, string sheetId);

        /// <summary>
        /// 根据类型获取授权员（视频密文）
        /// </summary>
        /// <param name="type"></param>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [OperationContract]
        List<OperatorEntity> GetAuthOperatorByType(string type, string branchId, string operId);

        //业务中弹窗验证的时候发送 
        [OperationContract]
        int SendAuthCode(string OperId, string VipId, string VerCode, string BranchName, string MessageType, string OperateTypeName = "");//操作员，会员卡号，验证码，门店名称，类别

        /// <summary>
        /// 验证询价单金额和数量
        /// </summary>
        /// <param name="enquiryRequest"></param>
        /// <param name="sheetDetailList"></param>
        /// <param name="ErroMsg"></param>
        /// <returns></returns>
        [OperationContract]
        bool ValiteItemMaxEnquiryQty(EnquiryRequest enquiryRequest, List<SheetDetail> sheetDetailList, out string ErroMsg);

        /// <summary>
        /// 会员储值额度明细
        /// </summary>
        /// <param name="vipId"></param>
        /// <returns></returns>
        [OperationContract]
        DataTable GetRechargeStagingLimitFlow(string vipId);

        /// <summary>
        /// 会员储值额度是否已经存在
        /// </summary>
        /// <param name="vipId"></param>
        /// <returns></returns>
        [OperationContract]
       bool ExistsRechargeStagingLimitFlow(string vipId);

        /// <summary>
        /// 会员储值额度汇总
        /// </summary>
        /// <param name="vipId"></param>
        /// <param name="isSelectAll"></param>
        /// <returns></returns>
        [OperationContract]
        List<RechargeLimitSummaryEntity> GetRechargeLimitSummary(string vipId, bool isSelectAll);

        /// <summary>
        /// 获取游游回传商品ID与店铺商品关联表数据
        /// </summary>
        /// <param name="branchId">门店ID</param>
        /// <returns>ObnoRioAIRecognitionItem列表</returns>
        [OperationContract]
        List<ObnoRioAIRecognitionItem> GetObnoRioAIItem(string branchId);

        /// <summary>
        /// 根据零售单号查询会员额度流水
        /// </summary>
        /// <param name="retailId">零售单号</param>
        /// <returns>VipLimitCashFlowEntity列表</returns>
        [OperationContract]
        List<VipLimitCashFlowEntity> GetVipLimitCashFlow(string retailId);

        /// <summary>
        /// This is paged by flowId and maxFlowId like the other base-data lists, and maxFlowId is
        /// written only from the reply.
        /// </summary>
        [OperationContract]
        List<ItemTareEntity> GetItemTareEntity(int flowId, out int maxFlowId, string key, string branchId);
    #endregion
    }
}
