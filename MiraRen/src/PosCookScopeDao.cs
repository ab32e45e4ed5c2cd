/*
 * Reads and rewrites the item lists of kitchen-print scopes in the base database. LoadPosCookScope
 * lists a scope's items with barcode and name. SavePosCookScope replaces a scope's rows inside one
 * transaction.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using JalnoVo;

namespace MiraRen
{
    /// <summary>
    /// 厨打范围: the items of one scope (PosCookScopeEntry, made by upgrade V10.1.4.20190415).
    /// </summary>
    public class PosCookScopeDao : SQLiteHelper
    {
        public PosCookScopeDao()
        {
            CreateConnectionString_Base();
        }

        public List<PosCookScopeEntry> LoadPosCookScope(string ScopeId)
        {
            List<PosCookScopeEntry> list = new List<PosCookScopeEntry>();
            // ItemId is right-trimmed before the join, so an id stored with trailing spaces still
            // matches Item.Id. The left join keeps an entry whose item is gone, without Barcode or
            // Name.
            string sql = @"select a.ScopeId, rtrim(a.ItemId) as ItemId, b.Barcode, b.Name
                             from PosCookScopeEntry a
                        left join Item b on b.Id = rtrim(a.ItemId)
                            where a.ScopeId=@ScopeId";
            using (IDataReader dr = ExecuteReader_Base(sql, new SQLiteParameter("@ScopeId", ScopeId)))
            {
                while (dr.Read())
                {
                    PosCookScopeEntry info = new PosCookScopeEntry();
                    info.ScopeId = GetString(dr["ScopeId"]);
                    info.ItemId = GetString(dr["ItemId"]);
                    info.Barcode = GetString(dr["Barcode"]);
                    info.ItemName = GetString(dr["Name"]);
                    list.Add(info);
                }
            }
            return list;
        }

        /// <summary>
        /// The items given become the whole scope printType.
        /// </summary>
        public bool SavePosCookScope(List<string> itemIdList, string printType)
        {
            SQLiteTransaction trans = GetTransaction_Base();
            try
            {
                // The delete shares the inserts' transaction: an empty list leaves the scope with
                // no items, and a failure partway keeps the old rows.
                ExecuteNonQuery_Base("delete from PosCookScopeEntry where ScopeId=@ScopeId", trans,
                    new SQLiteParameter[] { new SQLiteParameter("@ScopeId", printType) });
                foreach (string itemId in itemIdList)
                {
                    ExecuteNonQuery_Base("insert into PosCookScopeEntry(ScopeId,ItemId) values(@ScopeId,@ItemId)", trans,
                        new SQLiteParameter[] { new SQLiteParameter("@ScopeId", printType), new SQLiteParameter("@ItemId", itemId) });
                }
                return CommitTransaction_Base();
            }
            catch
            {
                // Any failing statement lands here, so the delete is undone and the caller gets
                // false.
                RollbackTransaction_Base();
                return false;
            }
        }
    }
}
