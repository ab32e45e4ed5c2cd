using System;
using System.Collections.Generic;

namespace JalnoVo
{
    /// <summary>
    /// Unified delivery-platform order. The documented codes for orderSource and platformType
    /// differ: Meituan is 2 in one and 3 in the other. Decode each field with its own table.
    /// </summary>
    [Serializable]
    public class YSOrder
    {
        public string caution { get; set; }
        /// <summary>
        /// Member id of the order. No doc comment.
        /// </summary>
        public string memberId { get; set; }

        /// <summary>
        /// 1:	饿了么：	已接单
        /// 2:	饿了么：	已配送
        /// 3:	饿了么：	已完成

        /// 4:	美团		已接单
        /// 5:	美团		已配送
        /// 6:	美团		骑手到店
        /// 7:	美团		订单完成(用户点击发货、使用加速券或自取全额使用时发送)
        /// 8:	美团		物品已送到(用户点击收货时发送)
        /// 9:	美团		订单完成(骑手配送订单时发送)

        /// 10: 京东到家		已接单
        /// 11: 京东到家		商家备货完成
        /// 12: 京东到家		已发货
        /// 13: 京东到家		已收货

        /// 20: 百度外卖		已接单
        /// 21: 百度外卖		配送中
        /// 22: 百度外卖		已完成

        /// 30：大众点评		已接单
        /// 31：大众点评		已配送
        /// 32: 大众点评		已完成

        /// 40： 饿百零售		已接单
        /// 41： 饿百零售		已配送
        /// 42:  饿百零售		已完成
        /// </summary>
        public int orderBusinessStatus { get; set; }

        /// <summary>
        /// 1、到店自提
        /// 2、立即送达
        /// 3、预约送达
        /// </summary>
        public int orderBusinessType { get; set; }

        /// <summary>
        /// 完成时间(yyyy-MM-dd HH:mm:ss)
        /// </summary>
        public string orderFinishTime { get; set; }

        /// <summary>
        /// 大订单号
        /// </summary> 
        public string orderId { get; set; }

        /// <summary>
        /// 商品明细
        /// </summary> 
        public List<YSOrderEntry> orderItemVoList { get; set; }

        /// <summary>
        /// 1:正常:无退货    2:部分退货    3:全部退货
        /// </summary> 
        public int orderRefundStatus { get; set; }

        /// <summary>
        /// 退货数据
        /// </summary> 
        public List<YSReturnOrder> orderRefundVo { get; set; }

        /// <summary>
        /// 订单来源
        /// 1:饿了么		
        /// 2:美团     
        /// 3:京东到家 
        /// 4:饿百零售 
        /// 5:百度外卖
        /// 6:大众点评                                                                                          
        /// </summary> 
        public int orderSource { get; set; }

        /// <summary>
        /// 1.待平台接单(ERP默认为此订单已接单)
        /// 2.已平台接单(为ERP提供拒单服务)
        /// 3.已完成
        /// </summary> 
        public int orderStatus { get; set; }

        /// <summary>
        /// 下单时间(yyyy-MM-dd HH:mm:ss)
        /// </summary> 
        public string orderTime { get; set; }

        /// <summary>
        /// 订单总价
        /// </summary> 
        public double orderTotal { get; set; }

        /// <summary>
        ///支付方式,饿百零售与饿了么
        /// 在线支付	                0
        /// 余额支付	                1
        /// 货到付款            	2
        /// 微信支付	                3
        /// 支付宝支付         	        4
        /// 现金            	        5
        /// pos            	            6 
        /// 饿百零售	                10（税损）
        /// 饿百零售	                20（服务费）
        ///饿了么	                    7发起退款
        ///饿了么	                    8同意发起的退款
        ///饿了么	                    9拒绝发起的退款
        ////外卖平台现金收支类型(0.	餐厅收入：  1.	餐厅支出：)
        /// </summary>

        public int payType { get; set; }

        /// <summary>
        ///支付方式,京东到家
        ///（null：无效支付类型；( 1.在线微信支付 2.在线支付宝支付 4.在线pos刷卡支付 8.现金 ) 以上支付类型为或关系 ）

        /// </summary>
        public int payWay { get; set; }

        /// <summary>
        /// 订单来源平台 
        /// 2、饿了么
        /// 3、美团
        /// 4、京东到家
        /// 5、饿百零售
        /// 6、百度外卖
        /// 7、大众点评
        /// </summary> 
        public int platformType { get; set; }

        /// <summary>
        /// 外卖平台服务费(支付的服务费)
        /// </summary> 
        public double poundageFee { get; set; }

        /// <summary>
        /// 信息：	商品优惠
        /// 1、美团 = 品牌立减+满减活动券+单品减价 
        /// 2、饿了么 = 商家赞助商品小计 
        /// 3、京东到家 = 商家优惠
        /// 4、饿百零售 = 商家优惠 = 饿百零售_商家补贴逻辑从商品数据中去重 + 商家其他优惠
        /// 5.百度外卖=满赠优惠 - itemCouponIncome item_coupon_income 项级优惠，有时满赠优惠在项级，有时在订单级, 查看orderExtras选项
        /// </summary>
        public double productCouponMoney { get; set; }

        /// <summary>
        /// 收货人地址
        /// </summary>
        public string recipientAddress { get; set; }

        /// <summary>
        /// 收货人姓名
        /// </summary>
        public string recipientName { get; set; }

        /// <summary>
        /// 收货人手机号
        /// </summary>
        public string recipientPhone { get; set; }

        /// <summary>
        /// 配送费
        /// </summary>
        public double shippingFee { get; set; }

