/*
 * Returns every row and column of the ts_t_transtype_info table from the base database as a
 * DataTable, with no filter or ordering.
 */
using System.Data.SQLite;
using JalnoVo;
using System.Data;

namespace MiraRen
{
    public class TranstypeInfoDao : SQLiteHelper
    {
        public TranstypeInfoDao()
        {
            SQLiteHelper.CreateConnectionString_Base();
        }

        public DataTable SelectAll()
        {
            string strSql = @" select * from ts_t_transtype_info ";
            return SQLiteHelper.ExecuteDataTable_Base(strSql, null);
        }

    }
}
