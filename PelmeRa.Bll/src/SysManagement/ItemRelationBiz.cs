/*
 * Lists item relations from a SQL filter, looks up one item id, inserts pairs taken from a
 * DataTable and returns sale statistics. Each step is delegated to ItemRelationDao.
 */
namespace PelmeRa.Bll.SysManagement{
    using System;
    using System.Data;
    using System.Collections.Generic;
    using PelmeRa.Model.SysManagement;
    using PelmeRa.Dal.SysManagement;
    using PelmeRa.Dal;
    using LanteTec.Bll;
    using ZalvoRa.Core;
    /// <summary>
    /// 联销维护表业务逻辑
    /// </summary>
    public class ItemRelationBiz : EntityBiz<ItemRelationBiz, ItemRelation> {
        /// <summary>
        /// 指向性关联存储过程
        /// </summary>
        public virtual List<ItemRelation> SelectItemRelation(EntityParams o) {
            return Session.ListFromFree<ItemRelation>(Get<ItemRelationDao>().SelectItemRelationDao(o.SqlFilter));
        }
        public virtual string GetItemId(string str) {
            // Returns the first column of the first row as text, or null when the lookup yields no
            // rows.
            if (DbUtil.ConvertTable(Get<ItemRelationDao>().GetItemId(str)).Rows.Count != 0) {
                return DbUtil.ConvertTable(Get<ItemRelationDao>().GetItemId(str)).Rows[0][0].ToString();
            }
            else {
                return null;
            }
        }

        public virtual void InsertMList(System.Data.DataTable dt) {
            foreach (System.Data.DataRow row in dt.Rows) {

                // Every row must have ItemIdTop and ItemId columns, or the DataRow indexer throws.
                // Both values are trimmed, and a DBNull becomes an empty string through ToString.
                Get<ItemRelationDao>().ItemRelationInsert(row["ItemIdTop"].ToString().Trim(), row["ItemId"].ToString().Trim());
            }
        }
        public virtual System.Data.DataTable GetSaleStat() {
            return DbUtil.ConvertTable(Get<ItemRelationDao>().GetSaleStat());
        }

    }
}
