/*
 * Replaces one report's column setup: every row for sysReportId is deleted with a parameterized
 * statement, then each given setup is stamped with that id and inserted.
 */
using System.Collections.Generic;
using LanteTec.Bll;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 自定义报表列结构 业务逻辑
    /// </summary>
    public partial class ReportCustomSetupBiz : EntityBiz<ReportCustomSetupBiz, ReportCustomSetup>
    {
        /// <summary>重写报表的列结构：删去该报表旧的列，再插入给定的列</summary>
        [Transaction]
        public virtual void UpdateListRptCtSetup(List<ReportCustomSetup> list, string sysReportId)
        {
            // A null id is sent to the delete as an empty string, so the parameter never carries a
            // null value.
            Session.Execute("delete from ReportCustomSetup where SysReportId=@SysReportId",
                new System.Data.SqlClient.SqlParameter("@SysReportId", sysReportId ?? string.Empty));
            foreach (ReportCustomSetup setup in list)
            {
                setup.SysReportId = sysReportId;
                Session.Insert(setup);
            }
        }
    }
}
