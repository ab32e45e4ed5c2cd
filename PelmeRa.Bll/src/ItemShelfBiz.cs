/*
 * Holds business logic for item display shelves: existence checks on a shelf's unique key and on
 * its number within a branch, a usage check, and tree and paged listings. The reads go through
 * ItemShelfDao, and table results come back as DataTables.
 */
using System.Data;
using ZalvoRa.Core;
using PelmeRa.Dal.StockManage;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 商品陈列货架 业务逻辑
    /// </summary>
    public partial class ItemShelfBiz : EntityBiz<ItemShelfBiz, ItemShelf>
    {
        /// <summary>
        /// 货架(唯一码)是否存在
        /// </summary>
        public virtual bool IsExistPKId(string key)
        {
            // A null or empty key returns false before any lookup.
            return !string.IsNullOrEmpty(BaseUtil.VarToStr(key)) && Session.Exists<ItemShelf>(BaseUtil.VarToStr(key));
        }

        /// <summary>
        /// 机构内是否已有此货架编号
        /// </summary>
        public virtual bool IsExistShelfId(string branchId, string id)
        {
            // Shelf numbers only need to be unique within a branch, so the branch is part of the
            // check.
            return Get<ItemShelfDao>().IsExistShelfId(branchId, id);
        }

        /// <summary>
        /// 货架是否已被盘点、验收或配送单引用
        /// </summary>
        public virtual bool IsUsed(string itemShelfId, string branchId)
        {
            // Any returned row counts as usage, no matter how many.
            return DbUtil.ConvertTable(Get<ItemShelfDao>().IsUsed(itemShelfId, branchId)).Rows.Count > 0;
        }

        /// <summary>
        /// 货架树
        /// </summary>
        public virtual DataTable ListForTree()
        {
            return DbUtil.ConvertTable(Get<ItemShelfDao>().ListForTree());
        }

        /// <summary>
        /// 机构-货架树(附加条件)
        /// </summary>
        public virtual DataTable ListForTreeByWhere(string where)
        {
            return DbUtil.ConvertTable(Get<ItemShelfDao>().ListForTreeByWhere(where));
        }

        /// <summary>
        /// 货架陈列商品分页列表
        /// </summary>
        public virtual DataTable ListAllByItemShelf(IPagerInfo pagerInfo, string operId, string shelfId, string barcode, string itemId, string branchId)
        {
            // Paging, and the operator, shelf, barcode, item and branch filters, are all handed to
            // the DAO unchanged.
            return DbUtil.ConvertTable(Get<ItemShelfDao>().ListAllByItemShelf(pagerInfo, operId, shelfId, barcode, itemId, branchId));
        }
    }
}
