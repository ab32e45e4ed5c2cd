using System;

namespace TellaVan.ModelS
{
    /// <summary>
    /// 数据字典表模型
    /// </summary>
    public class SysDictS : EntityS
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID;
        /// <summary>
        /// 类型
        /// </summary>
        public string DictType;
        /// <summary>
        /// 选项编码
        /// </summary>
        public string OptionId;
        /// <summary>
        /// 选项名称
        /// </summary>
        public string OptionName;
        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime OperDate;
    }
}
