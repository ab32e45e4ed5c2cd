using PelmeRa.Model;
using PelmeRa.Bll;

namespace PelmeRa.Web.ViewModel.Retail
{
    /// <summary>
    /// Point-of-sale settings. Most options are int codes whose meaning is listed in each summary.
    /// Because ints default to 0, a new object picks option 0 everywhere:
    /// Retail_RetailItem_UnderPurchasePrice warns without blocking, and ShowVipCard shows the card.
    /// Some coded values are strings, such as the receivable rounding modes and
    /// Retail_POSQueryDateRange_Type, so "0" and 0 are not interchangeable when comparing.
    /// DoubleScreen_QRCode packs several codes into one string joined by '#', so a single code must
    /// not itself contain '#'.
    /// </summary>
    public class ViewRetailSetting
    {
        //零售设置-显示&隐藏
        public int Retail_PayAmt_DefaultValue { get; set; }
        /// <summary>
        /// Both this flag and Retail_PrintEvtatixTakeOut_Flag below are plain ints. An unset value
        /// reads as 0.
        /// </summary>
        public int Retail_EVTATIXChangeAmt_Flag { get; set; }
        public int Retail_Item_MnemonicCode_Flag { get;  set; }
        public int Retail_ShowAssistantForm_Flag { get; set; }
        public int Retail_ShowVipInfo_Flag { get; set; }
        public int Retail_Default_VipPayFlag { get; set; }
        public int Retail_RetailByVipCostRemind { get; set; }
        public int Retail_OpenBox_NeedPwd { get; set; }
        /// <summary>
        /// This is named as a print setting but belongs to the show and hide group above. It is int
        /// like its neighbours.
        /// </summary>
        public int Print_RetailCancel { get; set; }

        #region POS零售

        /// <summary>
        /// 需要权限分配开/还卡 0：关闭 1：开启
        /// </summary>
        public int Retail_PosVipOpenOrDesposit { get; set; }
        /// <summary>
        /// 零售商品低于进价  0：提示但不等制止 1：禁止零售 2：提示且禁止零售
        /// </summary>
        public int Retail_RetailItem_UnderPurchasePrice { get; set; }
        /// <summary>
        /// 零售商品低于进价  0：任何单价低于进价都需要提示,1：折扣后单价低于进价,2：零售价低于进价
        /// </summary>
        public int Retail_RetailItem_UnderPriceType { get; set; }
        /// <summary>
        /// POS搜索订单时间 0：当天 1：自定义
        /// </summary>
        public string Retail_POSQueryDateRange_Type { get; set; }
        /// <summary>
        /// 商品折扣需要权限分配 0：折扣金额，1：折扣金额不分摊，2：折扣金额不反算
        /// </summary>
        public int Retail_DiscountItem_DiscountByOper { get; set; }
        /// <summary>
        /// 禁止设置折扣的商品需要权限分配 0：折扣金额 1：折扣率，2：折扣金额，3折扣方式全局显示[折扣金额，折扣率，折扣金额不分摊]
        /// </summary>
        public int Retail_ForbidDiscount_DiscountByOper { get; set; }
        /// <summary>
        ///自定义折扣金额 0：关闭 1：开启
        /// </summary>
        public int Retail_handcraft_Discount { get; set; }
        /// <summary>
        /// 自定义折扣率 0：关闭 1：开启
        /// </summary>
        public int Retail_handcraft_SheetDiscount { get; set; }
 
