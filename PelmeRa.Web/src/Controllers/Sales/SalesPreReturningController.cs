/*
 * Serves the web pages and API calls for a SalesPreReturning sheet, as overrides and hooks that
 * the generic SheetPageController base class calls. For the list page it turns filter fields into
 * a SQL WHERE fragment, limited to sheets the current user may see. For a single sheet it stamps
 * operator fields, checks memo length, lines, item status and price floors, works out the total
 * and, for new sheets, checks the referenced voucher and assigns a number. Sheet lines are built
 * in the untyped DataTable from GetTable, either from an "item$qty" list priced by ItemBiz or
 * copied from a referenced SalesTicket. Helper endpoints return item units, customer details and
 * item-picker search results.
 */
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Sales
{
    /// <summary>
    /// Every protected override here runs inside the base class's page flow, so its signature and
    /// return shape must match what that base class expects.
    /// </summary>
    public class SalesPreReturningController : Controllers.Page.SheetPageController<SalesPreReturning>
    {
        protected override string GetFuncId()
        {
            return "0507";
        }
        protected override object OnLoadListPage()
        {
            // Gives the list page the current user's default query date range.
            return new { SheetQueryDaysBegin = Sess.User.SheetQueryDaysBegin, SheetQueryDaysEnd = Sess.User.SheetQueryDaysEnd };
        }
        protected override string OnSqlFilter(dynamic obj)
        {
            string ID = obj.Id;
            string BranchId = obj.BranchId;
            string CustomerId = obj.CustomerId;
            string OperId = obj.OperId;
            string OperDateFrom = obj.OperDateFrom;
            string OperDateTo = obj.OperDateTo;
            string ApproveFlag = obj.ApproveFlag;
            // A condition that is always true, so every later condition can be added with a
            // leading AND, as the visibility clause below does.
            string sql = " 1=1 ";
            SqlUtil.AndQDoubleLike(ref sql, "a.Id", ID);
            SqlUtil.AndQSame(ref sql, "a.BranchId", BranchId);
            SqlUtil.AndQSame(ref sql, "a.CustomerId", CustomerId);
            SqlUtil.AndQSame(ref sql, "a.OperId", OperId);
            // An empty start date falls back to 2000-01-01 and an empty end date to ten years from
            // today, so the date condition always has two bounds.
            DateTime dBegin = string.IsNullOrEmpty(OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom);
            DateTime dEnd = (string.IsNullOrEmpty(OperDateTo)) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(OperDateTo);
            SqlUtil.AndQSmallDate(ref sql, "a.operDate", dBegin.ToString("yyyy-MM-dd"), dEnd.ToString("yyyy-MM-dd"));
            SqlUtil.AndQSame(ref sql, "a.ApproveFlag", BaseUtil.VarToStr(ApproveFlag));
            // Limits the list to sheets whose salesman is among the rows
            // Sys_Fn_Select_OperatorSaleMan returns for the current user, or that the current user
            // entered.
            sql += string.Format(" AND (A.SalesMan IN (select * from Sys_Fn_Select_OperatorSaleMan('{0}')) or a.OperId='{0}') ", Sess.User.ID);
            // The fragment from MultiStageApproveSetupBiz is joined on as it is, so it must bring
            // its own leading connector.
            sql += MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID);
            return sql;
        }
        protected override object OnLoadPage(SalesPreReturning entity)
        {
            string setting = SysSettingBiz.Proxy.Load("Purchase_AllowUpdateUnitFactor").Value;
            // The flag is true only when the setting value is exactly "1"; any other value,
            // including empty, gives false.
            bool Purchase_ItemNoRepeatFlag = SysSettingBiz.Proxy.LoadByKey("System_Sheet_NoRepeatItem", "").Value == "1" ? true : false;
            string strCustomerAddress = "";
            // Without a customer the address stays empty; otherwise it is the customer's mobile,
            // two spaces, then the address.
            if (!string.IsNullOrEmpty(entity.CustomerId))
            {
                Customer custmoer = CustomerBiz.Proxy.Load(entity.CustomerId);
                strCustomerAddress = custmoer.Mobile + "  " + custmoer.Addr;
            }
            return new
            {
                CustomerAddress = strCustomerAddress,
                Purchase_ItemNoRepeatFlag = Purchase_ItemNoRepeatFlag,
                Purchase_AllowUpdateUnitFactor = setting,
            };

        }
        protected override void OnNewEntity(SalesPreReturning entity)
        {
            // A new sheet starts dated now and owned by the logged-in user and their organisation;
            // OnSaveEntity stamps the same fields again on save.
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
        }

        protected override ObjResult OnValidate(SalesPreReturning entity)
        {
            // Status starts at 0, so every early return reports failure with its message; only
            // reaching the end sets 1.
            ObjResult result = new ObjResult { Status = 0 };

            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return result;
            }
            if (entity.Details.Count == 0)
            {
                result.Msg = "单据明细不能为空！";
                return result;
            }
            foreach (SalesPreReturningEntry detail in entity.Details)
            {
                // The first line whose item status is "2" rejects the whole sheet.
                if (ItemBiz.Proxy.GetItemStatus(detail.ItemId) == "2")
                {
                    result.Msg = string.Format("商品[{0}]{1}是淘汰商品。", detail.ItemId, detail.ItemName);
                    return result;
                }
            }

            // Price floors are checked only for users with this flag. Each line's reference price
            // comes from ItemByProc with the same "SR" type, branch and customer used when lines
            // are built, and any lookup error stops validation at once.
            if (Sess.User.SalesPriceLowerRateFlag)
            {
                foreach (SalesPreReturningEntry detail in entity.Details)
                {
                    string errmsg;
                    ItemProc ip = ItemBiz.Proxy.ItemByProc("SR", Sess.User.ID, Sess.User.OperBranchId, entity.BranchId, null, null, entity.CustomerId, detail.ItemId, "0", 0, out errmsg, "", "");
                    if (!string.IsNullOrEmpty(errmsg) && errmsg != "")
                    {
                        result.Msg = errmsg; return result;
                    }
                    double salesprice = ip.SalesPrice;
                    double lowerrate = Sess.User.SalesPriceLowerRate;
                    // Only prices below the reference price are checked. Example: reference 10 and
                    // rate 20 give a floor of (1 - 20/100) * 10 = 8. So 7.5 fails, while 8 and 9
                    // pass. A rate equal to 0 rejects any price below 10.
                    if (detail.ActualPrice < salesprice)
                    {
                        if (BaseUtil.Dequal(lowerrate, 0))
                        {
                            result.Msg = "您没有调低单价的权限，原单价是" + salesprice + "，录入单价是" + detail.ActualPrice + "。";
                            return result;
                        }
                        else if (detail.ActualPrice < (1 - lowerrate / 100) * salesprice)
                        {
                            result.Msg = "您已经低于调价权限范围，原单价是" + salesprice + "，录入单价是" + detail.ActualPrice + "。";
                            return result;
                        }
                    }
                }
            }
            result.Status = 1;
            return result;
        }

        protected override void OnSaveEntity(SalesPreReturning entity)
        {
            // The total is always worked out again from the lines' SubAmt, so a total sent by the
            // client is overwritten. The operator fields are also stamped again, so the last
            // person to save is recorded.
            entity.Amount = entity.Details.Sum(i => i.SubAmt);
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;

            // Voucher checks and numbering run only for new sheets; an existing sheet keeps its Id
            // and Type.
            if (entity.IsNewEntity)
            {
                //检验引用的单据
                if (!string.IsNullOrEmpty(entity.VoucherId))
                {
                    // The use check passes this entity's own type name, "SalesPreReturning", while
                    // the red-state check below passes "SalesTicket", the type of the referenced
                    // document.
                    if (SheetBiz.Proxy.Check_VoucherSheetUseFlag(entity.GetType().Name, entity.VoucherId, false))
                    {
                        throw new Exception("保存失败：引用的原始单据" + entity.VoucherId + "已经被引用！");
                    }
                    if (SheetBiz.Proxy.Check_VoucherRedStateFlag("SalesTicket", entity.VoucherId))
                    {
                        throw new Exception("保存失败：引用的原始单据[" + entity.VoucherId + "]已经被红冲！");
                    }
                }
                // The number is requested only after both voucher checks pass, so a rejected save
                // throws before taking a number.
                entity.Id = MiscBiz.Proxy.GetSheetNo("SR", entity.BranchId);
                entity.Type = "SR";
            }
        }

        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult();
            // Status is set to 1 whenever Approve returns, so a failed approval can only show up
            // as an exception from Approve.
            SalesPreReturningBiz.Proxy.Approve(id, true, Sess.User.ID);
            result.Status = 1;
            return result;
        }
        [HttpPost]
        public DataTable GetItemUnits(dynamic obj)
        {
            string ItemId = obj.ItemId;
            return ItemBiz.Proxy.GetItemUnits(ItemId, true, false, true, false);
        }
        [HttpGet]
        public object SelectItemUnit(string SheetType, string BranchId, string CustomerId, string ItemId, string UnitId)
        {
            // The two empty strings fill parameter positions that this sheet does not use.
            return ItemBiz.Proxy.SelectItemUnit(Sess.User.ID, Sess.User.OperBranchId, SheetType, BranchId, CustomerId, "", "", ItemId, UnitId);
        }
        [HttpGet]
        public object SelectCustomer(string CustomerId)
        {
            string SalesMan = "";
            string SalesManName = "";
            string CustomerAddr = "";
            string ExpireDate = "";
            // An empty customer id returns all four fields as empty strings.
            if (!string.IsNullOrEmpty(CustomerId))
            {
                Customer custmoer = CustomerBiz.Proxy.Load(CustomerId);
                SalesMan = custmoer.SalesMan;
                SalesManName = custmoer.SalesManName;
                CustomerAddr = custmoer.Mobile + "  " + custmoer.Addr;
                int SettleDays = custmoer.SettleDays;
                // Zero or negative settle days give no expiry date. Otherwise the date is today
                // plus that many days in yyyy-MM-dd form; for example, 30 gives the date 30 days
                // from now.
                if (SettleDays <= 0)
                {
                    ExpireDate = "";
                }
                else
                {
                    DateTime expiryDay = DateTime.Now;
                    expiryDay = expiryDay.AddDays(SettleDays);
                    ExpireDate = expiryDay.ToString("yyyy-MM-dd");
                }

            }
            return new { SalesMan = SalesMan, SalesManName = SalesManName, CustomerAddr = CustomerAddr, ExpireDate = ExpireDate };
        }

        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            // Here the Id field carries the item list string that GetItemBySheetType parses, not a
            // sheet number.
            string id = queryParam.Id;
            string sheetType = param.SheetType;

            DataTable dt = GetTable();
            object result = GetItemBySheetType(dt, sheetType, id, param);
            return result;

        }

        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string str_item, dynamic param)
        {
            StringBuilder msg = new StringBuilder();
            string BranchId = param.BranchId;
            string CustomerId = param.CustomerId;
            // Entries are separated by ';' and each is "itemId$qty", split at the last '$'.
            // Example: "A01$3;B02" gives A01 with quantity 3 and B02 with quantity 0. A '$' at
            // position 0 counts as no quantity. Only the form without '$' is trimmed.
            string[] items = str_item.Split(';');
            for (int a = 0; a < items.Length; a++)
            {
                string itemid = items[a].LastIndexOf('$') > 0 ? items[a].Substring(0, items[a].LastIndexOf('$')) : items[a].Trim();
                double qty = BaseUtil.VarToFloat(items[a].LastIndexOf('$') > 0 ? items[a].Substring(items[a].LastIndexOf('$') + 1) : "0");
                string errmsg;
                ItemProc ip = ItemBiz.Proxy.ItemByProc("SR", Sess.User.ID, Sess.User.OperBranchId, BranchId, null, null, CustomerId, itemid, "0", 0, out errmsg, "", "");
                // A lookup error adds its message to msg and skips that item, and the loop goes
                // on. The returned Msg is all errors joined with no separator, and Data holds only
                // the rows that succeeded.
                if (!string.IsNullOrEmpty(errmsg) && errmsg != "")
                {
                    msg.Append(errmsg);
                }
                else
                {
                    DataRow row = dt.NewRow();
                    row["ItemId"] = ip.Id;
                    row["Barcode"] = ip.Barcode;
                    row["ItemName"] = ip.Name;
                    row["UnitId"] = ip.UnitId;
                    row["Size"] = ip.Size;
                    row["UnitName"] = ip.UnitName;
                    row["ReturnQty"] = qty;
                    row["PresentQty"] = 0;
                    row["ActualPrice"] = ip.SalesPrice;
                    row["UnitFactor"] = ip.UnitFactor;
                    row["TaxRate"] = ip.SalesTaxRate;
                    row["InTaxRate"] = ip.PurchaseTaxRate;
                    row["PurchasePrice"] = ip.PurchasePrice;
                    row["RetailPrice"] = ip.RetailPrice;
                    row["StockQty"] = ip.StockQty;
                    row["Memo"] = ip.Memo;
                    row["UnitBarcodeFlag"] = ip.UnitBarcodeFlag;
                    // PresentQty was just set to 0, so ActualQty is ReturnQty times UnitFactor;
                    // for example, 3 at a factor of 12 gives 36.
                    row["ActualQty"] = (BaseUtil.VarToFloat(row["ReturnQty"]) + BaseUtil.VarToFloat(row["PresentQty"])) * BaseUtil.VarToFloat(row["UnitFactor"]);
                    // When UnitBarcodeFlag is "0" the price is per base unit, so 3 * 12 * 2.5 =
                    // 90. Otherwise the price is per entered unit, so 3 * 2.5 = 7.5.
                    if (BaseUtil.VarToStr(row["UnitBarcodeFlag"]) == "0")
                        row["SubAmt"] = BaseUtil.VarToFloat(row["ReturnQty"]) * BaseUtil.VarToFloat(row["UnitFactor"]) * BaseUtil.VarToFloat(row["ActualPrice"]);
                    else
                        row["SubAmt"] = BaseUtil.VarToFloat(row["ReturnQty"]) * BaseUtil.VarToFloat(row["ActualPrice"]);
                    // TaxRate is a fraction, so a SubAmt of 90 at 0.13 gives 90 / 1.13 ≈ 79.65
                    // before tax.
                    row["UnTaxAmt"] = BaseUtil.VarToFloat(row["SubAmt"]) / (1 + BaseUtil.VarToFloat(row["TaxRate"]));
                    dt.Rows.Add(row);
                }
            }
            return new ObjResult { Msg = msg.ToString(), Data = dt };
        }

        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            string BranchId = obj.Param.BranchId;
            string CustomerId = obj.Param.CustomerId;
            // Decoding this empty SelectItemParams document gives a default parameter object,
            // whose fields are then filled in from the session and the request.
            string xml = @"<?xml version='1.0' encoding='utf-16'?> 
                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams entityParam = new EntityParams();
            // The pager asks ListItemByProc for index 0 with a page size of 1.
            entityParam.PagerInfo = new PagerInfo { ActiveIndex = 0, PageSize = 1 };
            entityParam.SqlFilter = xml;

            SelectItemParams sip = StrUtil.DecodeParams(entityParam.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            sip.SheetType = "SR";
            sip.OperId = Sess.User.ID;
            sip.OperBranchId = Sess.User.OperBranchId;
            // The branch and customer keys arrive encoded and are decoded before they go into the
            // search parameters.
            sip.BranchId = BaseUtil.DecodeKeyAsStr(BranchId);
            sip.CustomerId = BaseUtil.DecodeKeyAsStr(CustomerId);
            string queryParam = obj.QueryParam.FieldValue;

            // If exactly one barcode matches the typed text, the search filters on that barcode.
            // Otherwise GetValueToSql builds the filter from the raw text.
            DataTable barcodeMatches = ItemBiz.Proxy.GetItemIdBarcode(queryParam, false, "");
            if (barcodeMatches.Rows.Count == 1)
                sip.SQL = string.Format(" and Item.Barcode = '{0}'", SqlLiteral(barcodeMatches.Rows[0]["Barcode"]));
            else
                sip.SQL = Share.GetValueToSql(queryParam, "cb");
            // This runs after the filter above, so any match flagged "1" replaces that filter with
            // the first flagged row's Id and Barcode. It also clears the supplier restriction.
            if (barcodeMatches.Rows.Count > 0 && barcodeMatches.AsEnumerable().Where(x => (x["flag"].ToString() == "1")).ToList().Count > 0)
            {
                var row = barcodeMatches.AsEnumerable().Where(x => (x["flag"].ToString() == "1")).ToList();
                sip.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", SqlLiteral(row[0]["Id"]), SqlLiteral(row[0]["Barcode"]));
                sip.SupplierId = null;
            }

            return ItemBiz.Proxy.ListItemByProc(entityParam.PagerInfo, sip);
        }

        private static string SqlLiteral(object value)
        {
            // Doubles single quotes so the value can sit inside a quoted SQL literal, as in the
            // filters above.
            return BaseUtil.VarToStr(value).Replace("'", "''");
        }

        protected DataTable GetTable()
        {
            // The columns are created without a type, so DataColumn makes them string columns.
            // That is why values read back from rows go through VarToFloat and VarToStr.
            DataTable dt = new DataTable();
            dt.Columns.AddRange(new DataColumn[] {
            new DataColumn("ItemId"),
            new DataColumn("Barcode"),
            new DataColumn("ItemName"),
            new DataColumn("UnitId"),
            new DataColumn("UnitName"),
            new DataColumn("Size"),
            new DataColumn("ReturnQty"),
            new DataColumn("PresentQty"),
            new DataColumn("ActualQty"),
            new DataColumn("ActualPrice"),
            new DataColumn("UnitFactor"),
            new DataColumn("SubAmt"),
            new DataColumn("UnTaxAmt"),
            new DataColumn("TaxRate"),
            new DataColumn("InTaxRate"),
            new DataColumn("PurchasePrice"),
            new DataColumn("RetailPrice"),
            new DataColumn("StockQty"),
            new DataColumn("Memo"),
            new DataColumn("UnitBarcodeFlag"),
             new DataColumn("BatchId")
            });
            return dt;
        }

        /// <summary>
        /// Fills lines from the SalesTicket named by entity.VoucherId, keeping only items that
        /// IsExistOperid accepts for the current user. Quantities, prices and amounts are copied
        /// from the ticket, and only StockQty comes from the fresh ItemByProc lookup. The result
        /// object spells its entity field "Enity", so callers must read that name.
        /// </summary>
        [AcceptVerbs("Post")]
        public object OnGetDataByVoucherId(SalesPreReturning entity)
        {
            StringBuilder msg = new StringBuilder();
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            DataTable dt = GetTable();

            string VoucherId = entity.VoucherId;
            SalesTicket ticket = SalesTicketBiz.Proxy.Load(VoucherId);
            // The ticket's salesman and document summary overwrite the posted entity's values, and
            // the changed entity is sent back to the client.
            entity.SalesMan = ticket.SalesMan;
            entity.SalesManName = ticket.SalesManName;
            entity.DocumentSummaryId = ticket.DocumentSummaryId;
            entity.DocumentSummaryName = ticket.DocumentSummaryName;

            string strCustomerAddress = "";
            // Unlike OnLoadPage, this loads the customer without checking for an empty CustomerId
            // first.
            Customer custmoer = CustomerBiz.Proxy.Load(entity.CustomerId);
            strCustomerAddress = custmoer.Mobile + "  " + custmoer.Addr;
            foreach (var ticketEntry in ticket.Details)
            {//权限判断
                if (ItemBiz.Proxy.IsExistOperid(ticketEntry.ItemId, Sess.User.ID))
                {
                    string errmsg;
                    ItemProc ip = ItemBiz.Proxy.ItemByProc("SR", Sess.User.ID, Sess.User.OperBranchId, entity.BranchId, null, null, entity.CustomerId, ticketEntry.ItemId.Trim(), "0", 0, out errmsg, "", "");
                    if (!string.IsNullOrEmpty(errmsg) && errmsg != "")
                    {
                        msg.Append(errmsg);
                    }
                    else
                    {
                        DataRow row = dt.NewRow();
                        row["ItemId"] = ticketEntry.ItemId;
                        row["Barcode"] = ticketEntry.Barcode;
                        row["ItemName"] = ticketEntry.ItemName;
                        row["UnitId"] = ticketEntry.UnitId;
                        row["UnitName"] = ticketEntry.UnitName;
                        row["Size"] = ticketEntry.Size;
                        row["ReturnQty"] = ticketEntry.SalesQty;
                        row["PresentQty"] = ticketEntry.PresentQty;
                        row["UnitFactor"] = ticketEntry.UnitFactor;
                        row["ActualQty"] = ticketEntry.ActualQty;
                        row["ActualPrice"] = ticketEntry.ActualPrice;
                        row["SubAmt"] = ticketEntry.SubAmt;
                        row["TaxRate"] = ticketEntry.TaxRate;
                        row["InTaxRate"] = ticketEntry.InTaxRate;
                        row["UnTaxAmt"] = BaseUtil.VarToFloat(row["SubAmt"]) / (1 + ticketEntry.TaxRate);
                        row["PurchasePrice"] = ticketEntry.PurchasePrice;
                        row["RetailPrice"] = ticketEntry.RetailPrice;
                        // A BatchId containing a comma is shown as the label "自动分配" instead of the
                        // list; a single batch id is kept as it is.
                        row["BatchId"] = BaseUtil.VarToStr(ticketEntry.BatchId).Contains(",") ? "自动分配" : ticketEntry.BatchId;
                        row["StockQty"] = ip.StockQty;
                        row["Memo"] = ticketEntry.Memo;
                        row["UnitBarcodeFlag"] = ticketEntry.UnitBarcodeFlag;
                        dt.Rows.Add(row);
                    }
                }
            }
            // If any item failed, Status stays 0 with the joined messages, but the rows that
            // succeeded, the entity and the address are still returned.
            if (msg.Length > 0)
            {
                result.Msg = msg.ToString();
                return new { ObjResult = result, Enity = entity, Table = dt, CustomerAddress = strCustomerAddress };
            }
            result.Status = 1;
            return new { ObjResult = result, Enity = entity, Table = dt, CustomerAddress = strCustomerAddress };
        }

    }
}
