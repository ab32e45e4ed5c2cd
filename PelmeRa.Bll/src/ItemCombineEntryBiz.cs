/*
 * Exposes one query: the child items of a combination, read through ItemCombineEntryDao and
 * returned as a DataTable.
 */
using System.Data;
using LanteTec.Bll;
using PelmeRa.Model;
using PelmeRa.Bll.BaseInfo;
using ZalvoRa.Core;


namespace PelmeRa.Bll
{
    /// <summary>
    /// 商品组合子商品信息.
    /// </summary>
    public class ItemCombineEntryBiz : EntityBiz<ItemCombineEntryBiz, ItemCombineEntry>
    {
        /// <summary>
        /// 获取组合商品
        /// </summary>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public virtual DataTable GetChildItems(string parentId)
        {
            // parentId goes to the DAO unchanged, without VarToStr.
            return DbUtil.ConvertTable(Get<ItemCombineEntryDao>().GetChildItems(parentId));
        }


    }
}
