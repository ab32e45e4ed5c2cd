/*
 * Two POST endpoints supply a sheet-entry helper with data about one item, taking id, barcode, bid
 * and sid from a dynamic request body. GetItemInfo gets stock, price and recent-sales figures from
 * StockBiz. It swaps in barcode-unit prices when a unit record exists, looks up the supplier name
 * and adds per-branch stock and retail rows. GetLastTimePurChaseSheetInfo returns the first row of
 * the item's last receiving record. Both fill every model field with "无" when no row is found, and
 * set Data and Status to 1 only when no exception occurs.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Model.Purchase;
using PelmeRa.Web.Models;
using GalvaVio.Web;
using ZalvoRa.Core;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Page
{
    public class SheetHelperController : BasePageController
    {
        /// <summary>
        /// 返回商品库存信息
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [AcceptVerbs("Post")]
        public ObjResult GetItemInfo(dynamic obj)
        {
            var result = new ObjResult();

            try
            {
                var request = HttpContext.Current.Request;

                string itemId = obj.id;
                string barcode = obj.barcode;
                string bId = obj.bid;
                string sId = obj.sid;

                // The window for recent sales starts at 30 days and is replaced by the
                // organisation's System_Retail_RecentSalesDay setting. A zero or negative value
                // falls back to 30, so a setting of -5 gives 30 and a setting of 7 gives 7.
                int recentDate = 30;
                var sys = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("System_Retail_RecentSalesDay", Sess.User.OrganNo);
                if (sys != null)
                {
                    recentDate = BaseUtil.VarToInt(sys.Value);
                }
                if (recentDate == 0 || recentDate < 0)
                {
                    recentDate = 30;
                }//默认为30天

                SheetHelpItemInfo model = new SheetHelpItemInfo();

                // Only the first row of this table is read below.
                var dt = EntityBiz<StockBiz, PelmeRa.Model.Stock>.Proxy.GetSheetHelpItemInfo(itemId, bId, sId, recentDate);

                if (dt.Rows.Count > 0)
                {
                    //查询是否有单位特价
                    var unit = EntityBiz<ItemBarcodeUnitBiz, ItemBarcodeUnit>.Proxy.GetItemBarcodeUnitPrice("", barcode, bId, sId, "");

                    // Users whose operating branch property is "6" or "8" get "无" in place of the
                    // purchase price.
                    if (Sess.User.OperBranchProperty == "6"
                        || Sess.User.OperBranchProperty == "8")
                    {
                        model.PurchasePrice = "无";
                    }
                    else
                    {
                        model.PurchasePrice = BaseUtil.VarToStr(unit != null ? unit.PurchasePrice : dt.Rows[0]["PurchasePrice"]);
                    }
                    // With a unit record, the row's cost is scaled by the unit factor. A cost of
                    // 2.5 with a factor of 12 gives 30. Without a unit record, the row cost is
                    // used as it is.
                    model.CostPrice = BaseUtil.VarToStr(unit != null ? BaseUtil.VarToFloat(dt.Rows[0]["CostPrice"]) * unit.UnitFactor : dt.Rows[0]["CostPrice"]);
                    // An empty bId clears the cost price to an empty string, not "无", even though
                    // a row was found.
                    if (bId == "")
                    {
                        model.CostPrice = "";
                    }
                    model.RetailPrice = BaseUtil.VarToStr(unit != null ? unit.RetailPrice : dt.Rows[0]["RetailPrice"]);
                    model.ItemSize = BaseUtil.VarToStr(dt.Rows[0]["ItemSize"]);
                    model.StockQty = BaseUtil.VarToStr(dt.Rows[0]["StockQty"]);
                    model.StockAmt = BaseUtil.VarToStr(dt.Rows[0]["StockAmt"]);
                    model.RecentsalesNum = BaseUtil.VarToStr(dt.Rows[0]["RecentsalesNum"]);
                    model.Saleday = BaseUtil.VarToStr(dt.Rows[0]["Saleday"]);
                    model.PurchaseOnway = BaseUtil.VarToStr(dt.Rows[0]["PurchaseOnway"]);
                    model.SaleOnway = BaseUtil.VarToStr(dt.Rows[0]["SaleOnway"]);
                    // A supplier id that loads nothing shows "无" as the supplier name.
                    var supplierInfo = EntityBiz<SupplierBiz, Supplier>.Proxy.Load(BaseUtil.VarToStr(dt.Rows[0]["SupplierId"]));
                    model.SupplierIdName = supplierInfo == null ? "无" : supplierInfo.Name;
                    model.RecentSalesQty = BaseUtil.VarToStr(dt.Rows[0]["RecentSalesQty"]);
                }
                else
                {
                    // This branch leaves Details untouched, and it is only assigned further down.
                    model.PurchasePrice = "无";
                    model.CostPrice = "无";
                    model.RetailPrice = "无";
                    model.ItemSize = "无";
                    model.StockQty = "无";
                    model.StockAmt = "无";
                    model.RecentsalesNum = "无";
                    model.Saleday = "无";
                    model.PurchaseOnway = "无";
                    model.SaleOnway = "无";
                    model.SupplierIdName = "无";
                    model.RecentSalesQty = "无";
                }

                // The per-branch query runs whether or not the item query found a row. It is
                // scoped by the current user's ID and SuperGrantFlag.
                var dtInventoryDetail = EntityBiz<StockBiz, PelmeRa.Model.Stock>.Proxy.GetOperItemBranchStockRetail(Sess.User.ID, Sess.User.SuperGrantFlag, itemId, recentDate);

                // Details is assigned only when branch rows exist. Otherwise it keeps the model's
                // default.
                if (dtInventoryDetail.Rows.Count > 0)
                {
                    List<ItemBranchStockRetail> itemBranchStockRetailList = new List<ItemBranchStockRetail>();
                    foreach (var dr in dtInventoryDetail.Rows)
                    {
                        ItemBranchStockRetail retail = new ItemBranchStockRetail();
                        // These fields use ToString rather than VarToStr, so a DBNull value
                        // becomes an empty string.
                        retail.BranchName = ((System.Data.DataRow)dr)["Name"].ToString();
                        retail.StockQty = ((System.Data.DataRow)dr)["StockQty"].ToString();
                        retail.RetailQty = ((System.Data.DataRow)dr)["RetailQty"].ToString();
                        itemBranchStockRetailList.Add(retail);
                    }
                    model.Details = itemBranchStockRetailList;
                }

                result.Data = model;
                result.Status = 1;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. The result is then returned without Data
                // or Status having been set.
                SysUtil.ExecLog("返回商品库存信息", ex.Message);
            }

            return result;
        }

        /// <summary>
        /// 获取上次采购信息
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [AcceptVerbs("Post")]
        public ObjResult GetLastTimePurChaseSheetInfo(dynamic obj)
        {
            var result = new ObjResult();

            try
            {
                var request = HttpContext.Current.Request;

                string itemId = obj.id;
                string bId = obj.bid;
                string sId = obj.sid;

                SheetHelpSheetInfo model = new SheetHelpSheetInfo();

                // Only the first row of the returned table is used, read as the last purchase for
                // this item, bId and sId.
                var dt = EntityBiz<ReceivingNoteBiz, ReceivingNote>.Proxy.GetLastTimePurChaseSheet(itemId, bId, sId);

                if (dt.Rows.Count > 0)
                {
                    model.SheetId = BaseUtil.VarToStr(dt.Rows[0]["SheetId"]);
                    model.Supplier = BaseUtil.VarToStr(dt.Rows[0]["Supplier"]);
                    model.Num = BaseUtil.VarToStr(dt.Rows[0]["ActualQty"]);
                    model.Price = BaseUtil.VarToStr(dt.Rows[0]["ActualPrice"]);
                    model.Amt = BaseUtil.VarToStr(dt.Rows[0]["SubAmt"]);
                    // ApproveDate is rendered as a 24-hour date-time string with seconds.
                    model.StockDate = BaseUtil.VarToDate(dt.Rows[0]["ApproveDate"]).ToString("yyyy-MM-dd HH:mm:ss");
                }
                else
                {
                    // With no prior receiving record, every field shows the "无" placeholder.
                    model.SheetId = "无";
                    model.Supplier = "无";
                    model.Num = "无";
                    model.Price = "无";
                    model.Amt = "无";
                    model.StockDate = "无";
                }

                result.Data = model;
                result.Status = 1;
            }
            catch (Exception ex)
            {
                // As in GetItemInfo, a failure logs the message and returns the result with Data
                // and Status left unset.
                SysUtil.ExecLog("返回上次购买信息", ex.Message);
            }

            return result;
        }
    }
}
