/*
 * Handles a POST that picks an existing sales order by voucher id and turns it into a prefilled
 * sales ticket. The order header, customer data and credit figures are copied onto the posted
 * ticket entity. Each order line the user may handle that is not fully delivered becomes a row in
 * the detail table, with remaining quantities, prices, cost and stock figures filled in. Lines for
 * items with status "2" are left out and listed in the reply message. The reply bundles a status
 * result, the entity, the table and a customer contact string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Http;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using System.Data;


namespace PelmeRa.Web.Controllers.Sales
{
    using Stock = PelmeRa.Model.Stock;
    public partial class SalesTicketController:SheetPageController<SalesTicket>
    {
        #region 选择销售单号
        /// <summary>
        /// 选择销售单号
        /// </summary>
        /// <param name="entity">销售单据对象</param>
        /// <returns></returns>
        [AcceptVerbs("Post")]
        public object SelectVoucherId(SalesTicket entity)
        {
             StringBuilder msg = new StringBuilder();
             ObjResult objRes = new ObjResult { Status = 0, Msg = "" };//返回值对象
             // The table from GetTable receives one row per eligible order line; ticketRow column
             // names must exist in it.
             DataTable dt = GetTable();
             string voucherId = entity.VoucherId;

            // The voucher id sent by the client selects the order whose header and detail lines
            // fill the ticket.
            SalesOrder order = SalesOrderBiz.Proxy.Load(voucherId);

            entity.CustomerId = order.CustomerId;
            entity.CustomerName = order.CustomerName;
            entity.SalesMan = order.SalesMan;
            entity.SalesManName = order.SalesManName;
            entity.BranchId = order.BranchId;
            entity.BranchName = order.BranchName;
            //增加整单的关联摘要
            entity.DocumentSummaryId = order.DocumentSummaryId;
            entity.DocumentSummaryName = order.DocumentSummaryName;
            entity.Address = order.Address;
            entity.LogisticsId = order.LogisticsId;
            // Straight single quotes in the memo are turned into typographic ones.
            entity.Memo = string.IsNullOrEmpty(order.Memo) ? "" : order.Memo.Replace("'", "’");
            entity.CustomerMobile = order.CustomerMobile;
            // The credit line is formatted with the user's amount precision, so precision 2 gives
            // "f2" and 1500 becomes "1500.00".
            entity.CreditLine = order.CreditLine.ToString(string.Format("f{0}", Sess.User.SystemAmountPrecision));
            entity.UnpaidAccount = CustomerBiz.Proxy.GetCustomerUnpaidAccount(order.CustomerId);
            string customerAddress = "";
            Customer customerEntity = CustomerBiz.Proxy.Load(entity.CustomerId);
            // With no phone the string is just the mobile; otherwise it is "phone/mobile", then
            // two spaces, then the customer address.
            customerAddress = (BaseUtil.VarToStr(customerEntity.Tel) == "" ? BaseUtil.VarToStr(customerEntity.Mobile) : BaseUtil.VarToStr(customerEntity.Tel) + "/" + BaseUtil.VarToStr(customerEntity.Mobile)) + "  " + customerEntity.Addr;
            entity.CustomerLinkman = customerEntity.Linkman;
            entity.SettleFlag = customerEntity.SettleFlag;
            string disableItemNo = "";
            foreach(var row in order.Details)
            {
                // An order line is only taken when IsExistOperid returns true for its item and the
                // current user id.
                if (!ItemBiz.Proxy.IsExistOperid(row.ItemId, Sess.User.ID))
                    continue;
                // Lines whose actual quantity is already fully delivered are skipped.
                if (row.ActualQty <= row.DeliveredQty)
                    continue;
                Item item = ItemBiz.Proxy.Load(row.ItemId);
                // Items with status "2" are not added; each one is appended as "[id name]" so the
                // reply can list them together.
                if (item != null && item.ItemStatus == "2")
                {
                    disableItemNo += "[" + BaseUtil.VarToStr(row.ItemId).Trim() + BaseUtil.VarToStr(item.Name).Trim() + "]";
                    continue;
                }
                DataRow ticketRow = dt.NewRow();
                ticketRow["ItemId"] = row.ItemId;
                ticketRow["Barcode"] = row.Barcode;
                ticketRow["ItemName"] = row.ItemName;
                ticketRow["UnitId"] = row.UnitId;
                ticketRow["UnitName"] = row.UnitName;
                ticketRow["Size"] = row.Size;
                ticketRow["ShelfLife"] = row.ShelfLife;
                ticketRow["ProductionDate"] = DBNull.Value;
                ticketRow["ValidDate"] = DBNull.Value;
                ticketRow["BatchNo"] = DBNull.Value;
                ticketRow["UnitFactor"] = row.UnitFactor;
                // The quantity still open for ticketing, floored at zero: ordered 10 with 4
                // already ticketed gives 6, while 12 ticketed gives 0 and not -2.
                ticketRow["SalesQty"] = row.SalesQty - row.TicketSalesQty < 0 ? 0 : row.SalesQty - row.TicketSalesQty;
                ticketRow["PresentQty"] = row.PresentQty - row.TicketPresentQty < 0 ? 0 : row.PresentQty - row.TicketPresentQty;
                // Sales plus present quantity times the unit factor, for example (5 + 1) × 10 =
                // 60, held as a string.
                ticketRow["ActualQty"] = ((BaseUtil.VarToFloat(ticketRow["SalesQty"]) + BaseUtil.VarToFloat(ticketRow["PresentQty"])) * BaseUtil.VarToFloat(ticketRow["UnitFactor"])).ToString();
                ticketRow["OriginPrice"] = row.OriginPrice;
                ticketRow["ActualPrice"] = row.ActualPrice;
                // Discount ratio of actual to origin price, so 8 against 10 gives 0.8; a zero
                // origin price gives 0 and avoids dividing by zero.
                ticketRow["ItemDiscount"] = (Math.Abs(row.OriginPrice) > 0 ? row.ActualPrice / row.OriginPrice : 0);
                string filterSql;
                ItemProc itemProc = ItemBiz.Proxy.ItemByProc("SI", Sess.User.ID, Sess.User.OperBranchId, entity.BranchId, null,null,entity.CustomerId,row.ItemId, "0", 0,out filterSql);
                Stock stock = StockBiz.Proxy.LoadByItemBranch(itemProc.Id, entity.BranchId);
                //主计量单位带出商品成本，非主计量单位，带出商品成本*转换率
                ticketRow["UnitBarcodeFlag"] = row.UnitBarcodeFlag;
                // The stock record's cost price is used when it exists and is nonzero to four
                // decimals; otherwise GetItemCostPrice supplies it.
                ticketRow["CostPrice"] = (stock != null && !stock.CostPrice.Dequal(0, 4) ? stock.CostPrice : StockBiz.Proxy.GetItemCostPrice(itemProc.Id, entity.BranchId));
                if(row.UnitBarcodeFlag=="1")//主单位
                {
                    ticketRow["CostAmt"] = BaseUtil.VarToFloat(ticketRow["CostPrice"]) * BaseUtil.VarToFloat(ticketRow["ActualQty"]);
                }
                else//辅单位
                {
                    // Other units also cost base units, the unit factor included: 2 × (6 + 1) × 12 = 168.
                    ticketRow["CostAmt"] = BaseUtil.VarToFloat(ticketRow["CostPrice"]) * BaseUtil.VarToFloat(ticketRow["ActualQty"]);
                }
                ticketRow["JzSalesPrice"] = BaseUtil.VarToFloat(itemProc.JZPrice);
                ticketRow["PurchasePrice"] = BaseUtil.VarToFloat(itemProc.PurchasePrice);
                ticketRow["RetailPrice"] = itemProc.RetailPrice;
                ticketRow["TaxRate"] = row.TaxRate;
                ticketRow["InTaxRate"] = itemProc.PurchaseTaxRate;
                // Stock quantity comes from the branch stock record if there is one, otherwise
                // from the itemProc result.
                ticketRow["StockQty"] = stock != null ? stock.StockQty : itemProc.StockQty;
                ticketRow["ProductPlace"] = itemProc.ProductPlace;
                List<Item> items = ItemBiz.Proxy.SearchById(itemProc.Id, "");
                //品牌按商品品牌显示
                if (items != null && items.Count > 0)
                {

                    Item Entity = items[0];
                    // The brand comes from the first item returned by SearchById; with no match
                    // the column is left unset.
                    ticketRow["ItemBrand"] = Entity.BrandName;
                }
                ticketRow["Memo"] = row.Memo;
                ticketRow["BatchMGTFlag"] = itemProc.BatchMGTFlag;
                ticketRow["ItemShelfId"] = itemProc.ItemShelfId;
                if(itemProc.BatchMGTFlag == "1") {
                    // Batch-managed items (flag "1") get a batch id from GeBatchId; other items
                    // get an empty string.
                    ticketRow["BatchId"] = ItemBiz.Proxy.GeBatchId("Get", entity.BranchId, itemProc.Id);
                } else {
                    ticketRow["BatchId"] = "";
                }
                // A barcode unit price found for this barcode, branch and customer switches the
                // subtotals to the order's own unit instead of base units.
                ItemBarcodeUnit itemBarcodeUnit = ItemBarcodeUnitBiz.Proxy.GetItemBarcodeUnitPrice("SI", row.Barcode, entity.BranchId, "", entity.CustomerId);
                if (itemBarcodeUnit != null)
                {
                    // The cost price is scaled by the unit factor here, after CostAmt was already
                    // computed from the unscaled price.
                    ticketRow["CostPrice"] = BaseUtil.VarToFloat(ticketRow["CostPrice"]) * BaseUtil.VarToFloat(ticketRow["UnitFactor"]);
                    ticketRow["PurchasePrice"] = BaseUtil.VarToFloat(itemBarcodeUnit.PurchasePrice);
                    ticketRow["RetailPrice"] = BaseUtil.VarToFloat(itemBarcodeUnit.RetailPrice);
                    // Here SubAmt is sales quantity times actual price, for example 5 × 8 = 40,
                    // and present quantity is not charged.
                    ticketRow["SubAmt"] = (BaseUtil.VarToFloat(ticketRow["SalesQty"]) * BaseUtil.VarToFloat(ticketRow["ActualPrice"]));
                    ticketRow["OriginSubAmt"] = (BaseUtil.VarToFloat(ticketRow["SalesQty"]) * (BaseUtil.VarToFloat(ticketRow["OriginPrice"])));
                    ticketRow["CRetailSubAmt"] = (BaseUtil.VarToFloat(ticketRow["SalesQty"]) + BaseUtil.VarToFloat(ticketRow["PresentQty"])) * BaseUtil.VarToFloat(ticketRow["RetailPrice"]);
                }
                else
                {
                    // Without a barcode unit price, subtotals use ActualQty in base units, which
                    // includes present quantity.
                    ticketRow["SubAmt"] = (BaseUtil.VarToFloat(ticketRow["ActualQty"]) * BaseUtil.VarToFloat(ticketRow["ActualPrice"]));
                    ticketRow["OriginSubAmt"] = (BaseUtil.VarToFloat(ticketRow["ActualQty"]) * (BaseUtil.VarToFloat(ticketRow["OriginPrice"])));
                    ticketRow["CRetailSubAmt"] = (BaseUtil.VarToFloat(ticketRow["ActualQty"]) * (BaseUtil.VarToFloat(ticketRow["RetailPrice"])));
                }
                // Discount amount is origin subtotal minus actual subtotal, for example 50 − 40 =
                // 10.
                ticketRow["DiscountSubAmt"] = (BaseUtil.VarToFloat(ticketRow["OriginSubAmt"]) - BaseUtil.VarToFloat(ticketRow["SubAmt"]));
                // The tax-free amount divides the tax out: a SubAmt of 113 at a rate of 0.13 gives
                // 100.
                ticketRow["UnTaxAmt"] = (BaseUtil.VarToFloat(ticketRow["SubAmt"]) / (1 + row.TaxRate));
                ticketRow["PieceQty"] = 0;
                ticketRow["IndustryAmt"] = 0;
                // IndustryAmt was just set to 0, so TotalAmt equals SubAmt.
                ticketRow["TotalAmt"] = (BaseUtil.VarToFloat(ticketRow["SubAmt"]) + BaseUtil.VarToFloat(ticketRow["IndustryAmt"]));
                dt.Rows.Add(ticketRow);
            }

            // When any item was skipped for status "2", Status stays 0 and the message names those
            // items; otherwise Status becomes 1. Both paths return the same shape with the rows
            // that were built.
            if (msg.Length > 0 || disableItemNo.Length > 0)
            {
                objRes.Msg = msg.ToString();
                if (disableItemNo.Length > 0)
                {
                    objRes.Msg = objRes.Msg + "销售订单中包含了淘汰商品" + disableItemNo + ",不可引用";
                }
                var neo11 = new
                {
                    ObjResult = objRes,
                    Entity = entity,
                    Table = dt,
                    CustomerAddress = customerAddress,
                };
                return neo11;
            }
            else
            {
                objRes.Status = 1;
            }
            var neo22 = new
            {
                ObjResult = objRes,
                Entity = entity,
                Table = dt,
                CustomerAddress = customerAddress,
            };
            return neo22;
        }
        #endregion
        protected override object OnGetData(EntityParams pm)
        {
            // The base result is cast to a list of tickets and returned unchanged.
            var bill = (List<SalesTicket>)base.OnGetData(pm);
            var ticketList = bill.Select(a => string.Format("'{0}'", a.Id.ToString())).ToList();
            string idsStr = string.Join(",", ticketList);
            return bill;
        }
    }
}