        /// <summary>
        /// 应收金额不进位和四舍五入 1:是 0:否
        /// </summary>
        public int Retail_ReceivableAmt_NotRound { get; set; }
        /// <summary>
        /// 应收金额元位进位 0：关闭 1：舍去 2：四舍五入 3：进位
        /// </summary>
        public string Retail_ReceivableAmt_ValueRound { get; set; }
        /// <summary>
        /// 应收金额角位进位 ：关闭 1：舍去 2：四舍五入  3：进位
        /// </summary>
        public string Retail_ReceivableAmt_JiaoRound { get; set; }
        /// <summary>
        /// 账号收款金额元位截位方式 ：关闭 1：舍去 2：四舍五入  3：进位
        /// </summary>
        public string Retail_Row_ReceivableAmt_ValueRound { get; set; }
        /// <summary>
        /// 优先使用会员卡余额 0：关闭 1：开启
        /// </summary>
        public int Retail_RetailByVipBalance_Flag { get; set; }
        /// <summary>
        /// 重置订单编号 0：关闭 1：开启
        /// </summary>
        public int Retail_Retail_IdReset { get; set; }
        /// <summary> 
        /// 自动冲减账户 0：关闭 1：开启
        /// </summary>
        public int Retail_Sales_Deduction_Flag { get; set; }
        /// <summary>
        /// 自动生产订单编号 0：关闭 1：开启
        /// </summary>
        public int Retail_Retail_IdRandom { get; set; }
        /// <summary> 
        /// 零售商品需要指定营业员 0：不强制提示 1：强制提示
        /// </summary>
        public int Retail_RetailItem_AssistantCheck { get; set; }
        /// <summary>
        /// POS显示单位商品 0：不关联单位商品 1：标准单位商品选择后强制指定单位关系制定的单位商品 2：选择后弹框选择是否转换，3：选择后直接显示对应的单位商品
        /// </summary>
        public int Retail_ShowBranchItem_Flag { get; set; }
        /// <summary>
        /// 外卖下单后提示打印选中已打印 1:提示已打印 0：不提示
        /// </summary>
        public int Retail_PrintEvtatixTakeOut_Flag { get; set; }
        /// <summary>
        /// 打印时才生成内部单据0：关闭 1：开启
        /// </summary>
        public int Retail_QuerySheet_Flag { get; set; }
        /// <summary>
        /// 使用门店预约码自提商品  0：关闭  1：开启
        /// </summary>
        public int Retail_BranchGet_Flag { get; set; }
        /// <summary>
        /// 打印会员姓名:1不打印,2只打印姓、3打印姓名
        /// </summary>
        public int Pos_Deposit_PrintVipName { get; set; }
        /// <summary>
        /// 售后单按零售订单号退货
        /// 1：按零售订单号打开售后单,0：可编辑零售订单号,2：零售编号按小票编号
        /// </summary>
        public int Retail_ReturnItem_ByRetailId { get; set; }
        /// <summary>
        /// 自提订单转储值订单;1、订单转储值单元，2自动生成储值单3，不生成，默认是1
        /// </summary>
        public int Retail_BranchDeposit_Flag { get; set; }
        /// <summary>
        /// pos刷卡 0：单张读卡  1：多张读卡
        /// </summary>
        public int Retail_Vip_ReaderSelectFlag { get; set; }
        /// <summary>
        /// 微信会员积分兑换商品已读的卡号会自动生成IC卡的零售单
        /// </summary>
        public int Vip_IntegralExchangeReadCard { get; set; }
        /// <summary>
        /// POS刷卡选择会员卡的类别 0：有实物和无实物卡 1：有实物卡  2：无实物卡
        /// </summary>
        public int Retail_Vip_ReaderCardFlag { get; set; }
        /// <summary>
        /// pos使用储值支付是否在IC卡中扣除 0：账户扣除  1：IC卡扣除
        /// </summary>
        public int Vip_ICBalance_Flag { get; set; }
        /// <summary>
        /// VI会U扣费支付0:不打，1、打印扣费明细 2.打印零售单
        /// </summary>
        public int Retail_VipNotPrintGiftTicket { get; set; }
        /// <summary>
        /// 开关 0：关闭 1：开启
        /// </summary>
        public int Retail_UseOne_VipCls { get; set; }
        /// <summary>
        /// 开关 0：关闭 1：开启
        /// </summary>
        public int Retail_Balance_NoDiscount { get; set; }
        /// <summary>
        /// 显示实体卡卡券 0：显示 1：不显示
        /// </summary>
        public int ShowVipCard { get; set; }
        /// <summary>
        /// 快速收款 0：关闭 1：开启
        /// </summary>
        public int PosEvtatixFastPay { get; set; }
        /// <summary>
        /// 零售预览显示的商品类型 0：全部 1：隐藏非售卖商品
        /// </summary>
        public int Retail_NotSale_Show { get; set; }
        /// <summary>
        /// 会员充值充百元送10元 0：关闭 1：开启
        /// </summary>
        public int Retail_Vip_SmallChangeFlag { get; set; }
        /// <summary>
        /// 储值按100元的倍数来结算
        /// </summary>
        public string Retail_Vip_SmallChangeAmt { get; set; }
        /// <summary>
        /// 折扣入账方式：0：独立模式(默认),:1：折扣均摊模式
        /// </summary>
        public int IsUnitDiscountAmtShare { get; set; }
        /// <summary>
        /// 退货是否打印出品单 0：关闭 1：开启
        /// </summary>
        public int Retail_Return_CookPrint { get; set; }
        /// <summary>
        /// 促销切菜单 0：关闭 1：开启
        /// </summary>
        public int SaleItem_AutoGenerate_JGsheet { get; set; }
        /// <summary>
        /// 完成App下单后自动盯重计重 0：关闭 1：开启
        /// </summary>
        public int Retail_Auto_ItemTare { get; set; }
        /// <summary>
        /// 完成App下单后手动盯重计重 0：关闭 1：开启
        /// </summary>
        public int Retail_Manual_ItemTare { get; set; }
        /// <summary>
        /// 是否支持小单位的条码进入POS中 0：不支持 1：支持
        /// </summary>
        public int Retail_Sale_SmallUnitBarcodeItem { get; set; }
        /// <summary>
        /// 换货或礼品换购是否参加参与促销 :0：换货时先退货仍然参与促销，1：切换不参与换购商品促销。
        /// </summary>
        public int Item_AttendPromotion_WhenExchange { get; set; }
        /// <summary>
        /// 单品实收支持输入支付账号后，再点击支付按钮 0：不开启 1：开启
        /// </summary>
        public int Retail_PayAccount_Flag { get; set; }
        /// <summary>
        /// 多张微信小票合并打印 0：不合并 1：合并
        /// </summary>
        public int Retail_Pay_MoreWxTicket { get; set; }
        /// <summary>
        /// 银联收款是否打印小票 1：打印 0：不打印
        /// </summary>
        public int Retail_UnionPay_PrintFlag { get; set; }

