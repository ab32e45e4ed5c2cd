/*
 * Returns, for one module, each report group name with its FuncGroup and Primarykey joined by a
 * comma, ordered by FuncGroup then sort, as a reader passed to the caller.
 */
using System.Data;
using System.Data.SqlClient;
using LanteTec.Dal;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Report
{
    /// <summary>
    /// 自定义报表--主键映射数据持久化SQL
    /// </summary>
    public class ReportTableMapkeyDao : BaseDao
    {
        /// <summary>
        /// 获取统计分析表查询参数的分组，合并显示字段列表
        /// </summary>
        /// <param name="moduleId"></param>
        /// <returns></returns>
        public virtual IDataReader GetReportFuncGroupData(string moduleId)
        {
            // If either joined column is NULL, the combined value is NULL under SQL Server's
            // default concatenation setting.
            string sql = @"SELECT FuncGroup+','+Primarykey as FuncGroupPrimarykey ,ReportGroupName FROM ReportTableMapkey WHERE  SysModuleId=@ModuleId order by FuncGroup,sort ";

            return this.Context.GetRecordReader(sql, new SqlParameter[] { new SqlParameter("@ModuleId", moduleId ?? string.Empty) });
        }
    }
}
