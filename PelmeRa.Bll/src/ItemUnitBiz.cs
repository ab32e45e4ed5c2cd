/*
 * Handles item unit conversions: lookup by item and unit, listing unit ids, and checks for a
 * conflicting stock or purchase unit. Delete asks ItemUnitDao whether the key is the minimum flow
 * id and refuses it in that case.
 */
using System;
using System.Collections.Generic;

using LanteTec.Bll;
using ZalvoRa.Core;
using LanteTec.Model;
using PelmeRa.Model;
using PelmeRa.Dal;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 商品单位换算
    /// </summary>
    public class ItemUnitBiz : EntityBiz<ItemUnitBiz, ItemUnit>
    {
        /// <summary>
        /// 根据商品编码，单位编码查询对应的单位信息
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public virtual ItemUnit Search(string itemId, string unitId)
        {
            // Both values must match. The SearchBy result is returned unchanged.
            return Session.SearchBy<ItemUnit>("ItemId;UnitId", new object[] { itemId, unitId });
        }
        /// <summary>
        /// 获取所有单位编码.
        /// </summary>
        /// <returns></returns>
        public virtual List<string> GetAllUnitIds()
        {
            var result = new List<string>();
            using (var reader = Get<ItemUnitDao>().GetAllUnitIds())
            {
                while (reader.Read())
                {
                    // Only the first column is read, trimmed, and the using block disposes the
                    // reader.
                    result.Add(reader[0].ToString().Trim());
                }
            }
            return result;
        }

        /// <summary>
        /// 判断标准单位是否存在.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="itemId"></param>
        /// <param name="stockFlag"></param>
        /// <returns></returns>
        public virtual bool IsExistStockFlag(string id, string itemId, string stockFlag)
        {
            id = BaseUtil.VarToStr(id);
            stockFlag = BaseUtil.VarToStr(stockFlag);
            // Any stockFlag other than "1" searches for units with the flag false. True only when
            // a unit of this item with that flag exists and its FlowId differs from id, ignoring
            // case, so a unit being edited does not conflict with itself. Example: the stock unit
            // has FlowId 12. id "12" gives false, and id "" gives true.
            ItemUnit perm = Session.SearchBy<ItemUnit>("ItemId;StockFlag", new object[] { itemId, stockFlag == "1" ? true : false });
            return perm != null && BaseUtil.VarToStr(perm.FlowId) != "" &&
                BaseUtil.VarToStr(perm.FlowId).ToLower() != BaseUtil.VarToStr(id).ToLower();
        }

        /// <summary>
        /// 判断是否存在进货单位
        /// </summary>
        /// <param name="id"></param>
        /// <param name="itemId"></param>
        /// <param name="purchaseFlag"></param>
        /// <returns></returns>
        public virtual bool IsExistPurchaseFlag(string id, string itemId, string purchaseFlag)
        {
            id = BaseUtil.VarToStr(id);
            purchaseFlag = BaseUtil.VarToStr(purchaseFlag);
            // Same rule as IsExistStockFlag, applied to PurchaseFlag.
            ItemUnit perm = Session.SearchBy<ItemUnit>("ItemId;PurchaseFlag", new object[] { itemId, purchaseFlag == "1" ? true : false });
            return perm != null && BaseUtil.VarToStr(perm.FlowId) != "" &&
                BaseUtil.VarToStr(perm.FlowId).ToLower() != BaseUtil.VarToStr(id).ToLower();
        }

        /// <summary>
        /// 不能删除标准单位的记录
        /// </summary>
        /// <param name="key"></param>
        public override void Delete(string key)
        {
            // The key is converted to a number for the DAO. When the DAO reports it as the minimum
            // flow id, the delete is refused before base.Delete runs.
            if (Get<ItemUnitDao>().IsMinFlowId(BaseUtil.VarToFloat(key)))
            {
                throw new Exception("该行记录不能删除！");
            }
            base.Delete(key);
        }
    }
}
