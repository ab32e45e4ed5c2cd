/*
 * Turns item codes and quantities into priced sales-ticket rows, and builds the item lookup query
 * for the same ticket. GetItemBySheetType splits a semicolon list of "code$qty" entries. It looks
 * up each item for the branch and customer, adds stock, batch and special-price data, computes the
 * amounts and appends one row per item to the given table. Lookup messages are collected and
 * returned with the table instead of stopping the loop. GetTable creates a table with every column
 * the row builder writes, plus SerialNumber and PiecePrice.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using System.Data;

namespace PelmeRa.Web.Controllers.Sales
{
     public partial class SalesTicketController : PelmeRa.Web.Controllers.Page.SheetPageController<SalesTicket>
    {   
        /// <summary>
        /// The table must already contain every column written below, as the one from GetTable
        /// does, or the DataRow indexer throws. Items whose lookup returns a message get no row.
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string str_item, dynamic param)
        {

            StringBuilder strInvalidItemName = new StringBuilder();

            string customerId = param.CustomerId;
            string branchId = param.BranchId;
            string[] strItem = str_item.Split(';');

            for (var i = 0; i < strItem.Length; i++)
            {
                // Only a '$' after the first character splits the entry, and the last '$' is used.
                // For "A100$3", the code is "A100" and the quantity is 3. "A100" or "$5" is taken
                // whole as the code, trimmed, with quantity "0". The code is not trimmed when
                // split.
                string itemCode = strItem[i].LastIndexOf('$') > 0 ? strItem[i].Substring(0, strItem[i].LastIndexOf('$')) : strItem[i].Trim();
                double qty = BaseUtil.VarToFloat((strItem[i].LastIndexOf('$') > 0 ? strItem[i].Substring(strItem[i].LastIndexOf('$') + 1) : "0"));
                string Msg;
                var itemInfo = ItemBiz.Proxy.ItemByProc("SI", Sess.User.ID, Sess.User.OperBranchId, branchId, null, null, customerId, itemCode, "0", 0, out Msg);
                // Any non-empty lookup message skips the item. The messages are appended back to
                // back with no separator.
                if (!string.IsNullOrEmpty(Msg) && Msg != "")
                {
                    strInvalidItemName.Append(Msg);
                    continue;
                }

                // The stock record may be null. The cost price and stock quantity below then fall
                // back to the item's own values.
                var stock = StockBiz.Proxy.LoadByItemBranch(itemInfo.Id, branchId);
                //明细
                DataRow dr = dt.NewRow();
                dr["ItemId"] = itemInfo.Id;
                dr["Barcode"] = itemInfo.Barcode;
                dr["ItemName"] = itemInfo.Name;
                dr["UnitId"] = itemInfo.UnitId;
                dr["UnitName"] = itemInfo.UnitName;
                dr["ItemShelfId"] = itemInfo.ItemShelfId;
                dr["StockUnitId"] = itemInfo.StockUnitId;
                dr["StockUnitName"] = itemInfo.StockUnitName;
                dr["Size"] = itemInfo.Size;
                dr["ShelfLife"] = itemInfo.ShelfLife;
                dr["BatchNo"] = DBNull.Value;
                dr["SalesQty"] = qty;
                dr["PresentQty"] = 0;
                dr["JzSalesPrice"] = itemInfo.JZPrice;
                dr["OriginPrice"] = itemInfo.SalesPrice;
                dr["ActualPrice"] = itemInfo.SalesPrice;
                // Set to 1 when the sales price is non-zero, otherwise 0.
                dr["ItemDiscount"] = Math.Abs(BaseUtil.VarToFloat(itemInfo.SalesPrice)) > 0 ? 1 : 0;
                dr["UnitFactor"] = itemInfo.UnitFactor;
                dr["TaxRate"] = itemInfo.SalesTaxRate;
                dr["InTaxRate"] = itemInfo.PurchaseTaxRate;
                dr["UnitBarcodeFlag"] = itemInfo.UnitBarcodeFlag;
                // Stock cost is used when present and non-zero, scaled to the package when
                // UnitBarcodeFlag is "1". For example, a cost of 2.5 with factor 12 gives 30.
                // Otherwise the item's purchase price is used.
                dr["CostPrice"] = stock != null && !BaseUtil.Dequal(stock.CostPrice, 0) ? stock.CostPrice * (itemInfo.UnitBarcodeFlag == "1" ? itemInfo.UnitFactor : 1) : BaseUtil.VarToFloat(itemInfo.PurchasePrice); //取进价

                dr["PurchasePrice"] = BaseUtil.VarToFloat(itemInfo.PurchasePrice);
                dr["RetailPrice"] = itemInfo.RetailPrice;
                dr["ProductionDate"] = DBNull.Value;
                dr["ValidDate"] = DBNull.Value;
                dr["BatchMGTFlag"] = itemInfo.BatchMGTFlag;
                // Batch-managed items get a batch id. Production and validity dates are filled
                // only when exactly one batch-stock row comes back; otherwise they stay DBNull.
                if (itemInfo.BatchMGTFlag == "1")
                {
                    dr["BatchId"] = ItemBiz.Proxy.GeBatchId("Get", branchId, itemInfo.Id);
                    var betchManagementStock = BatchManagementStockBiz.Proxy.GetBatchManagementStockTwoDate(branchId, BaseUtil.VarToStr(itemInfo.Id));
                    if (betchManagementStock != null && betchManagementStock.Rows.Count == 1)
                    {
                        dr["ProductionDate"] = BaseUtil.VarToStr(betchManagementStock.Rows[0]["ProductionDate"]);
                        dr["ValidDate"] = BaseUtil.VarToStr(betchManagementStock.Rows[0]["ValidityDate"]);
                    }
                }
                else
                {
                    dr["BatchId"] = "";
                }

                dr["StockQty"] = stock != null ? stock.StockQty : itemInfo.StockQty;
                dr["ProductPlace"] = itemInfo.ProductPlace;

                //条码特殊价格
                var itemBarcodeUnit = ItemBarcodeUnitBiz.Proxy.GetItemBarcodeUnitPrice("SI", itemInfo.Barcode, branchId, "", customerId);
                // A barcode-unit special price overrides PurchasePrice and RetailPrice. CostPrice
                // was already taken from the item's purchase price, so it keeps that value.
                if (itemBarcodeUnit != null)
                {
                    dr["PurchasePrice"] = BaseUtil.VarToFloat(itemBarcodeUnit.PurchasePrice);
                    dr["RetailPrice"] = BaseUtil.VarToFloat(itemBarcodeUnit.RetailPrice);
                }

                dr["Memo"] = itemInfo.Memo;
                dr["PieceQty"] = 0;
                dr["IndustryAmt"] = 0;
                // The brand is filled only when the search returns at least one item, and it comes
                // from the first match.
                var items = ItemBiz.Proxy.SearchById(itemInfo.Id, "", null);
                if (items != null && items.Count > 0)
                {
                    var c = items[0];
                    dr["ItemBrand"] = c.BrandName;
                }


                //计算
                dr["ActualQty"] = (BaseUtil.VarToFloat(dr["SalesQty"]) + BaseUtil.VarToFloat(dr["PresentQty"])) * BaseUtil.VarToFloat(dr["UnitFactor"]); //销松+赠送
                // ActualQty above is always in base units: (sales + present) times the factor.
                // With flag "0", prices are per base unit, so amounts multiply by the factor. With
                // SalesQty 2, factor 12 and ActualPrice 1.5, SubAmt is 36. The other branch treats
                // prices as per package, so the same input gives 3.
                if (BaseUtil.VarToStr(dr["UnitBarcodeFlag"]) == "0")                                              //按包装码计算
                {
                    dr["SubAmt"] = BaseUtil.VarToFloat(dr["SalesQty"]) * BaseUtil.VarToFloat(dr["UnitFactor"]) * BaseUtil.VarToFloat(dr["ActualPrice"]);
                    dr["OriginSubAmt"] = BaseUtil.VarToFloat(dr["SalesQty"]) * BaseUtil.VarToFloat(dr["UnitFactor"]) * BaseUtil.VarToFloat(dr["OriginPrice"]);
                    dr["DiscountSubAmt"] = BaseUtil.VarToFloat(dr["OriginSubAmt"]) - BaseUtil.VarToFloat(dr["SubAmt"]);
                    dr["CRetailSubAmt"] = (BaseUtil.VarToFloat(dr["SalesQty"]) + BaseUtil.VarToFloat(dr["PresentQty"])) * BaseUtil.VarToFloat(dr["UnitFactor"]) * BaseUtil.VarToFloat(dr["RetailPrice"]);
                    dr["CostAmt"] = BaseUtil.VarToFloat(dr["ActualQty"]) * BaseUtil.VarToFloat(dr["CostPrice"]);
                }
                else
                {
                    dr["SubAmt"] = BaseUtil.VarToFloat(dr["SalesQty"]) * BaseUtil.VarToFloat(dr["ActualPrice"]);
                    dr["OriginSubAmt"] = BaseUtil.VarToFloat(dr["SalesQty"]) * BaseUtil.VarToFloat(dr["OriginPrice"]);
                    dr["DiscountSubAmt"] = BaseUtil.VarToFloat(dr["OriginSubAmt"]) - BaseUtil.VarToFloat(dr["SubAmt"]);
                    dr["CRetailSubAmt"] = (BaseUtil.VarToFloat(dr["SalesQty"]) + BaseUtil.VarToFloat(dr["PresentQty"])) * BaseUtil.VarToFloat(dr["RetailPrice"]);
                    dr["CostAmt"] = (BaseUtil.VarToFloat(dr["SalesQty"]) + BaseUtil.VarToFloat(dr["PresentQty"])) * BaseUtil.VarToFloat(dr["CostPrice"]);
                    // Stock expressed in packages. StockQty 24 with factor 12 gives 2.
                    dr["BigStockQty"] = BaseUtil.VarToFloat(dr["StockQty"]) / BaseUtil.VarToFloat(dr["UnitFactor"]);
                }               
                // TaxRate is used as a fraction. A SubAmt of 113 at rate 0.13 gives an untaxed
                // amount of 100.
                dr["UnTaxAmt"] = BaseUtil.VarToFloat(dr["SubAmt"]) / (1.0000 + BaseUtil.VarToFloat(dr["TaxRate"]));
                // IndustryAmt was set to 0 above, so TotalAmt equals SubAmt here.
                dr["TotalAmt"] = BaseUtil.VarToFloat(dr["SubAmt"]) + BaseUtil.VarToFloat(dr["IndustryAmt"]);

                dt.Rows.Add(dr);
            }
            // Returns the same table with the new rows appended, plus all skipped-item messages
            // joined.
            return new ObjResult { Msg = strInvalidItemName.ToString(), Data = dt };
        }
        /// <summary>
        /// DateTime.MinValue, the default for an unset DateTime, becomes DBNull; any later date is
        /// returned unchanged.
        /// </summary>
        private object DateToVar(System.DateTime o)
        {
            if (System.DateTime.Compare(o, DateTime.MinValue) > 0)
            {
                return o;
            }
            return DBNull.Value;
        }
        /// <summary>
        /// Builds the item search behind a lookup box from the typed value and returns the first
        /// page, one row in size.
        /// </summary>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            string branchId = obj.Param.BranchId;
            string customerId = obj.Param.CustomerId;
            var queryParam = obj.QueryParam;

            var sqlFilter = ""
            + "<?xml version='1.0' encoding='utf-16'?> \r\n"
            + "                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'" + " \r\n"
            + "                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            var entp = new EntityParams { PagerInfo = new PagerInfo { ActiveIndex = 0, PageSize = 1}, SqlFilter = sqlFilter };
            // The XML holds no settings, so this yields default parameters, which are then filled
            // in for sheet type "SI".
            var p = StrUtil.DecodeParams(entp.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            p.SheetType = "SI";
            p.OperId = Sess.User.ID;
            p.OperBranchId = Sess.User.OperBranchId;
            // Branch and customer keys arrive encoded and are decoded before use.
            p.BranchId = BaseUtil.DecodeKeyAsStr(branchId);
            p.CustomerId = BaseUtil.DecodeKeyAsStr(customerId);
            string q = queryParam.FieldValue;
            var tb_ = ItemBiz.Proxy.GetItemIdBarcode(q, false, "", "");
            // A single match narrows the filter to that exact barcode, with quotes doubled.
            // Otherwise Share.GetValueToSql builds the filter from the raw input.
            if (tb_.Rows.Count == 1)
            {
                p.SQL = string.Format(" and Item.Barcode = '{0}'", BaseUtil.VarToStr(tb_.Rows[0]["Barcode"]).Replace("'", "''"));
            }
            else
            {
                p.SQL = Share.GetValueToSql(q, "cb");
            }
            // A returned row with flag "1" takes priority over both filters above. Its id and
            // barcode are used, and SupplierId is cleared.
            if (tb_.Rows.Count > 0)
            {
                var enuRows = tb_.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                if (enuRows.Count > 0)
                {
                    p.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", BaseUtil.VarToStr(enuRows[0]["Id"]).Replace("'", "''"), BaseUtil.VarToStr(enuRows[0]["Barcode"]).Replace("'", "''"));
                    p.SupplierId = null;
                }
            }
            // PagerInfo sets ActiveIndex 0 and PageSize 1, so only the first page of one item is
            // requested.
            return ItemBiz.Proxy.ListItemByProc(entp.PagerInfo, p);
        }
        /// <summary>
        /// Columns are added by name only, so each takes the default string type.
        /// </summary>
        protected DataTable GetTable()
        {
            var dt = new DataTable
            {
                Columns = { "ItemId", "Barcode", "ItemName", "StockQty", "ItemShelfId", "BatchId", "SalesQty", "PresentQty", "UnitBarcodeFlag", "UnitFactor", "ActualQty", "CostPrice", "CostAmt", "PurchasePrice", "JzSalesPrice", "OriginPrice", "ActualPrice", "OriginSubAmt", "ItemDiscount",
                    "SubAmt", "DiscountSubAmt", "RetailPrice", "CRetailSubAmt", "UnTaxAmt", "UnitId", "UnitName", "StockUnitId", "StockUnitName", "Size", "TaxRate", "ShelfLife", "ProductionDate", "ValidDate", "BatchNo", "SerialNumber", "ProductPlace", "ItemBrand",
                    "PieceQty", "PiecePrice", "IndustryAmt", "TotalAmt", "Memo", "BatchMGTFlag", "InTaxRate", "BigStockQty" }
            };
            return dt;
        }
    }
}
