/*
 * Maintains item–supplier links and the master supplier flag. Insert rejects a pair that already
 * exists. Insert, Update and Insert2 call DeleteMasterSupplier for a link flagged as master:
 * another master link of that item is demoted, and the Item record gets the new purchase price.
 * The other methods are read-only checks built from SQL filters, where MasterFlag is compared as
 * '1' or '0'.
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
    /// 商品供应商对应关系
    /// </summary>
    public class ItemSupBiz : EntityBiz<ItemSupBiz, ItemSup>
    {
        /// <summary>
        /// 插入供应商编码
        /// </summary>
        [LanteTec.Bll.Transaction]
        public virtual void Insert2(List<PelmeRa.Model.ItemSup> obj)
        {
            foreach (PelmeRa.Model.ItemSup oj in obj)
            {
                // For master links the demotion runs here and runs again inside Insert, which
                // repeats the same flag check.
                if (oj.MasterFlag)
                {
                    DeleteMasterSupplier(oj.ItemId, oj.SupplierId, oj.PurchasePrice);
                }
                Insert(oj);
            }
        }

        /// <summary>
        /// 插入
        /// </summary>
        /// <param name="obj"></param>
        [LanteTec.Bll.Transaction]
        public override void Insert(ItemSup obj)
        {
            // The duplicate check runs before any master change, so a rejected link leaves
            // everything unchanged in this call.
            if (Proxy.IsExistItemSupplier(obj.ItemId, obj.SupplierId))
            {
                throw new Exception("商品[" + obj.ItemId + "]与供应商[" + obj.SupplierId + "]对应关系已存在！");
            }
            if (obj.MasterFlag)
            {
                DeleteMasterSupplier(obj.ItemId, obj.SupplierId,obj.PurchasePrice);
            }
            base.Insert(obj);
        }

        /// <summary>
        /// 更改
        /// </summary>
        /// <param name="obj"></param>
        [LanteTec.Bll.Transaction]
        public override void Update(ItemSup obj)
        {
            // Update has no duplicate check. Only the master handling comes before the base
            // update.
            if (obj.MasterFlag)
            {
                DeleteMasterSupplier(obj.ItemId, obj.SupplierId,obj.PurchasePrice);
            }
            base.Update(obj);
        }

        //将原来的主供应商更改为非主供应商供应商，同时更新商品主供应商.
        private void DeleteMasterSupplier(string ItemId, string SupplierId,double PurchasePrice)
        {
            EntityParams entityParams = new EntityParams();
            // Matches master links of this item held by any other supplier. The new supplier's own
            // row is excluded.
            entityParams.SqlFilter = " a.MasterFlag ='1' and a.ItemId=" + SqlUtil.GetSQLValue(ItemId) + " and a.SupplierId <> " + SqlUtil.GetSQLValue(SupplierId) + " ";
            List<ItemSup> result = Session.ListByParams<ItemSup>(entityParams);
            // The item is loaded before the check because its purchase price is updated in every
            // case.
            Item itemEntity = Session.Load<Item>(ItemId);
            if (result != null && result.Count > 0)
            {
                // Only the first match is demoted. The item's SupplierId changes only when such an
                // older master existed; with none, the item keeps its supplier and gets only the
                // new price. Example: item I1 has master S1, and a new master S2 comes in at 5.5.
                // S1's row gets MasterFlag false, and I1 gets supplier S2 and price 5.5.
                ItemSup itemSup = result[0];
                itemSup.MasterFlag = false;
                Session.Update(itemSup);
                itemEntity.SupplierId = SupplierId;
            }
            //更新新的商品进价.
            itemEntity.PurchasePrice = PurchasePrice;
            Session.Update(itemEntity);

        }

        /// <summary>
        /// 是否已经存在指定商品的供应商
        /// </summary>
        /// <param name="ItemId"></param>
        /// <param name="SupplierId"></param>
        /// <returns></returns>
        public virtual bool IsExistItemSupplier(string ItemId, string SupplierId)
        {
            EntityParams entityParams = new EntityParams();
            // True when any link for this exact item and supplier pair exists, master or not.
            entityParams.SqlFilter = "  a.ItemId=" + SqlUtil.GetSQLValue(ItemId) + " and a.SupplierId = " + SqlUtil.GetSQLValue(SupplierId) + " ";
            List<ItemSup> result = Session.ListByParams<ItemSup>(entityParams);
            if (result != null && result.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 是否已经存在指定商品的供应商为非主供应商.
        /// </summary>
        /// <param name="ItemId"></param>
        /// <param name="SupplierId"></param>
        /// <returns></returns>
        public virtual bool IsExistMasterSupplier(string ItemId, string SupplierId)
        {
            EntityParams entityParams = new EntityParams();
            // Matches the pair only when its link is not the master.
            entityParams.SqlFilter = "  a.ItemId=" + SqlUtil.GetSQLValue(ItemId) + " and a.SupplierId = " + SqlUtil.GetSQLValue(SupplierId) + " and  a.MasterFlag ='0'";
            List<ItemSup> result = Session.ListByParams<ItemSup>(entityParams);
            if (result != null && result.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 是否已经存在非主供应商的商品.
        /// </summary>
        /// <param name="ItemId"></param>
        /// <returns></returns>
        public virtual bool IsExistItemSupplierNotMaster(string ItemId)
        {
            EntityParams entityParams = new EntityParams();
            // True when the item has at least one non-master link, whatever the supplier.
            entityParams.SqlFilter = " a.MasterFlag ='0' and  a.ItemId=" + SqlUtil.GetSQLValue(ItemId) + " ";
            List<ItemSup> result = Session.ListByParams<ItemSup>(entityParams);
            if (result != null && result.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断该供应商属性是否为代销.
        /// </summary>
        /// <param name="SuppierId"></param>
        /// <returns></returns>
        public virtual bool IsSupplierConsign(string SuppierId)
        {
            EntityParams entityParams = new EntityParams();
            // Filters ItemSup rows on SellWay 'C' and an Id equal to the given supplier code.
            entityParams.SqlFilter = " a.SellWay ='C' and  a.Id=" + SqlUtil.GetSQLValue(SuppierId) + " ";
            List<ItemSup> result = Session.ListByParams<ItemSup>(entityParams);
            if (result != null && result.Count > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 检查是否可以删除.
        /// </summary>
        /// <param name="key">供应商编码</param>
        /// <param name="msg">无法删除的原因</param>
        /// <returns></returns>
        public virtual bool CheckDelete(string key, out string msg)
        {
            msg = string.Empty;
            ItemSup itemSup = Session.Load<ItemSup>(key);
            // Only master links are refused. The message names the item taken from the loaded
            // link.
            if (itemSup.MasterFlag)
            {
                msg = "不允许删除商品[" + itemSup.ItemId + "]的主供应商信息！";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取所有商品供应商编码
        /// </summary>
        /// <returns></returns>
        public virtual List<ItemSupIdWithItemId> GetAllSupIdWithItemIds()
        {
            var result = new List<ItemSupIdWithItemId>();
            using (var reader = Get<ItemSupDao>().GetAllItemSupIds())
            {
                while (reader.Read())
                {
                    // Columns are read by name and trimmed, and the using block disposes the
                    // reader.
                    result.Add(new ItemSupIdWithItemId { ItemId = reader["ItemId"].ToString().Trim(), SupId = reader["SupplierId"].ToString().Trim() });
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Holds a pair of trimmed item and supplier codes, one for each row GetAllSupIdWithItemIds
    /// reads.
    /// </summary>
    public class ItemSupIdWithItemId
    {
        /// <summary>
        /// 设置或获取商品编码
        /// </summary>
        public string ItemId { get; set; }
        /// <summary>
        /// 设置或获取供应商编码
        /// </summary>
        public string SupId { get; set; }
    }
}
