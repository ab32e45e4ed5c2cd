/*
 * Supplies the lookup lists (code tables) that other business code and screens use for flags,
 * types and statuses. Nearly every method asks the inherited Session for every row of one model
 * entity and returns that list as is, so any ordering or filtering comes from the data layer. A
 * few methods differ: two pass a fixed set of codes to Session.ListIn, one re-sorts VIP day names
 * by number, and one calls ListByParams. The three methods that return DataTable go through
 * DictDao, obtained with Get<DictDao>(), and convert its reader with
 * DbUtil.ConvertTableFromReader. The class declares no fields, so the methods can be called in any
 * order.
 */
using System;
using System.Collections.Generic;
using PelmeRa.Model;
using ZalvoRa.Core;
using PelmeRa.Dal;
using LanteTec.Bll;
using System.Data;
using System.Linq;

namespace PelmeRa.Bll
{
    /// <summary>
    /// Gets Session and Get&lt;T&gt;() from DataBiz&lt;DictBiz&gt;. Every public method is virtual,
    /// so a subclass can replace one lookup without touching the others.
    /// </summary>
    public class DictBiz : DataBiz<DictBiz>
    {
        #region 查询每种词典列表

        /// <summary>
        /// 查询销售方式, 销售方式:81=团购 82=预售 83=拆团 84=POS
        /// </summary>
        /// <returns>返回销售方式列表</returns>
        public virtual List<SaleWay> ListSaleWay()
        {
            // Returns the whole SaleWay table with no filter. Sellway, which ListSellway reads
            // with a fixed code set, is a separate entity type.
            return Session.ListAll<SaleWay>();
        }

        /// <summary>
        /// 
        /// 查询支付方式, 支付方式:CA=现金 VI=VISA卡 RM=人民币 CR=信用卡 BC=借记卡 
        /// </summary>
        /// <returns>返回支付方式列表</returns>
        public virtual List<PayWay> ListPayWay()
        {
            // Every stored PayWay row comes back, so the result can hold more codes than the
            // summary names, or fewer. Callers that need only some codes must filter the list
            // themselves.
            return Session.ListAll<PayWay>();
        }

        /// <summary>
        ///  
        /// 查询订单状态 
        /// </summary>
        /// <returns>返回订单状态列表</returns>
        public virtual List<OrderStatus> ListOrderStatus()
        {
            // OrderStatus is a separate type from DeliveryState, which ListDeliveryState reads,
            // although both carry an order-status summary.
            return Session.ListAll<OrderStatus>();
        }

        /// <summary>
        /// 单据来往方向:0=往来 1=销售 2=采购 3=自循环 4=分店往来 5 配送往来
        /// </summary>
        /// <returns>返回单据来往方向列表</returns>
        public virtual List<SheetType> ListSheetType()
        {
            return Session.ListAll<SheetType>();
        }

        /// <summary>
        /// 货款结算, 货款结算:0=无效 1=登记送货金额 2=回款
        /// </summary>
        /// <returns>返回货款结算列表</returns>
        public virtual List<SettleFlag> ListSettleFlag()
        {
            // All SettleFlag rows are returned, including the 0 code for an invalid entry. Nothing
            // here removes it, so a drop-down bound to this list offers it too.
            return Session.ListAll<SettleFlag>();
        }

        /// <summary>
        /// 供应商状态, 供应商:0=无效 1=有效 2=关闭
        /// </summary>
        /// <returns>返回供应商状态列表</returns>
        public virtual List<SupplierStatus> ListSupplierStatus()
        {
            // Nothing filters by status value here. Rows for the 0 and 2 codes come back beside
            // code 1, and a caller that wants only usable entries must filter.
            return Session.ListAll<SupplierStatus>();
        }

        /// <summary>
        /// 出入库统计
        /// </summary>
        /// <returns></returns>
        public virtual List<InOutFlag> ListInOutFlag()
        {
            return Session.ListAll<InOutFlag>();
        }

        /// <summary>
        /// 操作员权限, 操作员权限:0=收银 9=安全员
        /// </summary>
        /// <returns>返回操作员权限列表</returns>
        public virtual List<OpratorStatus> ListOpratorStatus()
        {
            // The entity type is spelled OpratorStatus. References to it must use that spelling,
            // or they will not compile against this signature.
            return Session.ListAll<OpratorStatus>();
        }

