/*
 * Deletes custom report definitions and single custom columns across the report setup tables, and
 * looks up which custom reports use a column. DeleteCustomProperty removes a column code from
 * every report at once. DeleteCustomReport clears the rows tied to one report. GetCustomData
 * returns the reports, and their URLs, that use a code.
 */
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Report
{
    /// <summary>
    /// 自定义报表的数据持久化类
    /// </summary>
    public class ReportTableStrSqlDao:BaseDao
    {
        /// <summary>
        /// 删除自定义统计表的某个列名
        /// </summary>
        /// <param name="code"></param>
        public virtual void DeleteCustomProperty(string code)
        {
            // There is no report filter: the code is removed from SysReportSetup, SysReportCondi
            // and ReportCustomSetup for every report, with the statements sent as one batch.
            string  sql = @"delete FROM    dbo.SysReportSetup WHERE ColumnCode=@Code";
            sql += " delete FROM  dbo.SysReportCondi WHERE ParamName=@Code";
            sql += " delete FROM   dbo.ReportCustomSetup WHERE ColumnCode=@Code";
            Context.Execute(sql, new SqlParameter[] { new SqlParameter("@Code", code ?? string.Empty) });
        }

        /// <summary>
        /// 删除该报表相关数据
        /// </summary>
        /// <param name="rptId"></param>
        public virtual void DeleteCustomReport(int id,string rptId)
        {
            string sql = "delete from SysReportCondi where sysreportid=@RptId;  ;";
            sql += " delete from sysreportsetup where sysreportid=@RptId;";
            sql += "delete from ReportCustomSetup where sysreportid=@RptId; ";
            sql += "delete from sysReport where id=@RptId; ";
            // ReportTableStrSql is keyed by the int id formatted into {0}, while the other tables
            // use the string rptId parameter.
            sql += "delete from ReportTableStrSql where id='{0}'; ";
            sql += "delete from SysReportTotalCol where sysreportid=@RptId; ";
            sql += "delete from sysreportview where sysreportid=@RptId; ";
            sql += "delete from SysReportColSetting where sysreportid=@RptId; ";
            Context.Execute(string.Format(sql,id), new SqlParameter[] { new SqlParameter("@RptId", rptId ?? string.Empty) });
        }

        /// <summary>
        /// 获取自定义的统计表数据
        /// </summary>
        /// <param name="code"></param>
        public virtual DataTable GetCustomData(string code)
        {
            // The left join keeps setup rows that have no ReportTableStrSql match, giving them a
            // NULL FuncUrl.
            string sql = @"SELECT  s.SysReportId,sq.FuncUrl FROM   dbo.ReportCustomSetup s 
                               LEFT JOIN  dbo.ReportTableStrSql sq ON s.SysReportId = sq.Reportid WHERE s.ColumnCode=@Code";

            return DbUtil.ConvertTableFromReader(Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@Code", code ?? string.Empty) }));
        }
    }
}
