/*
 * Returns the distinct item ids placed on the shelves named in a ';'-separated list of unique
 * strings.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using ZalvoRa.Core;

namespace PelmeRa.Dal.StockManage
{
    public partial class ItemShelfEntryDao
    {
        /// <summary>
        /// 货架(一个或多个, ';' 分隔的唯一码)上陈列的商品编码
        /// </summary>
        public IDataReader GetItemIds(string uniquenessStrs)
        {
            List<SqlParameter> ps = new List<SqlParameter>();
            List<string> names = new List<string>();
            foreach (string key in (uniquenessStrs ?? "").Split(';'))
            {
                // Blank pieces are skipped, such as the gap in "A;;B" or the piece after a
                // trailing ';'.
                if (key.Trim().Length == 0)
                {
                    continue;
                }
                // Parameters are named @U0, @U1 and so on, in order. For example, "A; B" gives
                // @U0='A' and @U1='B', with the values trimmed.
                names.Add("@U" + names.Count);
                ps.Add(new SqlParameter(names[names.Count - 1], key.Trim()));
            }
            if (names.Count == 0)
            {
                // When no names are left, the query becomes "in (null)", which matches no row. An
                // empty list therefore returns no items instead of invalid SQL.
                names.Add("null");
            }
            string sql = "select distinct ItemId from ItemShelfEntry where UniquenessStr in (" + string.Join(",", names) + ")";
            return Context.GetRecordReader(sql, ps.ToArray());
        }
    }
}
