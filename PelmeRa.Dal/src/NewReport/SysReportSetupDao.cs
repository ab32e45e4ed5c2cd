/*
 * Removes one column from a report, deleting both its definition row in SysReportSetup and its
 * settings in SysReportColSetting, keyed by report id and column code.
 */
using System.Data.SqlClient;
using LanteTec.Dal;

namespace PelmeRa.Dal.NewReport
{
    /// <summary>
    /// 报表设置数据持久化
    /// </summary>
    public partial class SysReportSetupDao : BaseDao
    {
        /// <summary>删除报表的一列：列定义及各视图的列设置</summary>
        public void DeleteColumn(string sysReportId, string columnCode)
        {
            // Both deletes are sent as one command. The column code is matched against ColName in
            // the settings table.
            Context.Execute(@"delete from SysReportSetup where SysReportId=@SysReportId and ColumnCode=@ColumnCode;
                              delete from SysReportColSetting where SysReportId=@SysReportId and ColName=@ColumnCode;",
                new SqlParameter("@SysReportId", sysReportId ?? string.Empty),
                new SqlParameter("@ColumnCode", columnCode ?? string.Empty));
        }
    }
}
