using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// 套餐管理子类
    /// </summary>
    [DataContractAttribute]
    public class RecommendPackageEntryEntity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [DataMemberAttribute]
        public double FlowId { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [DataMemberAttribute]
        public string SheetId { get; set; }

        /// <summary>
        /// 表体序号
        /// </summary>
        [DataMemberAttribute]
        public int Sequence { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        [DataMemberAttribute]
        public string ItemId { get; set; }

        /// <summary>
        /// 商品条码编号
        /// </summary>
        [DataMemberAttribute]
        public string Barcode { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [DataMemberAttribute]
        public double ActualQty { get; set; }

        /// <summary>
        /// 明细价格
        /// </summary>
        [DataMemberAttribute]
        public double ActualPrice { get; set; }

        /// <summary>
        /// 促销价格
        /// </summary>
        [DataMemberAttribute]
        public double PromotionPrice { get; set; }

        /// <summary>
        /// 节省金额
        /// </summary>
        [DataMemberAttribute]
        public double SubAmt { get; set; }

        /// <summary>
        /// Item name carried on the package line beside ItemId and Barcode. As a DataMember with no
        /// explicit Name, the property name is also its serialized name, so renaming it changes the
        /// data contract that both the till and the back-end services must share.
        /// </summary>
        [DataMemberAttribute]
        public string ItemName { get; set; }
        

    }
}
