/*
 * Reads item brands from the ItemBrand table through the SQLiteHelper base class. List maps every
 * row to an ItemBrand object. GetItemBrand builds an optional Id/Name filter and returns the
 * matching rows as a DataTable.
 */
using JalnoVo;
using System.Collections.Generic;
using System.Data;
using Quanerel.Core;

namespace MiraRen
{
    public class ItemBrandDAO : SQLiteHelper
    {
        public ItemBrandDAO()
        {
            CreateConnectionString_Base();
        }
        public List<ItemBrand> List()
        {
            List<ItemBrand> list = new List<ItemBrand>();
            string sql = @" Select Id,Name From ItemBrand ";
            using (IDataReader dr = ExecuteReader_Base(sql))
            {
                while (dr.Read())
                {
                    ItemBrand item = new ItemBrand();
                    item.Id = GetString(dr["Id"]);
                    item.ItemBrandName = GetString(dr["Name"]);
                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// 根据条件从本店品牌信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public DataTable GetItemBrand(string id, string name)
        {
            string everylistsql = string.Empty;
            // Each non-empty argument makes SqlUtil.AndQDoubleLike add one condition on its column
            // to everylistsql. If both are empty, the filter stays empty.
            if (!BaseUtil.IsEmpty(id))
            {
                SqlUtil.AndQDoubleLike(ref everylistsql, "Id", id);
            }

            if (!BaseUtil.IsEmpty(name))
            {
                SqlUtil.AndQDoubleLike(ref everylistsql, "Name", name);
            }
            // "where 1=1" lets the appended fragment be added as is, whether it holds zero, one or
            // two conditions.
            string sql = string.Format(@" SELECT Id,Name FROM ItemBrand where 1=1 {0}", everylistsql);
            return ExecuteDataTable_Base(sql);
        }

    }
}
