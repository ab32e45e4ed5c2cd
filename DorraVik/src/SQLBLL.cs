/*
 * Static and instance entry points over SQLDAO: the two static methods commit or roll back its
 * transaction. Search and RunSql hand raw SQL text straight through, so the caller builds the
 * whole statement.
 */
using System.Data;
using MiraRen;
namespace DorraVik
{
    public class SQLBLL
    {
        public static void SubmitTran()
        {
            SQLDAO.SubmitTran();
        }

        public static void RollTran()
        {
            SQLDAO.RollTran();
        }

        //======================动态执行查询sql，可跨底层==========================//
        public DataTable Search(string sql)
        {
            return new SQLDAO().Search(sql);
        }

        /// <summary>
        /// 执行sql
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public bool RunSql(string sql)
        {
            return new SQLDAO().RunSql(sql);
        }

    }
}