        /// <summary>
        /// POS双屏显示的显示模式0：单屏模式1：多屏模式
        /// </summary>
        public int DoubleScreen_Unified { get; set; }
        /// <summary>
        /// 双屏显示的类型0：商品应收，1：余额和积分
        /// </summary>
        public int DoubleScreen_ShowBalanceAndIntegral { get; set; }
        /// <summary>
        ///POS 双屏显示是否显示当前商品图片0：关闭1：开启
        /// </summary>
        public int DoubleScreen_ShowItemPic { get; set; }
        /// <summary>
        /// 单屏模式轮播时间
        /// </summary>
        public string DoubleScreen_Times { get; set; }
        /// <summary>
        /// 单屏模式轮播二维码,以#拼接
        /// </summary>
        public string DoubleScreen_QRCode { get; set; }
        /// <summary>
        /// 双屏轮播logo
        /// </summary>
        public string DoubleScreen_Logo { get; set; }

        /// <summary>
        /// 云食
        /// </summary>
        public int Retail_OpenYs { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        public string Retail_YS_BrandNo { get; set; }
        /// <summary>
        /// 密钥
        /// </summary>
        public string Retail_YS_CustKey { get; set; }
        /// <summary>
        /// 异常小票
        /// </summary>
        public int Retail_YS_Print { get; set; }

        #region  //app交班日报
        /// <summary>
        /// pos交班日报
        /// </summary>
        public int shiftsSettle_print_PosSummary { get; set; }
        /// <summary>
        /// POS充值统计
        /// </summary>
        public int shiftsSettle_print_VipRecharge { get; set; }
        /// <summary>
        /// pos非经营统计
        /// </summary>
        public int shiftsSettle_print_Nonbusiness { get; set; }
        /// <summary>
        /// pos操作记录
        /// </summary>
        public int shiftsSettle_print_Operatelog { get; set; }
        /// <summary>
        /// POS品类销售统计
        /// </summary>
        public int shiftsSettle_print_itemclsSale { get; set; }
        /// <summary>
        /// POS外卖平台
        /// </summary>
        public int shiftsSettle_print_WaimaiSale { get; set; }

        #endregion

        #endregion
    }

}
