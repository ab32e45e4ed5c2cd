/*
 * Serializable order header with its line items in orderItems, covering fees, amounts, recipient
 * details, third-party delivery ids and status codes; a second region adds sheet-status, transfer
 * and platform fields. Member names are serialized exactly as written, so the mixed casing of id,
 * Total and Sheet_status is part of the wire format. Without an Order setting,
 * DataContractSerializer writes members alphabetically rather than in declaration order, and in
 * XML input an element out of that order is skipped. Nothing computes totals from the line items;
 * every amount is stored as given.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class EvtatixRetailEntity
    {
        #region P_Order

        /// <summary>
        /// actPlatformFee, actShopFee and platformServiceFee are independent doubles, and no member
        /// derives one fee from another or from an amount.
        /// </summary>
        private double _actPlatformFee;
        /// <summary>
        /// 平台商户服务费
        /// </summary>
        [DataMember]
        public double actPlatformFee
        {
            get { return _actPlatformFee; }
            set { _actPlatformFee = value; }
        }
        private double _actShopFee;
        /// <summary>
        /// 商户服务费
        /// <remarks>户到平台商户的服务费比如5%，</remarks>
        /// </summary>
        [DataMember]
        public double actShopFee
        {
            get { return _actShopFee; }
            set { _actShopFee = value; }
        }
        private string _caution;
        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string caution
        {
            get { return _caution; }
            set { _caution = value; }
        }
        /// <summary>
        /// Kept as text, not DateTime. There is no parsing or format check, so sorting orders by it
        /// is a string comparison unless the value is parsed first.
        /// </summary>
        private string _createDate;
        [DataMember]
        public string createDate
        {
            get { return _createDate; }
            set { _createDate = value; }
        }
        /// <summary>
        /// A string rather than a number, so arithmetic on it needs parsing, and an empty or
        /// non-numeric value is stored as it is.
        /// </summary>
        private string _distance;
        /// <summary>
        /// 距离
        /// </summary>
        [DataMember]
        public string distance
        {
            get { return _distance; }
            set { _distance = value; }
        }
        /// <summary>
        /// A string, not a bool, so readers compare it against their own codes. invoiceTitle and
        /// taxerId are not checked against it.
        /// </summary>
        private string _hasInvoiced;
        /// <summary>
        /// 是否需要发票
        /// </summary>
        [DataMember]
        public string hasInvoiced
        {
            get { return _hasInvoiced; }
            set { _hasInvoiced = value; }
        }
        /// <summary>
        /// Numeric order id (long). Line items refer to the order by the string
        /// EvtatixRetailEntryEntity.Id instead.
        /// </summary>
        private long _id;
        /// <summary>
        /// 订单ID
        /// </summary>
        [DataMember]
        public long id
        {
            get { return _id; }
            set { _id = value; }
        }
        private string _invoiceTitle;
        /// <summary>
        /// 发票抬头
        /// </summary>
        [DataMember]
        public string invoiceTitle
        {
            get { return _invoiceTitle; }
            set { _invoiceTitle = value; }
        }
        /// <summary>
        /// An int, so any value besides 0 and 1 is stored unchanged. Code that treats nonzero as
        /// true and code that tests for 1 disagree on a value such as 2.
        /// </summary>
        private int _isThirdShipping;
        /// <summary>
        /// 是否为第三方配送0否 1是
        /// </summary>
        [DataMember]
        public int isThirdShipping
        {
            get { return _isThirdShipping; }
            set { _isThirdShipping = value; }
        }
        /// <summary>
        /// Null until assigned and after deserializing input that lacks the member, so iterating it
        /// needs a null check. An empty list and a missing list are different states.
        /// </summary>
        private List<EvtatixRetailEntryEntity> _orderItems;
        [DataMember]
        public List<EvtatixRetailEntryEntity> orderItems
        {
            get { return _orderItems; }
            set { _orderItems = value; }
        }
        private double _originalPrice;
        /// <summary>
        /// 用户实付价(不包括配送费)
        /// </summary>
        [DataMember]
        public double originalPrice
        {
            get { return _originalPrice; }
            set { _originalPrice = value; }
        }
        /// <summary>
        /// packingFee is not derived from packingNum; both are stored as given, and a fee with a
        /// zero count or the reverse is accepted.
        /// </summary>
        private double _packingFee;
        /// <summary>
        /// 打包金额
        /// </summary>
        [DataMember]
        public double packingFee
        {
            get { return _packingFee; }
            set { _packingFee = value; }
        }
        private int _packingNum;
        /// <summary>
        /// 打包费数量
        /// </summary>
        [DataMember]
        public int packingNum
        {
            get { return _packingNum; }
            set { _packingNum = value; }
        }
        /// <summary>
        /// A bare int with no enum or range check, so an unlisted value passes through untouched.
        /// </summary>
        private int _payType;
        /// <summary>
        /// 支付方式  2支付宝 3applePay 5餐后付
        /// </summary>
        [DataMember]
        public int payType
        {
            get { return _payType; }
            set { _payType = value; }
        }
        private double _platformServiceFee;
        /// <summary>
        /// 平台服务费
        /// </summary>
        [DataMember]
        public double platformServiceFee
        {
            get { return _platformServiceFee; }
            set { _platformServiceFee = value; }
        }
        private string _recipientAddress;
        [DataMember]
        public string recipientAddress
        {
            get { return _recipientAddress; }
            set { _recipientAddress = value; }
        }
        private string _recipientName;
        [DataMember]
        public string recipientName
        {
            get { return _recipientName; }
            set { _recipientName = value; }
        }
        private string _recipientPhone;
        [DataMember]
        public string recipientPhone
        {
            get { return _recipientPhone; }
            set { _recipientPhone = value; }
        }
        /// <summary>
        /// An int with no uniqueness or range check here; 0 also means unset.
        /// </summary>
        private int _serialNumber;
        [DataMember]
        public int serialNumber
        {
            get { return _serialNumber; }
            set { _serialNumber = value; }
        }
        private double _shippingFee;
        /// <summary>
        /// 配送费
        /// </summary>
        [DataMember]
        public double shippingFee
        {
            get { return _shippingFee; }
            set { _shippingFee = value; }
        }
        /// <summary>
        /// Not computed by the class. With food at 30, packingFee 2 and shippingFee 5 the summary's
        /// rule gives 37, but the setter stores whatever is assigned, so a mismatch goes unnoticed
        /// here.
        /// </summary>
        private double _shopReceiptAmount;
        /// <summary>
        /// 商户订单实收：餐品原价+包装费+配送费
        /// </summary>
        [DataMember]
        public double shopReceiptAmount
        {
            get { return _shopReceiptAmount; }
            set { _shopReceiptAmount = value; }
        }
        private string _specifiedDeliveryTime;
        /// <summary>
        /// 订单预约时间
        /// </summary>
        [DataMember]
        public string specifiedDeliveryTime
        {
            get { return _specifiedDeliveryTime; }
            set { _specifiedDeliveryTime = value; }
        }
        /// <summary>
        /// A bare int, so values outside the listed codes are stored without error. Sheet_status
        /// below is a separate string that nothing keeps in step with this one.
        /// </summary>
        private int _status;
        /// <summary>
        /// 订单状态： 0：待付款，6：已付款；10：已接单； 11: 已完成；12：已取消；16：已退款
        /// </summary>
        [DataMember]
        public int status
        {
            get { return _status; }
            set { _status = value; }
        }
        private string _taxerId;
        /// <summary>
        /// 税号
        /// </summary>
        [DataMember]
        public string taxerId
        {
            get { return _taxerId; }
            set { _taxerId = value; }
        }
        private string _thirdDaySeq;
        /// <summary>
        /// 第三方配送序号
        /// </summary>
        [DataMember]
        public string thirdDaySeq
        {
            get { return _thirdDaySeq; }
            set { _thirdDaySeq = value; }
        }
        private string _thirdOrderId;
        /// <summary>
        /// 第三方配送编号
        /// </summary>
        [DataMember]
        public string thirdOrderId
        {
            get { return _thirdOrderId; }
            set { _thirdOrderId = value; }
        }
        /// <summary>
        /// Capitalised unlike its neighbours, so its serialized key is Total. It is independent of
        /// originalPrice, shopReceiptAmount and the platform totals, and none of them is summed
        /// into it here.
        /// </summary>
        private double _Total;
        /// <summary>
        /// 实收
        /// </summary>
        [DataMember]
        public double Total
        {
            get { return _Total; }
            set { _Total = value; }
        }
        private string _wmCode;
        /// <summary>
        /// 外卖平台编号
        /// </summary>
        [DataMember]
        public string wmCode
        {
            get { return _wmCode; }
            set { _wmCode = value; }
        }
        #endregion

        #region 新加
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
        /// <summary>
        /// A string the class never changes itself. Whatever marks a record as processed must set
        /// it and persist it.
        /// </summary>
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
        private string _wmName;
        /// <summary>
        /// 外卖平台名称
        /// </summary>
        [DataMember]
        public string wmName
        {
            get { return _wmName; }
            set { _wmName = value; }
        }
        private string _type;
        /// <summary>
        /// 订单类型
        /// </summary>
        [DataMember]
        public string type
        {
            get { return _type; }
            set { _type = value; }
        }
        /// <summary>
        /// platformBearTotal and platformMarkupTotal are stored as given and are not summed from
        /// orderItems, whose entries carry no per-line platform share.
        /// </summary>
        private double _platformBearTotal;
        /// <summary>
        /// 平台承担实收减原价小计合计
        /// </summary>
        [DataMember]
        public double platformBearTotal
        {
            get { return _platformBearTotal; }
            set { _platformBearTotal = value; }
        }
        private double _platformMarkupTotal;
        /// <summary>
        /// 平台承担原价加价小计合计
        /// </summary>
        [DataMember]
        public double platformMarkupTotal
        {
            get { return _platformMarkupTotal; }
            set { _platformMarkupTotal = value; }
        }
        /// <summary>
        /// 脱机传输标识
        /// </summary>
        private string _OfflineMemo;
        [DataMember]
        public string OfflineMemo
        {
            get { return _OfflineMemo; }
            set { _OfflineMemo = value; }
        }
        #endregion
    }
}
