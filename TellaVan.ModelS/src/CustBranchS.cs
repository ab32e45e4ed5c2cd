using System;

namespace TellaVan.ModelS
{
    /// <summary>
    /// 客户分支机构资料
    /// </summary>
    public class CustBranchS : EntityS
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
        /// 地区
        /// </summary>
        public string BranchRegionName;
        /// <summary>
        /// 机构名称
        /// </summary>
        public string BranchName;
        /// <summary>
        /// 机构性质
        /// </summary>
        public string BranchPropertyName;
        /// <summary>
        /// 上级机构名称
        /// </summary>
        public string ParentBranchName;
        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime OperDate;
    }
}
