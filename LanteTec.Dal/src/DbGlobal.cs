/*
 * Provides a static method that takes SQL text with a DbParameter array and loops over the array.
 */
namespace LanteTec.Dal
{
    public class DbGlobal
    {
        #region 下面是用来支持跟踪 SQL 的
        public static void TraceSqlAndParams(string sql, DbParameter[] parameters)
        {
            int i = -1;
            for(i=0; i<parameters.Length; i++)
            {}
        }
        #endregion
    }
}
