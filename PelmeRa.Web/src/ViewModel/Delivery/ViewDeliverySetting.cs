using PelmeRa.Model;
using PelmeRa.Bll;

namespace PelmeRa.Web.ViewModel.Delivery
{
    /// <summary>
    /// Delivery settings. The three ValidDays members are int, but almost every other option is a
    /// string, including the switches documented as YES 1 / NO 0. Compare those against "1", not 1.
    /// Delivery_Delivery_CheckOrder and Delivery_Delivery_CheckOrderQty use the same 0 to 6 code
    /// list as Sales_SalesTicket_CheckOrder, and CheckOrder also adds code 7.
    /// </summary>
    public class ViewDeliverySetting
    {
        #region 申请单相关
        /// <summary>
        /// 申请单有效天数
        /// </summary>
        public int Delivery_EnquiryRequest_ValidDays { get; set; }
        /// <summary>
        /// 直营店进价算法:0：按所在业务部的价格方案进价计算,1：按联盟业务部的价格方案进价计算
        /// </summary>
        public string Direct_Price_Type { get; set; }
        /// <summary>
        /// 补货建议添加的商品是折扣商品是否参与折扣
        /// </summary>
        public string Enquiry_Discount_EnquringOrDelivering { get; set; }
        /// <summary>
        /// 使用补货建议是否显示本省各门店的商品库存量：0：不显示，1：显示
        /// </summary>
        public string SetDelivery_IsShowStockQtys { get; set; }
        /// <summary>
        /// 补货建议默认自动联动生成共采单配送中心
        /// </summary>
        public string Delivery_EnquiryTemplate_Flag { get; set; }
        /// <summary>
        /// 补货建议-已达物流中心库存量下限的商品必须补货
        /// 物流中心库存量达到下限：0不可以减少或取消补货该商品，1可以减少或取消补货该商品。
        /// </summary>
        public string EnquiryRequest_NotAllowed_WhenReachStockLimit { get; set; }
        /// <summary>
        /// 店铺配送价和零售价都需要改价
        /// </summary>
        public string EnquiryRequest_AlterCores { get; set; }
        /// <summary>
        /// 加盟店要货申请单必须经验收才可配送
        /// </summary>
        public string Delivery_JMEnquiryRequest_MustPay { get; set; }
        /// <summary>
        /// 补货建议显示物流中心库存量
        /// </summary>
        public string Delivery_EnquiryRequest_ShowCrtStockQty { get; set; }
        /// <summary>
        /// 店铺补货建议存在已达下限的商品
        /// </summary>
        public string EnquiryNotAllowed_When_QtyNotEnough_OnCenter { get; set; }
        #endregion
        #region 采购单相关
        /// <summary>
        /// 检查订单量方式：0：不检查;1:检查订单量;2:检查金额;3:检查数量且检查订单量,4:检查数量且检查金额;5:检查数量且检查金额或订单量;6:检查单据业务数量且检查金额或订单量
        /// 中心订货设置:7:允许小于14%
        /// </summary>
        public string Delivery_Delivery_CheckOrder { get; set; }
        /// <summary>
        ///补货申请单汇总时商品大于订单促销启用状态,1：启用
        /// </summary>
        public string Delivery_Delivery_Merge { get; set; }
        /// <summary>
        /// 补货类型：0：补货1：采购
        /// </summary>
        public string Delivery_DeliveryReceiving_QtyFlag { get; set; }
        /// <summary>
        /// 检查订单量方式：0：不检查;1:检查订单量;2:检查金额;3:检查数量且检查订单量,4:检查数量且检查金额;5:检查数量且检查金额或订单量;6:检查单据业务数量且检查金额或订单量
        /// 中心订货设置检查订单量方式：
        /// </summary>
        public string Delivery_Delivery_CheckOrderQty { get; set; }
        /// <summary>
        /// Delivery_UseOldOrder_FreshNumber, UseOldOrder_FreshNumberOrALL and
        /// UseOldOrder_FreshNumber are three distinct strings with near-identical names. Changing
        /// or renaming one does not affect the others.
        /// </summary>
        public string Delivery_UseOldOrder_FreshNumber { get; set; }
        /// <summary>
        /// 从补货建议商品来源设置：有库存供应的商品【来源:新鲜事物】
        /// </summary>
        public string UseOldOrder_FreshNumberOrALL { get; set; }
        public string UseOldOrder_FreshNumber { get; set; }
        /// <summary>
        /// 退单计算物流差异单时差价用下级商品的进价计算
        /// </summary>
        public string Delivery_Change_ActualPriceSubAmt { get; set; }
        /// <summary>
        /// 沿用订单的收发方式:1：沿用订单的收发方式
        /// </summary>
        public string Delivery_DeliveryReceiving_CheckOrderQty { get; set; }
        /// <summary>
        /// 补货单最低订单金额：检查最低配送金额YES  1   NO  0
        /// </summary>
        public string Delivery_Delivery_CheckAmountOrderQty { get; set; }
        /// <summary>
        /// 要货申请单检查商品预售量
        /// </summary>
        public string Delivery_EnquiryRequest_Pre_elimination { get; set; }
        #endregion
        #region 退货相关
        /// <summary>
        /// 退货申请有效天数
        /// </summary>
        public int Delivery_ReturnRequest_ValidDays { get; set; }
        /// <summary>
        /// 按退货申请退货:检查对应退货申请单
        /// </summary>
        public string Delivery_Returning_CheckOrder { get; set; }
        /// <summary>
        /// 退货订货量检查：采用退货方式不检查
        /// </summary>
        public string Delivery_Returning_CheckOrderQty { get; set; }
        /// <summary>
        /// 按退货申请验收:检查退货申请单数量,1:起效,0.不起效
        /// </summary>
        public string Delivery_Returning_Receiving_CheckOrderQty { get; set; }
        /// <summary>
        /// 退货按退货申请：检查最低退货金额：YES  1   NO  0
        /// </summary>
        public string Delivery_Returning_CheckAmountOrderQty { get; set; }
        #endregion
        #region 调拨单相关
        /// <summary>
        /// 调拨申请单有效天数
        /// </summary>
        public int Delivery_TransferRequest_ValidDays { get; set; }
        /// <summary>
        /// 调出方式调拨：涉及调拨申请单时检查调拨申请单 YES  1   NO  0
        /// </summary>
        public string Delivery_TransferOut_CheckOrder { get; set; }
        /// <summary>
        /// 调出方式调拨订单量检查：采用小额调拨方式时不检查 YES  1   NO  0
        /// </summary>
        public string Delivery_TransferOut_CheckOrderQty { get; set; }
        /// <summary>
        /// 调拨收发的往来账是否选择往来店 0:收件店和发件店往来，1:本部和相关门店往来
        /// </summary>
        public string Delivery_TransferInOut_LeagueFlag { get; set; }
        /// <summary>
        /// 内部调拨应收应付往来账设置 0:本店介入往来账，1:本店不介入往来帐
        /// </summary>
        public string Delivery_TransferInOut_AccountFlag { get; set; }
        #endregion
        #region 物流中心相关
        /// <summary>
        /// 调拨出生成共采单是否忽略UEL 0:忽略0 1 :查询UEL/共采的商品为0的商品(当忽略0处于关闭时默认查询UEL/共采为0的商品) 2:忽略小于0的共采单0 3:忽略小于0共采单(如果为小于0优先除以当日详细备货)
        /// </summary>
        public string Delivery_Summary_QuantityEqual_Switch { get; set; }
        /// <summary>
        /// This member has no summary of its own. The 0 to 3 codes are documented on
        /// Delivery_Summary_QuantityEqual_Switch directly above it.
        /// </summary>
        public string Delivery_Summary_QuantityEqual { get; set; }
        /// <summary>
        /// 物流中心生成共采单是否检查补货申请中的该商品已经存在补货申请不生成共采 1:检查  0：不检查 2 按补货申请剩余数量生成共采单
        /// </summary>
        public string Delivery_Summary_Exclude_HasDeliveryEnquiryRequest { get; set; }
        /// <summary>
        /// 补货申请单物流中心溢出商品和已售完商品确认方式
        /// </summary>
        public string Delivery_EnquiryRequest_ItemStore { get; set; }
        /// <summary>
        /// 转单方式控制
        /// </summary>
        public string Delivery_Distribution_Type { get; set; }
        #endregion
    }
}
