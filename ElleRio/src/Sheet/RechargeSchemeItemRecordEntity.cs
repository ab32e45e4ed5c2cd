using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    /// 充值赠送方案商品限制统计记录,MySQL中还没有这张表
    /// </summary>
    [DataContractAttribute]
    public class RechargeSchemeItemRecordEntity
    {
        /// <summary>
        /// 充值方案ID
        /// </summary>
        [DataMemberAttribute]
        public string SchemeId { get; set; }

        /// <summary>
        /// 会员计划ID
        /// </summary>
        [DataMemberAttribute]
        public string PlanId { get; set; }

        /// <summary>
        /// 门店编号
        /// </summary>
        [DataMemberAttribute]
        public string BranchId { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        [DataMemberAttribute]
        public string ItemId { get; set; }

        /// <summary>
        /// 该商品总已使用数
        /// </summary>
        [DataMemberAttribute]
        public double TotalQty { get; set; }
    }
}
