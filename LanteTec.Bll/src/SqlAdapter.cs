/*
 * Converts a few database-specific SQL fragments behind ISqlAdapter. The base class throws for
 * each of them, and the SQL Server and Access subclasses supply the identity query, the join text
 * and the null test.
 */
using System;

namespace LanteTec.Bll
{
    /// <summary>
    /// Data base sql syntax transfer
    /// </summary>
    public class SqlAdapter : ISqlAdapter
    {

        public virtual string GetAutoInc(string sourceTable)
        {
            throw new Exception("SqlAdapter not implements GetAutoIncSql!");
        }
        public virtual string GetJoinTable(string joinMode,string sourceTable, string destTable, string condition)
        {
            throw new Exception("SqlAdapter not implements GetJoinTable!");
        }
        public virtual string IsNull(string fieldName)
        {
            throw new Exception("SqlAdapter not implements IsNull!");
        }
    }

    public class MSSQLSERVERSqlAdapter : SqlAdapter
    {
        public override string GetAutoInc(string sourceTable)
        {
            // @@IDENTITY returns the last identity generated on the current connection, so the
            // table name is not used.
            return "select @@IDENTITY";
        }
        public override string GetJoinTable(string joinMode, string sourceTable, string destTable, string condition)
        {
            // The arguments are placed as source, mode, destination and condition: ("left join",
            // "A", "B", "A.x=B.x") gives "A left join B on A.x=B.x".
            return string.Format("{0} {3} {1} on {2}", sourceTable, destTable, condition, joinMode) ;
        }
        public override string IsNull(string fieldName)
        {
            return fieldName + " is null ";
        }
    }
    public class MSACCESSSqlAdapter : SqlAdapter
    {
        public override string GetAutoInc(string sourceTable)
        {
            return "select @@identity";
        }
        public override string GetJoinTable(string joinMode, string sourceTable, string destTable, string condition)
        {
            // The source is wrapped in parentheses unless it ends in " a". "T a" stays bare, while
            // an earlier join text such as "T a left join U b on c" becomes "(T a left join U b on
            // c)" before the next join is appended.
            string s = "("+sourceTable+")";
            if (sourceTable.EndsWith(" a"))
            {
                s = sourceTable;
            }
             return string.Format("{0} {3} {1} on {2}", s , destTable, condition, joinMode);
        }
        public override string IsNull(string fieldName)
        {
            return fieldName + " is null ";
        }
    }
}
