using System.Runtime.Serialization;

namespace ElleRio.Sheet
{
    /// <summary>
    ///	表名称: RechargeAmountLimit
    ///	描述:充值金额限制
    /// </summary>
    [DataContractAttribute]
    public class RechargeAmountLimitEntity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [DataMemberAttribute]
        public double FlowId { get; set; }

        /// <summary>
        /// 充值方案ID
        /// </summary>
        [DataMemberAttribute]
        public string RechargeSchemeId { get; set; }

        /// <summary>
        /// 限制类型
        /// </summary>
        [DataMemberAttribute]
        public string KeyType { get; set; }

        /// <summary>
        /// 限制类型名称
        /// </summary>
        [DataMemberAttribute]
        public string KeyTypeName { get; set; }

        /// <summary>
        /// 限制值
        /// </summary>
        [DataMemberAttribute]
        public string KeyValue { get; set; }

        /// <summary>
        /// 限制值对应编码
        /// </summary>
        [DataMemberAttribute]
        public string KeyValueBarcode { get; set; }
    }
}
