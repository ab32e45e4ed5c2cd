/*
 * Removes a report column through SysReportSetupDao. Calculated columns and relation columns both
 * use the same DeleteColumn call.
 */
using PelmeRa.Dal.NewReport;
using PelmeRa.Model;

namespace PelmeRa.Bll.NewReport
{
    public partial class SysReportSetupBiz
    {
        /// <summary>删除报表的一个计算列(及其列设置)</summary>
        public virtual void DelCalcCol(string sysReportId, string columnCode)
        {
            Get<SysReportSetupDao>().DeleteColumn(sysReportId, columnCode);
        }

        /// <summary>删除报表的一个关联列(及其列设置)</summary>
        public virtual void DelRelationCol(SysReportSetup col)
        {
            // col must not be null; only its SysReportId and ColumnCode are used.
            Get<SysReportSetupDao>().DeleteColumn(col.SysReportId, col.ColumnCode);
        }
    }
}
