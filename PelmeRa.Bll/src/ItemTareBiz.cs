/*
 * Reads and saves the tare weights of an item through ItemTareDao. Reading maps the DAO query to
 * ItemTare objects, and saving hands the item Id and its whole list to the DAO.
 */
using System.Collections.Generic;
using PelmeRa.Dal;
using PelmeRa.Model;
using ZalvoRa.Core;

namespace PelmeRa.Bll
{
    /// <summary>
    /// 皮重 业务逻辑类。
    /// </summary>
    public class ItemTareBiz : EntityBiz<ItemTareBiz, ItemTare>
    {
        public virtual List<ItemTare> GetAllItemTareFromItemId(string itemId)
        {
            return this.Session.ListFrom<ItemTare>(this.Get<ItemTareDao>().GetAllItemTareFromItemId(itemId));
        }

        public virtual void SaveItemTare(string itemId, List<ItemTare> itemTares)
        {
            this.Get<ItemTareDao>().SaveItemTare(itemId, itemTares);
        }


    }
}
