/*
 * Business layer for item categories (ItemCls). It wraps session lookups, stored-procedure checks
 * and ItemClsDao queries, and turns DAO readers into DataTables or lists for callers. Existence
 * and duplicate-name checks normalize their inputs with BaseUtil.VarToStr before searching.
 * Several queries build SQL filter text that Session.ListByParams applies. Deletion goes through
 * the DAO rather than the base entity delete, and CheckDelete reports whether a category is still
 * referenced. GetMultiPickValue is static and reaches the instance methods through
 * ItemClsBiz.Proxy.
 */
using System;
using System.Collections.Generic;

using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;

using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Dal.BaseInfo;

using PelmeRa.Model.BaseInfo;
using System.Data;

namespace PelmeRa.Bll.BaseInfo
{
    public class ItemClsBiz : EntityBiz<ItemClsBiz, ItemCls>
    {
        #region 用于批量导入
        /// <summary>
        /// Batch import: each category in the list is inserted in turn through the overridable
        /// Insert, under the Transaction attribute.
        /// </summary>
        [Transaction]
        public virtual void Insert2(List<ItemCls> obj)
        {
            foreach (ItemCls itemCls in obj)
            {
                Insert(itemCls);
            }
        }
        #endregion

        public override void Insert(ItemCls obj)
        {
            base.Insert(obj);
        }
        public virtual List<ItemCls> ListAll()
        {
            return Session.ListAll<ItemCls>();
        }

        /// <summary>
        /// Replaces the base entity delete with the DAO's DeleteItemCls, so deletion does not go
        /// through the generic session path.
        /// </summary>
        public override void Delete(string key)
        {
            Get<ItemClsDao>().DeleteItemCls(key);
        }

        /// <summary>
        /// Runs the CheckDelete procedure with Type "ItemCls". A RetParm of -1 means the code is
        /// still used by business data, so msg is filled and false is returned; any other value
        /// counts as deletable and leaves msg empty.
        /// </summary>
        public virtual bool CheckDelete(string key, out string msg)
        {
            msg = string.Empty;

            CheckDelete myProc = new CheckDelete();
            myProc.Type = "ItemCls";
            myProc.KeyValue = key;

            Session.ExecProc(myProc);

            if (myProc.RetParm == -1)
            {
                msg = "类别编码[" + key + "]已在业务中被使用，不能删除!";
                return false;
            }

            return true;
        }

        /// <summary>
        /// 取得ItemCls表所有的Id
        /// </summary>
        /// <returns></returns>
        public virtual List<string> GetAllIds()
        {
            List<string> myList = new List<string>();
            // The using block disposes the reader after the loop; only the first column of each
            // row is read, converted to text and trimmed.
            using (IDataReader reader = Get<ItemClsDao>().GetAllIds())
            {
                while (reader.Read())
                {
                    myList.Add(reader[0].ToString().Trim());
                }
            }
            return myList;
        }

        public virtual int GetItemClsLevelById(string id)
        {
           return  Get<ItemClsDao>().GetItemClsLevelById(id);
        }
       
        /// <summary>
        /// True only when a category is found by Id and that category's Id is non-empty after
        /// VarToStr.
        /// </summary>
        public virtual bool IsExistId(string id)
        {
            id = BaseUtil.VarToStr(id);
            ItemCls existing = Session.SearchBy<ItemCls>(ItemCls.fld.Id.Name, id);
            return (existing != null && BaseUtil.VarToStr(existing.Id) != "");
        }

        /// <summary>
        /// Detects a name clash with a different category: a match whose Id equals the given id,
        /// ignoring case, is the record itself and does not count. Example: editing "A01" named
        /// "Food" finds Id "a01" and returns false, while finding "B02" returns true.
        /// </summary>
        public virtual bool IsExistName(string id, string name)
        {
            id = BaseUtil.VarToStr(id);
            name = BaseUtil.VarToStr(name);
            ItemCls existing = Session.SearchBy<ItemCls>(ItemCls.fld.Name.Name, name);
            return (existing != null && BaseUtil.VarToStr(existing.Id) != "" && BaseUtil.VarToStr(existing.Id).ToLower() != BaseUtil.VarToStr(id).ToLower());
        }

