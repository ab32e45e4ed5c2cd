/*
 * Supplies lookup data for the pick pop-ups of the promotion sheet page, choosing a source by the
 * requested pick name. Brand and category picks are handed to their own pick controllers, and a
 * supplier pick gets an empty result. Any other pick resolves one item, with two paths. The import
 * path builds a one-row DataTable from an "id#barcode" key. The interactive path looks up a typed
 * id or barcode and returns a single Item. In both paths, a single selected branch switches prices
 * to that branch's values; otherwise the barcode unit's or item's own prices are used.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;

namespace PelmeRa.Web.Controllers.Promotion
{
    public partial class PromotionSheetController : PelmeRa.Web.Controllers.Page.SheetPageController<PromotionM>
    {
        /// <summary>
        /// 获取pick组件
        /// </summary>
        protected override dynamic GetPickData(dynamic obj)
        {
            // Default result, returned unfilled for supplier picks and for item lookups that end
            // without a match.
            PagedList pagelist = new PagedList();
            dynamic param = obj.Param;
            dynamic queryParam = obj.QueryParam;
            // param is dynamic, so .Value yields the raw string that selects the branch below.
            string pickName = param.pickName.Value;
            if (pickName == "ItemBrandPick")
            {
                // Brand and category picks reuse the list queries of their pick controllers, and
                // the whole request is passed through.
                pagelist = new PelmeRa.Web.Controllers.Pick.ItemBrandPickController().GetListData(obj);
                return pagelist;
            }
            else if (pickName == "ItemClsPick")
            {
                pagelist = new PelmeRa.Web.Controllers.Pick.ItemClsPickController().GetListData(obj);
                return pagelist;
            }
            else if (pickName != "SupplierPick")
            {
                // Everything below serves item picks; "SupplierPick" falls straight through to the
                // empty result at the end.
                string branchId = param.BranchId.Value;
                // Treats commas and semicolons alike as separators, so "B01,B02," becomes
                // "B01;B02". Later checks count the branch as single only when this string is
                // non-empty and holds no ';', and only then use branch-specific prices.
                string tempBranchId = ZalvoRa.Core.BaseUtil.VarToStr(branchId).Replace(',', ';').TrimEnd(new[] { ';' });
                // Stays empty unless the branch exists and has a manage scope; only then does it
                // narrow the GetItemIdBarcode search.
                string branId = "";
                if (!string.IsNullOrEmpty(branchId))
                {
                    Branch branch = EntityBiz<BranchBiz, Branch>.Proxy.SearchById(branchId);
                    if (branch != null && !string.IsNullOrEmpty(branch.ManageScope))
                    {
                        branId = branchId;
                    }
                }
                // Import mode resolves exactly one key and returns a one-row table rather than an
                // Item.
                if (param.IsImport != null && param.IsImport.Value)
                {
                    {
                        // Ids is read as "itemId#barcode", and the part after '#' may be empty;
                        // both parts are indexed, so the key must contain a '#'.
                        string ids = queryParam.Ids;
                        var dt = GetTable();
                        DataRow row = dt.NewRow();
                        // With no barcode in the key, the item's stored barcode is used for the
                        // unit lookup.
                        string bar = string.IsNullOrEmpty(ids.Split('#')[1]) ? EntityBiz<ItemBiz, Item>.Proxy.Load(ids.Split('#')[0]).Barcode : ids.Split('#')[1];
                        PelmeRa.Model.BaseInfo.ItemBarcodeUnit itemBarcodeUnit = EntityBiz<ItemBarcodeUnitBiz, PelmeRa.Model.BaseInfo.ItemBarcodeUnit>.Proxy.GetItemBarcodeUnitPrice(null, bar, null, null, null);

                        // A matching barcode unit supplies the id, barcode and name; otherwise the
                        // item table is searched by id or barcode instead.
                        if (itemBarcodeUnit != null)
                        {
                            row["Id"] = itemBarcodeUnit.ItemId;
                            row["ItemId"] = itemBarcodeUnit.ItemId;
                            row["Barcode"] = itemBarcodeUnit.Barcode;
                            row["Name"] = itemBarcodeUnit.BarcodeName;
                            // A single branch takes its own retail price for this barcode, while
                            // no branch or several branches fall back to the unit's retail price.
                            // In both cases the promotion price starts equal to the retail price.
                            if (!string.IsNullOrEmpty(tempBranchId) && !tempBranchId.Contains(';'))
                            {
                                row["RetailPrice"] = ZalvoRa.Core.BaseUtil.VarToFloat(EntityBiz<ItemBiz, Item>.Proxy.GetItemBranchRetailPrice(tempBranchId, row["Id"].ToString().Trim(), itemBarcodeUnit.Barcode)); //門店銷售價
                                row["PromotionPrice"] = row["RetailPrice"];
                            }
                            else
                            {
                                row["RetailPrice"] = itemBarcodeUnit.RetailPrice; //門店銷售價
                                row["PromotionPrice"] = itemBarcodeUnit.RetailPrice;
                            }
                            // The valuation flag is taken from the loaded item record, not from
                            // the barcode unit.
                            Item item = EntityBiz<ItemBiz, Item>.Proxy.Load(itemBarcodeUnit.ItemId);

                            row["ValuationFlag"] = item.ValuationFlag;
                            dt.Rows.Add(row);

                        }
                        else
                        {
                            var par = new EntityParams();
                            // Matches by id, or also by barcode when one was given; single quotes
                            // are doubled before going into the SQL text, so O'Neil becomes
                            // O''Neil.
                            string where = "a.Id= '" + ids.Split('#')[0].Replace("'", "''") + "'";
                            if (!string.IsNullOrEmpty(ids.Split('#')[1]))
                            {
                                where += "  or a.Barcode='" + ids.Split('#')[1].Replace("'", "''") + "'";
                            }
                            par.SqlFilter = where;
                            List<Item> matchedItems = EntityBiz<ItemBiz, Item>.Proxy.ListByParams(par);
                            // Id and ItemId come from the key itself; only the name, the fallback
                            // price and the valuation flag come from the first matched item.
                            row["Id"] = ids.Split('#')[0];
                            row["ItemId"] = ids.Split('#')[0];
                            row["Barcode"] = string.IsNullOrEmpty(ids.Split('#')[1]) ? EntityBiz<ItemBiz, Item>.Proxy.Load(row["ItemId"].ToString().Trim()).Barcode : ids.Split('#')[1];
                            row["Name"] = matchedItems[0].Name;
                            if (!string.IsNullOrEmpty(tempBranchId) && !tempBranchId.Contains(';'))
                            {
                                // An empty barcode asks for the branch price of the item as a
                                // whole rather than of one barcode.
                                row["RetailPrice"] = ZalvoRa.Core.BaseUtil.VarToFloat(EntityBiz<ItemBiz, Item>.Proxy.GetItemBranchRetailPrice(tempBranchId, row["Id"].ToString().Trim(), "")); //門店銷售價
                                row["PromotionPrice"] = row["RetailPrice"];
                            }
                            else
                            {
                                row["RetailPrice"] = matchedItems[0].RetailPrice; //門店銷售價
                                row["PromotionPrice"] = matchedItems[0].RetailPrice;
                            }

                            row["ValuationFlag"] = matchedItems[0].ValuationFlag;
                            dt.Rows.Add(row);
                        }
                        // The table holds exactly one row here, so the count is fixed at 1.
                        pagelist.DataList = dt;
                        pagelist.TotalCount = 1;
                        pagelist.IsFinish = true;
                    }
                    return pagelist;
                }
                string itemId = queryParam.Id;//itemId或者条形码
                itemId = ZalvoRa.Core.BaseUtil.VarToStr(itemId);

                // Returns rows tagged by a flag column: flag "1" rows are the single-unit records,
                // and flag "0" rows are item matches.
                var items = EntityBiz<ItemBiz, Item>.Proxy.GetItemIdBarcode(itemId, true, branId, "PX");
                // Operating branch types "6" and "8" switch the purchase price to the branch
                // purchase price.
                string operType = EntityBiz<BranchBiz, Branch>.Proxy.Load(Sess.User.OperBranchId).Property; //操作门店类型, 标识此次销售的类型。
                if (items.Rows.Count > 0)
                {
                    Item item = new Item();

                    //如果有匹配  则返回匹配的条码

                    //取出所有的单品记录
                    List<DataRow> singleRow = items.AsEnumerable().Where(x => Convert.ToString(x["flag"]) == "1").ToList();

                    // A single-unit match takes precedence over item matches, and only the first
                    // flag "1" row is used.
                    if (singleRow.Count > 0)
                    {
                        string temp_barcode = singleRow[0]["Barcode"].ToString();
                        PelmeRa.Model.BaseInfo.ItemBarcodeUnit itemBarcodeUnit = null;
                        itemBarcodeUnit = EntityBiz<ItemBarcodeUnitBiz, PelmeRa.Model.BaseInfo.ItemBarcodeUnit>.Proxy.GetItemBarcodeUnitPrice(null, temp_barcode, null, null, null);
                        if (operType == "6" || operType == "8") //在拆分拼配用进价
                        {
                            // If exactly one branch is selected and it has a price row, the branch
                            // assignment below runs later and overwrites this value.
                            itemBarcodeUnit.PurchasePrice = EntityBiz<ItemBiz, Item>.Proxy.GetItemPurchasePriceByBranch(itemId, Sess.User.OperBranchId, temp_barcode);
                        }
                        item.Id = itemBarcodeUnit.ItemId;
                        item.Barcode = itemBarcodeUnit.Barcode;
                        // A non-empty barcode name is used as is. An empty name gives the item
                        // name plus the unit name in parentheses, and a null name keeps the item
                        // name. item is freshly created here, so its Name is whatever a new Item
                        // starts with.
                        item.Name = itemBarcodeUnit.BarcodeName == null ? item.Name : (itemBarcodeUnit.BarcodeName == "" ? item.Name + "(" + itemBarcodeUnit.UnitName + ")" : itemBarcodeUnit.BarcodeName);
                        item.UnitId = itemBarcodeUnit.UnitId;
                        item.UnitName = itemBarcodeUnit.UnitName;
                        item.SalesPrice = itemBarcodeUnit.SalesPrice; //返回供应价

                        if (!string.IsNullOrEmpty(tempBranchId) && !tempBranchId.Contains(';'))
                        {
                            // With a single branch, the purchase price comes from the branch's
                            // price row when one exists, and the retail price from the branch
                            // price for this exact barcode.
                            DataTable itemByBranch = EntityBiz<ItemBiz, Item>.Proxy.GetItemPriceByBranch(itemBarcodeUnit.ItemId, tempBranchId.Trim(';'));
                            if (itemByBranch != null && itemByBranch.Rows.Count > 0)
                            {
                                itemBarcodeUnit.PurchasePrice = ZalvoRa.Core.BaseUtil.VarToFloat(itemByBranch.Rows[0]["PurchasePrice"]);
                            }
                            item.RetailPrice = ZalvoRa.Core.BaseUtil.VarToFloat(EntityBiz<ItemBiz, Item>.Proxy.GetItemBranchRetailPrice(tempBranchId, itemBarcodeUnit.ItemId, itemBarcodeUnit.Barcode)); //門店銷售價
                            item.PurchasePrice = itemBarcodeUnit.PurchasePrice;
                        }
                        else
                        {
                            // Without a single branch, both prices come straight from the barcode
                            // unit.
                            item.RetailPrice = itemBarcodeUnit.RetailPrice; //零售价
                            item.PurchasePrice = itemBarcodeUnit.PurchasePrice; //进货价
                        }
                        item.VipPrice = ZalvoRa.Core.BaseUtil.VarToFloat(itemBarcodeUnit.VipPrice);//会员价
                        item.DeliveryPrice = ZalvoRa.Core.BaseUtil.VarToFloat(itemBarcodeUnit.DeliveryPrice); //配送价

                        item.ValuationFlag = EntityBiz<ItemBiz, Item>.Proxy.Load(itemBarcodeUnit.ItemId).ValuationFlag;//估价计价方式

                        pagelist.DataList = item;
                        pagelist.TotalCount = 1;
                        pagelist.IsFinish = true;
                        return pagelist;
                    }
                    else if (items.AsEnumerable().Where(x => Convert.ToString(x["flag"]) == "0").ToList().Count <= 1)
                    {
                        // Reached when there is no single-unit match and at most one item match;
                        // the first row's Id is used. More than one item match returns the empty
                        // result.
                        itemId = items.Rows[0]["Id"].ToString();
                        item = EntityBiz<ItemBiz, Item>.Proxy.Find(itemId);
                        if (!string.IsNullOrEmpty(tempBranchId) && !tempBranchId.Contains(';'))
                        {
                            item.RetailPrice = ZalvoRa.Core.BaseUtil.VarToFloat(EntityBiz<ItemBiz, Item>.Proxy.GetItemBranchRetailPrice(tempBranchId, itemId, "")); //門店銷售價
                            DataTable itemByBranch = EntityBiz<ItemBiz, Item>.Proxy.GetItemPriceByBranch(itemId, tempBranchId.Trim(';'));
                            if (itemByBranch != null && itemByBranch.Rows.Count > 0)
                            {
                                item.PurchasePrice = ZalvoRa.Core.BaseUtil.VarToFloat(itemByBranch.Rows[0]["PurchasePrice"]);
                            }
                        }
                        // Unlike the single-unit path, this override runs after the branch lookup,
                        // so for types 6 and 8 it replaces the branch purchase price.
                        if (operType == "6" || operType == "8")
                        {
                            item.PurchasePrice = EntityBiz<ItemBiz, Item>.Proxy.GetItemPurchasePriceByBranch(itemId, Sess.User.OperBranchId, item.Barcode);
                        }
                        // The result is filled only when the item was found; otherwise the empty
                        // PagedList is returned.
                        if (item != null)
                        {
                            pagelist.DataList = item;
                            pagelist.TotalCount = 1;
                            pagelist.IsFinish = true;
                        }
                        return pagelist;
                    }
                }
            }
            // Reached for supplier picks, for lookups returning no rows, and when several item
            // matches come back without a single-unit match.
            return pagelist;
        }
    }
}
