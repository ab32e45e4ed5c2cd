using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// 满优惠促销规则 , 台湾解决方案版 , MySQL表中没有建相应的字段 , 所以放OnLine
    /// </summary>
    [DataContractAttribute]
    public class PromotionRulesEntry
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
        /// 产品数量
        /// </summary>
        [DataMemberAttribute]
        public int ItemCount { get; set; }
        /// <summary>
        /// 折扣
        /// </summary>
        [DataMemberAttribute]
        public double Discount { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        [DataMemberAttribute]
        public double Amt { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        [DataMemberAttribute]
        public int Count { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [DataMemberAttribute]
        public string Remark { get; set; }

        #endregion
    }
}