        /// <summary>
        /// 预订单预期送达时间, 以时间戳毫秒值表示
        /// specifiedDeliveryTime 
        /// </summary>
        public string specifiedDeliveryTime { get; set; }

        /// <summary>
        ///下单终端
        ///ios :1
        ///android :2
        /// pc :3
        /// wap:4
        /// pad:5
        /// 饿百零售 与京东到家终端号 说明 ：
        /// 1：外卖产生的订单
        /// 2：(重复值)
        /// 3：糯米（美团）产生的订单
        /// 4：零售产生的订单
        /// 5：到店自提的订单
        /// 10000：其他
        /// </summary>
        public int terminalType { get; set; }

        /// <summary>
        /// 三方的订单序列 
        /// digitalInterface 
        /// </summary>
        public string thirdDaySeq { get; set; }

        /// <summary>
        /// 三方的订单ID 
        /// digitalInterfaceOrder
        /// </summary>
        public string thirdOrderId { get; set; }

        /// <summary>
        /// 用户ID  
        /// </summary>
        public string userId { get; set; }

        /// <summary>
        ///  用户实付金额
        /// </summary>
        public double userPayMoney { get; set; }

        /// <summary>
        /// M外卖下载的状态: 0已下载未同步；1已同步未下载；2已下载已同步
        /// </summary>
        public string Sheet_status { get; set; }

        /// <summary>
        /// M外卖下载的状态: 0已下载未上传；1已上传未下载；2已下载已上传
        /// </summary>
        public string TransFlag { get; set; }

        /// <summary>
        /// 配送类型 1.平台配送 2.自送 
        /// </summary>
        public Nullable<int> shippingType { get; set; }


    
    }

    /// <summary>
    /// Order line. quantity and sendQuantity are double, so they allow fractional amounts such as
    /// weighed goods.
    /// </summary>
    [Serializable]
    public class YSOrderEntry
    {
        /// <summary>
        /// 外卖订单Id（参考） 
        /// </summary>
        public string orderId { get; set; }

        /// <summary>
        /// 修改订单标记： 
        /// 0：未修改 
        /// 1：标记修改 
        /// 2：商品价格修改 
        /// 3：商品数量修改 
        /// 4：增加菜品 
        /// 5：删除菜品 
        /// 6：菜品打包费修改 
        /// 7：品牌满减修改 
        /// 8：品牌优惠修改 
        /// 9：品牌打包费修改 
        /// 10：商品打包费修改 
        /// 11：餐厅满减修改 
        /// -1：平台未支持  
        /// </summary>
        public int changeOrderTag { get; set; }

        /// <summary>
        /// 订单创建时间 如 2016-10-20 9:28:38
        /// </summary>
        public string createTime { get; set; }

        /// <summary>
        /// 数据来源类型 
        /// </summary>
        public int dataType { get; set; }

        /// <summary>
        /// 订单明细Id（唯一） 
        /// </summary>
        public string orderItemId { get; set; }

        /// <summary>
        /// 原价（货架价格）
        /// </summary>
        public double originalPrice { get; set; }

        /// <summary>
        /// 价格（售价） 
        /// </summary>
        public double price { get; set; }

        /// <summary>
        /// 饿百零售商品编码（数据来源为饿百零售需要） 
        /// </summary>
        public string productCode { get; set; }

        /// <summary>
        /// 饿百零售商品Id（数据来源为饿百零售需要） 
        /// </summary>
        public string productId { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string productName { get; set; }

        /// <summary>
        /// 数量 
        /// </summary>
        public double quantity { get; set; }

        /// <summary>
        /// 规格价（ 销售规格价格）
        /// </summary>
        public double sellPrice { get; set; }

        /// <summary>
        /// 送货数量 
        /// </summary>
        public double sendQuantity { get; set; }

        /// <summary>
        /// sku（饿百零售商品编码/饿百零售商品Id）  
        /// </summary>
        public string skuId { get; set; }

        /// <summary>
        /// sku名称（饿百零售商品规格） 
        /// </summary>
        public string skuName { get; set; }

        /// <summary>
        /// 总计 
        /// </summary>
        public double itemAmount { get; set; }
        /// <summary>
        /// 三方商品编码（饿了么需要） 
        /// </summary>
        public string thirdProductCode { get; set; }
        /// <summary>
        /// 单位 
        /// </summary>
        public string unit { get; set; }

        /// <summary>
        /// 扫描码（不唯一）
        /// </summary>
        public string upcCode { get; set; }
    }

    /// <summary>
    /// Refund header for a YSOrder. type and refundStatus are plain ints with no documented codes.
    /// </summary>
    [Serializable]
    public class YSReturnOrder
    {
        public string createTime { get; set; }
        public double money { get; set; }
        public string orderId { get; set; }
        public List<YSReturnOrderEntry> orderRefundItemVoList { get; set; }
        public int orderSource { get; set; }
        public int platformType { get; set; }
        public string reason { get; set; }
        public string refundNo { get; set; }
        public double refundShippingMoney{ get; set; }
        public int refundStatus { get; set; }
        public int type { get; set; }
        public string userId { get; set; }
        public string Sheet_status { get; set; }
        public string TransFlag { get; set; }
    }

    /// <summary>
    /// Refunded line. price, sellPrice and refundPrice are separate values, so do not derive one
    /// from another.
    /// </summary>
    [Serializable]
    public class YSReturnOrderEntry
    {
        public double price { get; set; }
        public string productCode { get; set; }
        public string productId { get; set; }
        public string productName { get; set; }
        public double quantity { get; set; }
        public string refundNo { get; set; }
        public double refundPrice { get; set; }
        public double sellPrice { get; set; }
        public string unit { get; set; }
        public string upcCode { get; set; } 
    }
}
