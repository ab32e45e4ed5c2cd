using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    /// <summary>
    /// One option of a lookup list. DictType groups the options, and OptionId with OptionName gives
    /// the code and its shown text.
    /// </summary>
    [DataContract]
    public class DictTableEntity
    {
        /// <summary>
        /// 流水号
        /// </summary>
        [DataMember]
        public double FlowId { get; set; }
        /// <summary>
        /// 字典类型
        /// </summary>
        [DataMember]
        public string DictType { get; set; }
        /// <summary>
        /// 选项编码
        /// </summary>
        [DataMember]
        public string OptionId { get; set; }
        /// <summary>
        /// 选项
        /// </summary>
        [DataMember]
        public string OptionName { get; set; }
    }
}
