/*
 * Stores and removes picture names for an item through ItemPicturesDao. Adding either appends to
 * or replaces the item's pictures, and removal works by flow ids or by item id.
 */
using System.Collections.Generic;

using LanteTec.Bll;
using LanteTec.Dal;
using LanteTec.Model;

using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Dal.BaseInfo;

namespace PelmeRa.Bll.BaseInfo
{
    /// <summary>
    /// ItemPictures业务逻辑组件。
    /// </summary>
    public class ItemPicturesBiz : EntityBiz<ItemPicturesBiz, ItemPictures>
    {

        [Transaction]
        public virtual void InsertItemPictures(string ItemId, List<string> itemPictureNames)
        {
            // Appends one picture row per name and keeps the item's existing pictures; an empty
            // list adds nothing.
            foreach (string str in itemPictureNames)
            {
                Get<ItemPicturesDao>().InsertItemPictures(ItemId, str);
            }
        }

        [Transaction]
        public virtual void InsertItemPictures2(string ItemId, List<string> itemPictureNames)
        {
            // Deleting the item's existing pictures first makes the list the whole new set, so an
            // empty list leaves the item with no pictures.
            Get<ItemPicturesDao>().delete(ItemId);
            foreach (string str in itemPictureNames)
            {
                Get<ItemPicturesDao>().InsertItemPictures(ItemId, str);
            }
        }

        public virtual List<ItemPictures> GetAllItemPicturesFromItemId(string itemId)
        {
            return this.Session.ListFrom<ItemPictures>(this.Get<ItemPicturesDao>().GetAllItemPicturesFromItemId(itemId));
        }

        [Transaction]
        public virtual void DeleteFromFlowIds(List<int> flowIds)
        {
            this.Get<ItemPicturesDao>().DeleteFromFlowIds(flowIds);
        }

        public virtual void DeleteFromItemId(string itemId)
        {
            this.Get<ItemPicturesDao>().DeleteFromItemId(itemId);
        }

    }
}
