/*
 * Reads report table mapping data. Function groups for a module come from ReportTableMapkeyDao as
 * a DataTable, while the mapped columns for a key are loaded as entities by Session.ListBy, which
 * matches on the Primarykey field.
 */
using System.Collections.Generic;
using System.Data;
using PelmeRa.Dal.Report;
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 报表表账簿映射 业务逻辑
    /// </summary>
    public partial class ReportTableMapkeyBiz : EntityBiz<ReportTableMapkeyBiz, ReportTableMapkey>
    {
        /// <summary>模块下的报表功能分组</summary>
        public virtual DataTable GetReportFuncGroupData(string moduleId)
        {
            return DbUtil.ConvertTable(Get<ReportTableMapkeyDao>().GetReportFuncGroupData(moduleId));
        }

        /// <summary>某主键(表账簿)下的映射列</summary>
        public virtual List<ReportTableMapkey> GetTableMapkeyData(string primarykey)
        {
            return Session.ListBy<ReportTableMapkey>("Primarykey", primarykey);
        }
    }
}
