using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// Line of a sheet as sent to the point of sale. The Chinese member comments read: ItemId is
    /// the medicine (item) id, ItemQty is the quantity, and ItemBarcodeUnitFlag tells whether
    /// barcode scanning at stock-out counts in the split (loose) storage unit or in the package
    /// unit. UnitFactor and PieceQty travel alongside it, so a reader must apply the flag and
    /// factor consistently. Sequence and OrderSequence are strings here, unlike the numeric
    /// Sequence on RetailIndentEntityEntity.
    /// </summary>
    [DataContract]
    public class SheetDetail
    {
        #region 部分成员
        /// <summary>
        /// 药品ID
        /// </summary>
        [DataMember]
        public string ItemId { get; set; }
        /// <summary>
        /// ItemName
        /// </summary>
        [DataMember]
        public string ItemName { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        [DataMember]
        public double ItemQty { get; set; }

        /// <summary>
        /// UnitFactor
        /// </summary>
        [DataMember]
        public double UnitFactor { get; set; }

        /// <summary>
        /// RetailPrice
        /// </summary>
        [DataMember]
        public double RetailPrice { get; set; }
        /// <summary>
        /// RetailSubAmt
        /// </summary>
        [DataMember]
        public double RetailSubAmt { get; set; }
        /// <summary>
        /// Memo
        /// </summary>
        [DataMember]
        public string Memo { get; set; }
        /// <summary>
        /// Barcode
        /// </summary>
        [DataMember]
        public string Barcode { get; set; }
        /// <summary>
        /// Sequence
        /// </summary>
        [DataMember]
        public string Sequence { get; set; }
        /// <summary>
        /// OrderSequence
        /// </summary>
        [DataMember]
        public string OrderSequence { get; set; }
        /// <summary>
        /// UnitId
        /// </summary>
        [DataMember]
        public string UnitId { get; set; }
        /// <summary>
        /// PieceQty
        /// </summary>
        [DataMember]
        public double PieceQty { get; set; }
        /// <summary>
        /// IndustryAmt
        /// </summary>
        [DataMember]
        public double IndustryAmt { get; set; }
        /// <summary>
        /// ActualPrice
        /// </summary>
        [DataMember]
        public double ActualPrice { get; set; }
        /// <summary>
        /// 商品扫码出库时，判断是按照拆零货位单位扫码，还是按包装单位扫码
        /// </summary>
        [DataMember]
        public bool ItemBarcodeUnitFlag { get; set; }
        #endregion
    }
}
