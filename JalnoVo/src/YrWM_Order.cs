using System;
using System.Collections.Generic;

namespace JalnoVo
{
    /// <summary>
    ///foodentry小电商版的订单
    /// </summary>
    public class EVTATIXItemEntry
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string appFoodCode { get; set; }

        /// <summary>
        /// 餐盒个数
        /// </summary>
        public int boxNum { get; set; }

        /// <summary>
        /// 单个餐盒的价格, 以元为单位，精确到分, 对商家而言，餐盒费不是商品本身的费用，目前只是作为了一个单独字段展示给用户和商家，在结算的时候不包含这部分费用。
        /// 
        /// 如果您的业务场景需要，自行包含进价格中
        /// </summary>
        public float boxPrice { get; set; }

        /// <summary>
        /// 商品名字
        /// </summary>
        public string foodName { get; set; }

        /// <summary>
        /// 商品价格, 以元为单位，精确到分
        /// </summary>
        public float price { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int quantity { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public string unit { get; set; }

        /// <summary>
        /// Spec name. It has no doc comment, unlike the other fields.
        /// </summary>
        public string spec { get; set; }
    }

    /// <summary>
    ///foodentry小电商版的订单
    /// </summary>
    public class EVTATIXItemNewEntry
    {
        public string name { get; set; }
        public string app_food_code { get; set; }
        /// <summary>
        /// float holds only about 7 significant digits. Amounts in yuan with cents can pick up
        /// small binary errors, so round to 2 decimals before comparing or adding them up.
        /// </summary>
        public float price { get; set; }
        /// <summary>
        /// float here, although box_num and the other counts in this file are int.
        /// </summary>
        public float min_order_count { get; set; }
        public float box_price { get; set; }
        public int box_num { get; set; }
        public string unit { get; set; }
        public string category_name { get; set; }
        /// <summary>
        /// Kept as int, not bool, so the raw platform flag value is preserved.
        /// </summary>
        public int is_sold_out { get; set; }
    }


    /// <summary>
    /// 小电商商品映射关系
    /// </summary>
    public class EvtatixItemMap
    {
        /// <summary>
        /// Maps a platform item id and name to a local item id and name. Nothing here enforces
        /// one-to-one pairs, so duplicates are possible.
        /// </summary>
        public string EvtatixItemId { get; set; }

        public string EvtatixItemName { get; set; }

        public string ItemId { get; set; }

        public string ItemName { get; set; }

    }

    /// <summary>
    /// Store registration payload. Every field is a string, so numeric ids keep any leading zeros.
    /// </summary>
    [Serializable]
    public class EvtatixShopModel
    {
        public string mid { get; set; }

        public string store_id { get; set; }

        public string store_name { get; set; }

        public string user_id { get; set; }

        public string user_name { get; set; }

        /// <summary>
        /// The same key appears in EvtatixCheckModel and EvtatixPayModel. All three must carry the same
        /// value for one store.
        /// </summary>
        public string shop_key { get; set; }

        public string store_address { get; set; }

        public string store_user { get; set; }

        public string store_telephone { get; set; }

        public string user_mobile { get; set; }

        public string pos_id { get; set; }

        public string dog_id { get; set; }

        public string productType { get; set; }

        public string erpVersion { get; set; }
    }
    /// <summary>
    /// Minimal pair used to verify a store, the same two fields as in EvtatixShopModel.
    /// </summary>
    [Serializable]
    public class EvtatixCheckModel
    {
        public string mid { get; set; }
        public string shop_key { get; set; }
    }

    /// <summary>
    /// Payment request. It repeats the store fields of EvtatixShopModel and adds the amount, pay type
    /// and scan data.
    /// </summary>
    [Serializable]
    public class EvtatixPayModel
    {
        public string mid { get; set; }

        public string store_id { get; set; }

        public string store_name { get; set; }

        public string user_id { get; set; }

        public string user_name { get; set; }

        /// <summary>
        /// Amount as double in yuan, unlike the YsEvtatix models, which carry int amounts.
        /// </summary>
        public double money { get; set; }

        public string shop_key { get; set; }

        public string store_address { get; set; }

        public string store_user { get; set; }

        public string store_telephone { get; set; }

        public string user_mobile { get; set; }

        public string pos_id { get; set; }

        public string dog_id { get; set; }

        public string pay_type { get; set; }

        /// <summary>
        /// Defaults to 0 when not set.
        /// </summary>
        public int view_type { get; set; }

        public string scan_code { get; set; }

        /// <summary>
        /// Order number generated on the store side, used to match this payment later.
        /// </summary>
        public string third_order_no { get; set; }
        public string productType { get; set; }
        public string erpVersion { get; set; }
        public string screen_index { get; set; }
    }

    /// <summary>
    /// Every amount in this payment result is a string. Parse it before any arithmetic, and expect
    /// an empty or null value when the field is missing.
    /// </summary>
    [Serializable]
    public class EvtatixLastPayResult
    {
        public string amount { get; set; }

        public string confirm_code { get; set; }

        public string coupon_amount { get; set; }

        public string coupon_memo { get; set; }

        public string order_no { get; set; }

        public string pay_name { get; set; }

        public string pay_time { get; set; }

        public string qrcode { get; set; }

        public string shop_coupon_amount { get; set; }

        public string shop_coupon_memo { get; set; }

        public string total_amount { get; set; }

        public string payer { get; set; }
    }

    #region 查询接口返回
    /// <summary>
    /// The constructor presets code to 1. If the response JSON has no code field, the object keeps
    /// 1, not 0.
    /// </summary>
    [Serializable]
    public class EvtatixQuerryResultReturnInfo
    {
        public EvtatixQuerryResultReturnInfo()
        {
            // Set before deserialization, so a JSON code value overwrites it.
            code = 1;
        }
        public int code { get; set; }

        public string msg { get; set; }

        /// <summary>
        /// Null when the response carries no data, for example on failure.
        /// </summary>
        public EvtatixQuerryResult data { get; set; }
    }

    /// <summary>
    /// Discount amounts are held as strings, as in EvtatixLastPayResult.
    /// </summary>
    [Serializable]
    public class EvtatixQuerryResult
    {
        //订单商户优惠金额
        public string coupon_amount { get; set; }

        //订单共享优惠金额
        public string shop_coupon_amount { get; set; }

        //小电商订单Id
        public string sn { get; set; }

        //支付方式名称
        public string payment_method_name { get; set; }
    }
    #endregion

    /// <summary>
    /// Generic interface result. Both Data and Code are raw strings for the caller to parse.
    /// </summary>
    [Serializable]
    public class EvtatixInterfaceReturnInfo
    {
        /// <summary>
        /// 返回的数据(目前就是那个rsp字典序)
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// 返回的状态码
        /// </summary>
        public string Code { get; set; }

    }

    /// <summary>
    /// Same shape as EvtatixInterfaceReturnInfo.
    /// </summary>
    [Serializable]
    public class EvtatixDownLoadResult
    {
        public string Code { get; set; }

        public string Data { get; set; }
    }



    /// <summary>
    /// Store and terminal identity returned for a customer id.
    /// </summary>
    [Serializable]
    public class EvtatixGetErpInfo
    {
        public string custId { get; set; }
        /// <summary>
        /// int here, but InitErpInfoResult holds custTypeId as a string. Mapping between the two
        /// needs a conversion.
        /// </summary>
        public int custTypeId { get; set; }
        public string erpVersion { get; set; }
        public string erpProductType { get; set; }
        public string merchantID { get; set; }
        public string erpMerchantDesc { get; set; }
        public string erpShopId { get; set; }
        public string erpShopDesc { get; set; }
        public string posId { get; set; }

        /// <summary>
        /// 分店(br)/主店(zh)
        /// </summary>
        public string erpShopType { get; set; }

        /// <summary>
        /// ERP客户端类型(1:E3经典版,2:E3经典DT版,3:E3入门版)
        /// </summary>
        public string terminalType { get; set; }
    }

    /// <summary>
    /// Extended store info with database connection fields. Because it is [Serializable], every
    /// field, including dbPassword, goes into any serialized copy.
    /// </summary>
    [Serializable]
    public class EvtatixGetErpInfoEX
    {
        public string custId { get; set; }
        public int custTypeId { get; set; }
        public string erpVersion { get; set; }
        public string erpProductType { get; set; }
        public string merchantID { get; set; }
        public string erpMerchantDesc { get; set; }
        public string erpShopId { get; set; }
        public string erpShopDesc { get; set; }
        public string posId { get; set; }
        /// <summary>
        /// The same role as terminalType in EvtatixGetErpInfo, under a different name.
        /// </summary>
        public string erpClientType { get; set; }
        public string dbAddr { get; set; }
        public string dbPort { get; set; }
        public string dbUserId { get; set; }
        public string dbPassword { get; set; }
        public string dbInitialCatalog { get; set; }
        public string dbInstanceName { get; set; }
    }

    /// <summary>
    /// Every value here is a string, including prices and quantities.
    /// </summary>
    [Serializable]
    public class EvtatixGetPaymentInfo
    {
        public string oTime { get; set; }
        public string oMerchantID { get; set; }
        public string oOrderID { get; set; }
        public string oOrderPrice { get; set; }
        public string oCustID { get; set; }
        public string oGoodsQuantity { get; set; }
        public string oGoodsPrice { get; set; }
    }




    /// <summary>
    /// camelCase counterpart of EvtatixShopModel. The field names differ, so the two models cannot be
    /// swapped in JSON.
    /// </summary>
    [Serializable]
    public class YsEvtatixShopModel
    {
        public string mid { get; set; }//三方商户唯一识别码
        public string storeCode { get; set; }//门店编号
        public string storeName { get; set; }//门店名称
        public string clerkCode { get; set; }//店员编号
        public string clerkName { get; set; }//店员名称
        public string shopKey { get; set; }//原ERP的shopKey(例如KMERP的SHOPKEY)
        public string productType { get; set; }//ERP产品类型(2LANVORO)
        public string storeTelephone { get; set; }			//门店电话
        public string storeUser { get; set; }					//门店联系人（老板）
        public string storeAddress { get; set; }			//门店地址
        public string clerkMobile { get; set; }			//店员账号手机号
        public string dogId { get; set; }
        public string posId { get; set; }
        public string erpVersion { get; set; }//小电商后台管理用的字段（例如：ERP版本）
    }

    /// <summary>
    /// 小电商统一支付参数
    /// </summary>
    [Serializable]
    public class YsEvtatixPayModel
    {
        /// <summary>
        /// 服务参数（和ERP无关的参数）
        /// </summary>
        public YsEvtatixPayServParamModel servParam { get; set; }

        /// <summary>
        /// 本地参数（关键：控制统一支付和ERP的交互）
        /// </summary>
        public YsEvtatixPayLocalParamModel localParam { get; set; }
    }

    /// <summary>
    /// 查询返回记过
    /// </summary>
    [Serializable]
    public class YsEvtatixQueryResultModel
    {
        /// <summary>
        /// 支付金额
        /// </summary>
        public double amount { get; set; }

        /// <summary>
        /// 聚合平台支付确认码
        /// </summary>
        public string confirmCode { get; set; }


        /// <summary>
        /// 商家优惠金额
        /// </summary>
        public double couponAmount { get; set; }


        /// <summary>
        /// 商家优惠备注
        /// </summary>
        public string couponMemo { get; set; }

        /// <summary>
        /// 聚合平台订单号
        /// </summary>
        public string orderNo { get; set; }

        /// <summary>
        /// 支付类型
        /// </summary>
        public int payType { get; set; }

        /// <summary>
        /// 支付类型名称
        /// </summary>
        public string payTypeName { get; set; }

        /// <summary>
        /// 付款人信息
        /// </summary>
        public string payer { get; set; }

        /// <summary>
        /// ERP的printContent
        /// </summary>
        public string printContent { get; set; }

        /// <summary>
        /// ERP的title
        /// </summary>
        public string printTitle { get; set; }

        /// <summary>
        /// 商家优惠金额
        /// </summary>
        public double shopCouponAmount { get; set; }

        /// <summary>
        /// 商家优惠备注
        /// </summary>
        public string shopCouponMemo { get; set; }

        /// <summary>
        /// 三方订单编号
        /// </summary>
        public string thirdNo { get; set; }

        /// <summary>
        /// 交易时间
        /// </summary>
        public string tradeDate { get; set; }

        /// <summary>
        /// 交易号
        /// </summary>
        public string tradeNo { get; set; }
        /// <summary>
        /// These two are separate from payType and payTypeName. Both pairs can arrive and differ
        /// from each other.
        /// </summary>
        public int payMethod { get; set; }
        public string payMethodName { get; set; }
    }

    /// <summary>
    /// 服务参数（和ERP无关的参数）
    /// </summary>
    [Serializable]
    public class YsEvtatixPayServParamModel
    {
        /// <summary>
        /// 收银员
        /// </summary>
        public string clerkName { get; set; }

        /// <summary>
        /// 商品详情（超长报错）
        /// </summary>
        public string goodDetail { get; set; }

        /// <summary>
        /// 商品描述
        /// </summary>
        public string goodsTag { get; set; }

        /// <summary>
        /// 花呗分期数量(0-6）
        /// </summary>
        public int hbfqNum { get; set; }

        /// <summary>
        /// 花呗手续费承担方
        /// </summary>
        public int hbfqSellerPercent { get; set; }

        /// <summary>
        /// 不参与优惠金额(EC,E,P,F,Y有效）
        /// </summary>
        public int noDiscountAmount { get; set; }

        /// <summary>
        /// 支付渠道编码(A,C,D,F)
        /// </summary>
        public int payChannelType { get; set; }

        /// <summary>
        /// 交易主题
        /// </summary>
        public string paySubject { get; set; }

        /// <summary>
        /// 支付金额（不允许为负）
        /// </summary>
        public int payAmount { get; set; }

        /// <summary>
        /// 订单类型
        /// </summary>
        public int orderType { get; set; }

        /// <summary>
        /// ERP生成的订单编号（退款会用到）                     
        /// </summary>
        public string thirdOrderNo { get; set; }
        /// <summary>
        /// No doc comment. It stays null when not set.
        /// </summary>
        public string shopMemberId { get; set; }
    }

    /// <summary>
    /// 本地参数（关键：控制统一支付和ERP的交互）
    /// </summary>
    [Serializable]
    public class YsEvtatixPayLocalParamModel
    {
        /// <summary>
        /// ERP主窗口句柄（返回消息会用到）
        /// </summary>
        public int hWnd { get; set; }

        /// <summary>
        /// 统一支付界面显示类型
        /// </summary>
        public int visibleType { get; set; }

        /// <summary>
        /// ERP的回调消息ID
        /// </summary>
        public int payCallbackMsgID { get; set; }

        /// <summary>
        /// 统一支付界面默认的扫码结果（便于演示调试）
        /// </summary>
        public string scanCode { get; set; }
    }

    /// <summary>
    /// Uses key where EvtatixCheckModel uses shop_key, so the JSON names differ.
    /// </summary>
    [Serializable]
    public class YsEvtatixCheckModel
    {
        public string mid { get; set; }
        public string key { get; set; }
        public string productType { get; set; }
        public string erpVersion { get; set; }
    }

    /// <summary>
    /// Order number and the QR code URL to show for it.
    /// </summary>
    [Serializable]
    public class YsEvtatixQrcodeModel
    {
        public string orderNo { get; set; }
        public string codeUrl { get; set; }
    }

    /// <summary>
    /// Refund request. amount is in fen (1/100 yuan), so 12.34 yuan is sent as 1234. The int allows
    /// at most 2147483647 fen.
    /// </summary>
    [Serializable]
    public class YsEvtatixRefundModel
    {
        /// <summary>
        /// 退款金额：单位分
        /// </summary>
        public int amount { get; set; }

        /// <summary>
        /// 订单编号（注：和第三方订单号二选一必填）
        /// </summary>
        public string orderNo { get; set; }

        /// <summary>
        /// 退款密码，如果商家未设取消退款功能，传任意值，字无限制
        /// </summary>
        public string refundPwd { get; set; }

        /// <summary>
        /// 退款订单号（第三方订单退款号）
        /// </summary>
        public string thirdRefundNo { get; set; }

        /// <summary>
        /// 第三方订单编号（注：和订单编号二选一必填）
        /// </summary>
        public string thirdOrderNO { get; set; }

        /// <summary>
        /// 退款原因
        /// </summary>
        public string refundMomo { get; set; }
    }

    /// <summary>
    /// Holds only the refund number.
    /// </summary>
    [Serializable]
    public class YsEvtatixRefundModel1
    {
        /// <summary>
        /// 退款订单号（第三方订单退款号）
        /// </summary>
        public string thirdRefundNo { get; set; }
    }
    /// <summary>
    /// Pair used to look up a refund, by the aggregator order number and the third-party refund
    /// number.
    /// </summary>
    [Serializable]
    public class YsEvtatixRefund
    {
        public string orderNo { get; set; }
        public string thirdRefundNo { get; set; }
    }
    /// <summary>
    /// Batch of stores sent under one merchant id. Each entry also carries its own mid.
    /// </summary>
    [Serializable]
    public class YsBranchSend
    {
        public string mid { get; set; }
        public List<YsBranch> thirdStoreReqVoList { get; set; }
    }

    [Serializable]
    public class YsBranch
    {
        public string mid { get; set; }

        public string name { get; set; }
        public string sid { get; set; }

        public string detailAddress { get; set; }
        public string telephone { get; set; }

        /// <summary>
        /// Defaults to 0 when not set.
        /// </summary>
        public int status { get; set; }
    }
}