        /// <summary>
        /// 门市管理标志
        /// </summary>
        /// <returns>返回门市管理标志列表</returns>
        public virtual List<BranchFlag> ListBranchFlag()
        {
            return Session.ListAll<BranchFlag>();
        }

        /// <summary>
        /// 促销方式
        /// </summary>
        /// <returns>返回促销方式列表</returns>
        public virtual List<PromotionFlag> ListPromotionFlag()
        {
            // PromotionFlag, PromotionType, PromotionWay and PromotionModel are four separate
            // entity types, each read in full by its own method. They must not be swapped, because
            // each returns a different list type.
            return Session.ListAll<PromotionFlag>();
        }

        /// <summary>
        /// 促销活动类型
        /// </summary>
        /// <returns>返回促销活动类型列表</returns>
        public virtual List<PromotionType> ListPromotionType()
        {
            return Session.ListAll<PromotionType>();
        }

        /// <summary>
        /// 策略方式
        /// </summary>
        /// <returns>返回策略方式列表</returns>
        public virtual List<PromotionWay> ListPromotionWay()
        {
            return Session.ListAll<PromotionWay>();
        }

        /// <summary>
        /// 限定类型
        /// </summary>
        /// <returns>返回限定类型列表</returns>
        public virtual List<Flag> ListFlag()
        {
            return Session.ListAll<Flag>();
        }

        /// <summary>
        /// 范围
        /// </summary>
        /// <returns></returns>
        public virtual List<RangeFlag> ListRangeFlag()
        {
            return Session.ListAll<RangeFlag>();
        }

        /// <summary>
        /// 重罚
        /// </summary>
        /// <returns></returns>
        public virtual List<RepetFlag> ListRepetFlag()
        {
            return Session.ListAll<RepetFlag>();
        }

        /// <summary>
        /// 兑换商品价格类别
        /// </summary>
        /// <returns></returns>
        public virtual List<PriceType> ListPriceType()
        {
            return Session.ListAll<PriceType>();
        }

        /// <summary>
        /// 退回缺省券方式
        /// </summary>
        /// <returns></returns>
        public virtual List<ReturnCardFlag> ListReturnCardFlag()
        {
            return Session.ListAll<ReturnCardFlag>();
        }

        /// <summary>
        /// 缺省券送出方式
        /// </summary>
        /// <returns></returns>
        public virtual List<CardFlag> ListCardFlag()
        {
            return Session.ListAll<CardFlag>();
        }

        /// <summary>
        /// 商品状态
        /// </summary>
        /// <returns></returns>
        public virtual List<Status> ListStatus()
        {
            // Returns all Status rows. ListStatusByFlag, below, returns the same entity type but
            // through ListByParams.
            return Session.ListAll<Status>();
        }

        /// <summary>
        /// 根据商品的状态查看哪些状态可以修改商品档案表
        /// </summary>
        /// <returns>返回商品的状态列表</returns>
        public virtual List<Status> ListStatusByFlag()
        {

            // The parameter object is created empty and nothing is added to it before the call.
            // Any narrowing of the Status rows therefore depends only on how Session.ListByParams
            // treats an empty EntityParams.
            EntityParams par = new EntityParams();
            return Session.ListByParams<Status>(par);
        }

        /// <summary>
        /// 出入库
        /// </summary>
        /// <returns></returns>
        public virtual List<IOFlag> ListIOFlag()
        {
            return Session.ListAll<IOFlag>();
        }

        /// <summary>
        /// 调价原因
        /// </summary>
        /// <returns></returns>
        public virtual List<Reason> ListReason()
        {
            return Session.ListAll<Reason>();
        }

        /// <summary>
        /// 调价标志
        /// </summary>
        /// <returns></returns>
        public virtual List<PriceFlag> ListPriceFlag()
        {
            return Session.ListAll<PriceFlag>();
        }

        /// <summary>
        /// 生效方式
        /// </summary>
        /// <returns></returns>
        public virtual List<EffectiveWay> ListEffectiveWay()
        {
            return Session.ListAll<EffectiveWay>();
        }

