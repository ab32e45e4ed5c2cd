/*
 * Lists the Branch rows visible to an operator, joining each to its region name and 'Property'
 * dictionary label and leaving out Property '9' branches. All four query methods start from the
 * same comma-join over Sys_Fn_Select_OperatorBranch(OperId). They differ only in extra filters: a
 * raw SqlFilter clause, a LIKE search on one or more columns, a POSFlag test or an excluded
 * branch. Values enter the text through EscapeSql and column names through QuoteColumn. When an
 * IPagerInfo is given, the query is wrapped as a subquery keyed on Id and passed to
 * AutoPagerByTop; with none, the whole result is read.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using LanteTec.Dal;
using ZalvoRa.Core;
using PelmeRa.Model;
using System.Data.SqlClient;

namespace PelmeRa.Dal
{
    public class PBranchDao : BaseDao
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal, for example
        /// O'Hare becomes O''Hare. Null becomes an empty string, which turns a LIKE test into '%%'.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Trims the name, doubles any ']' and wraps it in brackets: 'Na]me' becomes [Na]]me], and
        /// null gives [].
        /// </summary>
        private static string QuoteColumn(string name)
        {
            return "[" + (name ?? "").Trim().Replace("]", "]]") + "]";
        }

        /// <summary>
        /// 获取所有的部门数据
        /// </summary>
        /// <param name="info">分页对象</param>
        /// <param name="fieldName">字段名称</param>
        /// <param name="fieldValue">字段值</param>
        /// <param name="OperId">操作者的ID</param>
        /// <param name="SqlFilter">其他过滤条件</param>
        /// <returns></returns>
        public IDataReader listByParamsD(IPagerInfo info, string fieldName, string fieldValue, string OperId, string SqlFilter)
        {
            StringBuilder strBuilder = new StringBuilder();

            strBuilder.Append(@" select a.Id as Id , 
                                a.Name as Name, 
                                BranchRegion.Name AS BranchRegion,
                                DictTable.OptionName as Property
                           from Branch a ,");
            strBuilder.Append("         DictTable, ");
            strBuilder.Append("         BranchRegion, ");
            // OperId is escaped and inlined; the where clause below joins the function's BranchId
            // to a.Id to limit rows to the operator's branches.
            strBuilder.Append("         Sys_Fn_Select_OperatorBranch('" + EscapeSql(OperId) + "') as OperatorBranch ");
            strBuilder.Append("         where a.Id  = OperatorBranch.BranchId ");
            strBuilder.Append("         and a.Property = DictTable.OptionId ");
            strBuilder.Append("         and a.BranchRegion = BranchRegion.id ");
            strBuilder.Append("         and DictTable.DictType = 'Property' ");
            strBuilder.Append("         and a.Property <> '9'   ");

            // SqlFilter is appended unchanged after ' and ', so it must be a complete boolean SQL
            // expression.
            if (!string.IsNullOrEmpty(SqlFilter) && SqlFilter != "")
            {
                strBuilder.Append(" and " + SqlFilter);
            }

            // The search runs only when fieldName and fieldValue are both non-empty. A null
            // fieldName passes this test and then throws at Split.
            if (fieldName != "" && fieldValue != "")
            {

                // A name without ';' gives one item and a single LIKE; the name 'BranchRegion'
                // searches the region's name instead of a Branch column.
                string[] splitStrs = fieldName.Split(';');
                //添加查询条件
                if (splitStrs.Length == 1)
                {
                    if (fieldName == "BranchRegion")
                    {
                        strBuilder.Append("and BranchRegion.Name like '%" + EscapeSql(fieldValue) + "%' ");
                    }
                    else
                    {
                        strBuilder.Append("and a." + QuoteColumn(fieldName) + " like '%" + EscapeSql(fieldValue) + "%' ");
                    }
                }
                else if (splitStrs.Length > 1)
                {
                    // Several names are ORed inside one pair of parentheses, skipping blank items:
                    // 'Id;Name;' gives and ( a.[Id] like '%v%' or  a.[Name] like '%v%'). The
                    // BranchRegion check compares the untrimmed item, so ' BranchRegion' falls
                    // through to the Branch column [BranchRegion].
                    strBuilder.Append(" and (");
                    bool hasCondition = false;
                    for (int i = 0; i < splitStrs.Length; i++)
                    {
                        if (splitStrs[i].Trim().Length > 0)
                        {
                            if (hasCondition)
                            {
                                strBuilder.Append(" or ");
                            }
                            hasCondition = true;
                        }
                        if (splitStrs[i] == "BranchRegion")
                        {
                            strBuilder.Append(" BranchRegion.Name like '%" + EscapeSql(fieldValue) + "%' ");
                        }
                        else if (splitStrs[i].Trim().Length > 0)
                            strBuilder.Append(" a." + QuoteColumn(splitStrs[i]) + " like '%" + EscapeSql(fieldValue) + "%'");
                    }
                    strBuilder.Append(")");
                }
            }

            if (info == null)
            {
                return Context.GetRecordReader(strBuilder.ToString());
            }
            else
            {
                AutoPagerByTop pager = new AutoPagerByTop(Context);
                // Wraps the query as a subquery aliased a and hands it to AutoPagerByTop with Id
                // as the key column; the SqlTable returned by pager.Convert is the one actually
                // read.
                SqlTable table = new SqlTable("select * from (" + strBuilder.ToString() + ") a where 1=1", null, "Id");
                table = pager.Convert(table, info);
                return Context.GetRecordReader(table);
            }
        }

        /// <summary>
        /// 获取所有的VIP部门数据
        /// </summary>
        /// <param name="info">分页对象</param>
        /// <param name="fieldName">字段名称</param>
        /// <param name="fieldValue">字段值</param>
        /// <param name="OperId">操作者的ID</param>
        /// <param name="SqlFilter">其他过滤条件</param>
        /// <returns></returns>
        public IDataReader listByParamsVipD(IPagerInfo info, string fieldName, string fieldValue, string OperId, string SqlFilter)
        {
            StringBuilder strBuilder = new StringBuilder();

            strBuilder.Append(@" select a.Id as Id , 
                                a.Name as Name, 
                                BranchRegion.Name AS BranchRegion,
                                DictTable.OptionName as Property
                           from Branch a ,");
            strBuilder.Append("         DictTable, ");
            strBuilder.Append("         BranchRegion, ");
            strBuilder.Append("         Sys_Fn_Select_OperatorBranch('" + EscapeSql(OperId) + "') as OperatorBranch ");
            strBuilder.Append("         where a.Id  = OperatorBranch.BranchId ");
            strBuilder.Append("         and a.Property = DictTable.OptionId ");
            strBuilder.Append("         and DictTable.DictType = 'Property' ");
            strBuilder.Append("         and a.BranchRegion = BranchRegion.id ");
            // Adds POSFlag <> '0' to the shared filters. Unlike listByParamsD, fieldName is taken
            // as one column name, so 'Id;Name' is quoted as the single column [Id;Name].
            strBuilder.Append("         and a.Property <> '9' and a.POSFlag <> '0' ");


            if (!string.IsNullOrEmpty(SqlFilter) && SqlFilter != "")
            {
                strBuilder.Append(" and " + SqlFilter);
            }


            if (fieldName != "" && fieldValue != "")
            {
                if (fieldName == "BranchRegion")
                {
                    strBuilder.Append("and BranchRegion.Name like '%" + EscapeSql(fieldValue) + "%' ");
                }
                else
                {
                    strBuilder.Append("and a." + QuoteColumn(fieldName) + " like '%" + EscapeSql(fieldValue) + "%' ");
                }
            }

            if (info == null)
            {
                return Context.GetRecordReader(strBuilder.ToString());
            }
            else
            {
                AutoPagerByTop pager = new AutoPagerByTop(Context);
                SqlTable table = new SqlTable("select * from (" + strBuilder.ToString() + ") a where 1=1", null, "Id");
                table = pager.Convert(table, info);
                return Context.GetRecordReader(table);
            }
        }

        /// <summary>
        /// 获取除指定部门以外的部门数据
        /// </summary>
        /// <param name="info">分页对象</param>
        /// <param name="fieldName">字段名称</param>
        /// <param name="fieldValue">字段值</param>
        /// <param name="OperId">操作者的ID</param>
        /// <param name="SqlFilter">其他过滤条件</param>
        /// <param name="BranchId">排除的部门ID</param>
        /// <returns></returns>
        public IDataReader listByParamsDExceptSelf(IPagerInfo info, string fieldName,
            string fieldValue, string OperId, string SqlFilter, string BranchId)
        {
            StringBuilder strBuilder = new StringBuilder();

            strBuilder.Append(@" select a.Id as Id , 
                                a.Name as Name, 
                                BranchRegion.Name AS BranchRegion,
                                DictTable.OptionName as Property
                           from Branch a ,");
            strBuilder.Append("         DictTable, ");
            strBuilder.Append("         BranchRegion, ");
            strBuilder.Append("         Sys_Fn_Select_OperatorBranch('" + EscapeSql(OperId) + "') as OperatorBranch ");
            strBuilder.Append("         where a.Id  = OperatorBranch.BranchId ");
            strBuilder.Append("         and a.Property = DictTable.OptionId ");
            strBuilder.Append("         and DictTable.DictType = 'Property' ");
            strBuilder.Append("         and a.BranchRegion = BranchRegion.id ");
            // Excludes the branch BranchId; a null BranchId becomes '' and excludes no real
            // branch.
            strBuilder.Append("         and a.Property <> '9'   and a.Id<>'" + EscapeSql(BranchId) + "'");



            if (!string.IsNullOrEmpty(SqlFilter) && SqlFilter != "")
            {
                strBuilder.Append(" and " + SqlFilter);
            }

            if (fieldName != "" && fieldValue != "")
            {
                // With ';', only the first two names are searched, ORed together, and neither gets
                // the BranchRegion special case, so 'Id;Name;Tel' ignores Tel.
                if (fieldName.Contains(';'))
                {
                    string[] concStr = fieldName.Split(';');
                    strBuilder.Append(" and (a." + QuoteColumn(concStr[0]) + " like '%" + EscapeSql(fieldValue) + "%' ");
                    strBuilder.Append(" or a." + QuoteColumn(concStr[1]) + " like '%" + EscapeSql(fieldValue) + "%') ");
                }
                else
                {
                    if (fieldName == "BranchRegion")
                    {
                        strBuilder.Append("and BranchRegion.Name like '%" + EscapeSql(fieldValue) + "%' ");
                    }
                    else
                    {
                        strBuilder.Append("and a." + QuoteColumn(fieldName) + " like '%" + EscapeSql(fieldValue) + "%' ");
                    }
                }

            }

            if (info == null)
            {
                return Context.GetRecordReader(strBuilder.ToString());
            }
            else
            {
                AutoPagerByTop pager = new AutoPagerByTop(Context);
                SqlTable table = new SqlTable("select * from (" + strBuilder.ToString() + ") a where 1=1", null, "Id");
                table = pager.Convert(table, info);
                return Context.GetRecordReader(table);
            }
        }

        /// <summary>
        /// 获取所有的部门数据
        /// </summary>
        /// <param name="OperId">操作者的ID</param>
        /// <returns></returns>
        public IDataReader listGetBranch(string OperId)
        {
            StringBuilder strBuilder = new StringBuilder();

            // The same base query with no search, filter or paging.
            strBuilder.Append(@" select a.Id as Id , 
                                a.Name as Name, 
                                BranchRegion.Name AS BranchRegion,
                                DictTable.OptionName as Property
                           from Branch a ,");
            strBuilder.Append("         DictTable, ");
            strBuilder.Append("         BranchRegion, ");
            strBuilder.Append("         Sys_Fn_Select_OperatorBranch('" + EscapeSql(OperId) + "') as OperatorBranch ");
            strBuilder.Append("         where a.Id  = OperatorBranch.BranchId ");
            strBuilder.Append("         and a.Property = DictTable.OptionId ");
            strBuilder.Append("         and DictTable.DictType = 'Property' ");
            strBuilder.Append("         and a.BranchRegion = BranchRegion.id ");
            strBuilder.Append("         and a.Property <> '9' ");

            return Context.GetRecordReader(strBuilder.ToString());

        }
    }
}
