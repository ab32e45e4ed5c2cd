/*
 * Stores report relations as pairs (AReportId, BReportId) and treats them as undirected. Listing
 * finds the partner report on either side of each pair and joins it to SysReport and SysFunc to
 * get the function id, name and group. Deleting removes every pair that contains the report on
 * either side. The report id is embedded in the SQL text through SqlUtil.GetSQLValue.
 */
using System;
using ZalvoRa.Core;
using LanteTec.Dal;
using System.Data;

namespace PelmeRa.Dal.NewReport
{
    /// <summary>
    /// SysReportRelated的数据操作类
    /// </summary>
    public class SysReportRelatedDao : BaseDao
    {
        /// <summary>
        /// 根据报表Id，查询报表关联的关联表
        /// </summary>
        /// <param name="ReportId">报表Id</param>
        public IDataReader ListByReportId(string ReportId)
        {
            // The union collects the partner from both directions. Example: rows 1 (A=R, B=S) and
            // 2 (A=T, B=R) give S with RltId 1 and T with RltId 2, ordered by RltId. A partner
            // with no SysReport row, or whose FuncNo has no SysFunc row, is dropped by the join.
            string strSql = @"select func.Id As FuncId,func.Name as FuncName,func.FuncGroupId as FuncGroupId,Rpt.Id ReportId
                             from SysFunc func,SysReport Rpt,(select Id RltId,BReportId ReportId 
                                                                from SysReportRelated 
                                                               where AReportId=" + SqlUtil.GetSQLValue(ReportId) + @"
                                                               union 
                                                              select Id RltId,AReportId ReportId 
                                                                from SysReportRelated 
                                                               where BReportId=" + SqlUtil.GetSQLValue(ReportId) + @") Rlt   
                            where func.Id=Rpt.FuncNo and Rlt.ReportId=Rpt.Id order by Rlt.RltId";
            return Context.GetRecordReader(strSql);
        }

        /// <summary>
        /// 根据报表Id，删除报表关联表
        /// </summary>
        /// <param name="ReportId">报表Id</param>
        public void DeleteRptRelateds(string ReportId)
        {
            // The same embedded value fills both {0} placeholders, so pairs are removed whichever
            // side the report is on.
            Context.Execute(String.Format("delete from SysReportRelated where AReportId={0} or BReportId={0}",
                            SqlUtil.GetSQLValue(ReportId)));
        }
    }
}
