/*
 * Turns posted item rows into saved purchase documents and returns their header rows. Each posted
 * detail is copied into the table from GetTable, gets its branch retail price, is sorted by
 * supplier and is stored in GlobalAutoPurchase.GridDate. When SheetType is "0", PartToZPDetail
 * runs before the save; otherwise ZPGridDate is cleared. AddSheetIdToDetail then runs, and each
 * table is grouped by sheet, branch and supplier into header rows with a summed Amount. Headers
 * and detail rows are saved through PurchaseOrderBiz, with a separate "PZ" supplier-delivery save
 * for ZPGridDate, and both shared tables are set to null before returning.
 */
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using PelmeRa.Web.Controllers.Page;
using System.Data;


namespace PelmeRa.Web.Controllers.Purchase
{
    public partial class AutoPurchaseController : BasePageController
    {


        [HttpPost]
        public object NewLoadSheet(dynamic obj)
        {             
            // Starts with Data null; the final status is chosen only by whether a save path put a
            // header table into Data.
            var result = new ObjResult();

            // Read dynamically; each element is indexed by field name, and every field named below
            // must be present on it.
            var details = obj.Details;  

            System.Data.DataTable dt = GetTable();


            List<Item> addedItems = new List<Item>();
            Item item = new Item();

            foreach (var detail in details)
            {
                // Every field is stored as its trimmed string, so the numeric parsing happens
                // later in the Amount sums.
                System.Data.DataRow dr = dt.NewRow(); 
                dr["ItemId"] = detail["ItemId"].ToString().Trim();
                dr["Barcode"] = detail["Barcode"].ToString().Trim();
                dr["ItemName"] = detail["ItemName"].ToString().Trim();
                dr["BranchId"] = detail["BranchId"].ToString().Trim();
                dr["BranchName"] = detail["BranchName"].ToString().Trim();
                dr["SupplierId"] = detail["SupplierId"].ToString().Trim();
                dr["ItemClsId"] = detail["ItemClsId"].ToString().Trim();
                dr["SupplierName"] = detail["SupplierName"].ToString().Trim();
                dr["PurchasePrice"] = detail["PurchasePrice"].ToString().Trim();
                // Unlike its neighbours, PurchaseUnit is stored as the number returned by
                // BaseUtil.VarToFloat rather than as text.
                dr["PurchaseUnit"] = BaseUtil.VarToFloat(detail["PurchaseUnit"].ToString().Trim(), 2);

                dr["UnitName"] = detail["UnitName"].ToString().Trim();
                dr["PurchaseUnitFactor"] = detail["PurchaseUnitFactor"].ToString().Trim();
                dr["StockQty"] = detail["StockQty"].ToString().Trim();
                dr["AdviseQty"] = detail["AdviseQty"].ToString().Trim();
                dr["PurchaseQty"] = detail["PurchaseQty"].ToString().Trim();
                dr["InTransitInQty"] = detail["InTransitInQty"].ToString().Trim();
                dr["DaySaleNum"] = detail["DaySaleNum"].ToString().Trim();

                dr["UnitBarcodeFlag"] = detail["UnitBarcodeFlag"].ToString().Trim();

                dr["PurchaseTaxRate"] = detail["PurchaseTaxRate"].ToString().Trim();
                ////取得商品零售价
                var dtItemPrice = EntityBiz<ItemBiz, Item>.Proxy.GetItemPriceByBranch(BaseUtil.VarToStr(dr["ItemId"]), BaseUtil.VarToStr(dr["BranchId"]));
                // Only the first price row is used; with no row, RetailPrice is left unset on this
                // detail.
                if (dtItemPrice.Rows.Count > 0)
                {
                    dr["RetailPrice"] = dtItemPrice.Rows[0]["RetailPrice"];

                }
                dt.Rows.Add(dr);
                // A fresh Item is made for each row, so every entry in addedItems is a separate
                // object holding that row's id and name.
                item = new Item();
                item.Id = dr["ItemId"].ToString();
                item.Name = dr["ItemName"].ToString();
                addedItems.Add(item);
            }

