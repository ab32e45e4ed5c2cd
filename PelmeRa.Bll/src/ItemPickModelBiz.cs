/*
 * Loads an item pick model from a composite key that joins the item id and barcode with '#'. The
 * match comes from ItemDao.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LanteTec.Bll;
using ZalvoRa.Core;
using LanteTec.Model;
using PelmeRa.Model;
using PelmeRa.Dal.BaseInfo;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 测试类
    /// </summary>
    public class ItemPickModelBiz : EntityBiz<ItemPickModelBiz, ItemPickModel>
    {
        /// <summary>
        /// 原始代号  
        /// </summary>
        public override PelmeRa.Model.ItemPickModel Load(string key)
        {
            // An index above 0 requires text before the first '#'; otherwise the method returns
            // null. Example: "A01#6901" gives item "A01" and barcode "6901". Segments after a
            // second '#' are ignored.
            if (key.IndexOf('#') > 0)
            {
                string barcode = key.Split('#')[1];
                string itemId = key.Split('#')[0];
                DataTable dt = DbUtil.ConvertTable(Get<ItemDao>().GetItemByIdBarcode(itemId, barcode));
                List<ItemPickModel> list = Session.ListFromTable<ItemPickModel>(dt);
                // Returns null when no row matches the id and barcode.
                return list.Count > 0 ? list[0] : null;
            }
            return null;
        }
    }
}