        /// <summary>
        /// Uses the same clash rule as IsExistName but limits the search to categories under
        /// parentId. The field names are joined with ";" and the values follow in the same order,
        /// name then parent; parentId is passed on without VarToStr.
        /// </summary>
        public virtual bool IsExistName2(string id, string name, string parentId)
        {
            id = BaseUtil.VarToStr(id);
            name = BaseUtil.VarToStr(name);
            ItemCls existing = Session.SearchBy<ItemCls>(ItemCls.fld.Name.Name + ";" + ItemCls.fld.ParentId.Name, name, parentId);
            return (existing != null && BaseUtil.VarToStr(existing.Id) != "" && BaseUtil.VarToStr(existing.Id).ToLower() != BaseUtil.VarToStr(id).ToLower());
        }

        public virtual List<ItemCls> Search(string Id)
        {
            EntityParams myEntityParams = new EntityParams();
            // Matches either an exact Id or any name containing the text. Single quotes are
            // doubled so the text stays inside the LIKE literal, and a null Id becomes the pattern
            // '%%', which matches every non-null name.
            myEntityParams.SqlFilter = " 1=1 and (a.Id="+SqlUtil.GetSQLValue(Id)+" or a.Name like '%"+(Id ?? string.Empty).Replace("'", "''")+"%')";
            
            return Session.ListByParams<ItemCls>(myEntityParams);
        }

        public virtual List<ItemCls> SearchItemClsById(string Id)//查询指定Id
        {
            EntityParams myEntityParams = new EntityParams();
            myEntityParams.SqlFilter = " 1=1 and (a.Id=" + SqlUtil.GetSQLValue(Id) + " )";

            return Session.ListByParams<ItemCls>(myEntityParams);
        }
        /// <summary>
        /// Returns null, not an empty list, when the DAO finds no row for the pair. Otherwise only
        /// the category itemclsid is loaded, and id plays no part in that second query.
        /// </summary>
        public virtual List<ItemCls> SearchItemClsByPrId(string id,string itemclsid)//查询指定门店的商品类别权限
        {
            List<ItemCls> myList = null;
            try
            {
                DataTable dt = DbUtil.ConvertTable(Get<ItemClsDao>().GetItemClsIdByPrId(id,itemclsid));
                if (dt.Rows.Count == 0) return myList;
                EntityParams myEntityParams = new EntityParams();
                myEntityParams.SqlFilter = " 1=1 and a.Id=" + SqlUtil.GetSQLValue(itemclsid);
                myList = Session.ListByParams<ItemCls>(myEntityParams);
            }
            catch (Exception e)
            {
                throw e;
            }
            return myList;
        }
        public virtual ItemCls SearchById(string Id)
        {
            return Session.SearchBy<ItemCls>(ItemCls.fld.Id.Name, Id);
        }

        public virtual DataTable ListForTree(string OperId, string GrantItemClsFlag)
        {
            return DbUtil.ConvertTable(Get<ItemClsDao>().ListForTree(OperId, GrantItemClsFlag));
        }

        /// <summary>
        /// 异步获取树型列表控件数据
        /// </summary>
        /// <param name="id">父节点ID</param>
        /// <returns>树型列表控件数据</returns>
        public virtual DataTable ListForTreeAsyn(string id, string where = "")
        {
            return DbUtil.ConvertTable(Get<ItemClsDao>().ListForTreeAsyn(id, where));
        }

        /// <summary>
        /// 异步获取分类编码数据
        /// </summary>
        /// <param name="id">父节点ID</param>
        /// <returns>分类编码数据</returns>
        public virtual DataTable ListForTreeAll(string id, string where = "")
        {
            return DbUtil.ConvertTable(Get<ItemClsDao>().ListForTreeAll(id, where));
        }

