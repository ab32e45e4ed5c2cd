/*
 * Serializable line of an order held in EvtatixRetailEntity.orderItems, with item code, name,
 * property, spec, unit, box count and box price, price and quantity. Each property is an
 * independent stored value, and no member is computed from another.
 */
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// One line of an EvtatixRetailEntity order.
    /// </summary>
    [DataContract]
    public class EvtatixRetailEntryEntity
    {
        #region P_OrderLine
        /// <summary>
        /// A string order code, unlike the long EvtatixRetailEntity.id.
        /// </summary>
        private string _Id;
        /// <summary>
        /// 订单code
        /// </summary>
        [DataMember]
        public string Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        /// <summary>
        /// appFoodCode is the only item code on the line and is not checked against any catalogue
        /// here.
        /// </summary>
        private string _appFoodCode;
        /// <summary>
        /// APP内部编码
        /// </summary>
        [DataMember]
        public string appFoodCode
        {
            get { return _appFoodCode; }
            set { _appFoodCode = value; }
        }
        private int _boxNum;
        /// <summary>
        /// 餐盒数量
        /// </summary>
        [DataMember]
        public int boxNum
        {
            get { return _boxNum; }
            set { _boxNum = value; }
        }
        /// <summary>
        /// Stored as given, not derived from boxNum. With boxNum 2 and a charge of 1.5 per box, the
        /// writer must set 3 itself.
        /// </summary>
        private double _boxPrice;
        /// <summary>
        /// 餐盒总价
        /// </summary>
        [DataMember]
        public double boxPrice
        {
            get { return _boxPrice; }
            set { _boxPrice = value; }
        }
        private int _cartId;
        /// <summary>
        /// 购物车编号
        /// </summary>
        [DataMember]
        public int cartId
        {
            get { return _cartId; }
            set { _cartId = value; }
        }
        private string _foodName;
        /// <summary>
        /// 菜品名称
        /// </summary>
        [DataMember]
        public string foodName
        {
            get { return _foodName; }
            set { _foodName = value; }
        }
        private string _foodProperty;
        /// <summary>
        /// 菜品属性
        /// </summary>
        [DataMember]
        public string foodProperty
        {
            get { return _foodProperty; }
            set { _foodProperty = value; }
        }
        /// <summary>
        /// Nothing here multiplies price by quantity, so any line amount has to be computed by the
        /// reader.
        /// </summary>
        private double _price;
        [DataMember]
        public double price
        {
            get { return _price; }
            set { _price = value; }
        }
        /// <summary>
        /// An int, so fractional quantities cannot be held, unlike the double quantity in
        /// YSOrderEntryEntity.
        /// </summary>
        private int _quantity;
        /// <summary>
        /// 数量
        /// </summary>
        [DataMember]
        public int quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }
        private string _unit;
        /// <summary>
        /// 所属商户编码
        /// </summary>
        [DataMember]
        public string unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        /// <summary>
        /// Free text with no link to foodProperty; both may be null or empty.
        /// </summary>
        private string _spec;
        /// <summary>
        /// 菜品规格
        /// </summary>
        [DataMember]
        public string spec
        {
            get { return _spec; }
            set { _spec = value; }
        }
        #endregion
    }
}
