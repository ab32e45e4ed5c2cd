/*
 * Manages branch business-scope (经营范围) records and their links to items and item classes. Delete
 * and uniqueness checks use the CheckDelete procedure and Session.SearchBy. Item-to-scope inserts,
 * deletes and checks are forwarded to BranchManageScopeDao, and one item-class lookup goes to
 * ItemClsManageScopeDao. DAO results come back either as DataTables or as entity lists mapped from
 * those tables.
 */
using System;
using System.Collections.Generic;
using PelmeRa.Model;
using PelmeRa.Dal.BaseInfo;
using ZalvoRa.Core;
using LanteTec.Bll;
using LanteTec.Dal;
using System.Data;
using LanteTec.Model;

namespace PelmeRa.Bll
{
    public class BranchManageScopeBiz : EntityBiz<BranchManageScopeBiz, BranchManageScope>
    {

        /// <summary>
        /// 经营范围删除检查
        /// </summary>
        public virtual bool CheckDelete(string key, out string msg)
        {
            bool ret = true;
            msg = string.Empty;
            CheckDelete m = new CheckDelete();
            m.Type = "BranchManageScope";
            m.KeyValue = key;
            // Uses the same CheckDelete procedure as branch deletion, with Type telling it the
            // record kind. RetParm -1 blocks the delete and fills msg; any other value returns
            // true.
            this.Session.ExecProc(m);
            if (m.RetParm == -1)
            {
                msg = "此经营范围[" + key + "]已在业务中被使用，不能删除!";
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// 保存之前检查
        /// </summary>
        public virtual void CheckSave()
        {
            // Returns nothing, so the whole repeat check is left to the DAO call.
            Get<BranchManageScopeDao>().CheckBranchManageScopeRepeat();
        }

        /// <summary>
        /// 根据商品id查询机构经营范围
        /// </summary>
        public virtual List<Stock> SelectItemDetailById(string itemId, string manageScope)
        {
            // Rows from the DAO are mapped to Stock objects, not to BranchManageScope.
            return this.Session.ListFromTable<Stock>(DbUtil.ConvertTable(Get<BranchManageScopeDao>().SelectItemDetailById(itemId, manageScope)));
        }

        /// <summary>
        /// 判断经营范围编码是否存在
        /// </summary>
        public virtual bool IsExistId(string id)
        {
            id = BaseUtil.VarToStr(id);
            BranchManageScope br = this.Session.SearchBy<BranchManageScope>("Id", new object[] { id });
            // Returns true only when a scope is found and its Id is non-empty.
            if (br != null && BaseUtil.VarToStr(br.Id) != "")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断经营范围名称是否存在
        /// </summary>
        public virtual bool IsExistName(string id, string name)
        {
            id = BaseUtil.VarToStr(id);
            name = BaseUtil.VarToStr(name);

            BranchManageScope br = this.Session.SearchBy<BranchManageScope>("Name", new object[] { name });
            // A name already held by the same Id, compared case-insensitively, is not reported as
            // taken, so an edited scope can keep its own name.
            if (br != null && BaseUtil.VarToStr(br.Id) != "" && BaseUtil.VarToStr(br.Id).ToLower() != BaseUtil.VarToStr(id).ToLower())
            {
                return true;
            }
            return false;
        }

        #region 大类与机构经营范围检查并增加

        /// <summary>
        /// 机构经营范围检查并增加
        /// </summary>
        public virtual void CheckManageScopeAndInsert(string itemId, List<string> manageScopeStr)
        {
            // The item id and the list of scope values are handed to the DAO in one call.
            Get<BranchManageScopeDao>().CheckManageScopeAndInsert(itemId, manageScopeStr);
        }

        /// <summary>
        /// 根据商品id删除机构经营范围
        /// </summary>
        public virtual void DeleteAllManageScopeByItemId(string itemId)
        {
            Get<BranchManageScopeDao>().DeleteAllManageScopeByItemId(itemId);
        }
        
        /// <summary>
        /// 插入机构经营范围(商品)
        /// </summary>
        public virtual void InsertManageScope(string itemId, string manageScope)
        {
            Get<BranchManageScopeDao>().InsertManageScope(itemId, manageScope);
        }

        /// <summary>
        /// 根据商品id获取机构和它的经营范围
        /// </summary>
        public virtual DataTable GetScopeByItem(string itemId)
        {
            // Read with ConvertTableFromReader and returned as a raw table;
            // SelectBranchManageScopeByItemId uses the same DAO call.
            return DbUtil.ConvertTableFromReader(Get<BranchManageScopeDao>().GetScopeByItem(itemId));
        }

        #endregion


        /// <summary>
        /// 根据商品id查询所有机构经营范围
        /// </summary>
        public virtual List<BranchManageScope> SelectBranchManageScopeByItemId(string itemId)
        {
            // Same DAO call as GetScopeByItem, but converted with ConvertTable and mapped to
            // BranchManageScope objects.
            return this.Session.ListFromTable<BranchManageScope>(DbUtil.ConvertTable(Get<BranchManageScopeDao>().GetScopeByItem(itemId)));
        }

        /// <summary>
        /// 根据商品大类ID查询机构经营范围
        /// </summary>
        public virtual List<BranchManageScope> SelectBranchManageScopeByItemCls(string itemClsId)
        {
            // Reads through ItemClsManageScopeDao, while the Ids variant below uses
            // BranchManageScopeDao.
            return this.Session.ListFromTable<BranchManageScope>(DbUtil.ConvertTable(Get<ItemClsManageScopeDao>().GetScopeByItemCls(itemClsId)));
        }

        /// <summary>
        /// 根据商品大类ID查询机构经营范围
        /// </summary>
        public virtual string SelectBranchManageScopeIdsByItemCls(string ItemClsId)
        {
            return Get<BranchManageScopeDao>().SelectBranchManageScopeIdsByItemCls(ItemClsId);
        }

        /// <summary>
        /// 判断是否有相同的商品id和经营范围Id
        /// </summary>
        public virtual bool IsExistItemAndScopeId(string itemId,string ScopeId)
        {
            return Get<BranchManageScopeDao>().IsExistItemAndScopeId(itemId, ScopeId);
        }

        public virtual void CombineSXInsert(string ScopeId)
        {
            Get<BranchManageScopeDao>().CombineSXInsert(ScopeId);
        }

        public virtual List<BranchManageScopeEntry> GetItemByScope(string scopeId)
        {
            // Rows for the scope are mapped to BranchManageScopeEntry objects.
            return this.Session.ListFromTable<BranchManageScopeEntry>(DbUtil.ConvertTable(Get<BranchManageScopeDao>().GetItemByScope(scopeId)));
        }

    }
}
