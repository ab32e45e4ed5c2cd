using System;

namespace TellaVan.ModelS
{
    /// <summary>
    /// 客户操作员模型
    /// </summary>
    public class CustOperS : EntityS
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
        /// 客户名
        /// </summary>
        public string CustName;
        /// <summary>
        /// 操作员编号
        /// </summary>
        public string OperId;
        /// <summary>
        /// 密码
        /// </summary>
        public string OperPwd;
        /// <summary>
        /// 角色名称串，逗号分割
        /// </summary>
        public string RoleNames;
        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime OperDate;
        /// <summary>
        /// 操作员名称
        /// </summary>
        public string OperName;
    }
}
