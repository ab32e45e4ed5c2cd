/*
 * Builds SQL text for generic lookups and one update, runs it through the inherited Context, and
 * returns open readers or affected-row counts. GetPickNamesByIds normalises a comma-separated id
 * list before querying, while GetDataTable places the caller's table name and filter into the
 * query exactly as given.
 */
using LanteTec.Dal;
using ZalvoRa.Core;
using System;
using System.Data;

namespace PelmeRa.Dal
{
    public class CommonDao : BaseDao
    {
        public IDataReader GetPickNamesByIds(string tableName,string fieldName,string ids)
        {
            // Each id is trimmed and loses one pair of enclosing single quotes, with doubled inner
            // quotes turned back into single ones. It is then re-escaped, so " 'a''b' " ends up as
            // a''b and is quoted as 'a''b'.
            string[] idList = ids.Split(',');
            string[] quotedIds = new string[idList.Length];
            for (int i = 0; i < idList.Length; i++)
            {
                string id = idList[i].Trim();
                if (id.Length > 1 && id[0] == '\'' && id[id.Length - 1] == '\'')
                    id = id.Substring(1, id.Length - 2).Replace("''", "'");
                idList[i] = id.Replace("'", "''");
                quotedIds[i] = "'" + idList[i] + "'";
            }
            // Ordering uses the charindex of ",Id," inside ",id1,id2,...,", so rows come back in
            // list order; for ids "B,A", B sits at position 1 and A at position 3.
            string Sql = string.Format(@"SELECT {0} FROM {1} WHERE Id IN ({2}) Order By charindex(','+ Rtrim(Id) +',', ',{3},')", fieldName, tableName, string.Join(",", quotedIds), string.Join(",", idList));
            return Context.GetRecordReader(Sql);
        }
        /// <summary>
        /// 获得通用表数据集
        /// </summary>
        /// <returns></returns>
        public IDataReader GetDataTable(string tableName, string SqlFilter)
        {
            string Sql = string.Format(@"SELECT * FROM {0} as a WHERE {1}", tableName, SqlFilter);
            return Context.GetRecordReader(Sql);
        }

        public int UpdateMacAddrLoginDate(string macAddr)
        {
            try
            {
                // SqlUtil.GetSQLValue renders the address as a SQL literal; the return value is
                // the number of rows whose LastLoginDate was set to the server's current time.
                string sql = string.Format(@"update SysMacAddr set LastLoginDate=getdate() where MacAddr={0}", SqlUtil.GetSQLValue(macAddr));
                return Context.Execute(sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
