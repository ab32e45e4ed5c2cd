/*
 * Resolves one record for the promotion sheet's pick dialogs, choosing the lookup by the picker
 * name in `param`. Brand, class and supplier pickers return the loaded entity. Any other picker is
 * handled as an item lookup. The branch list is normalised first. Then either a one-row DataTable
 * is built (import, or `unionKey` set) or an `Item` is returned, with unit-barcode data tried
 * before the plain item record. Prices are replaced by a single selected branch's prices and, when
 * the operator's branch has Property "6" or "8", by a branch purchase price.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using ElleRio;
using PelmeRa.Bll.BaseInfo;
using ElleRio.Upgrade;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Promotion
{
    /// <summary>
    /// 促销单 控制器类
    /// </summary>
    public partial class PromotionSheetController : SheetPageController<PromotionM>
    {
        /// <summary>
        /// Returns an entity, a DataTable or an `Item` depending on the picker. A failed brand,
        /// class or supplier load falls through to the final `return null`.
        /// </summary>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string pickName = param.pickName.Value;
            if (pickName == "ItemBrandPick")
            {
                PelmeRa.Model.ItemBrand model = ItemBrandBiz.Proxy.Load(queryParam.Id.Value);
                if (model != null) { return model; }
            }
            else if (pickName == "ItemClsPick")
            {
                PelmeRa.Model.BaseInfo.ItemCls model = ItemClsBiz.Proxy.Load(queryParam.Id.Value);
                if (model != null) { return model; }
            }
            else if (pickName == "SupplierPick")
            {
                PelmeRa.Model.Supplier model = SupplierBiz.Proxy.Load(queryParam.Id.Value);
                if (model != null) { return model; }
            }
            else
            {
                // Branch ids may arrive comma- or semicolon-separated. For example, "B01,B02,"
                // becomes "B01;B02". Later steps treat `dic` as one branch only when it is
                // non-empty and contains no ';'.
                string dic;
                if (param.BranchId.Value != null)
                {
                    dic = param.BranchId.Value;
                }
                else
                {
                    dic = "";
                }
                dic = BaseUtil.VarToStr(dic).Replace(',', ';').TrimEnd(';');
                string unionKey = param.unionKey;

                // The operator's branch Property is checked against "6" and "8" below. When it
                // matches, the purchase price is overridden after any per-branch price, so that
                // override wins.
                string branchProperty = BranchBiz.Proxy.Load(Sess.User.OperBranchId).Property;

                // This is true only when IsImport is present and its Value is true.
                dynamic isImport = param.IsImport != null && param.IsImport.Value;

                // Import and keyed lookups return a DataTable row rather than an `Item` object.
                if (isImport || !BaseUtil.IsEmpty(unionKey))
                {
                    // `val` defaults to the Ids value. A barcode scan outside import uses the
                    // single Id instead.
                    string val = queryParam.Ids;
                    bool isBarcode = unionKey == "Barcode";
                    //入库按条码扫描,查询goodsBarcodeUnit表，没有再查询goods表                
                    if (isBarcode && (param.IsImport == null || !param.IsImport.Value))
                    {
                        val = queryParam.Id;
                    }

                    DataTable p = GetTable();
                    if (!string.IsNullOrEmpty(val))
                    {
                        DataRow dr = p.NewRow();
                        // `val` is read as "itemId#barcode". For example, "1001#6900001" gives id
                        // "1001" and barcode "6900001". With no '#', the barcode comes from
                        // loading the item by id.
                        string[] idArr = val.Split('#');
                        string _barcode = idArr != null && idArr.Length > 1 ? idArr[1] : ItemBiz.Proxy.Load(idArr[0]).Barcode;
                        // The unit-barcode record is looked up by barcode alone. When found, it
                        // supplies the unit, name and prices for the row.
                        var itemBarcodeUnit = ItemBarcodeUnitBiz.Proxy.GetItemBarcodeUnitPrice(null, _barcode, null, null, null);
                        //优先查询单位条码
                        if (itemBarcodeUnit != null)
                        {
                            // With exactly one branch, the first row of that branch's price table
                            // replaces the purchase price.
                            if (!string.IsNullOrEmpty(dic) && !dic.Contains(';'))
                            {
                                DataTable dt = ItemBiz.Proxy.GetItemPriceByBranch(itemBarcodeUnit.ItemId, dic.Trim(';'));
                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    itemBarcodeUnit.PurchasePrice = dt.Rows[0]["PurchasePrice"].VarToFloat();
                                }
                            }
                            if (branchProperty == "6" || branchProperty == "8")
                            {
                                itemBarcodeUnit.PurchasePrice = ItemBiz.Proxy.GetItemPurchasePriceByBranch(itemBarcodeUnit.ItemId, Sess.User.OperBranchId, itemBarcodeUnit.Barcode);
                            }

                            // Id and ItemId both hold the item id, so the row identifies the item
                            // while Barcode and UnitId carry the unit.
                            dr["Id"] = itemBarcodeUnit.ItemId;
                            dr["ItemId"] = itemBarcodeUnit.ItemId;
                            dr["Barcode"] = itemBarcodeUnit.Barcode;
                            dr["Name"] = itemBarcodeUnit.BarcodeName;
                            dr["UnitId"] = itemBarcodeUnit.UnitId;
                            dr["UnitName"] = itemBarcodeUnit.UnitName;
                            dr["PurchasePrice"] = itemBarcodeUnit.PurchasePrice.VarToFloat();
                            dr["SalesPrice"] = itemBarcodeUnit.SalesPrice.VarToFloat();
                            // PromotionPrice starts equal to the retail price: the branch retail
                            // price for a single branch, otherwise the unit barcode's own price.
                            if (!string.IsNullOrEmpty(dic) && !dic.Contains(';'))
                            {
                                dr["RetailPrice"] = ItemBiz.Proxy.GetItemBranchRetailPrice(dic, dr["Id"].ToString().Trim(), itemBarcodeUnit.Barcode).VarToFloat();
                                dr["PromotionPrice"] = dr["RetailPrice"];
                            }
                            else
                            {
                                dr["RetailPrice"] = itemBarcodeUnit.RetailPrice;
                                dr["PromotionPrice"] = itemBarcodeUnit.RetailPrice;
                            }

                            dr["ReferPurchasePrice"] = itemBarcodeUnit.PurchasePrice;
                            // The profit uses the unit barcode's RetailPrice and the final
                            // PurchasePrice, even when the row shows a branch retail price. For
                            // example, 10 − 7.5 gives 2.5.
                            dr["ReferPrefit"] = itemBarcodeUnit.RetailPrice - itemBarcodeUnit.PurchasePrice;
                            // The item record is loaded only to copy its ValuationFlag.
                            Item item = ItemBiz.Proxy.Load(itemBarcodeUnit.ItemId);
                            dr["ValuationFlag"] = item.ValuationFlag;
                            p.Rows.Add(dr);
                        }
                        else// 查询goods表
                        {
                            EntityParams param1 = new EntityParams();
                            // This matches on id, or on barcode when one was given. Single quotes
                            // are doubled inside the literal values.
                            string filter = "a.Id= '" + idArr[0].Replace("'", "''") + "'";
                            if (idArr.Length > 1 && !string.IsNullOrEmpty(idArr[1]))
                            {
                                filter += "  or a.Barcode='" + idArr[1].Replace("'", "''") + "'";
                            }
                            param1.SqlFilter = filter;
                            // Results are narrowed to an exact Id match, so a row found only
                            // through the barcode is discarded. No match returns null instead of
                            // an empty table.
                            Item item = ItemBiz.Proxy.ListByParams(param1).Where(x => x.Id == idArr[0]).FirstOrDefault();
                            if (item == null) { return null; }
                            if (branchProperty == "6" || branchProperty == "8")
                            {//按批发价查询2016/12/22
                                item.PurchasePrice = ItemBiz.Proxy.GetItemPurchasePriceByBranch(idArr[0], Sess.User.OperBranchId, _barcode);
                            }
                            dr["Id"] = idArr[0];
                            dr["ItemId"] = idArr[0];
                            dr["Barcode"] = _barcode;
                            dr["Name"] = item.Name;
                            dr["UnitId"] = item.UnitId;
                            dr["UnitName"] = item.UnitName;
                            dr["PurchasePrice"] = item.PurchasePrice.VarToFloat();
                            // These item prices are defaults, overwritten just below for a single
                            // branch. The branch retail lookup is passed an empty barcode.
                            dr["RetailPrice"] = item.RetailPrice;
                            dr["PromotionPrice"] = item.RetailPrice;
                            if (!string.IsNullOrEmpty(dic) && !dic.Contains(';'))
                            {
                                dr["RetailPrice"] = ItemBiz.Proxy.GetItemBranchRetailPrice(dic, dr["Id"].ToString().Trim(), "").VarToFloat();
                                dr["PromotionPrice"] = dr["RetailPrice"];
                            }
                            else
                            {
                                dr["RetailPrice"] = item.RetailPrice;
                                dr["PromotionPrice"] = item.RetailPrice;
                            }
                            dr["ReferPurchasePrice"] = item.PurchasePrice;
                            // This uses the item's RetailPrice, not a branch retail price written
                            // to the row.
                            dr["ReferPrefit"] = item.RetailPrice - item.PurchasePrice;
                            dr["ValuationFlag"] = item.ValuationFlag;
                            p.Rows.Add(dr);
                        }
                    }
                    // An empty `val` returns the table with no rows.
                    return p;
                }

                // The id is first tried as a barcode in the unit-barcode lookup, then used as an
                // item id.
                string id = queryParam.Id;
                Item pam = new Item();
                ItemBarcodeUnit itemBarcodeUnit1 = null;
                itemBarcodeUnit1 = ItemBarcodeUnitBiz.Proxy.GetItemBarcodeUnitPrice(null, id, null, null, null);
                if (itemBarcodeUnit1 != null)
                {
                    // The item is loaded so its fields fill what the unit record does not
                    // overwrite.
                    pam = ItemBiz.Proxy.Load(itemBarcodeUnit1.ItemId);
                    if (!string.IsNullOrEmpty(dic) && !dic.Contains(';'))
                    {
                        DataTable dt = ItemBiz.Proxy.GetItemPriceByBranch(itemBarcodeUnit1.ItemId, dic.Trim(';'));
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            itemBarcodeUnit1.PurchasePrice = dt.Rows[0]["PurchasePrice"].VarToFloat();
                        }
                    }
                    if (branchProperty == "6" || branchProperty == "8")
                    {
                        itemBarcodeUnit1.PurchasePrice = ItemBiz.Proxy.GetItemPurchasePriceByBranch(itemBarcodeUnit1.ItemId, Sess.User.OperBranchId, itemBarcodeUnit1.Barcode);
                    }
                    pam.Id = itemBarcodeUnit1.ItemId;
                    pam.Barcode = itemBarcodeUnit1.Barcode;
                    // A null BarcodeName keeps the item name. An empty one appends the unit, e.g.
                    // "Cola" becomes "Cola(Box)". Otherwise the BarcodeName is used.
                    pam.Name = itemBarcodeUnit1.BarcodeName == null ? pam.Name : itemBarcodeUnit1.BarcodeName == ""
                        ? pam.Name + "(" + itemBarcodeUnit1.UnitName + ")" : itemBarcodeUnit1.BarcodeName;
                    pam.UnitId = itemBarcodeUnit1.UnitId;
                    pam.UnitName = itemBarcodeUnit1.UnitName;
                    // Only RetailPrice differs between the two cases; PurchasePrice comes from the
                    // unit record either way.
                    if (!string.IsNullOrEmpty(dic) && !dic.Contains(';'))
                    {
                        pam.RetailPrice = ItemBiz.Proxy.GetItemBranchRetailPrice(dic, itemBarcodeUnit1.ItemId, itemBarcodeUnit1.Barcode).VarToFloat();
                        pam.PurchasePrice = itemBarcodeUnit1.PurchasePrice;
                    }
                    else
                    {
                        pam.RetailPrice = itemBarcodeUnit1.RetailPrice;
                        pam.PurchasePrice = itemBarcodeUnit1.PurchasePrice;
                    }
                    pam.VipPrice = itemBarcodeUnit1.VipPrice.VarToFloat();
                    pam.DeliveryPrice = itemBarcodeUnit1.DeliveryPrice.VarToFloat();
                }
                else
                {
                    // With no unit barcode, the id is loaded as an item. A single branch then
                    // supplies both retail and purchase prices.
                    pam = ItemBiz.Proxy.Load(id);
                    if (!string.IsNullOrEmpty(dic) && !dic.Contains(';'))
                    {
                        pam.RetailPrice = ItemBiz.Proxy.GetItemBranchRetailPrice(dic, id, "").VarToFloat();
                        DataTable dt = ItemBiz.Proxy.GetItemPriceByBranch(id, dic.Trim(';'));
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            pam.PurchasePrice = dt.Rows[0]["PurchasePrice"].VarToFloat();
                        }
                    }
                    if (branchProperty == "6" || branchProperty == "8")
                    {
                        // The override uses the loaded item's barcode.
                        pam.PurchasePrice = ItemBiz.Proxy.GetItemPurchasePriceByBranch(id, Sess.User.OperBranchId, pam.Barcode);
                    }
                }
                return pam;
            }
            // This is reached only by the brand, class or supplier pickers when their load
            // returned null.
            return null;
        }
    }
}