        /// <summary>
        /// 统计每个商品类别的商品数目
        /// </summary>
        /// <returns>商品类别统计数据</returns>
        public virtual DataTable GetItemClsStat()
        {
            return DbUtil.ConvertTable(Get<ItemClsDao>().GetItemClsStat());
        }

        /// <summary>
        /// 根据ItemClsId获取指定的商品类别
        /// </summary>
        /// <param name="ItemClsId">商品类别编码</param>
        /// <returns>商品类别数据</returns>
        public virtual DataTable GetItemClsId(string ItemClsId)
        {
            return DbUtil.ConvertTable(Get<ItemClsDao>().GetItemClsId(ItemClsId));
        }

        /// <summary>
        /// 获取全部商品类别
        /// </summary>
        /// <returns>全部商品类别数据</returns>
        public virtual DataTable GetAllItemCls()
        {
            DataTable table = new DataTable();
            try
            {
                table = DbUtil.ConvertTable(Get<ItemClsDao>().GetAllItemCls());
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return table;
        }

        public virtual bool UpdatePosSale(string ItemClsId, string PosSale, string StockNegative, string posKitchenPrint, string posEnquiryFlag)
        {
            return Get<ItemClsDao>().UpdatePosSale(ItemClsId, PosSale, StockNegative, posKitchenPrint, posEnquiryFlag);
        }

        public virtual string GetMaxId(string ParentRegionNo, int levelLength)
        {
            return Get<ItemClsDao>().GetMaxId( ParentRegionNo,  levelLength);
            
        }

        /// <summary>
        /// Takes the first row of the DAO's free query as the parent, or null when the query yields
        /// none.
        /// </summary>
        public virtual ItemCls GetParentItemCls(string Id)
        {
            List<ItemCls> parentList = Session.ListFromFree<ItemCls>(Get<ItemClsDao>().GetParentItemCls(Id));
            if (parentList.Count > 0)
            {
                return parentList[0];
            }
            return null;
        }

        public virtual double GetVipDiscount(string VipClsId, string ItemId)
        {
            return Get<ItemClsDao>().GetVipDiscount(VipClsId, ItemId);
        }

        public virtual bool InsertOperatorGrantItemCls(string ItemClsId)
        {
            return Get<ItemClsDao>().InsertOperatorGrantItemCls(ItemClsId);
        }

        public virtual DataTable GetItemClsByIds(string Ids)
        {
            return DbUtil.ConvertTable(Get<ItemClsDao>().GetItemClsByIds(Ids));
        }

        /// <summary>
        /// Turns a ";"-separated id list into an SQL IN list: "A;B" becomes in ( 'A','B'), with
        /// quotes doubled before the split. The found categories' ids and names are joined with ";"
        /// in the order ListByParams returns them. Null or empty input yields a model with both
        /// strings empty.
        /// </summary>
        public static MultiModel GetMultiPickValue(string ids)
        {
            string idStr = string.Empty;
            string nameStr = string.Empty;
            if (!string.IsNullOrEmpty(ids))
            {
                EntityParams entityParams = new EntityParams();
                entityParams.SqlFilter = " 1=1 and a.id in ( '" + ids.Trim().Replace("'", "''").Replace(";", "','") + "')";
                foreach (ItemCls cls in ItemClsBiz.Proxy.ListByParams(entityParams))
                {
                    if (string.IsNullOrEmpty(idStr))
                    {
                        idStr = cls.Id;
                        nameStr = cls.Name;
                    }
                    else
                    {
                        idStr = idStr + ";" + cls.Id;
                        nameStr = nameStr + ";" + cls.Name;
                    }
                }
            }
            return new MultiModel()
            {
                Ids = idStr,
                Names = nameStr
            };
        }
    }
}