        /// <summary>
        /// 调价标志
        /// </summary>
        /// <returns></returns>
        public virtual List<PosFlag> ListPosFlag()
        {
            // PosFlag is a separate entity from PriceFlag, although both carry the same summary.
            // Code that needs one must call the matching method by type.
            return Session.ListAll<PosFlag>();
        }

        /// <summary>
        /// 积分标志
        /// </summary>
        /// <returns></returns>
        public virtual List<IntegralFlag> ListIntegralFlag()
        {
            return Session.ListAll<IntegralFlag>();
        }

        /// <summary>
        /// 礼券状态
        /// </summary>
        /// <returns></returns>
        public virtual List<GiftStatus> ListGiftStatus()
        {
            // GiftStatus is one of three gift-status entities here, beside GiftCertificateStatus
            // and GiftCertificateStatus2. Each is read in full by its own method and returns its
            // own list type.
            return Session.ListAll<GiftStatus>();
        }

        /// <summary>
        /// 商品状态
        /// </summary>
        /// <returns></returns>
        public virtual List<ItemState> ListItemState()
        {
            // ItemState is a separate type from Status, which ListStatus reads, although both
            // summaries describe item status.
            return Session.ListAll<ItemState>();
        }


        /// <summary>
        /// 组合拆分标志
        /// </summary>
        /// <returns></returns>
        public virtual List<CombineSplitFlag> ListCombineSplitFlag()
        {
            return Session.ListAll<CombineSplitFlag>();
        }

        /// <summary>
        /// 操作日志
        /// </summary>
        /// <returns></returns>
        public virtual List<LogType> ListLogType()
        {
            return Session.ListAll<LogType>();
        }

        /// <summary>
        /// 商品品种
        /// </summary>
        /// <returns></returns>
        public virtual List<Property> ListProperty()
        {
            return Session.ListAll<Property>();
        }

        /// <summary>
        /// 送货价格取值标志
        /// </summary>
        /// <returns></returns>
        public virtual List<DeliveryPriceFlag> ListDeliveryPriceFlag()
        {
            return Session.ListAll<DeliveryPriceFlag>();
        }

        /// <summary>
        /// 商品分类级别
        /// </summary>
        /// <returns></returns>
        public virtual List<ItemClsLevels> ListItemClsLevels()
        {
            // ItemClsLevels here and ItemCls_Levels, read by ListItemCls_Levels, are different
            // entity types despite the near-identical names. Choose by the return type, not by the
            // summary.
            return Session.ListAll<ItemClsLevels>();
        }

        /// <summary>
        /// 商品档案唯一编码类型
        /// </summary>
        /// <returns></returns>
        public virtual List<ItemAutIdType> ListItemAutIdType()
        {
            return Session.ListAll<ItemAutIdType>();
        }

        /// <summary>
        /// 商品组合方式
        /// </summary>
        /// <returns></returns>
        public virtual List<Combine> ListCombine()
        {
            return Session.ListAll<Combine>();
        }


        /// <summary>
        /// 库存变更标志
        /// </summary>
        /// <returns></returns>
        public virtual List<StockFlag> ListStockFlag()
        {
            return Session.ListAll<StockFlag>();
        }

        /// <summary>
        /// 辅助栏目标志
        /// </summary>
        /// <returns></returns>
        public virtual List<CommissionFlag> ListCommissionFlag()
        {
            return Session.ListAll<CommissionFlag>();
        }

        /// <summary>
        /// 客户销售辅助编码类型
        /// </summary>
        /// <returns></returns>
        public virtual List<Sales_Customer_AutoId_Type> ListSales_Customer_AutoId_Type()
        {
            // Sales_Customer_AutoId_Type and CustomerAutoIdType, read by ListCustomerAutoIdType,
            // are separate entities. The same holds for the supplier pair that follows.
            return Session.ListAll<Sales_Customer_AutoId_Type>();
        }

        /// <summary>
        /// 供应商辅助编码类型
        /// </summary>
        /// <returns></returns>
        public virtual List<Purchase_Supplier_AutoId_Type> ListPurchase_Supplier_AutoId_Type()
        {
            // This underscore-named supplier type is separate from SupplierAutoIdType, which
            // ListSupplierAutoIdType returns further down, although both carry the same summary.
            return Session.ListAll<Purchase_Supplier_AutoId_Type>();
        }

