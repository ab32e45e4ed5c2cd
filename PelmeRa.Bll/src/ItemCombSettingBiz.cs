using System;
using LanteTec.Bll;
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 商品组合设置.
    /// </summary>
    public class ItemCombSettingBiz : EntityBiz<ItemCombSettingBiz, ItemCombSetting>
    {
        /// <summary>
        /// 是否存在.
        /// </summary>
        /// <param name="parentItemId"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public virtual bool IsExist(string parentItemId, string itemId)
        {
            parentItemId = BaseUtil.VarToStr(parentItemId);
            itemId = BaseUtil.VarToStr(itemId);
            ItemCombSetting itemCombSetting = Session.SearchBy<ItemCombSetting>("ParentItemId;ItemId", new object[]{parentItemId, itemId});
            // A match counts only when FlowId is positive and the found ParentItemId equals
            // case-insensitively the one searched for.
            return itemCombSetting != null && BaseUtil.VarToFloat(itemCombSetting.FlowId) > 0
                 && BaseUtil.VarToStr(itemCombSetting.ParentItemId).ToLower() == BaseUtil.VarToStr(parentItemId).ToLower();
        }
    }
}
