/*
 * Narrows and enriches the item list: a tree selection becomes an extra SQL condition on alias a,
 * and for some users the loaded items get prices filled in one item at a time.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Base;
using BelneFen;

namespace PelmeRa.Web.Controllers.Base
{
    public partial class ItemController : BaseItemController<PelmeRa.Model.Item>
    {
        protected override string OnTreeFilter(dynamic obj)
        {
            string result = "";
            // Types "0" and "1" match by prefix, so picking a node also matches ids that start
            // with it; for example, TreeValue "01" gives like '01%'. Any other type returns an
            // empty string, which adds no condition.
            if (obj.TreeType == "0")
            {
                result = " and a.ItemClsId like " + SqlUtil.GetSQLValue(obj.TreeValue + "%") + " ";
            }
            else if (obj.TreeType == "1")
            {
                result = " and a.ItemBrandId like " + SqlUtil.GetSQLValue(obj.TreeValue + "%") + " ";
            }
            //供应商
            else if (obj.TreeType == "2")
            {
                // Supplier matches exactly, through the ItemSup link table, with no prefix.
                result = " and a.Id IN ( SELECT ItemId FROM ItemSup where SupplierId = " + SqlUtil.GetSQLValue(obj.TreeValue) + ")";
            }
            return result;
        }


        protected override object OnGetData(ZalvoRa.Core.EntityParams pm)
        {
            List<PelmeRa.Model.Item> items = base.OnGetData(pm) as List<PelmeRa.Model.Item>;
            // Prices are filled only when Property is "8" or "6" and HideCostPriceFlag is false.
            if ((Sess.User.Property == "8" || Sess.User.Property == "6"))
            {
                if (!Sess.User.HideCostPriceFlag)
                {
                    if (items != null && items.Count > 0)
                    {
                        string mError;
                        ItemProc proc;
                        foreach (Item item in items)
                        {
                            proc = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc("IT", Sess.User.ID, Sess.User.OperBranchId, Sess.User.OperDCBranchId, Sess.User.OperBranchId, null, null, item.Id, "0", 0, out mError);
                            // A null proc gives 0 for both prices; otherwise both get ActualPrice.
                            item.PurchasePrice2 = (proc != null ? proc.ActualPrice : 0);
                            item.DeliveryPrice2 = proc == null ? 0 : proc.ActualPrice;
                        }
                    }
                }
            }
            return items;
        }
    }
}