        /// <summary>
        /// 客户商品价格表标识
        /// </summary>
        /// <returns></returns>
        public virtual List<CustomerItemPrice_PriceFlag> ListCustomerItemPrice_PriceFlag()
        {
            return Session.ListAll<CustomerItemPrice_PriceFlag>();
        }

        /// <summary>
        /// 连锁商品价格表标识
        /// </summary>
        /// <returns></returns>
        public virtual List<LeagueItemPrice_PriceFlag> ListLeagueItemPrice_PriceFlag()
        {
            // The league and customer price-flag tables are read separately.
            // ListCustomerItemPrice_PriceFlag and this method each return only their own entity.
            return Session.ListAll<LeagueItemPrice_PriceFlag>();
        }


        /// <summary>
        ///区域级别
        /// </summary>
        /// <returns></returns>
        public virtual List<RegionLevels> ListRegionLevels()
        {
            return Session.ListAll<RegionLevels>();
        }

        /// <summary>
        ///区域编码长度
        /// </summary>
        /// <returns></returns>
        public virtual List<RegionLength> ListRegionLength()
        {
            return Session.ListAll<RegionLength>();
        }

        /// <summary>
        ///供应商辅助编码类型
        /// </summary>
        /// <returns></returns>
        public virtual List<SupplierAutoIdType> ListSupplierAutoIdType()
        {
            return Session.ListAll<SupplierAutoIdType>();
        }

        /// <summary>
        ///客户辅助编码类型
        /// </summary>
        /// <returns></returns>
        public virtual List<CustomerAutoIdType> ListCustomerAutoIdType()
        {
            return Session.ListAll<CustomerAutoIdType>();
        }

        /// <summary>
        ///往来标志
        /// </summary>
        /// <returns></returns>
        public virtual List<RPFlag> ListRPFlag()
        {
            return Session.ListAll<RPFlag>();
        }

        /// <summary>
        /// 出入库类型
        /// </summary>
        /// <returns></returns>
        public virtual List<InOutType> ListInOutType()
        {
            return Session.ListAll<InOutType>();
        }


        /// <summary>
        /// 礼券状态
        /// </summary>
        /// <returns></returns>
        public virtual List<GiftCertificateStatus> ListGiftCertificateStatus()
        {
            // GiftCertificateStatus and GiftCertificateStatus2 are two distinct entity types with
            // the same summary. Each method reads only its own table.
            return Session.ListAll<GiftCertificateStatus>();
        }

        /// <summary>
        /// 礼券状态
        /// </summary>
        /// <returns></returns>
        public virtual List<GiftCertificateStatus2> ListGiftCertificateStatus2()
        {
            return Session.ListAll<GiftCertificateStatus2>();
        }

        /// <summary>
        ///销售付款修改标志
        /// </summary>
        /// <returns></returns>
        public virtual List<PaymentFlag> ListPaymentFlag()
        {
            return Session.ListAll<PaymentFlag>();
        }

        /// <summary>
        ///付款修改标志
        /// </summary>
        /// <returns></returns>
        public virtual List<PaymentPosFlag> ListPaymentPosFlag()
        {
            return Session.ListAll<PaymentPosFlag>();
        }

        /// <summary>
        ///折叠标志
        /// </summary>
        /// <returns></returns>
        public virtual List<FoldedFlag> ListFoldedFlag()
        {
            return Session.ListAll<FoldedFlag>();
        }

        /// <summary>
        ///优惠取值标志
        /// </summary>
        /// <returns></returns>
        public virtual List<PromotionAmtFlag> ListPromotionAmtFlag()
        {
            return Session.ListAll<PromotionAmtFlag>();
        }

        /// <summary>
        ///赠送取值标志
        /// </summary>
        /// <returns></returns>
        public virtual List<PresentFlag> ListPresentFlag()
        {
            return Session.ListAll<PresentFlag>();
        }


        /// <summary>
        ///满额赠是否倍增标志
        /// </summary>
        /// <returns></returns>
        public virtual List<MultiplicateFlag> ListMultiplicateFlag()
        {
            return Session.ListAll<MultiplicateFlag>();
        }


        /// <summary>
        ///非库存标志
        /// </summary>
        /// <returns></returns>
        public virtual List<NoStockFlag> ListNoStockFlag()
        {
            return Session.ListAll<NoStockFlag>();
        }


