using System;

namespace TellaVan.ModelS
{
    /// <summary>
    /// 客户销售统计模型
    /// </summary>
    public class CustSalesStatS : EntityS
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
        /// 年份
        /// </summary>
        public int StatYear;
        /// <summary>
        /// 月份
        /// </summary>
        public int StatMonth;
        /// <summary>
        /// 机构名称
        /// </summary>
        public string BranchName;
        /// <summary>
        /// 机构性质名称
        /// </summary>
        public string BranchPropertyName;
        /// <summary>
        /// 机构地区名
        /// </summary>
        public string BranchRegionName;
        /// <summary>
        /// 销售额
        /// </summary>
        public decimal SalesSum;
        /// <summary>
        /// 毛利润
        /// </summary>
        public decimal SalesGrossProfile;
        /// <summary>
        /// 操作日期
        /// </summary>
        public DateTime OperDate;
    }
}
