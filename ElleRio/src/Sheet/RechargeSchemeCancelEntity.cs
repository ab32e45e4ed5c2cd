using System;
using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    ///	表名称: RechargeSchemeCancel
    ///	描述:充值赠送作废表
    /// </summary>
    [DataContractAttribute]
    public class RechargeSchemeCancelEntity
    {
        /// <summary>
        /// 编号
        /// </summary>
        [DataMemberAttribute]
        public string Id { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [DataMemberAttribute]
        public string Type { get; set; }

        /// <summary>
        /// 方案编号
        /// </summary>
        [DataMemberAttribute]
        public string SchemeId { get; set; }

        /// <summary>
        /// 所有门店标识
        /// </summary>
        [DataMemberAttribute]
        public string BranchFlag { get; set; }

        /// <summary>
        /// 门店编码
        /// </summary>
        [DataMemberAttribute]
        public string BranchId { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMemberAttribute]
        public string Memo { get; set; }
    }
}
