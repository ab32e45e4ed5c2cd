/*
 * Handles the item-to-barcode table: it loads an item's barcodes as a DataTable, checks whether
 * barcodes exist or match, deletes by item or by item-barcode pair, imports rows in bulk and looks
 * up items by barcode. All work is delegated to ItemBarcodeDao, and the check methods return the
 * DAO's raw object result for the caller to interpret.
 */
using System.Collections.Generic;
using PelmeRa.Dal;
using PelmeRa.Model;
using LanteTec.Bll;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 商品与条码对应表  的摘要说明。
    /// </summary>
    public class ItemBarcodeBiz : EntityBiz<ItemBarcodeBiz, ItemBarcode>
    {
        /// <summary>
        /// 加载一个商品的条码记录
        /// </summary>
        public virtual System.Data.DataTable GetItemBarcode(string ItemId)
        {
            return ZalvoRa.Core.DbUtil.ConvertTable(this.Get<ItemBarcodeDao>().GetItemBarcode(ItemId));
        }

        /// <summary>
        /// 查询是否有相同的Barcode
        /// </summary>
        public virtual object IsExistBarcode(string flowid, string ItemId, string Barcode)
        {
            // flowid, ItemId and Barcode are passed through unchanged; the result is whatever
            // object the DAO returns, not a bool.
            return this.Get<ItemBarcodeDao>().IsExistBarcode(flowid, ItemId,Barcode);
        }

        /// <summary>
        /// 查询本机构是否有相同的Barcode
        /// </summary>
        public virtual object IsExistAllBarcode(string barcode)
        {
            return this.Get<ItemBarcodeDao>().IsExistAllBarcode(barcode);
        }

        /// <summary>
        /// 查询ItemId和Barcode是否完全相同
        /// </summary>
        public virtual object IsEqualItem(string ItemId, string Barcode)
        {
            return this.Get<ItemBarcodeDao>().IsEqualItem(ItemId, Barcode);
        }

        /// <summary>
        /// 删除一个商品指定的条码
        /// </summary>
        public virtual void DeleteItemBarcodeByItem(Item NewItem)
        {
            // Only the item's Id and Barcode are used, so this removes one item-barcode pair,
            // while DeleteItemBarcode(string) removes by item Id alone.
            this.Get<ItemBarcodeDao>().DeleteItemBarcode(NewItem.Id, NewItem.Barcode);
        }

        /// <summary>
        /// 删除一个商品的条码
        /// </summary>
        public virtual void DeleteItemBarcode(string ItemId)
        {
            this.Get<ItemBarcodeDao>().DeleteItemBarcode(ItemId);
        }

        /// <summary>
        /// 导入数据
        /// </summary>
        [Transaction]
        public virtual void Insert2(List<ItemBarcode> obj)
        {
            // Each row goes through this.Insert in list order under the method's Transaction
            // attribute; an empty list inserts nothing.
            foreach (ItemBarcode model in obj)
            {
                this.Insert(model);
            }
        }

        public override void Insert(ItemBarcode obj)
        {
            base.Insert(obj);
        }


        /// <summary>
        /// 检测工程里是否存在相应的商品
        /// </summary>
        public virtual object SelectIsExistItem(string ItemId)
        {
            return this.Get<ItemBarcodeDao>().SelectIsExistItem(ItemId);
        }

        /// <summary>
        /// 检测工程里是存在相应的商品的国际条码
        /// </summary>
        public virtual object SelectIsExistItemBarcode(string ItemId)
        {
            return this.Get<ItemBarcodeDao>().SelectIsExistItemBarcode(ItemId);
        }



        public virtual string GetItemStrByBarCode(string barcode)
        {
            return this.Get<ItemBarcodeDao>().GetItemStrByBarCode(barcode);
        }
    }
}
