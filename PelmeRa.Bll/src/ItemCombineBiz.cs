/*
 * Answers whether an item combination, a parent item, a parent with a given combine/split flag, or
 * a child item is already recorded. Simple lookups use Session.SearchBy on ItemCombine fields. The
 * rest call ItemCombineDao and turn its result into a DataTable, and a null or empty table counts
 * as not found. Delete removes the ItemCombine row by key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using PelmeRa.Model;
using LanteTec.Bll;
using ZalvoRa.Core;
using LanteTec.Model;
using PelmeRa.Dal;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 商品组合母商品信息.
    /// </summary>
    public class ItemCombineBiz : EntityBiz<ItemCombineBiz, ItemCombine>
    {
        /// <summary>
        /// 是否存在.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual bool IsExistId(string id)
        {
            id = BaseUtil.VarToStr(id);
            ItemCombine itemCombine = Session.SearchBy<ItemCombine>("Id", id);
            // A record counts as found only when its Id is non-empty after VarToStr.
            return itemCombine != null && BaseUtil.VarToStr(itemCombine.Id) != "";
        }
        /// <summary>
        /// 是否存在母商品ID.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual bool IsExistParentId(string id)
        {
            id = BaseUtil.VarToStr(id);
            ItemCombine itemCombine = Session.SearchBy<ItemCombine>("ParentItemId", id);
            // The lookup is by parent item id, but the match is still judged by the record's own
            // Id.
            return itemCombine != null && BaseUtil.VarToStr(itemCombine.Id) != "";

        }

        /// <summary>
        /// 删除组合商品，子商品记录不删除
        /// </summary>
        /// <param name="key"></param>
        public override void Delete(string key)
        {
            // Goes straight to Session.Delete instead of the base class Delete.
            Session.Delete<ItemCombine>(key);
        }

        /// <summary>
        /// 判断子商品是否存在
        /// </summary>
        /// <param name="ItemId">商品ID</param>
        /// <param name="CombineId">组合商品ID</param>
        /// <returns>如果存在反回本单已经存在的ID</returns>
        public virtual string IsExistParentId2(string ItemId, string CombineId)
        {
            // The string from the DAO is returned as is.
            return Get<ItemCombineDao>().IsExistParentId2(ItemId, CombineId);
        }

        /// <summary>
        /// 是否存在母商品+组合商品
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="combineFlag"></param>
        /// <returns></returns>
        public virtual bool IsExistParentId3(string parentId, string combineFlag)
        {
            bool isExist = false;
            parentId = BaseUtil.VarToStr(parentId);
            // combineFlag is passed without normalizing, unlike parentId. Any matching record
            // makes the result true.
            if (Session.SearchBy<ItemCombine>("ParentItemId;CombineSplitFlag", new object[] { parentId, combineFlag }) != null)
            {
                isExist = true;
            }
            return isExist;
        }

        public virtual DataTable IsExistItemCombine(string parentId, string ItemId)
        {
            parentId = BaseUtil.VarToStr(parentId);
            ItemId = BaseUtil.VarToStr(ItemId);
            // Both ids are normalized with VarToStr, and the DataTable is returned for the caller
            // to inspect.
            return DbUtil.ConvertTable(Get<ItemCombineDao>().IsExistItemCombine(parentId, ItemId));
        }
        public virtual bool IsExistCombineChildItem(string ItemId)
        {
            ItemId = BaseUtil.VarToStr(ItemId);
            DataTable dt = DbUtil.ConvertTable(Get<ItemCombineDao>().IsExistCombineChildItem(ItemId));
            // A null table and a table with no rows both mean no match.
            if (dt == null || dt.Rows.Count == 0)
            {
                return false;
            }
            return true;
        }

        public virtual string IsExistsCombineItem(string ItemIds, string combineId)
        {
            DataTable dtDone = DbUtil.ConvertTable(Get<ItemCombineDao>().IsExistsCombineItem(ItemIds, combineId));
            StringBuilder itemIdLog = new StringBuilder();
            if (dtDone.Rows.Count > 0)
            {
                foreach (DataRow dr in dtDone.Rows)
                {
                    // Each row's first column is trimmed and bracketed. Example: rows "A01" and
                    // "B02 " give "[A01],[B02]" once the trailing comma is removed below. No rows
                    // give an empty string.
                    itemIdLog.Append("[" + dr[0].ToString().Trim() + "],");
                }
                // Runs only when at least one row was appended, so the removal always takes the
                // final comma.
                itemIdLog.Remove(itemIdLog.Length - 1, 1);
            }
            return itemIdLog.ToString();
        }
        public virtual bool IsExistCombineChildItem01(string ItemId)
        {
            ItemId = BaseUtil.VarToStr(ItemId);
            DataTable dt = DbUtil.ConvertTable(Get<ItemCombineDao>().IsExistCombineChildItem01(ItemId));
            if (dt == null || dt.Rows.Count == 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// ItemId是否存在BOM分录中
        /// </summary>
        /// <param name="ItemId"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public virtual bool IsExistBOMEntry01(string ItemId, string flag = "1")
        {
            ItemId = BaseUtil.VarToStr(ItemId);
            // flag defaults to "1" and is passed to the DAO unchanged.
            DataTable dt = DbUtil.ConvertTable(Get<ItemCombineDao>().IsExistBOMEntry01(ItemId, flag));
            if (dt == null || dt.Rows.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ItemId是否存在母商品
        /// </summary>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public virtual bool IsExistItemShelfEntry01(string ItemId)
        {
            ItemId = BaseUtil.VarToStr(ItemId);
            // Same null-or-empty rule as the other DAO checks.
            DataTable dt = DbUtil.ConvertTable(Get<ItemCombineDao>().IsExistItemShelfEntry01(ItemId));
            if (dt == null || dt.Rows.Count == 0)
            {
                return false;
            }
            return true;
        }
    }
}
