/*
 * Replaces and reads an item category's management scopes through ItemClsManageScopeDao. Saving
 * deletes the category's existing scopes, then inserts the new ones.
 */
using System.Collections.Generic;
using System.Data;
using PelmeRa.Dal.BaseInfo;
using ZalvoRa.Core;

namespace PelmeRa.Bll.BaseInfo
{
    public partial class ItemClsManageScopeBiz
    {
        /// <summary>
        /// 类别的管理范围换成scopeIds
        /// </summary>
        public virtual void Save_Before(string itemClsId, List<string> scopeIds)
        {
            ItemClsManageScopeDao dao = Get<ItemClsManageScopeDao>();
            // Existing scopes are deleted first, so an empty list leaves the category with no
            // scope.
            dao.delete(itemClsId);
            foreach (string scopeId in scopeIds)
            {
                // Null or empty ids are skipped. Duplicates reach the DAO as given.
                if (!string.IsNullOrEmpty(scopeId))
                {
                    dao.Save_Before(itemClsId, scopeId);
                }
            }
        }

        /// <summary>
        /// 类别(或其最近的上级类别)的管理范围
        /// </summary>
        public virtual DataTable GetScopeByItemClsNo(string itemClsId)
        {
            return DbUtil.ConvertTable(Get<ItemClsManageScopeDao>().GetScopeByItemCls(itemClsId));
        }
    }
}
