/*
 * Serializable order line that fills YSOrderEntity.orderItemVoList. It carries product, sku, UPC
 * and third-party codes, ordered and sent quantities, three prices and an amount, plus change and
 * data-type tags. Prices and amounts are stored as given, and no member computes one from another.
 */
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class YSOrderEntryEntity
    {
        #region P_Order

        #region P_OrderItem
        /// <summary>
        /// The capitalised backing field does not affect the wire key, which is the property name
        /// orderId.
        /// </summary>
        private string _OrderId;
        /// <summary>
        /// 订单code
        /// </summary>

        [DataMember]
        public string orderId
        {
            get { return _OrderId; }
            set { _OrderId = value; }
        }

        /// <summary>
        /// A bare int with no range check; values other than the listed ones are stored unchanged.
        /// </summary>
        private int _changeOrderTag;
        /// <summary>
        /// 变更标识：0初始化；1变更中
        /// </summary>
        [DataMember]
        public int changeOrderTag
        {
            get { return _changeOrderTag; }
            set { _changeOrderTag = value; }
        }
        private string _createTime;
        /// <summary>
        /// 生成时间
        /// </summary>
        [DataMember]
        public string createTime
        {
            get { return _createTime; }
            set { _createTime = value; }
        }
        /// <summary>
        /// Again a bare int, and 0 is also what an unset or absent value reads as.
        /// </summary>
        private int _dataType;
        /// <summary>
        /// 数据类型： 0初始化；1子菜；2检查状态;3子菜
        /// </summary>
        [DataMember]
        public int dataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }
        private string _orderItemId;
        /// <summary>
        /// 门店订单明细ID
        /// </summary>
        [DataMember]
        public string orderItemId
        {
            get { return _orderItemId; }
            set { _orderItemId = value; }
        }
        /// <summary>
        /// originalPrice, price and sellPrice are three separate doubles that the class does not
        /// relate, so which one to total depends on how the writer fills them.
        /// </summary>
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
        private double _price;
        /// <summary>
        /// 折后价
        /// </summary>
        [DataMember]
        public double price
        {
            get { return _price; }
            set { _price = value; }
        }
        private string _productCode;
        [DataMember]
        public string productCode
        {
            get { return _productCode; }
            set { _productCode = value; }
        }
        private string _productId;
        [DataMember]
        public string productId
        {
            get { return _productId; }
            set { _productId = value; }
        }
        private string _productName;
        [DataMember]
        public string productName
        {
            get { return _productName; }
            set { _productName = value; }
        }
        /// <summary>
        /// quantity and sendQuantity are both doubles, so fractional values such as 0.5 are
        /// accepted, and sendQuantity is not capped at quantity here.
        /// </summary>
        private double _quantity;
        [DataMember]
        public double quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }

        private double _sellPrice;
        [DataMember]
        public double sellPrice
        {
            get { return _sellPrice; }
            set { _sellPrice = value; }
        }
        /// <summary>
        /// 配送数量
        /// </summary>
        private double _sendQuantity;
        [DataMember]
        public double sendQuantity
        {
            get { return _sendQuantity; }
            set { _sendQuantity = value; }
        }
        private string _skuId;
        /// <summary>
        /// 规格ID
        /// </summary>
        [DataMember]
        public string skuId
        {
            get { return _skuId; }
            set { _skuId = value; }
        }

        private string _skuName;
        /// <summary>
        /// 规格名称
        /// </summary>
        [DataMember]
        public string skuName
        {
            get { return _skuName; }
            set { _skuName = value; }
        }

        /// <summary>
        /// Stored, not derived. With quantity 2 and price 4.5 the product would be 9, but
        /// itemAmount keeps whatever the writer set.
        /// </summary>
        private double _itemAmount;
        /// <summary>
        /// 小计原价
        /// </summary>
        [DataMember]
        public double itemAmount
        {
            get { return _itemAmount; }
            set { _itemAmount = value; }
        }
        /// <summary>
        /// Stored as text; no lookup against productCode or productId happens here.
        /// </summary>
        private string _thirdProductCode;
        /// <summary>
        /// 第三方商品编码（关联字段）
        /// </summary>
        [DataMember]
        public string thirdProductCode
        {
            get { return _thirdProductCode; }
            set { _thirdProductCode = value; }
        }
        private string _unit;
        [DataMember]
        public string unit
        {
            get { return _unit; }
            set { _unit = value; }
        }
        /// <summary>
        /// Separate from productCode and thirdProductCode; any of them may be null or differ.
        /// </summary>
        private string _upcCode;
        [DataMember]
        public string upcCode
        {
            get { return _upcCode; }
            set { _upcCode = value; }
        }


        #endregion

        #endregion
    }
}
