/*
 * Serializable order header with its line items in orderItemVoList. It carries status, type and
 * source codes, money fields, recipient data, third-party delivery ids and user ids, plus a region
 * of sheet-status, transfer and shipping-type fields. Every value is stored as given: no total is
 * derived from the lines and no code is validated. Property names, casing included, are the
 * serialized keys.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class YSOrderEntity
    {
        #region P_Order

        private string _caution;
        /// <summary>
        /// 订单备注
        /// </summary>
        [DataMember]
        public string caution
        {
            get { return _caution; }
            set { _caution = value; }
        }
        /// <summary>
        /// memberId and userId are separate strings; nothing links them or checks one against the
        /// other.
        /// </summary>
        private string _memberId;
        /// <summary>
        /// 会员ID
        /// </summary>
        [DataMember]
        public string memberId
        {
            get { return _memberId; }
            set { _memberId = value; }
        }
        /// <summary>
        /// A bare int, one of three status ints here along with orderStatus and orderRefundStatus,
        /// and nothing keeps them consistent. orderStatus 4 with orderBusinessStatus 6, for
        /// example, is stored without complaint.
        /// </summary>
        private int _orderBusinessStatus;
        /// <summary>
        /// 订单配送状态：0已下单；1已接单；2取餐中；3配送中；4已送达；5取消中；6已取消
        /// </summary>
        [DataMember]
        public int orderBusinessStatus
        {
            get { return _orderBusinessStatus; }
            set { _orderBusinessStatus = value; }
        }
        /// <summary>
        /// A bare int with no range check, so values between the listed ones, such as 3 or 10, pass
        /// through unchanged.
        /// </summary>
        private int _orderBusinessType;
        /// <summary>
        /// 业务类型 0店内；1微信；2自提；9集团外送；
        /// 11店内整单；12店内订台；13店内订包厢
        /// </summary>
        [DataMember]
        public int orderBusinessType
        {
            get { return _orderBusinessType; }
            set { _orderBusinessType = value; }
        }
        /// <summary>
        /// orderFinishTime and orderTime are strings, not DateTime, so ordering by them compares
        /// text unless they are parsed.
        /// </summary>
        private string _orderFinishTime;
        /// <summary>
        /// 订单完成时间
        /// </summary>
        [DataMember]
        public string orderFinishTime
        {
            get { return _orderFinishTime; }
            set { _orderFinishTime = value; }
        }
        /// <summary>
        /// Uniqueness is not enforced here. Each line item carries its own orderId string, and
        /// nothing sets it from this one.
        /// </summary>
        private string _orderId;
        /// <summary>
        /// 唯一性单据编号
        /// </summary>
        [DataMember]
        public string orderId
        {
            get { return _orderId; }
            set { _orderId = value; }
        }
        /// <summary>
        /// Null until assigned or when absent from input, so iterating it needs a null check.
        /// </summary>
        private List<YSOrderEntryEntity> _orderItemVoList;
        [DataMember]
        public List<YSOrderEntryEntity> orderItemVoList
        {
            get { return _orderItemVoList; }
            set { _orderItemVoList = value; }
        }
        private int _orderRefundStatus;
        /// <summary>
        /// 订单退款状态:0未退款；1已退款；2已接单；3已失效
        /// </summary>
        [DataMember]
        public int orderRefundStatus
        {
            get { return _orderRefundStatus; }
            set { _orderRefundStatus = value; }
        }
        /// <summary>
        /// //0 小程序 1H5 2 android 3 IOS 4 自提机  微信小程序 0  Alipay小程序1 百度小程序 2 字节跳动小程序  3 QQ小程序 4
        /// </summary>
        private int _orderSource;
        /// <summary>
        /// orderSource and platformType are separate ints, and nothing checks that they agree.
        /// </summary>
        [DataMember]
        public int orderSource
        {
            get { return _orderSource; }
            set { _orderSource = value; }
        }
        private int _orderStatus;
        /// <summary>
        /// 订单状态： 0已预下单;1已下单;2已提交订单;3已确认订单;4已完成订单;5已取消订单
        /// </summary>
        [DataMember]
        public int orderStatus
        {
            get { return _orderStatus; }
            set { _orderStatus = value; }
        }
        private string _orderTime;
        /// <summary>
        /// 下单时间
        /// </summary>
        [DataMember]
        public string orderTime
        {
            get { return _orderTime; }
            set { _orderTime = value; }
        }
        /// <summary>
        /// Not computed from the lines or fees. Lines totalling 50 with shippingFee 5 and
        /// productCouponMoney 10 give no 45 here unless the writer stores it, and userPayMoney is
        /// likewise independent.
        /// </summary>
        private double _orderTotal;
        /// <summary>
        /// 订单实际金额
        /// </summary>
        [DataMember]
        public double orderTotal
        {
            get { return _orderTotal; }
            set { _orderTotal = value; }
        }
        private int _payType;
        /// <summary>
        /// 支付方式 0:驿站货到付款;1:驿站线上支付;3:宝贝厅余额支付;5:餐后付款;6:支付宝支付;7:微信支付
        /// </summary>
        [DataMember]
        public int payType
        {
            get { return _payType; }
            set { _payType = value; }
        }
        /// <summary>
        /// payType and payWay are independent ints; nothing maps one to the other.
        /// </summary>
        private int _payWay;
        /// <summary>
        /// 交易方式
        /// </summary>
        [DataMember]
        public int payWay
        {
            get { return _payWay; }
            set { _payWay = value; }
        }
        private int _platformType;
        /// <summary>
        /// 平台类型： 0小程序;1H5;2Android;3IOS;4自提机
        /// </summary>
        [DataMember]
        public int platformType
        {
            get { return _platformType; }
            set { _platformType = value; }
        }
        /// <summary>
        /// Declared without an access modifier, so it is private by C# default, like the other
        /// backing fields.
        /// </summary>
        double _poundageFee;
        /// <summary>
        /// 手续费
        /// </summary>
        [DataMember]
        public double poundageFee
        {
            get { return _poundageFee; }
            set { _poundageFee = value; }
        }
        double _productCouponMoney;
        /// <summary>
        /// 优惠券金额
        /// </summary>
        [DataMember]
        public double productCouponMoney
        {
            get { return _productCouponMoney; }
            set { _productCouponMoney = value; }
        }
        private string _recipientAddress;
        /// <summary>
        /// 配送地址
        /// </summary>
        [DataMember]
        public string recipientAddress
        {
            get { return _recipientAddress; }
            set { _recipientAddress = value; }
        }
        private string _recipientName;
        /// <summary>
        /// 收货人
        /// </summary>
        [DataMember]
        public string recipientName
        {
            get { return _recipientName; }
            set { _recipientName = value; }
        }
        private string _recipientPhone;
        /// <summary>
        /// 收货人电话
        /// </summary>
        [DataMember]
        public string recipientPhone
        {
            get { return _recipientPhone; }
            set { _recipientPhone = value; }
        }
        double _shippingFee;
        /// <summary>
        /// 配送费
        /// </summary>
        [DataMember]
        public double shippingFee
        {
            get { return _shippingFee; }
            set { _shippingFee = value; }
        }
        private string _specifiedDeliveryTime;
        /// <summary>
        /// 期望送达时间
        /// </summary>
        [DataMember]
        public string specifiedDeliveryTime
        {
            get { return _specifiedDeliveryTime; }
            set { _specifiedDeliveryTime = value; }
        }
        /// <summary>
        /// 终端类型：9PAD平板模式(目前没有定义终端)
        /// </summary>
        private int _terminalType;
        /// <summary>
        /// The default 0 is not the code named in its summary, so an unset terminalType looks the
        /// same as an explicit 0.
        /// </summary>
        [DataMember]
        public int terminalType
        {
            get { return _terminalType; }
            set { _terminalType = value; }
        }
        private string _thirdDaySeq;
        /// <summary>
        /// 配送第三方顺序号
        /// </summary>
        [DataMember]
        public string thirdDaySeq
        {
            get { return _thirdDaySeq; }
            set { _thirdDaySeq = value; }
        }
        private string _thirdOrderId;
        /// <summary>
        /// 配送第三方单据编号
        /// </summary>
        [DataMember]
        public string thirdOrderId
        {
            get { return _thirdOrderId; }
            set { _thirdOrderId = value; }
        }
        private string _userId;
        /// <summary>
        /// 用户ID
        /// </summary>
        [DataMember]
        public string userId
        {
            get { return _userId; }
            set { _userId = value; }
        }
        private double _userPayMoney;
        /// <summary>
        /// 用户实付金额
        /// </summary>
        [DataMember]
        public double userPayMoney
        {
            get { return _userPayMoney; }
            set { _userPayMoney = value; }
        }
        #endregion

        #region 新加
        /// <summary>
        /// A string status kept apart from the int orderStatus; nothing keeps the two in step.
        /// </summary>
        private string _Sheet_status;
        /// <summary>
        /// 单据状态
        /// </summary>
        [DataMember]
        public string Sheet_status
        {
            get { return _Sheet_status; }
            set { _Sheet_status = value; }
        }
        private string _TransFlag;
        /// <summary>
        /// 信息传输已经被mis系统处理
        /// </summary>
        [DataMember]
        public string TransFlag
        {
            get { return _TransFlag; }
            set { _TransFlag = value; }
        }
        /// <summary>
        /// Stays 0 when unset or absent from input. Since 0 is not one of the two codes in its
        /// summary, an unset value can be detected as 0.
        /// </summary>
        private int _shippingType;
        /// <summary>
        /// 用户选择配送方式 1快递 2自提
        /// </summary>
        [DataMember]
        public int shippingType
        {
            get { return _shippingType; }
            set { _shippingType = value; }
        }
        #endregion
    }
}
