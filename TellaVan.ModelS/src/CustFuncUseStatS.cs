using System;

namespace TellaVan.ModelS
{
    /// <summary>
    /// 客户功能使用统计
    /// </summary>
    public class CustFuncUseStatS : EntityS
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
        /// 功能名称
        /// </summary>
        public string FuncName;
        /// <summary>
        /// 统计日期
        /// </summary>
        public DateTime StatDate;
        /// <summary>
        /// 使用次数
        /// </summary>
        public int UseCount;
        /// <summary>
        /// 取系统日期
        /// </summary>
        public DateTime OperDate;
        /// <summary>
        /// 格式化统计日期
        /// </summary>
        public string StatDateString
        {
            get
            {
                // DateTime.MinValue is the default of an unset DateTime field, so an unassigned
                // StatDate yields an empty string instead of "0001-01".
                if (StatDate == DateTime.MinValue)
                {
                    return string.Empty;
                }
                else
                {
                    // Keeps only year and month, e.g. 2023-07-15 gives "2023-07"; statistics
                    // within one month format alike.
                    return StatDate.ToString("yyyy-MM");
                }
            }
        }
    }
}
