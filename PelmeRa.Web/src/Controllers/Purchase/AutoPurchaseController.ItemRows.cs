/*
 * Builds the rows of the auto-purchase item grid for one or more requested item ids. OnGetDataById
 * reads the ids and branch, then loads item data for that branch. For each item it runs the same
 * item-selection query used for purchase orders, with the current user's context. Only items that
 * query returns are copied into a table whose columns come from GetTable, and rows are merged on
 * ItemId and Barcode. If no ids are given, the empty table is returned with its columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoRa.Core;
using System.Data;

using PelmeRa.Bll;
using PelmeRa.Model;
using System.Xml.Serialization;
using PelmeRa.Web.Controllers.Page;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Cryptography;
using PelmeRa;
namespace PelmeRa.Web.Controllers.Purchase
{
    public partial class AutoPurchaseController : PelmeRa.Web.Controllers.Page.BasePageController
    {
        /// <summary>
        /// 取一条记录
        /// </summary> 
        protected object OnGetDataById(dynamic queryParam, dynamic param)
        {
            // The result table is created first so that every exit path returns the same column
            // layout, even when no rows are added.
            DataTable dtSingle = GetTable();
            string ItemId = queryParam.Id;
            // queryParam.Id takes precedence; param.Ids is only read when Id is null or empty.
            if (string.IsNullOrEmpty(ItemId))
            {
                ItemId = param.Ids;
            }

            if (string.IsNullOrEmpty(ItemId)) return dtSingle;
            // The branch id is stored on GlobalAutoPurchase before it is read back and stripped of
            // single quotes for the queries below.
            GlobalAutoPurchase.BranchIdStr = param.BranchId;
            string BranchId = GlobalAutoPurchase.BranchIdStr.Replace("'", "").Replace("'","") ;

            // Turns a semicolon-separated id list into a quoted SQL list, doubling embedded quotes
            // first, e.g. "A;B" becomes "'A','B'" and "O'K" becomes "'O''K'".
            string ItemIds = ("'" + ItemId.Replace("'", "''").Replace(";", "','") + "'");
            DataTable dtItem = new DataTable();
            // Id strings containing '#' are loaded through GetItemDataTable, all others through
            // GetItemDataTableByIds. Both receive the Purchase_AutoPurchase_LowPricePriority
            // system value, which defaults to "0".
            if (ItemId.Contains("#"))
            {
                dtItem = AutoPurchaseHelpBiz.Proxy.GetItemDataTable(BranchId, ItemIds, MiscBiz.Proxy.GetSystemValue("Purchase_AutoPurchase_LowPricePriority", "0"));
            }
            else
            {
                dtItem = AutoPurchaseHelpBiz.Proxy.GetItemDataTableByIds(BranchId, ItemIds, MiscBiz.Proxy.GetSystemValue("Purchase_AutoPurchase_LowPricePriority", "0"));
            }
            foreach (DataRow r in dtItem.Rows)
            {   
                string ItemIdStr = BaseUtil.VarToStr(r["ItemId"]);
                //需要调用同采购订单入库单出库单获取商品一致
                string item = "<?xml version=\'1.0\' encoding=\'utf-16\'?> \r\n" +
                                                        "                                                        <SelectItemParams xmlns:xsi=\'http://www.w3.org/2001/XMLSchema-instance\' \r\n" +
                                                        "                                                        xmlns:xsd=\'http://www.w3.org/2001/XMLSchema\'></SelectItemParams>";
                // Requests the first page (index 0) with at most 50 rows from the item listing.
                EntityParams para = new EntityParams();
                para.PagerInfo = new PagerInfo
                {
                    ActiveIndex = 0,
                    PageSize = 50
                };
                para.SqlFilter = item;
                
                // The XML holds an empty SelectItemParams element, so decoding yields a parameter
                // object with default values. The next lines then set the sheet type and operator
                // fields on it.
                SelectItemParams paramComad = StrUtil.DecodeParams(para.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
                paramComad.SheetType = "PO";
                paramComad.OperId = Sess.User.ID;
                paramComad.OperBranchId = Sess.User.OperBranchId;
                DataTable dtBarcodeId = ItemBiz.Proxy.GetItemIdBarcode(ItemIdStr, false,"","");
                // With exactly one id/barcode row, the filter pins both Item.Id and Item.Barcode.
                // With zero or several rows it falls back to the filter built by
                // Share.GetValueToSql from the item id.
                if (dtBarcodeId.Rows.Count == 1)
                {
                    paramComad.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode ='{1}' ", BaseUtil.VarToStr(dtBarcodeId.Rows[0]["Id"]).Replace("'", "''"), BaseUtil.VarToStr(dtBarcodeId.Rows[0]["Barcode"]).Replace("'", "''"));
                }
                else
                {
                    paramComad.SQL = Share.GetValueToSql(ItemIdStr, "");
                }
                if (dtBarcodeId.Rows.Count > 0)
                { 
                    // Any row whose flag column is "1" overrides the filter chosen above, and the
                    // first such row wins.
                    List<DataRow> rs = dtBarcodeId.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                    if (rs.Count > 0)
                    {
                        paramComad.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode ='{1}' ", BaseUtil.VarToStr(rs[0]["Id"]).Replace("'", "''"), BaseUtil.VarToStr(rs[0]["Barcode"]).Replace("'", "''"));
                        paramComad.SupplierId = null;//自动采购指定供应商来判断
                    }
                }
                 
                DataTable dtp = new DataTable();
                dtp = ItemBiz.Proxy.ListItemByProc(para.PagerInfo, paramComad);
                // Items the listing query does not return are skipped, so they never appear in the
                // grid.
                if (dtp != null && dtp.Rows.Count > 0)
                {
                    DataRow row = dtSingle.NewRow();
                    row["ItemId"] = r["ItemId"];
                    row["Barcode"] = r["Barcode"];
                    row["ItemName"] = r["ItemName"];
                    row["BranchId"] = r["BranchId"];
                    row["BranchName"] = r["BranchName"];
                    row["SupplierId"] = r["SupplierId"];
                    row["ItemClsId"] = r["ItemClsId"];
                    row["SupplierName"] = r["SupplierName"];
                    row["PurchasePrice"] = BaseUtil.VarToFloat(r["PurchasePrice"]);
                    row["PurchaseUnit"] = r["PurchaseUnit"];
                    row["UnitName"] = r["UnitName"];
                    row["PurchaseUnitFactor"] = r["PurchaseUnitFactor"];
                    // Stock is stored as text with two decimals, e.g. 3.456 becomes "3.46".
                    row["StockQty"] = BaseUtil.VarToFloat(r["StockQty"]).ToString("f2");
                    // Advised quantity starts at zero here, and no calculation of it happens in
                    // this method.
                    row["AdviseQty"] = "0.00";
                    row["PurchaseQty"] ="0.00"; //0表示未生成采购单
                    row["DaySaleNum"] = r["DaySaleNum"];
                    row["InTransitInQty"] = r["InTransitInQty"];
                    row["PurchaseTaxRate"] = r["PurchaseTaxRate"];
                    row["UnitBarcodeFlag"] = "0";
                    row["RetailPrice"] = BaseUtil.VarToFloat(r["RetailPrice"]);
                    row["ItemClsName"] = r["ItemClsName"];
                    row["ItemBrandName"] = r["ItemBrandName"];

                    // ItemId and Barcode are passed as the merge key and PurchaseQty as the field
                    // argument.
                    DbUtil.MergeRows(dtSingle, row, "ItemId,Barcode", "PurchaseQty");
                }
            }
           
            return dtSingle;
           
        }

        /// <summary>
        /// 获取表结构
        /// </summary>
        protected DataTable GetTable() 
        {
            // Columns added by name alone get the string type. Numeric values such as
            // PurchasePrice are therefore kept as text. FlowId and PurchaseUnitSum are defined
            // here but never filled by OnGetDataById.
            DataTable dtSingle = new DataTable
            {
                Columns = {    
                                         "FlowId"
                                        ,"ItemId"
                                        ,"Barcode"
                                        ,"ItemName"
                                        ,"BranchId"
                                        ,"BranchName"
                                        ,"SupplierId"
                                        ,"ItemClsId"
                                        ,"SupplierName"
                                        ,"PurchasePrice"
                                        ,"PurchaseUnit"
                                        ,"UnitName"
                                        ,"PurchaseUnitFactor"
                                        ,"StockQty"
                                        ,"AdviseQty"
                                        ,"PurchaseQty"
                                        ,"DaySaleNum"
                                        ,"InTransitInQty"
                                        ,"PurchaseTaxRate"
                                        ,"UnitBarcodeFlag"
                                        ,"RetailPrice"
                                        ,"ItemBrandName"
                                        ,"ItemClsName"
                                        ,"PurchaseUnitSum"
                            }
            };
            return dtSingle;
        }
    }

}
