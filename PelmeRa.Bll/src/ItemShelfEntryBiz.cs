/*
 * Answers two shelf-display questions for the item pages by handing them to ItemShelfEntryDao:
 * whether an item is already placed on another shelf for the branch, and which item codes the
 * given shelves carry.
 */
using System.Collections.Generic;
using System.Data;
using ZalvoRa.Core;
using PelmeRa.Dal.StockManage;
using PelmeRa.Model;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 货架陈列商品 业务逻辑
    /// </summary>
    public partial class ItemShelfEntryBiz : EntityBiz<ItemShelfEntryBiz, ItemShelfEntry>
    {
        /// <summary>
        /// 商品是否已陈列在机构的同编号的其他货架上
        /// </summary>
        public virtual bool IsExistShelfIdItemId(string shelfId, string itemId, string uniquenessStr, string branchId)
        {
            return Get<ItemShelfEntryDao>().IsExistShelfIdItemId(shelfId, itemId, uniquenessStr, branchId);
        }

        /// <summary>
        /// 货架(';' 分隔的唯一码)上的商品编码, ';' 连接
        /// </summary>
        public virtual string GetItemIdList(string uniquenessStrs)
        {
            List<string> ids = new List<string>();
            // DbUtil.ConvertTable turns the Dao result into a DataTable so its rows can be walked;
            // each ItemId is turned into a string and trimmed.
            foreach (DataRow row in DbUtil.ConvertTable(Get<ItemShelfEntryDao>().GetItemIds(uniquenessStrs)).Rows)
            {
                ids.Add(BaseUtil.VarToStr(row["ItemId"]).Trim());
            }
            // Codes keep row order, so rows A01 and B02 give "A01;B02", and no rows give an empty
            // string.
            return string.Join(";", ids);
        }
    }
}
