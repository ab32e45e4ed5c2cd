using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    ///	表名称: RechargeSchemeEntry
    ///	描述:充值赠送方案子表
    /// </summary>
    [DataContractAttribute]
    public class RechargeSchemeEntityEntity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [DataMemberAttribute]
        public string FlowId { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [DataMemberAttribute]
        public string SheetId { get; set; }

        /// <summary>
        /// 表体序号
        /// </summary>
        [DataMemberAttribute]
        public double Sequence { get; set; }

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
        /// 项目使用次数
        /// </summary>
        [DataMemberAttribute]
        public double UseCounter { get; set; }

        /// <summary>
        /// 充值类型,W01:现金,E01:优惠券,J01:积分,V01:赠送优惠券,I01:赠送积分
        /// </summary>
        [DataMemberAttribute]
        public string RechargeType { get; set; }

        /// <summary>
        /// 有效期标识, 0:赠送30天,1:有效期,2:永久
        /// </summary>
        [DataMemberAttribute]
        public int Validate { get; set; }

        /// <summary>
        /// 优惠券限制每单使用量
        /// </summary>
        [DataMemberAttribute]
        public double LimitQuantity { get; set; }
    }
}
