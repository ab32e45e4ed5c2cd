using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// 促销之外的商品. 泰国专版, MySQL中未建立对应字段，暂时放OnLine上
    /// </summary>
    [DataContractAttribute]
    public class PromotionOutSideItemEntity
    {
        #region 属性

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
        /// 序号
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

        #endregion
    }
}
