/*
 * Serializable refund line that fills YSReturnOrderEntity.orderRefundItemVoList, with product
 * identity, quantity, two prices, unit, UPC code and refund amount. Each value is stored
 * independently, so the writer decides every amount.
 */
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    [DataContract]
    public class YSReturnOrderEntryEntity
    {
        #region P_Order

        #region P_OrderItem
        private double _price;
        /// <summary>
        /// 折后价格 下单时商品的 sellPrice
        /// </summary>
        [DataMember]
        public double price
        {
            get { return _price; }
            set { _price = value; }
        }
        private string _productCode;
        /// <summary>
        /// 商品条码
        /// </summary>
        [DataMember]
        public string productCode
        {
            get { return _productCode; }
            set { _productCode = value; }
        }
        private string _productId;
        /// <summary>
        /// 商品ID
        /// </summary>
        [DataMember]
        public string productId
        {
            get { return _productId; }
            set { _productId = value; }
        }
        private string _productName;
        /// <summary>
        /// 商品名称
        /// </summary>
        [DataMember]
        public string productName
        {
            get { return _productName; }
            set { _productName = value; }
        }
        /// <summary>
        /// A double, so partial quantities such as 0.5 are accepted, and nothing bounds it by the
        /// ordered quantity.
        /// </summary>
        private double _quantity;
        /// <summary>
        /// 购买数量
        /// </summary>
        [DataMember]
        public double quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }
        private string _refundNo;
        /// <summary>
        /// 退单编码, 申请的时候自动生成
        /// </summary>
        [DataMember]
        public string refundNo
        {
            get { return _refundNo; }
            set { _refundNo = value; }
        }
        /// <summary>
        /// Stored as given. With quantity 2 and price 3, nothing here makes it 6, so whether it is
        /// per unit or per line is up to the writer.
        /// </summary>
        private double _refundPrice;
        /// <summary>
        /// 退款金额
        /// </summary>
        [DataMember]
        public double refundPrice
        {
            get { return _refundPrice; }
            set { _refundPrice = value; }
        }

        private double _sellPrice;
        /// <summary>
        /// 商品原价 下单时商品的price字段
        /// </summary>
        [DataMember]
        public double sellPrice
        {
            get { return _sellPrice; }
            set { _sellPrice = value; }
        }

        private string _unit;
        /// <summary>
        /// 商品单位 查询出来，申请时冗余
        /// </summary>
        [DataMember]
        public string unit
        {
            get { return _unit; }
            set { _unit = value; }
        }
        /// <summary>
        /// Independent of productCode; either string may be null or differ from the other.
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
