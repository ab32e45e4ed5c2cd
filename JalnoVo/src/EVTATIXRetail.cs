using System.Collections.Generic;

namespace JalnoVo
{
    /// <summary>
    /// Order from a delivery platform. Money fields are double in yuan. originalPrice excludes
    /// shipping, and packingFee is included in the order price but not in the goods total.
    /// </summary>
    public class EVTATIXRetail
    {
        /// <summary>
        /// 实结平台服务费
        /// </summary>
        public double actPlatformFee { get; set; }

        /// <summary>
        /// 实际门店支出的服务费
        /// </summary>
        public double actShopFee { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string caution { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string createDate { get; set; }

        /// <summary>
        /// 距离
        /// </summary>
        public string distance { get; set; }

        /// <summary>
        /// 发票状态, 1待开，2申请开，3已开， 4已退
        /// </summary>
        public string hasInvoiced { get; set; }

        /// <summary>
        /// 订单ID, 依附于门店
        /// </summary>

        public string id { get; set; }

        /// <summary>
        /// 发票抬头
        /// </summary>
        public string invoiceTitle { get; set; }

        /// <summary>
        /// 是否需要物流配送，1是需要，0是不需要
        /// </summary>
        public int isThirdShipping { get; set; }

        /// <summary>
        /// 订单明细，一个订单可以包含多个商品详情
        /// </summary>
        public List<EVTATIXRetailEntry> orderItems { get; set; }

        /// <summary>
        /// 订单的原始价格，以元为单位，精确到分，此价格不含物流配送费
        /// </summary>
        public double originalPrice { get; set; }

        /// <summary>
        /// 餐盒费、打包费，以元为单位，精确到分，不含在商品总价中，会包含在订单价格中
        /// </summary>
        public double packingFee { get; set; }

        /// <summary>
        /// 餐盒数量
        /// </summary>
        public int packingNum { get; set; }

        /// <summary>
        /// 付款方式; 
        /// </summary>
        public int payType { get; set; }

        /// <summary>
        /// 平台服务费, 以元为单位，精确到分
        /// </summary>
        public double platformServiceFee { get; set; }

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
        /// 订单在当天的序号
        /// </summary>
        public int serialNumber { get; set; }

        /// <summary>
        /// 配送费
        /// </summary>
        public double shippingFee { get; set; }

        /// <summary>
        /// 门店实收, 以元为单位，精确到分
        /// </summary>
        public double shopReceiptAmount { get; set; }

        /// <summary>
        /// 预订单预期送达时间, 以时间戳毫秒值表示
        /// </summary>
        public string specifiedDeliveryTime { get; set; }

        /// <summary>
        /// 订单当前状态
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// 纳税人识别号
        /// </summary>
        public string taxerId { get; set; }

        /// <summary>
        /// 三方的订单序列
        /// </summary>
        public string thirdDaySeq { get; set; }

        /// <summary>
        /// 三方的订单ID
        /// </summary>
        public string thirdOrderId { get; set; }

        /// <summary>
        /// 订单金额
        /// </summary>
        public double total { get; set; }

        /// <summary>
        /// 外卖平台编码
        /// </summary>
        public string wmCode { get; set; }

        /// <summary>
        /// M外卖下载的状态: 0已下载未同步；1已同步未下载；2已下载已同步
        /// </summary>
        public string Sheet_status { get; set; }

        /// <summary>
        /// M外卖下载的状态: 0已下载未上传；1已上传未下载；2已下载已上传
        /// </summary>
        public string TransFlag { get; set; }

        /// <summary>
        /// 外卖平台名称
        /// </summary>
        public string wmName { get; set; }

        /// <summary>
        /// 订单类型: 1乐惠送订单，2快递送订单
        /// </summary>

        public string type { get; set; }

        /// <summary>
        /// 退单信息
        /// </summary>
        public EVTATIXOrderRefundVo orderRefundVo { get; set; }

        /// <summary>
        /// 平台补贴总额(分摊到各个菜品中明细的平台补贴总和)
        /// </summary>
        public double platformBearTotal { get; set; }

        /// <summary>
        /// 平台加价总额(分摊到各个菜品中明细的平台加价总和)
        /// </summary>
        public double platformMarkupTotal { get; set; }
        /// <summary>
        /// Free-text memo with no doc comment. It stays null unless set.
        /// </summary>
        public string OfflineMemo { get; set; }
    }

    public class EVTATIXRetailEntry
    {
        /// <summary>
        /// Entry id as string. cartId below is an int.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string appFoodCode { get; set; }

        /// <summary>
        /// 餐盒个数
        /// </summary>
        public double boxNum { get; set; }

        /// <summary>
        /// 单个餐盒的价格
        /// </summary>
        public double boxPrice { get; set; }

        /// <summary>
        /// 餐盒订单id
        /// </summary>
        public int cartId { get; set; }

        /// <summary>
        /// 商品名字
        /// </summary>
        public string foodName { get; set; }

        /// <summary>
        /// 菜品属性，如中辣、微甜
        /// </summary>
        public string foodProperty { get; set; }

        /// <summary>
        /// 商品价格
        /// </summary>
        public double price { get; set; }

        /// <summary>
        /// 商品数量
        /// </summary>
        public int quantity { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public string unit { get; set; }

        /// <summary>
        /// 规格名称
        /// </summary>
        public string spec { get; set; }
    }

    /// <summary>
    /// 单日查单返回数据
    /// </summary>
    public class QuerOrderData
    {
        /// <summary>
        /// Response of the single-day order query. code is an int, and data is null when absent.
        /// </summary>
        public string msg { get; set; }

        public int code { get; set; }

        public QuerOrderData_data data { get; set; }
    }

    /// <summary>
    /// 中间类
    /// </summary>
    public class QuerOrderData_data
    {
        /// <summary>
        /// 当前页码
        /// </summary>
        public int page { get; set; }

        /// <summary>
        /// 当前页规定条数
        /// </summary>
        public int rows { get; set; }

        /// <summary>
        /// 查询总条数
        /// </summary>
        public int totalRecord { get; set; }

        /// <summary>
        /// 总页数
        /// </summary>
        public int totalPage { get; set; }

        /// <summary>
        /// 订单列表
        /// </summary>
        public List<JalnoVo.EVTATIXRetail> results { get; set; }

        /// <summary>
        /// 外卖平台订单详情URL
        /// </summary>
        public string url { get; set; }
    }

    /// <summary>
    /// Refund attached to an order. money and totalMoney are nullable, so a missing value reads as
    /// null, not 0. total is a plain double and defaults to 0.
    /// </summary>
    public class EVTATIXOrderRefundVo
    {
        /// <summary>
        /// 退货单ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 退单时间
        /// </summary>
        public string createTime { get; set; }

        /// <summary>
        /// 是否有效 [0-无效,1-有效]
        /// </summary>
        public int effective { get; set; }

        /// <summary>
        /// 明细
        /// </summary>
        public string foodDetail { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public string modifyTime { get; set; }

        /// <summary>
        /// 开包退单的价格(暂时忽略)
        /// </summary>
        public double? money { get; set; }

        /// <summary>
        /// 订单ID
        /// </summary>
        public string orderId { get; set; }

        /// <summary>
        /// 退单商品
        /// </summary>
        public List<EVTATIXOrderItemRefundVo> orderItemRefundVoList { get; set; }

        /// <summary>
        /// 退货原因描述
        /// </summary>
        public string reason { get; set; }

        /// <summary>
        /// 处理退货单的管理员ID
        /// </summary>
        public string shopAdminId { get; set; }

        /// <summary>
        /// 门店驳回原因
        /// </summary>

        public string shopReason { get; set; }

        /// <summary>
        /// 门店应收
        /// </summary>
        public double shopReceiptAmount { get; set; }

        /// <summary>
        /// 退货时的门店ID
        /// </summary>
        public string storeId { get; set; }

        /// <summary>
        /// 三方订单ID
        /// </summary>
        public string thirdOrderId { get; set; }

        /// <summary>
        /// 退货总金额
        /// </summary>
        public double total { get; set; }

        /// <summary>
        /// 退货总金额
        /// </summary>
        public double? totalMoney { get; set; }

        /// <summary>
        /// 退货类型 [1-取消订单退款,2-部分退款,3-开包验货退货退款]
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 平台类型
        /// </summary>
        public string wmTypeId { get; set; }
    }

    /// <summary>
    /// One refunded line. refundPrice and foodPrice are separate values, and count is an int.
    /// </summary>
    public class EVTATIXOrderItemRefundVo
    {

        /// <summary>
        /// 退货单商品详情ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// AppSku ID
        /// </summary>
        public string appSkuId { get; set; }

        /// <summary>
        /// 饿了么门店商品ID
        /// </summary>
        public string appFoodCode { get; set; }

        /// <summary>
        /// 餐盒数目
        /// </summary>
        public double boxNum { get; set; }

        /// <summary>
        /// 餐盒价格
        /// </summary>
        public double boxPrice { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int count { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string foodName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        public string foodProperty { get; set; }

        /// <summary>
        /// 原始价格
        /// </summary>
        public double foodPrice { get; set; }

        /// <summary>
        /// 订单ID
        /// </summary>
        public string orderId { get; set; }

        /// <summary>
        /// 三方原始价格总和
        /// </summary>
        public double originFoodPrice { get; set; }

        /// <summary>
        /// 退货单ID
        /// </summary>
        public string refundId { get; set; }

        /// <summary>
        /// 退款价格
        /// </summary>
        public double refundPrice { get; set; }

        /// <summary>
        /// 门店商品ID
        /// </summary>
        public string skuId { get; set; }

        /// <summary>
        /// 商品规格
        /// </summary>
        public string spec { get; set; }
    }
}
