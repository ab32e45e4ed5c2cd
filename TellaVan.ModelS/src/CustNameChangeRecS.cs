using System;

namespace TellaVan.ModelS
{
    /// <summary>
    /// 客户名称更改记录模型
    /// </summary>
    public class CustNameChangeRecS : EntityS
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID;
        /// <summary>
        /// 客户编码
        /// </summary>
        public string CustId;
        /// <summary>
        /// 客户名称
        /// </summary>
        public string CustName;
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark;
        /// <summary>
        /// 新客户名称
        /// </summary>
        public string NewCustName;
        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime OperDate;
    }
}
