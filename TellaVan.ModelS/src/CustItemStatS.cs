using System;

namespace TellaVan.ModelS
{
    /// <summary>
    /// 客户条目统计
    /// </summary>
    public class CustItemStatS : EntityS
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID;
        /// <summary>
        /// 客户编号
        /// </summary>
        public string CustId;
        /// <summary>
        /// 客户名称
        /// </summary>
        public string CustName;
        /// <summary>
        /// 条目类别Attribute名
        /// </summary>
        public string ItemClsName;
        /// <summary>
        /// 条目父类别名
        /// </summary>
        public string ParentItemClsName;
        /// <summary>
        /// 条目数
        /// </summary>
        public int ItemsCount;
        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime OperDate;
    }
}
