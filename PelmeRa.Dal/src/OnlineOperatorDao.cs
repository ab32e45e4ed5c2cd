/*
 * Builds a list of online operators from parallel lists of ids, login times and IPs. It emits one
 * Operator query per entry, joins them with union all, and runs the result directly or through
 * AutoPagerByTop for paging. List returns operator ids matched by a field filter.
 */
using LanteTec.Dal;
using ZalvoRa.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;


namespace PelmeRa.Dal
{
    public class OnlineOperatorDao : BaseDao
    {

        #region 按查询条件查到指定的记录
        /// <summary>
        /// 按查询条件查到指定的记录
        /// </summary>
        /// <param name="info">分页参数</param>
        /// <param name="SqlFilter">过滤条件</param>
        /// <param name="OnlineOperIDs">在线操作员ID</param>
        /// <param name="LoginDateTimes">登录时间</param>
        /// <param name="LoginIPs">登录IP</param>
        /// <returns>IDataReader</returns>
        public IDataReader ListByParamsD(IPagerInfo info,string SqlFilter,List<string > OnlineOperIDs, 
            List<DateTime> LoginDateTimes, List<string> LoginIPs)
        {
            StringBuilder strSql = new StringBuilder();
            List<SqlParameter> parameters = new List<SqlParameter>();
            // {0} becomes the entry index, so each branch binds its own @LoginIP{i} and
            // @OperId{i}; @@LoginDateTime and @@SqlFilter are text swapped in by Replace, not
            // parameters.
            string  strSqlBlank =" select newid() as RowNum, '@@LoginDateTime' LoginDateTime,\r\n"+
                                 "       @LoginIP{0} LoginIP,a.Id as Id,a.Name as Name,b.Name as BranchName,\r\n" +
                                 "       e.Name as DepartmentName,dbo.Sys_Fn_GetJoinedRoleName(a.Id) as RoleName from Operator a\r\n"+
                                 "       left join Branch b on b.Id = a.BranchId \r\n            "+
                                 "       left join Department e on e.Id = a.DepartmentId\r\n"+
                                 "       where a.Id=@OperId{0} and @@SqlFilter";
            // The three lists are read at the same index, so LoginDateTimes and LoginIPs need at
            // least as many entries as OnlineOperIDs.
            for (int i = 0; i < OnlineOperIDs.Count; i++)
            {
                // The time is inlined as yyyy-MM-dd HH:mm text, a form whose string order matches
                // time order for the later order by.
                string each = strSqlBlank.Replace("@@LoginDateTime", LoginDateTimes[i].ToString("yyyy-MM-dd HH:mm"));
                parameters.Add(new SqlParameter("@LoginIP" + i, LoginIPs[i] ?? ""));
                parameters.Add(new SqlParameter("@OperId" + i, OnlineOperIDs[i] ?? ""));
                if (i == 0)
                    strSql.AppendFormat(each, i);
                else
                    strSql.AppendFormat("union all " + each, i);
            }

            // With no operators one branch is still built, with an empty id and IP, so the query
            // keeps its shape and matches only an operator whose Id is empty.
            if (strSql.ToString() == "")
            {
                string strSqlnew = strSqlBlank.Replace("@@LoginDateTime", "");
                parameters.Add(new SqlParameter("@LoginIP0", ""));
                parameters.Add(new SqlParameter("@OperId0", ""));
                strSql.AppendFormat(strSqlnew, 0);
            }
            // Replace puts the same filter text into every union branch.
            strSql.Replace("@@SqlFilter", !string.IsNullOrEmpty(SqlFilter) ? SqlFilter : "");

            if (info == null)
            {
                return base.Context.GetRecordReader(strSql.ToString(), parameters.ToArray());
            }
            AutoPagerByTop pager = new AutoPagerByTop(base.Context);//pager是专门用于进行分页操作的派生类实例。

            string strSql1 = "select * from (";
            // The union is wrapped in a derived table so the pager can order the whole result by
            // LoginDateTime desc; "Id" is handed to SqlTable as its third argument.
            SqlTable table = new SqlTable(strSql1 + strSql.ToString() + ") a where 1=1 order by LoginDateTime desc ", parameters.ToArray(), "Id");

            table = pager.Convert(table, info);//这里使用了前面产生的pager实例的Convert方法，就形成了最终具有分页功能的sql语句，并放到table对象中。   
            return base.Context.GetRecordReader(table);//通过GetRecordReader方法返回。                     
        }
        #endregion


        public object[] List(string fieldname, string fieldvalue)
        {
            string SqlStr = "select id from Operator where 1=1 ";
            // AndQDoubleLike adds the field condition to the text by reference, after the base
            // where 1=1.
            SqlUtil.AndQDoubleLike(ref SqlStr, fieldname, fieldvalue);
            return base.Context.GetArray(SqlStr);
        }

    }
}
