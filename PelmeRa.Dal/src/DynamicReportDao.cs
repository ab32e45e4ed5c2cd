/*
 * Builds an operator listing joined to branch, role and department names, and either returns it
 * directly or wraps it for paging through AutoPagerByTop.
 */
using LanteTec.Dal;
using ZalvoRa.Core;
using System;
using System.Data;
using System.Linq;
using System.Text;

namespace PelmeRa.Dal
{
    public class DynamicReportDao : BaseDao
    {
        public IDataReader ListByParamsD(IPagerInfo info, string sqlFilter)
        {
            StringBuilder strSql = new StringBuilder();
            // Both @@ placeholders are replaced with empty strings, so LoginDateTime and LoginIP
            // come back as ''. AppendFormat fills {0} with an empty string, so the Id condition
            // compares against ''. @@sqlFilter receives sqlFilter as raw SQL.
            string sql = @" select newid() as RowNum, '@@LoginDateTime' LoginDateTime,
                    '@@LoginIP' LoginIP,a.Id as Id,a.Name as Name,b.Name as BranchName,
                    e.Name as DepartmentName,c.Name as RoleName from Operator a
                   left join Branch b on b.Id = a.BranchId 
                   left join Role c on c.Id = a.RoleId
                   left join Department e on e.Id = a.DepartmentId
                  where a.Id='{0}' and @@sqlFilter";
 
            // strSql has just been created empty, so this branch always runs.
            if (strSql.ToString() == "")
            {
                string tempSql = sql.Replace("@@LoginDateTime", "").Replace("@@LoginIP", "");
                strSql.AppendFormat(tempSql, "");
            }
           
            strSql.Replace("@@sqlFilter", !string.IsNullOrEmpty(sqlFilter) ? sqlFilter : "");
            // With no pager info, the whole result is returned unpaged.
            if (info == null)
                return Context.GetRecordReader(strSql.ToString());
            AutoPagerByTop pager = new AutoPagerByTop(this.Context);
            // The query is wrapped as a derived table so the pager can sort on LoginDateTime and
            // key the pages on Id.
            SqlTable table = new SqlTable("select * from (" + strSql + ") a where 1=1 order by LoginDateTime desc ", null, "Id");
            table = pager.Convert(table, info);
            return Context.GetRecordReader(table);
        }
    }
}