        /// <summary>
        ///金额类型
        /// </summary>
        /// <returns></returns>
        public virtual List<ValueRoundFlag> ListValueRoundFlag()
        {
            return Session.ListAll<ValueRoundFlag>();
        }


        /// <summary>
        ///查询日期范围
        /// </summary>
        /// <returns></returns>
        public virtual List<POSQueryDateRange> ListPOSQueryDateRange()
        {
            return Session.ListAll<POSQueryDateRange>();
        }

        /// <summary>
        ///赠送优惠任务
        /// </summary>
        /// <returns></returns>
        public virtual List<PreferentialType> ListPreferentialType()
        {
            return Session.ListAll<PreferentialType>();
        }

        /// <summary>
        ///通信资费价格号
        /// </summary>
        /// <returns></returns>
        public virtual List<Price> ListPrice()
        {
            return Session.ListAll<Price>();
        }

        /// <summary>
        ///条件与或关系
        /// </summary>
        /// <returns></returns>
        public virtual List<ConditionTE> ListConditionTE()
        {
            return Session.ListAll<ConditionTE>();
        }

        /// <summary>
        ///条件模式
        /// </summary>
        /// <returns></returns>
        public virtual List<Condition> ListCondition()
        {
            return Session.ListAll<Condition>();
        }

        /// <summary>
        ///销售方式
        /// </summary>
        /// <returns></returns>
        public virtual List<Sellway> ListSellway()
        {
            // A fixed three-slot array holds the codes "A", "B" and "C". Session.ListIn gets
            // these, so Sellway rows outside this set are left out, unlike the ListAll methods.
            object[] strs = new object[3];
            strs[0] = "A";
            strs[1] = "B";
            strs[2] = "C";
            // To add a code, enlarge the array as well as filling the new slot. Writing to an
            // index past the array length throws IndexOutOfRangeException.
            return Session.ListIn<Sellway>(strs);
        }

        /// <summary>
        ///单据来源标志
        /// </summary>
        /// <returns></returns>
        public virtual List<SheetSourceFlag> ListSheetSourceFlag()
        {
            return Session.ListAll<SheetSourceFlag>();
        }

        /// <summary>
        ///办理退换货方式
        /// </summary>
        /// <returns></returns>
        public virtual List<PurchaseReturn> ListPurchaseReturn()
        {
            // PurchaseReturn and DeliveryReturn share one summary but are separate entities. This
            // method reads only the purchase-side table.
            return Session.ListAll<PurchaseReturn>();
        }

        /// <summary>
        ///办理退换货方式
        /// </summary>
        /// <returns></returns>
        public virtual List<DeliveryReturn> ListDeliveryReturn()
        {
            return Session.ListAll<DeliveryReturn>();
        }

        /// <summary>
        ///来访类型
        /// </summary>
        /// <returns></returns>
        public virtual List<VisitType> ListVisitType()
        {
            return Session.ListAll<VisitType>();
        }

        /// <summary>
        ///VIP性别
        /// </summary>
        /// <returns></returns>
        public virtual List<SexFlag> ListSexFlag()
        {
            return Session.ListAll<SexFlag>();
        }

        /// <summary>
        ///折扣取值标志
        /// </summary>
        /// <returns></returns>
        public virtual List<DiscountFlag> ListDiscountFlag()
        {
            return Session.ListAll<DiscountFlag>();
        }

        /// <summary>
        ///生日消费日期
        /// </summary>
        /// <returns></returns>
        public virtual List<VipConsDate> ListVipConsDate()
        {
            return Session.ListAll<VipConsDate>();
        }

        /// <summary>
        ///#647 用来设置仓库为加工间，需求调价，配送出入库和商品月汇总需要分开统计
        /// </summary>
        /// <returns></returns>
        public virtual List<WarehouseProperty> ListWarehouseProperty()
        {
            // WarehouseProperty and StoreProperty carry the same summary, but each method returns
            // only its own entity type.
            return Session.ListAll<WarehouseProperty>();
        }

        /// <summary>
        ///#647 用来设置仓库为加工间，需求调价，配送出入库和商品月汇总需要分开统计
        /// </summary>
        /// <returns></returns>
        public virtual List<StoreProperty> ListStoreProperty()
        {
            return Session.ListAll<StoreProperty>();
        }

