/*
 * Keeps the item categories granted to a card class in VipClsItemClsGrant, and the class's
 * SuperItemClsGrantFlag, in step. The list overload synchronises: it deletes grants not in the
 * list, inserts missing ones, and sets the flag to '1'. An empty list deletes all grants and
 * leaves the flag as it was. The string overload sets the flag to '0' for an empty string;
 * otherwise it inserts grants for listed ids found in ItemCls and sets the flag to '1'.
 */
using System.Collections.Generic;
using System.Text;
using LanteTec.Dal;
using System.Data.SqlClient;
using ZalvoRa.Core;

namespace PelmeRa.Dal.Vip
{
    public class VipClsItemClsGrantDao : BaseDao
    {
        public void Save_Before(string key, List<string> ItemClsId)
        {
            StringBuilder itemClsIds = new StringBuilder();
            StringBuilder sql = new StringBuilder();
            Context.SetTimeout(120);
            for (int i = 0; i < ItemClsId.Count; i++)
            {
                string branch = ItemClsId[i];

                itemClsIds.Append("," + SqlUtil.GetSQLValue(branch));
                // Each insert is guarded by if not exists. If C01 is already granted and the list
                // is C01,C02, only C02 is inserted.
                sql.Append("if not exists(select 1 from VipClsItemClsGrant where VipClsId=" + SqlUtil.GetSQLValue(key) +
                    " and ItemClsId =" + SqlUtil.GetSQLValue(branch) + ")insert into VipClsItemClsGrant(VipClsId,ItemClsId)" +
                            "values(" + SqlUtil.GetSQLValue(key) + "," + SqlUtil.GetSQLValue(branch) + ")");
            }
            if (itemClsIds.Length > 0)
            {
                // Runs before the inserts, so after both steps the class holds the listed ids and
                // no others.
                Context.Execute("delete from VipClsItemClsGrant where VipClsId=" + SqlUtil.GetSQLValue(key) +
                        " and ItemClsId not in(" + itemClsIds.ToString().Substring(1) + ")");
                Context.Execute(sql.ToString());

                Context.Execute("update  VipCls set SuperItemClsGrantFlag='1' where Id=@Id", new SqlParameter("@Id", key ?? ""));
            }
            else
            {
                Context.Execute("delete from VipClsItemClsGrant where VipClsId=" + SqlUtil.GetSQLValue(key));
            }
        }

        public void Save_Before(string key, string ItemClsIds = "")
        {
            if (ItemClsIds == "")
            {
                Context.Execute("update  VipCls set SuperItemClsGrantFlag='0' where Id=@Id", new SqlParameter("@Id", key ?? ""));
            }
            else
            {
                StringBuilder ids = new StringBuilder();
                foreach (string id in ItemClsIds.Split(','))
                {
                    // Spaces, surrounding single quotes and doubled quotes are removed before
                    // GetSQLValue quotes the id again, so C01 and 'C01' give the same literal.
                    ids.Append("," + SqlUtil.GetSQLValue(id.Trim().Trim('\'').Replace("''", "'")));
                }
                // Listed ids that are not in ItemCls produce no row through this select.
                Context.Execute("insert into VipClsItemClsGrant(VipClsId,ItemClsId)  select " + SqlUtil.GetSQLValue(key) + ",Id from ItemCls where id in (" + ids.ToString().Substring(1) + ")");
                Context.Execute("update  VipCls set SuperItemClsGrantFlag='1' where Id=@Id", new SqlParameter("@Id", key ?? ""));
            }
        }


        public void delete(string VipClsId)
        {
            Context.Execute("delete from VipClsItemClsGrant where VipClsId=" + SqlUtil.GetSQLValue(VipClsId));
        }
    }
}
