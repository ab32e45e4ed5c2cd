/*
 * Runs SQL text with no parameters through the base helper: Search returns the resulting rows,
 * RunSql reports whether any row changed, and the static SubmitTran and RollTran pass straight to
 * the base commit and rollback.
 */
using System.Data;
using System.Data.SQLite;
using Quanerel.Core;


namespace MiraRen
{
    public class SQLDAO : SQLiteHelper
    {
        public SQLDAO()
        {
            CreateConnectionString_Base();
        }

        public static void SubmitTran()
        {
            CommitTransaction_Base();
        }

        public static void RollTran()
        {
            RollbackTransaction_Base();
        }

        public DataTable Search(string sql)
        {
            return ExecuteDataTable_Base(sql, null);
        }

        public bool RunSql(string sql)
        {
            return ExecuteNonQuery_Base(sql, null) > 0;
        }

    }
}