        /// <summary>
        ///自动补货单方式
        /// </summary>
        /// <returns></returns>
        public virtual List<AutoReplementFlag> ListAutoReplementFlag()
        {
            return Session.ListAll<AutoReplementFlag>();
        }

        /// <summary>
        ///比较供应商
        /// </summary>
        /// <returns></returns>
        public virtual List<SmsSupplieInfo> ListSmsSupplieInfo()
        {
            return Session.ListAll<SmsSupplieInfo>();
        }

        /// <summary>
        ///H0进公司卡卡类型
        /// </summary>
        /// <returns></returns>
        public virtual List<CardType> ListCardType()
        {
            return Session.ListAll<CardType>();
        }

        /// <summary>
        ///H0进公司卡卡系列
        /// </summary>
        /// <returns></returns>
        public virtual List<CardSeries> ListCardSeries()
        {
            return Session.ListAll<CardSeries>();
        }

        /// <summary>
        ///H0进公司卡卡旗
        /// </summary>
        /// <returns></returns>
        public virtual List<CardPort> ListCardPort()
        {
            return Session.ListAll<CardPort>();
        }

        /// <summary>
        ///提货方式
        /// </summary>
        /// <returns></returns>
        public virtual List<PickUpType> ListPickUpType()
        {
            // Follows the ListSellway pattern with four codes, "0" to "3", held as strings rather
            // than integers. ListIn therefore gets text values, and any PickUpType row outside
            // these four is not returned.
            object[] strs = new object[4];
            strs[0] = "0";
            strs[1] = "1";
            strs[2] = "2";
            strs[3] = "3";
            return Session.ListIn<PickUpType>(strs);
        }

        /// <summary>
        ///回款(交款)结算方式
        /// </summary>
        /// <returns></returns>
        public virtual List<ByPrice> ListByPrice()
        {
            return Session.ListAll<ByPrice>();
        }

        /// <summary>
        ///计算方式
        /// </summary>
        /// <returns></returns>
        public virtual List<CommissionType> ListCommissionType()
        {
            return Session.ListAll<CommissionType>();
        }

        /// <summary>
        ///VIP客户生日日期
        /// </summary>
        /// <returns></returns>
        public virtual List<VipMonth> ListVipMonth()
        {
            // Sorts by the number left in each Name once every "号" character is removed. For
            // example, "10号", "2号" and "1号" parse to 10, 2 and 1 and come out as 1号, 2号, 10号,
            // where a string sort would put 10号 before 2号. If anything other than a number is
            // left, int.Parse throws FormatException. A null Name throws NullReferenceException.
            // One bad row makes the whole call fail.
            return Session.ListAll<VipMonth>().OrderBy(t => int.Parse(t.Name.Replace("号", ""))).ToList();
        }

        /// <summary>
        /// 连锁价格表的价格类型
        /// </summary>
        /// <returns></returns>
        public virtual List<LeaguePriceType> ListLeaguePriceType()
        {
            return Session.ListAll<LeaguePriceType>();
        }
        /// <summary>
        /// 连锁单据使用的价格类型
        /// </summary>
        /// <returns></returns>
        public virtual List<LeagueSheetPriceType> ListLeagueSheetPriceType()
        {
            return Session.ListAll<LeagueSheetPriceType>();
        }
        /// <summary>
        /// 客户价格表的价格类型
        /// </summary>
        /// <returns></returns>
        public virtual List<CustomerPriceType> ListCustomerPriceType()
        {
            return Session.ListAll<CustomerPriceType>();
        }
        /// <summary>
        /// 加盟店参数设置－〉标准系统接口方式
        /// </summary>
        /// <returns></returns>
        public virtual List<InterfaceType> ListInterfaceType()
        {
            return Session.ListAll<InterfaceType>();
        }
        /// <summary>
        /// 会员打印机，打印类型
        /// </summary>
        /// <returns></returns>
        public virtual List<VipClsCardFlag> ListVipClsCardFlag()
        {
            return Session.ListAll<VipClsCardFlag>();
        }
        /// <summary>
        /// 会员打印机手续费标志
        /// </summary>
        /// <returns></returns>
        public virtual List<CashFlag> ListCashFlag()
        {
            return Session.ListAll<CashFlag>();
        }
        /// <summary>
        /// 操作类型
        /// </summary>
        /// <returns></returns>
        public virtual List<OperType> ListOperType()
        {
            return Session.ListAll<OperType>();
        }
        /// <summary>
        /// 生鲜金额小数处理方式
        /// </summary>
        /// <returns></returns>
        public virtual List<FreshMoneyDecimalFlag> ListFreshMoneyDecimalFlag()
        {
            return Session.ListAll<FreshMoneyDecimalFlag>();
        }
        /// <summary>
        /// 13位条码秤标志
        /// </summary>
        /// <returns></returns>
        public virtual List<Fresh13ScaleCodeFlag> ListFresh13ScaleCodeFlag()
        {
            return Session.ListAll<Fresh13ScaleCodeFlag>();
        }
        /// <summary>
        /// 18位条码秤标志
        /// </summary>
        /// <returns></returns>
        public virtual List<Fresh18ScaleCodeFlag> ListFresh18ScaleCodeFlag()
        {
            return Session.ListAll<Fresh18ScaleCodeFlag>();
        }
        /// <summary>
        /// 会员业务流水类型
        /// </summary>
        /// <returns></returns>
        public virtual List<VipFlowType> ListVipFlowType()
        {
            return Session.ListAll<VipFlowType>();
        }

