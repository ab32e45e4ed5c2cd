/*
 * Deletes StockTarget rows by a comma-separated list of FlowId values.
 */
namespace PelmeRa.Dal.StockManage
{
    using LanteTec.Dal;
    using ZalvoRa.Core;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Runtime.CompilerServices;

    public class StockTargetDao : BaseDao
    {
        // Methods
        public int MultiDel(string keys)
        {
            // Each comma-separated key is passed through SqlUtil.GetSQLValue and the results are
            // rejoined for the IN list. An empty string still yields one value, and null keys
            // throw on Split.
            keys = string.Join(",", Enumerable.Select<string, string>(keys.Split(new char[] { ',' }), new Func<string, string>(SqlUtil.GetSQLValue)));
            string sql = string.Format("DELETE StockTarget WHERE FlowId IN ({0})", keys);
            return base.Context.Execute(sql, new SqlParameter[0]);
        }
    }
}
