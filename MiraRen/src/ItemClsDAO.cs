/*
 * Reads item classes (ItemCls) and keeps the whole table in a static list that all instances
 * share. CachedCls and NeedForceRefresh decide when EnsureCachedCls reloads that list. List,
 * GetParentList and GetClsListByParent read only the cached classes, together with the item list
 * in CacheInfo. The other methods query the database directly. These include a walk from a class
 * up to its root, a single-class load, stock-negative lookups, fresh-item classes and an Id/Name
 * filter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Quanerel.Core;
using VelleVel;
using JalnoVo;
using System.Linq;

namespace MiraRen
{
    public class ItemClsDAO : SQLiteHelper
    {
        private static List<ItemCls> cachedCls;
        private static bool _needForceRefresh = false;

        /// <summary>
        /// Reloads from the database when the list is null or empty, or when a refresh was
        /// requested. If the table has no rows, every read runs the query again.
        /// </summary>
        public static List<ItemCls> CachedCls
        {
            get
            {
                if (cachedCls == null || cachedCls.Count == 0 || _needForceRefresh)
                {
                    EnsureCachedCls();
                }
                return cachedCls;
            }
            set { cachedCls = value; }
        }

        /// <summary>
        /// 是否需要立即刷新缓存
        /// </summary>
        public static bool NeedForceRefresh
        {
            get => _needForceRefresh;
            // Setting true reloads at once. EnsureCachedCls then clears the flag, so the next
            // CachedCls read does not reload a second time.
            set
            {
                _needForceRefresh = value;
                if (value)
                {
                    EnsureCachedCls();
                }
            }
        }

        public ItemClsDAO()
        {
            CreateConnectionString_Base();
        }

        private static void EnsureCachedCls()
        {
            // cachedCls is replaced by a new empty list before the rows are read and is filled in
            // place.
            cachedCls = new List<ItemCls>();
            // A null or 0 SortLevel is read as 10000. For example, an unset class gets 10000 while
            // one set to 3 keeps 3.
            string sql = @" Select Id,Name,ParentId,PosSale,Level,(case ifnull(SortLevel,0) when 0 then 10000 else SortLevel end ) as SortLevel,PosKitchenPrint  From ItemCls  order by Id asc ";
            using (IDataReader dr = ExecuteReader_Base(sql))
            {
                while (dr.Read())
                {
                    ItemCls item = new ItemCls();
                    item.Id = GetString(dr["Id"]);
                    item.ItemClsName = GetString(dr["Name"]);
                    item.ParentId = GetString(dr["ParentId"]);
                    item.PosSale = GetString(dr["PosSale"]);
                    item.Level = GetString(dr["Level"]);
                    item.SortLevel = GetInt32(dr["SortLevel"]);
                    item.PosKitchenPrint = GetString(dr["PosKitchenPrint"]);
                    cachedCls.Add(item);
                }
            }
            // The flag is cleared only after a load that did not throw.
            _needForceRefresh = false;
        }

        public List<ItemCls> List()
        {
            return CachedCls;
        }

        /// <summary>
        /// 从鲜品中获取分类列表
        /// </summary>
        /// <param name="branchNo"></param>
        /// <returns></returns>
        public DataTable GetItemClsFromFreshGood(string branchNo)
        {
            //1、获取出鲜品
            string Item_sql = @" select ItemClsId
                                    from Item 
                                   where item.ItemStatus <> '2' and   
                                        (item.ValuationFlag='1' OR item.ValuationFlag='2')         ";
            // A branch filter keeps an item in three cases: the branch's ManageScope is empty, the
            // item's Id is in the scope's entries, or the item's ParentId is in them. Quotes in
            // branchNo are doubled before the value is inserted.
            if (!string.IsNullOrEmpty(branchNo))
            {
                Item_sql += string.Format(@"and ((SELECT ManageScope FROM Branch WHERE Id='{0}')=''
				                            OR 
				                            ( Item.Id IN( SELECT ItemId FROM Branch a
														                            LEFT join BranchManageScope b ON a.ManageScope=b.Id
														                            LEFT JOIN BranchManageScopeEntry c ON b.Id=c.ScopeId
																				    WHERE rtrim(a.Id)='{0}'  ) )
                                            or 
                                            (Item.ParentId IN( SELECT ItemId FROM Branch a
														                            LEFT join BranchManageScope b ON a.ManageScope=b.Id
														                            LEFT JOIN BranchManageScopeEntry c ON b.Id=c.ScopeId
																				    WHERE rtrim(a.Id)='{0}'))
                                            )"
                    , Quanerel.Core.BaseUtil.VarToStr(branchNo).Trim().Replace("'", "''"));
            }
            // Grouping gives one row per distinct ItemClsId that holds a matching item.
            Item_sql += "  group by ItemClsId ";

            //2、查找对应的分类
            string cls_sql =
                @"    select itemcls.Id,itemcls.Name from (" + Item_sql + ") as T  inner join itemcls on T.ItemClsId like itemcls.id||'%' " +
                            @"Group by itemcls.Id,itemcls.Name";

            return ExecuteDataTable_Base(cls_sql);
        }

        public List<ItemCls> GetParentList()
        {
            // Top-level classes are those with an empty ParentId, ordered by Id.
            var topCategories = CachedCls.Where(item => item.ParentId == "").OrderBy(item => item.Id).ToList();
            if (topCategories != null && topCategories.Count > 0)
            {
                // Each cached item's class id is cut to the length of the first top-level Id,
                // which gives the top-level code it belongs to. This assumes all top-level Ids
                // have that length and no item class id is shorter. Top-level classes with no
                // items are then dropped. For example, with tops "01" and "02" and items only
                // under "0103", only "01" remains.
                var childs = CacheInfo.ItemList.AsParallel().GroupBy(a => a.ItemClsId.Substring(0, topCategories[0].Id.Length)).Select(a => a.Key).ToList();
                topCategories = topCategories.Where(c => childs.Contains(c.Id)).ToList();
            }
            return topCategories;
        }

        public List<ItemCls> GetClsListByParent(string Id)
        {
            // With a comma placed in front, the test matches class ids that start with Id, and the
            // class equal to Id is left out. The result is the distinct descendant class ids that
            // directly hold items.
            var itemList = CacheInfo.ItemList.AsParallel().Where(a => ("," + a.ItemClsId).Contains("," + Id) && a.ItemClsId != Id).GroupBy(a => a.ItemClsId).Select(a => a.Key).ToList();
            // Reads through CachedCls, so the cache is loaded or refreshed first when needed.
            return CachedCls.Where(c => itemList.Contains(c.Id)).ToList();
        }

        public List<ItemCls> GetClsListByChild(string Id)
        {
            var parentId = Id;
            var clsList = new List<ItemCls>();
            while (!string.IsNullOrEmpty(parentId))
            {
                // Each pass reads one class and moves to its ParentId. The list therefore runs
                // from the given class up to its root. For example, "010203" gives 010203, 0102,
                // 01.
                string sql = "SELECT Id,Name,ParentId FROM ItemCls WHERE Id='{0}' ";
                string currentId = parentId;
                // Clearing parentId before reading ends the loop when no row is found or the root
                // has an empty ParentId.
                parentId = string.Empty;

                using (IDataReader dr = ExecuteReader_Base(string.Format(sql, currentId.Replace("'", "''"))))
                {
                    while (dr.Read())
                    {
                        parentId = GetString(dr["ParentId"]);
                        var cls = new ItemCls
                        {
                            Id = GetString(dr["Id"]),
                            ItemClsName = GetString(dr["Name"]),
                            ParentId = parentId
                        };

                        clsList.Add(cls);
                    }
                }
            }


            return clsList;
        }
        public ItemCls Load(string Id)
        {
            string sql = string.Format(@" select Id,
                                                    Name,
                                                    ParentId,
                                                    Level,
                                                    PosSale,
                                                    StockNegative,
                                                    EnquiryFlag
                                               from ItemCls where Id='{0}' ", (Id ?? string.Empty).Replace("'", "''"));
            // An ItemCls object is returned even when no row matches; its fields are left at their
            // defaults. If several rows match, the last one wins.
            ItemCls itemCls = new ItemCls();
            using (IDataReader dr = ExecuteReader_Base(sql))
            {

                while (dr.Read())
                {
                    itemCls.Id = BaseUtil.VarToStr(dr["Id"]);
                    itemCls.ItemClsName = BaseUtil.VarToStr(dr["Name"]);
                    itemCls.ParentId = BaseUtil.VarToStr(dr["ParentId"]);
                    itemCls.Level = BaseUtil.VarToStr(dr["Level"]);
                    itemCls.PosSale = BaseUtil.VarToStr(dr["PosSale"]);
                    itemCls.StockNegative = BaseUtil.VarToStr(dr["StockNegative"]);
                    itemCls.EnquiryFlag = BaseUtil.VarToStr(dr["EnquiryFlag"]);
                }
            }

            return itemCls;
        }

        public DataTable GetClsStockNegativeByClsIds(string clsIds)
        {
            // clsIds is expected as ids joined by "','", for example "01','02". Each part has its
            // quotes doubled, and the parts are rejoined so the IN list becomes ('01','02'). A
            // null input gives ('').
            string quotedIds = string.Join("','", (clsIds ?? string.Empty)
                .Split(new[] { "','" }, StringSplitOptions.None)
                .Select(id => id.Replace("'", "''"))
                .ToArray());
            string sql = string.Format(@" select Id,StockNegative from ItemCls 
                                             where Id in ('{0}') ", quotedIds);
            return ExecuteDataTable_Base(sql);
        }

        /// <summary>
        /// 根据条件从本店分类信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public DataTable GetItemCls(string id, string name)
        {
            string everylistsql = string.Empty;
            // Same filter building as for brands: each non-empty argument adds one condition on Id
            // or Name.
            if (!BaseUtil.IsEmpty(id))
            {
                SqlUtil.AndQDoubleLike(ref everylistsql, "Id", id);
            }

            if (!BaseUtil.IsEmpty(name))
            {
                SqlUtil.AndQDoubleLike(ref everylistsql, "Name", name);
            }
            string sql = string.Format(@" SELECT Id,Name FROM ItemCls where 1=1 {0}", everylistsql);
            return ExecuteDataTable_Base(sql);
        }

    }
}