            // Sorting the view and calling ToTable replaces dt with a new table in SupplierId
            // order, so the shared grid receives rows grouped by supplier.
            DataView dv = dt.DefaultView;//获得DataTable的默认视图
            ////按照字段SupplierId排序
            dv.Sort = "SupplierId asc";
            dt = dv.ToTable();
            GlobalAutoPurchase.GridDate = dt;
            // With no posted details nothing is saved, Data stays null and the call reports the
            // failure message.
            if (dt != null && dt.Rows.Count > 0)
            {
                // SheetType "0" sends the rows through PartToZPDetail; for any other type the
                // supplier-delivery table is cleared, so only the main save can run.
                if (GlobalAutoPurchase.SheetType == "0")
                {
                    PartToZPDetail();
                }
                else
                {
                    GlobalAutoPurchase.ZPGridDate = null;
                }

                AddSheetIdToDetail();

                System.Data.DataTable dtDetail = null;
                // GridDate is checked again because PartToZPDetail and AddSheetIdToDetail run
                // between the first check and this one.
                if ((GlobalAutoPurchase.GridDate != null) && (GlobalAutoPurchase.GridDate.Rows.Count > 0))
                {
                    System.Data.DataTable dtMaster = new System.Data.DataTable();
                    dtMaster.Columns.Add("RowId");
                    dtMaster.Columns.Add("SheetId");
                    dtMaster.Columns.Add("BranchId");
                    dtMaster.Columns.Add("BranchName");
                    dtMaster.Columns.Add("SupplierId");
                    dtMaster.Columns.Add("SupplierName");


                    dtMaster.Columns.Add("Amount");
                    dtMaster.Columns.Add("OperId");
                    dtMaster.Columns.Add("OperDate");

                    // Each distinct combination of sheet, branch and supplier becomes one header
                    // row; RowId is added as a column but never filled here.
                    dtDetail = GlobalAutoPurchase.GridDate.Select().GroupBy(x => new
                        {
                            SheetId = x["SheetId"].ToString().Trim(),
                            BranchId = x["BranchId"].ToString().Trim(),
                            BranchName = x["BranchName"].ToString().Trim(),
                            SupplierId = x["SupplierId"].ToString().Trim(),
                            SupplierName = x["SupplierName"].ToString().Trim()
                        }).Select(x =>
                        {
                            DataRow dr = dtMaster.NewRow();
                            dr["SheetId"] = x.Key.SheetId.ToString().Trim();
                            dr["BranchId"] = x.Key.BranchId.ToString().Trim();
                            dr["BranchName"] = x.Key.BranchName.ToString().Trim();
                            dr["SupplierId"] = x.Key.SupplierId.ToString().Trim();
                            dr["SupplierName"] = x.Key.SupplierName.ToString().Trim();
                            dr["OperId"] = Sess.User.ID;
                            dr["OperDate"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            // Amount sums quantity times price over the group's rows. With flag
                            // "1", qty 3 and price 2.5 give 7.5; any other flag also multiplies by
                            // PurchaseUnitFactor, so factor 12 gives 90. An empty quantity or
                            // price counts as 0.
                            dr["Amount"] = x.Sum(y =>
                            {
                                if (y["UnitBarcodeFlag"].ToString().Trim() == "1")
                                {
                                    return  (string.IsNullOrEmpty(y["PurchaseQty"].ToString()) ? 0 : BaseUtil.VarToFloat(y["PurchaseQty"])) *
                                        (string.IsNullOrEmpty(y["PurchasePrice"].ToString()) ? 0 : BaseUtil.VarToFloat(y["PurchasePrice"]));
                                        
                                    
                                }
                                else
                                {
                                    return (string.IsNullOrEmpty(y["PurchaseQty"].ToString()) ? 0 : BaseUtil.VarToFloat(y["PurchaseQty"])) *
                                          (string.IsNullOrEmpty(y["PurchasePrice"].ToString()) ? 0 : BaseUtil.VarToFloat(y["PurchasePrice"]) * BaseUtil.VarToFloat(y["PurchaseUnitFactor"]));
                                }
                            });
                            return dr;
                        }
                        ).CopyToDataTable<System.Data.DataRow>();
                    // CopyToDataTable needs at least one row, which the non-empty GridDate check
                    // above guarantees, since every row falls into some group.
                    if (dtDetail != null)
                    {
                        try
                        {
                            // If this save throws, the exception is caught and Data is not set
                            // from this path.
                            EntityBiz<PurchaseOrderBiz, PurchaseOrder>.Proxy.AutoPurchaseSave(GlobalAutoPurchase.SheetType, Sess.User.OperBranchId, dtDetail, GlobalAutoPurchase.GridDate);

                            result.Data = dtDetail;

                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                //供应商送货
                System.Data.DataTable ZPdtDetail = null;
                // Reached only when PartToZPDetail put rows into ZPGridDate, because the other
                // sheet type cleared it above.
                if ((GlobalAutoPurchase.ZPGridDate != null) && (GlobalAutoPurchase.ZPGridDate.Rows.Count > 0))
                {
                    System.Data.DataTable ZPdtMaster = new System.Data.DataTable();
                    ZPdtMaster.Columns.Add("RowId");
                    ZPdtMaster.Columns.Add("SheetId");
                    ZPdtMaster.Columns.Add("BranchId");
                    ZPdtMaster.Columns.Add("BranchName");
                    ZPdtMaster.Columns.Add("SupplierId");
                    ZPdtMaster.Columns.Add("SupplierName");


                    ZPdtMaster.Columns.Add("Amount");
                    ZPdtMaster.Columns.Add("OperId");
                    ZPdtMaster.Columns.Add("OperDate");


                    // Same grouping and Amount rule as the main headers, so both header tables
                    // share one column layout.
                    ZPdtDetail = GlobalAutoPurchase.ZPGridDate.Select().GroupBy(x => new
                    {
                        SheetId = x["SheetId"].ToString().Trim(),
                        SupplierId = x["SupplierId"].ToString().Trim(),
                        BranchId = x["BranchId"].ToString().Trim(),
                        BranchName = x["BranchName"].ToString().Trim(),

                        SupplierName = x["SupplierName"].ToString().Trim()
                    }).Select(x =>
                    {
                        DataRow dr = ZPdtMaster.NewRow();
                        dr["SheetId"] = x.Key.SheetId.ToString().Trim();
                        dr["BranchId"] = x.Key.BranchId.ToString().Trim();
                        dr["BranchName"] = x.Key.BranchName.ToString().Trim();
                        dr["SupplierId"] = x.Key.SupplierId.ToString().Trim();
                        dr["SupplierName"] = x.Key.SupplierName.ToString().Trim();
                        dr["OperId"] = Sess.User.ID;
                        dr["OperDate"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        dr["Amount"] = x.Sum(y =>
                        {
                            if (y["UnitBarcodeFlag"].ToString().Trim() == "1")
                            {
                                return (string.IsNullOrEmpty(y["PurchaseQty"].ToString()) ? 0 : BaseUtil.VarToFloat(y["PurchaseQty"])) *
                                    (string.IsNullOrEmpty(y["PurchasePrice"].ToString()) ? 0 : BaseUtil.VarToFloat(y["PurchasePrice"]));


                            }
                            else
                            {
                                return (string.IsNullOrEmpty(y["PurchaseQty"].ToString()) ? 0 : BaseUtil.VarToFloat(y["PurchaseQty"])) *
                                      (string.IsNullOrEmpty(y["PurchasePrice"].ToString()) ? 0 : BaseUtil.VarToFloat(y["PurchasePrice"]) * BaseUtil.VarToFloat(y["PurchaseUnitFactor"]));
                            }
                        });

                        return dr;
                    }
                     ).CopyToDataTable<System.Data.DataRow>();

                    if (ZPdtDetail != null)
                    {
                        try
                        {

                            // The supplier-delivery save always passes the fixed type "PZ" instead
                            // of GlobalAutoPurchase.SheetType.
                            EntityBiz<PurchaseOrderBiz, PurchaseOrder>.Proxy.SupplierDeliverySave("PZ", Sess.User.OperBranchId, ZPdtDetail, GlobalAutoPurchase.ZPGridDate);

                            // Replaces any header table the main save stored, until the merge
                            // below puts both together.
                            result.Data = ZPdtDetail;

                        }
                        catch (Exception)
                        {
                            // Clearing the table on failure skips the merge, so Data keeps
                            // whatever the main save set.
                            ZPdtDetail = null;
                        }
                    }

                    if (ZPdtDetail != null && dtDetail != null)
                    {
                        // Both header tables have identical columns, so Merge appends the
                        // supplier-delivery headers to the main ones for a single response.
                        dtDetail.Merge(ZPdtDetail);
                        result.Data = dtDetail;
                    }
                }
            }



            // Success means at least one save finished; if every save failed or there were no
            // rows, the message is returned instead.
            if (result.Data != null)
            {
                result.Status = (int)ResultStatus.Success;
            }
            else
            {
                result.Msg = "没有可生成单据的数据";
                result.Status = (int)ResultStatus.Failed;
            }
            // Both shared tables are cleared on every path, so a later call does not see this
            // request's rows.
            GlobalAutoPurchase.ZPGridDate = null;
            GlobalAutoPurchase.GridDate = null;

            return result;

        }
    }
}
