using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    /// <summary>
    /// This type has no DataContract attribute, so the DataContractSerializer ignores these
    /// DataMember marks and serializes every public read/write property. A new public property will
    /// therefore go on the wire. Add DataContract only together with a check of every member.
    /// </summary>
    public class DepositDialEntity
    {
        /// <summary>
        /// 订金流水号
        /// </summary>
        [DataMember]
        public string FlowId { get; set; }
        /// <summary>
        /// 订金业务唯一性字符串(由每个门店不同的卡机号+卡机流水表当中的SheetNo 更新后的编码保存)
        /// </summary>
        [DataMember]
        public string DepositUniquenessStr { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        [DataMember]
        public int Sequence { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        [DataMember]
        public string ItemId { get; set; }
        /// <summary>
        /// 商品条码
        /// </summary>
        [DataMember]
        public string Barcode { get; set; }
        /// <summary>
        /// 实销数量
        /// </summary>
        [DataMember]
        public double ActualQty { get; set; }
        /// <summary>
        /// 实销单价
        /// </summary>
        [DataMember]
        public double ActualPrice { get; set; }
        /// <summary>
        /// 小计
        /// </summary>
        [DataMember]
        public double SubAmt { get; set; }
        /// <summary>
        /// 当前条码转换率
        /// </summary>
        [DataMember]
        public double UnitFactor { get; set; }
    }
}
