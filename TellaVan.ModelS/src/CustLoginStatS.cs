using System;

namespace TellaVan.ModelS
{
    /// <summary>
    /// 客户登录统计
    /// </summary>
    public class CustLoginStatS : EntityS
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
        /// 统计日期
        /// </summary>
        public DateTime StatDate;
        /// <summary>
        /// 统计数
        /// </summary>
        public int LoginCount;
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
                // An unassigned StatDate stays at DateTime.MinValue and shows as empty, not as
                // "0001-01".
                if (StatDate == DateTime.MinValue)
                {
                    return string.Empty;
                }
                else
                {
                    // The day is dropped, so 2023-07-15 and 2023-07-31 both show "2023-07"; uses
                    // the current culture's calendar.
                    return StatDate.ToString("yyyy-MM");
                }
            }
        }
    }
}
