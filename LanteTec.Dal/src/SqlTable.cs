/*
 * Pairs SQL text with its SqlParameter array and an optional key column, with no setters after
 * construction. The two-argument constructor leaves KeyField null; AutoPagerByTop and
 * AutoPagerByRowNumber read KeyField as the paging key. Parameters may be null, and AutoPager then
 * skips placeholder renumbering.
 */
using System.Data.SqlClient;

namespace LanteTec.Dal
{
    /// <summary>
    /// 这是一个领域类，在数据访问逻辑层中查询构造出的表述类
    /// 这个类主要是区分 SQL 类型与非 SQL 类型。
    /// </summary>
    public class SqlTable
    {
        private string _Sql;
        private string _KeyField;
        private SqlParameter[] _Parameters;

        public SqlTable(string sql, SqlParameter[] parameters)
        {
            _Sql = sql;
            _Parameters = parameters;
        }
        public SqlTable(string sql, SqlParameter[] parameters, string keyField)
            : this(sql, parameters)
        {
            _KeyField = keyField;
        }

        public string KeyField
        {
            get
            {
                return _KeyField;
            }
        }
        public string Sql
        {
            get
            {
                return _Sql;
            }
        }
        public SqlParameter[] Parameters
        {
            get
            {
                return _Parameters;
            }
        }
    }
}
