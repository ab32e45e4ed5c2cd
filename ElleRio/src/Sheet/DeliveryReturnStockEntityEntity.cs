/*
 * Detail line of a return sheet: SheetId and Sequence place the line, and item, unit, quantity,
 * prices, subtotal, tax rate, memo and PickUpType sit beside them as independent values. Unlike
 * the other entities here, the class has no [DataContract] attribute. DataContractSerializer
 * therefore treats it as a plain type, serializing every public read/write property, and the
 * [DataMember] attributes neither restrict nor rename anything.
 */
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// 配送退货单明细表
    /// </summary>
    public class DeliveryReturnStockEntityEntity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        private double _FlowId;
        /// <summary>
        /// A double, so integral ids above 2^53 lose precision. For example, 9007199254740993 is
        /// stored as 9007199254740992.
        /// </summary>
        [DataMember]
        public double FlowId
        {
            get { return _FlowId; }
            set { _FlowId = value; }
        }
        /// <summary>
        /// 单据编号
        /// </summary>
        private string _SheetId;
        [DataMember]
        public string SheetId
        {
            get { return _SheetId; }
            set { _SheetId = value; }
        }
        /// <summary>
        /// 序号
        /// </summary>
        private int _Sequence;
        /// <summary>
        /// An int with no uniqueness check, so two lines of one SheetId may share a Sequence unless
        /// the writer prevents it.
        /// </summary>
        [DataMember]
        public int Sequence
        {
            get { return _Sequence; }
            set { _Sequence = value; }
        }
        /// <summary>
        /// 商品编码
        /// </summary>
        private string _ItemId;
        [DataMember]
        public string ItemId
        {
            get { return _ItemId; }
            set { _ItemId = value; }
        }
        /// <summary>
        /// 单位
        /// </summary>
        private string _UnitId;
        [DataMember]
        public string UnitId
        {
            get { return _UnitId; }
            set { _UnitId = value; }
        }
        /// <summary>
        /// 退仓数量
        /// </summary>
        private double _ReturnQty;
        [DataMember]
        public double ReturnQty
        {
            get { return _ReturnQty; }
            set { _ReturnQty = value; }
        }

        /// <summary>
        /// 实际售价
        /// </summary>
        private double _ActualPrice;
        [DataMember]
        public double ActualPrice
        {
            get { return _ActualPrice; }
            set { _ActualPrice = value; }
        }
        /// <summary>
        /// 小计金额
        /// </summary>
        private double _SubAmt;
        /// <summary>
        /// Stored, not computed. ReturnQty 3 at ActualPrice 2.5 would give 7.5, but nothing here
        /// enforces that, so the writer must set it.
        /// </summary>
        [DataMember]
        public double SubAmt
        {
            get { return _SubAmt; }
            set { _SubAmt = value; }
        }
        /// <summary>
        /// 税率
        /// </summary>
        private double _TaxRate;
        /// <summary>
        /// No scale check: 0.1 and 10 are both stored unchanged, so readers and writers must agree
        /// on one form.
        /// </summary>
        [DataMember]
        public double TaxRate
        {
            get { return _TaxRate; }
            set { _TaxRate = value; }
        }
        /// <summary>
        /// 备注
        /// </summary>
        private string _Memo;
        [DataMember]
        public string Memo
        {
            get { return _Memo; }
            set { _Memo = value; }
        }
        /// <summary>
        /// 零售价
        /// </summary>
        private double _RetailPrice;
        /// <summary>
        /// RetailPrice and ActualPrice are separate doubles; neither is derived from or bounded by
        /// the other.
        /// </summary>
        [DataMember]
        public double RetailPrice
        {
            get { return _RetailPrice; }
            set { _RetailPrice = value; }
        }
        /// <summary>
        /// 电子签名
        /// </summary>
        private string _PickUpType;
        [DataMember]
        public string PickUpType
        {
            get { return _PickUpType; }
            set { _PickUpType = value; }
        }
    }
}
