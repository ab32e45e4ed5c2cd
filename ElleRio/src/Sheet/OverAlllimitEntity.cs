using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// Purchase limit row for one item at one branch.
    /// </summary>
    [DataContract]
    public class OverAlllimitEntity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [DataMember]
        public double FlowId { get; set; }
        /// <summary>
        /// 门店编码
        /// </summary>
        [DataMember]
        public string BranchId { get; set; }
        /// <summary>
        /// 单号
        /// </summary>
        [DataMember]
        public string SheetId { get; set; }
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
        /// 购买人限购数量
        /// </summary>
        [DataMember]
        public double OverAlllimitQty { get; set; }
        /// <summary>
        /// 门店库存
        /// </summary>
        [DataMember]
        public double ActualQty { get; set; }
        /// <summary>
        /// 功能
        /// </summary>
        [DataMember]
        public string Func { get; set; }
    }
}