        /// <summary>
        /// #630 会员业务流水类型
        /// </summary>
        /// <returns></returns>
        public virtual List<VipFlag> ListVipFlag()
        {
            return Session.ListAll<VipFlag>();
        }



        /// <summary>
        /// #721 
        /// </summary>
        /// <param name="varSql"></param>
        /// <returns></returns>
        public virtual DataTable GetVipFlag(string varSql)
        {
            // Unlike the List methods, this one goes through DictDao and not Session. varSql goes
            // unchanged to DictDao.GetVipFlag, and DbUtil.ConvertTableFromReader turns the
            // returned reader into a DataTable. The columns callers get depend on that query, not
            // on the VipFlag entity.
            return DbUtil.ConvertTableFromReader(Get<DictDao>().GetVipFlag(varSql));
        }
        /// <summary>
        /// 门店送货单状态
        /// </summary>
        /// <returns></returns>
        public virtual List<CarStatus> ListCarStatus()
        {
            // CarStatus rows are returned in full, with no ordering applied in this method.
            return Session.ListAll<CarStatus>();
        }

        /// <summary>
        /// 采购价格方式
        /// </summary>
        /// <returns></returns>
        public virtual List<PurchasePriceFlag> ListPurchasePriceFlag()
        {
            return Session.ListAll<PurchasePriceFlag>();
        }

        /// <summary>
        /// 结转前一天的单据类型
        /// </summary>
        /// <returns></returns>
        public virtual List<SheetTrans_Type> ListSheetTrans_Type()
        {
            // SheetTrans_Type and InOutFlowType, read next, are separate entities for the same
            // carry-forward step. Each method returns only its own table.
            return Session.ListAll<SheetTrans_Type>();
        }

        /// <summary>
        /// 结转前一天的流水类型
        /// </summary>
        /// <returns></returns>
        public virtual List<InOutFlowType> ListInOutFlowType()
        {
            return Session.ListAll<InOutFlowType>();
        }

        /// <summary>
        /// 黑白名单
        /// </summary>
        /// <returns></returns>
        public virtual List<SysDictionary> ListSysDictionary()
        {
            // Returns every SysDictionary row without selecting by list kind. A caller that wants
            // only one kind of entry must filter the result.
            return Session.ListAll<SysDictionary>();
        }

        /// <summary>
        /// 订单状态
        /// </summary>
        /// <returns></returns>
        public virtual List<DeliveryState> ListDeliveryState()
        {
            // DeliveryState is separate from OrderStatus, which ListOrderStatus reads, although
            // both summaries say order status.
            return Session.ListAll<DeliveryState>();
        }


        /// <summary>
        /// 盘点产品范围
        /// </summary>
        /// <returns></returns>
        public virtual List<StockCondition> ListStockCondition()
        {
            return Session.ListAll<StockCondition>();
        }


        /// <summary>
        /// 盘点调整原因
        /// </summary>
        /// <returns></returns>
        public virtual List<StockAdjustReason> ListStockAdjustReason()
        {
            return Session.ListAll<StockAdjustReason>();
        }


