/*
 * Answers a posted lookup request for the promotion sheet's drop-down pickers. Brand and
 * item-class pickers search by the query id, and every other picker searches items. The item
 * search first treats the key as a barcode and, if nothing is found, falls back to a fuzzy item
 * list for the current user. Either way, a single match can take the retail price of one chosen
 * branch.
 */
namespace PelmeRa.Web.Controllers.Promotion
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using ZalvoRa.Core;
	using BelneFen;
	using PelmeRa.Bll;
	using PelmeRa.Bll.BaseInfo;
	using PelmeRa.Model;
    using System.Web.Http;
    public partial class PromotionSheetController : PelmeRa.Web.Controllers.Page.SheetPageController<PromotionM>
    {

        /// <summary>
        /// Reads QueryParam.Id as the search key and Param.pickName as the picker; any unmatched
        /// pick name falls through to the item search.
        /// </summary>
        [AcceptVerbs("Post")]
        public object GetDropDownData(dynamic obj)
        {
            string key = obj.QueryParam.Id;
            string source = obj.Param.pickName.Value;
            if (source == "ItemBrandPick")
            {
                return ItemBrandBiz.Proxy.SearchById(key);
            }
            else if (source == "ItemClsPick")
            {
                return ItemClsBiz.Proxy.SearchItemClsById(key);
            }
            else
            {
                string qpstr = obj.QueryParam.Types;
                string paramStr = BaseUtil.VarToStr(obj.Param.BranchId.Value);

                var pst = "";
                if (!string.IsNullOrWhiteSpace(qpstr))
                {
                    if (qpstr.Contains("要货模版"))
                    {
                        pst = "yh";
                    }
                    // When Types holds both markers, this later check wins, so "oper" replaces
                    // "yh".
                    if (qpstr.Contains("GetItemByOper"))
                    {
                        pst = "oper";
                    }
                }

                List<Item> lt = new List<Item>();
                PelmeRa.Model.BaseInfo.ItemBarcodeUnit icon = null;
                icon = ItemBarcodeUnitBiz.Proxy.GetItemBarcodeUnitPrice(null, key, null, null, null);
                if (icon != null)
                {
                    Item itd = new Item();
                    itd.Id = icon.ItemId;
                    itd.Barcode = icon.Barcode;
                    // A null BarcodeName keeps the new item's Name; an empty one appends the unit
                    // name in parentheses; any other value is used as is.
                    itd.Name = icon.BarcodeName == null ? itd.Name : icon.BarcodeName == "" ? itd.Name + "(" + icon.UnitName + ")" : icon.BarcodeName;
                    // Branch pricing applies only when trailing commas are trimmed to a single id:
                    // "B1," becomes "B1" and uses the branch price, while "B1,B2," still has a
                    // comma and keeps the barcode's price.
                    if (!string.IsNullOrEmpty(paramStr.TrimEnd(',')) && !paramStr.TrimEnd(',').Contains(','))
                    {
                        itd.RetailPrice = BaseUtil.VarToFloat(ItemBiz.Proxy.GetItemBranchRetailPrice(paramStr.TrimEnd(','), icon.ItemId, icon.Barcode));
                    }
                    else {
                        itd.RetailPrice = icon.RetailPrice;
                    }
                    itd.PurchasePrice = icon.PurchasePrice;
                    itd.UnitId = icon.UnitId;
                    itd.UnitName = icon.UnitName;
                    lt.Add(itd);
                }
                else
                {
                    lt = ItemBiz.Proxy.GetListItemLikeId(key, Sess.User.ID, pst);
                    if (lt.Count == 1)
                    {

                        if (!string.IsNullOrEmpty(paramStr.TrimEnd(',')) && !paramStr.TrimEnd(',').Contains(','))
                        {
                            // Only a lone fuzzy match is repriced, with an empty barcode.
                            lt[0].RetailPrice = BaseUtil.VarToFloat(ItemBiz.Proxy.GetItemBranchRetailPrice(paramStr.TrimEnd(','), lt[0].Id, ""));
                        }
                    }
                }
                // Caps the returned list at its first 100 items.
                if (lt != null && lt.Count() > 0)
                { lt = lt.Take(100).ToList(); }
                return lt;
            }
        }
    }
}
