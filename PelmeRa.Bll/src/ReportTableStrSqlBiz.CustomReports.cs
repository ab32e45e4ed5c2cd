/*
 * Creates, deletes and regenerates custom reports. Saving inserts the entity and then re-reads it,
 * so the caller gets the stored record. Deleting goes to ReportTableStrSqlDao, and regenerating
 * runs Rpt_Pr_Get_RptStrSqlCustom with the report id and function URL.
 */
using LanteTec.Bll;
using PelmeRa.Dal.Report;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    public partial class ReportTableStrSqlBiz
    {
        /// <summary>新建自定义报表，返回保存后的记录(带库生成的 Id)</summary>
        [Transaction]
        public virtual ReportTableStrSql SaveReportTableStrSql(ReportTableStrSql entity)
        {
            Session.Insert(entity);
            // The re-read uses Reportid rather than the generated Id, so Reportid must identify
            // the new record.
            return Session.SearchBy<ReportTableStrSql>("Reportid", entity.Reportid);
        }

        /// <summary>删除自定义报表(表账簿配置、报表、菜单)</summary>
        public virtual void DeleteCustomReport(int id, string rptId)
        {
            Get<ReportTableStrSqlDao>().DeleteCustomReport(id, rptId);
        }

        /// <summary>按报表列结构重新生成自定义报表的查询语句</summary>
        public virtual void UpdateReportCustomStrSql(string sysReportId, string funcUrl)
        {
            Rpt_Pr_Get_RptStrSqlCustom proc = new Rpt_Pr_Get_RptStrSqlCustom();
            proc.SysReportId = sysReportId;
            proc.funcUrl = funcUrl;
            Session.ExecProc(proc);
        }
    }
}