        /// <summary>  
        /// 打印表头、表尾类型
        /// </summary>
        /// <returns></returns>
        public virtual List<PrintItemType> ListPrintItemType()
        {
            // PrintItemType and PrintDataType share one summary. Each method reads only its own
            // entity type.
            return Session.ListAll<PrintItemType>();
        }


        /// <summary>  
        /// 打印表头、表尾类型
        /// </summary>
        /// <returns></returns>
        public virtual List<PrintDataType> ListPrintDataType()
        {
            return Session.ListAll<PrintDataType>();
        }

        /// <summary>
        /// 获取属性品种
        /// </summary>
        /// <param name="varSql"></param>
        /// <returns></returns>
        public virtual DataTable GetPropertyByName(string varSql)
        {
            // The method name says ByName, but it calls DictDao.GetProperty with varSql unchanged
            // and converts the reader to a DataTable. It gives untyped rows, where ListProperty
            // returns typed Property entities from Session.
            return DbUtil.ConvertTableFromReader(Get<DictDao>().GetProperty(varSql));
        }


        /// <summary>
        /// 短信通知-> 发送方式
        /// </summary>
        /// <returns></returns>
        public virtual List<MessageWay> ListMessageWay()
        {
            return Session.ListAll<MessageWay>();
        }

        /// <summary>
        /// 生效标志 
        /// </summary>
        /// <returns></returns>
        public virtual List<EffectFlag> ListEffectFlag()
        {
            return Session.ListAll<EffectFlag>();
        }

        /// <summary>
        /// 快递公司 
        /// </summary>
        /// <returns></returns>
        public virtual List<ExpressCompany> ListExpressCompany()
        {
            return Session.ListAll<ExpressCompany>();
        }

        /// <summary>
        /// 期初结算标志 
        /// </summary>
        /// <returns></returns>
        public virtual List<BeginAccountFlag> ListBeginAccountFlag()
        {
            return Session.ListAll<BeginAccountFlag>();
        }

        /// <summary>
        /// 线下订单默认的账套 
        /// </summary>
        /// <returns></returns>
        public virtual List<EVTATIXDefaultType> ListEVTATIXDefaultType()
        {
            return Session.ListAll<EVTATIXDefaultType>();
        }

        /// <summary>
        /// 非营业项目
        /// </summary>
        /// <returns></returns>
        public virtual List<NonBusinessItem> ListNonBusinessItem()
        {
            return Session.ListAll<NonBusinessItem>();
        }


        /// <summary>
        /// 商品品种级别
        /// </summary>
        /// <returns></returns>
        public virtual List<ItemCls_Levels> ListItemCls_Levels()
        {
            // ItemCls_Levels, with the underscore, is the entity read here. ItemClsLevels, read by
            // ListItemClsLevels, is a different type.
            return Session.ListAll<ItemCls_Levels>();
        }

        /// <summary>
        /// 财务记账凭证
        /// </summary>
        /// <returns></returns>
        public virtual List<FianceVoucherType> ListFianceVoucherType()
        {
            return Session.ListAll<FianceVoucherType>();
        }

        /// <summary>
        /// 促销方式模式
        /// </summary>
        /// <returns></returns>
        public virtual List<PromotionModel> ListPromotionModel()
        {
            return Session.ListAll<PromotionModel>();
        }


        /// <summary>
        /// 赠送优惠券类型（网购返券）
        /// </summary>
        /// <returns></returns>
        public virtual List<OnlineGiftTicketType> ListOnlineGiftTicketType()
        {
            // OnlineGiftTicketType is the last typed lookup in the class. It is read in full like
            // the others, with no filter or ordering applied here.
            return Session.ListAll<OnlineGiftTicketType>();
        }

        /// <summary>
        /// 查询各个类型的词典表
        /// </summary>
        /// <param name="dictType"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual DataTable GetDictTableList(string dictType, string value)
        {
            // This is the one generic entry point, where the dictionary is chosen at run time by
            // the dictType string rather than by a typed method. dictType and value go unchanged
            // and in that order to DictDao.GetDictTableList, and the reader it returns is
            // converted into a DataTable.
            return DbUtil.ConvertTableFromReader(Get<DictDao>().GetDictTableList(dictType, value));
        }

        #endregion

    }
}
