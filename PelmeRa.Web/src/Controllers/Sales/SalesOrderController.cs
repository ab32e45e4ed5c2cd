/*
 * Runs the sales order sheet pages and fills in each step the base sheet controller leaves open
 * through its overrides: the list filter, defaults for a new order, validation with an optional
 * customer credit check, totals and numbering on save, approval, stopping, and building item
 * detail lines. Each step reads the signed-in operator from Sess.User for ids, names and branches.
 * For line entry, cb_InitializeDataSource looks up items by typed text or barcode. OnGetDataById
 * turns chosen "itemId$qty" tokens into priced rows in the table that GetTable builds. Amounts and
 * quantities are passed around as plain values and re-read with BaseUtil.VarToFloat before any
 * arithmetic.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Http;
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.Account;


using PelmeRa.Model;
using PelmeRa.Model.Account;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using Newtonsoft.Json.Linq;

namespace PelmeRa.Web.Controllers.Sales
{
    using Stock = PelmeRa.Model.Stock;
    /// <summary>
    /// 销售订单
    /// </summary>
    public class SalesOrderController : SheetPageController<SalesOrder>
    {
        protected override string GetFuncId()
        {
            return "0505";
        }
        /// <summary>
        /// Gives the list page its default date range, taken from the user's sheet query day
        /// settings.
        /// </summary>
        protected override object OnLoadListPage()
        {
            return new
            {
                StartDate = Sess.User.SheetQueryDaysBegin,
                EndDate = Sess.User.SheetQueryDaysEnd,
            };
        }
        /// <summary>
        /// Builds the WHERE clause for the order list from the posted query object. The clause
        /// starts as " 1=1 " so each SqlUtil helper can append its own "and" condition whether or
        /// not an earlier one was added.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            string IdFilter = obj.Id;
            string BranchId = obj.BranchId;
            string CustomerId = obj.CustomerId;
            string OperId = obj.OperId;
            string OperDateFrom = obj.OperDateFrom;
            string OperDateTo = obj.OperDateTo;
            string ApproveFlag = obj.ApproveFlag;
            string ValidityDateFrom = obj.ValidityDateFrom;
            string ValidityDateTo = obj.ValidityDateTo;
            JArray DeliverStatus = obj.DeliverStatus;
            string DateType = obj.DateType;
            string ItemId = obj.ItemId;

            string filter = " 1=1 ";
            SqlUtil.AndQDoubleLike(ref filter, "a.Id", IdFilter.VarToStr());
            SqlUtil.AndOneOrManySql(ref filter, "a.BranchId", BranchId.DecodeKeyAsStr());
            SqlUtil.AndQSame(ref filter, "a.CustomerId", CustomerId.DecodeKeyAsStr());
            SqlUtil.AndQSame(ref filter, "a.OperId", OperId.DecodeKeyAsStr());
            // An empty range end still yields a bound: from 2000-01-01 up to ten years past today.
            // This means the operDate condition is always present.
            var datefrom = string.IsNullOrEmpty(OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom);
            var dateto = string.IsNullOrEmpty(OperDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(OperDateTo);
            SqlUtil.AndQSmallDate(ref filter, "a.operDate", datefrom.ToString("yyyy-MM-dd"), dateto.ToString("yyyy-MM-dd"));
            SqlUtil.AndQSame(ref filter, "a.ApproveFlag", ApproveFlag.VarToStr());

            // Validity bounds are normalised to yyyy-MM-dd only when supplied. An empty bound is
            // passed through unchanged to GetDateFilter.
            var validityFrom = string.IsNullOrEmpty(ValidityDateFrom) ? ValidityDateFrom : BaseUtil.VarToDate(ValidityDateFrom).ToString("yyyy-MM-dd");
            var validityTo = string.IsNullOrEmpty(ValidityDateTo) ? ValidityDateTo : BaseUtil.VarToDate(ValidityDateTo).ToString("yyyy-MM-dd");
            filter += " and " + SqlUtil.GetDateFilter("a.ValidityDate", validityFrom, validityTo);

            if (DeliverStatus != null && DeliverStatus.Count > 0)
            {
                // Each element of the JSON array is turned into its string form and matched as an
                // IN list. An absent or empty array adds no delivery status condition.
                var DeliverStatus_list = DeliverStatus.Select(i => i.ToString()).ToArray();
                SqlUtil.AndIn(ref filter, "a.DeliverStatus", DeliverStatus_list);
            }

            // Limits rows to orders whose salesman is in the set returned by
            // Sys_Fn_Select_OperatorSaleMan for this user, or orders the user entered. Single
            // quotes in the user id are doubled so the id stays inside the SQL literal.
            filter += string.Format(" AND (A.SalesMan IN (select * from Sys_Fn_Select_OperatorSaleMan('{0}')) or a.OperId='{0}') ", BaseUtil.VarToStr(Sess.User.ID).Replace("'", "''"));
            // Appends whatever extra condition the multi-stage approval setup returns for this
            // entity type and user.
            filter += EntityBiz<MultiStageApproveSetupBiz, MultiStageApproveSetup>.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID);

            return filter;
        }
        /// <summary>
        /// Extra data for the edit page: the Purchase_AllowUpdateUnitFactor setting value, and the
        /// customer's mobile and address joined by two spaces. That text stays empty when the order
        /// has no customer.
        /// </summary>
        protected override object OnLoadPage(SalesOrder entity)
        {
            var IsAllowUpdateUnitFactor = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Purchase_AllowUpdateUnitFactor").Value;
            var CustoemrMobileAddr = "";
            if (!string.IsNullOrEmpty(entity.CustomerId))
            {
                var model = EntityBiz<CustomerBiz, Customer>.Proxy.Load(entity.CustomerId);
                CustoemrMobileAddr = model.Mobile + "  " + model.Addr;
            }
            return new { CustoemrMobileAddr = CustoemrMobileAddr, IsAllowUpdateUnitFactor = IsAllowUpdateUnitFactor };
        }
        /// <summary>
        /// Defaults for a fresh order: the current time, the operator's OrganNo, id and name, and
        /// delivery status "0". When Sales_Order_ValidDays has a value, ValidityDate is now plus
        /// that many days; for example "7" gives a date a week ahead. When the setting is empty,
        /// ValidityDate is left unset.
        /// </summary>
        protected override void OnNewEntity(SalesOrder entity)
        {
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.DeliverStatus = "0";//未出库
            entity.DeliverStatusName = "未发货";
            var validDate = DataBiz<MiscBiz>.Proxy.GetSystemValue("Sales_Order_ValidDays", null);
            if (!string.IsNullOrEmpty(validDate))
            {
                entity.ValidityDate = DateTime.Now.AddDays(BaseUtil.VarToInt(validDate));
            }
        }
        /// <summary>
        /// Checks run in order and the first failure returns with Status 0 and a message. Only
        /// passing every check sets Status 1.
        /// </summary>
        protected override ObjResult OnValidate(SalesOrder entity)
        {
            ObjResult rslt = new ObjResult()
            {
                Status = 0,
                Msg = "",
            };
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                rslt.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return rslt;
            }
            if (BaseUtil.VarToDate(entity.ValidityDate) < DateTime.Now.Date)
            {
                rslt.Msg = "输入的发货期限小于当前日期";
                return rslt;
            }
            // The order total is the sum of the line SubAmt values. An order with no lines sums to
            // 0.
            double temp_sumamt = entity.Details.Sum(i => i.SubAmt);
            var credit_line_check = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Sales_Customer_CreditLine_Manage", Sess.User.OrganNo);
            // The credit check applies only when the Sales_Customer_CreditLine_Manage setting for
            // the user's OrganNo is "1" and a customer is chosen.
            if (credit_line_check != null && credit_line_check.Value == "1" && !string.IsNullOrEmpty(entity.CustomerId))
            {
                var customer = EntityBiz<CustomerBiz, Customer>.Proxy.Load(entity.CustomerId);
                double creditline = customer.CreditLine;
                double receivable = 0;
                var views = EntityBiz<CustSheetStatusBiz, CustSheetStatus>.Proxy.ListByCustomerId(customer.Id, Sess.User.ID, "");
                // Outstanding receivable is the sum of SheetAmt minus PaidAmt over the customer's
                // sheet rows listed for this user.
                foreach (DataRow view in views.Rows)
                {
                    var sheetamt = BaseUtil.VarToFloat(view["SheetAmt"]);
                    var paidamt = BaseUtil.VarToFloat(view["PaidAmt"]);
                    receivable += (sheetamt - paidamt);
                }
                // For example, a credit line of 10000 and a receivable of 7000 leave 3000
                // available, so an order of 3500 is rejected. This check runs before the
                // empty-details check, so an empty order is only rejected here if the customer is
                // already over the limit.
                if (creditline - receivable < temp_sumamt)
                {
                    rslt.Status = 0;
                    rslt.Msg = "该客户可用信用额度不足!";
                    return rslt;
                }
            }
            if (entity.Details.Count == 0)
            {
                rslt.Msg = "单据明细不能为空！";
                return rslt;
            }
            rslt.Status = 1;
            return rslt;
        }
        /// <summary>
        /// Drops lines where both SalesQty and PresentQty equal 0 (per BaseUtil.Dequal), then sets
        /// Amount from the remaining lines' SubAmt.
        /// </summary>
        protected override void OnSaveEntity(SalesOrder entity)
        {
            entity.Details = entity.Details.Where(t => !BaseUtil.Dequal(t.SalesQty, 0) || !BaseUtil.Dequal(t.PresentQty, 0)).ToList();
            entity.Amount = entity.Details.Sum(i => i.SubAmt);
            // New orders get a sheet number from GetSheetNo("SO", ...) keyed on OperBranchId,
            // while OnNewEntity stamps OrganNo. Operator fields are set again here at save time.
            if (entity.IsNewEntity)
            {
                entity.OperDate = DateTime.Now;
                entity.OperBranchId = Sess.User.OrganNo;

                entity.OperId = Sess.User.ID;
                entity.OperName = Sess.User.Name;
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("SO", Sess.User.OperBranchId);
                entity.Type = "SO";
            }
            // Stores the customer's current pre-deposit balance on the order, converted from the
            // string that GetPreDepositAmt returns.
            entity.PreDepositAmt = BaseUtil.VarToFloat(GetPreDepositAmt(entity.CustomerId));
        }
        /// <summary>
        /// 预存款余额
        /// </summary>
        private string GetPreDepositAmt(string CustomerId)
        {
            // Returns "0.00" when there is no row or the first row's PreDepositAmt is not above
            // zero. Otherwise it returns that value as text.
            string PreDepositAmt = "0.00";
            var dt = EntityBiz<CustSheetStatusBiz, CustSheetStatus>.Proxy.GetCustomerPreDepositAmt(CustomerId);
            if (dt != null && dt.Rows.Count > 0 && BaseUtil.VarToFloat(dt.Rows[0]["PreDepositAmt"]) > 0)
            {
                PreDepositAmt = dt.Rows[0]["PreDepositAmt"].VarToStr();
            }
            return PreDepositAmt;
        }
        /// <summary>
        /// Called when a customer is picked. It returns the salesman, address, mobile-and-address
        /// text and pre-deposit balance. With no customer id, it returns empty strings and "0.00".
        /// </summary>
        [System.Web.Http.HttpGet]
        public object SelectPreDepositAmt(string CustomerId)
        {
            string PreDepositAmt = "0.00";
            string SalesMan = "";
            string SalesManName = "";
            string Address = "";
            string CustoemrMobileAddr = "";

            if (!string.IsNullOrEmpty(CustomerId))
            {
                var model = EntityBiz<CustomerBiz, Customer>.Proxy.Load(CustomerId);
                SalesMan = model.SalesMan;
                SalesManName = model.SalesManName;
                Address = model.Addr;
                CustoemrMobileAddr = model.Mobile + "  " + model.Addr;
                PreDepositAmt = GetPreDepositAmt(CustomerId);
            }
            return new { SalesMan = SalesMan, SalesManName = SalesManName, PreDepositAmt = PreDepositAmt, Address = Address, CustoemrMobileAddr = CustoemrMobileAddr };
        }
        /// <summary>
        /// Returns the unit table for the posted ItemId. The four boolean flags are passed to
        /// ItemBiz.GetItemUnits unchanged.
        /// </summary>
        [System.Web.Http.HttpPost]
        public DataTable GetItemUnits(dynamic obj)
        {
            string itemid = obj.ItemId;
            return EntityBiz<ItemBiz, Item>.Proxy.GetItemUnits(itemid, true, false, true, false);
        }
        /// <summary>
        /// Passes the operator and branch from the session with the query arguments to
        /// ItemBiz.SelectItemUnit. The supplier and the earlier unit argument are always empty
        /// strings, and the caller's UnitId goes in the last position.
        /// </summary>
        [System.Web.Http.HttpGet]
        public object SelectItemUnit(string SheetType, string BranchId, string CustomerId, string ItemId, string UnitId)
        {
            var OperId = Sess.User.ID;
            var OperBranchId = Sess.User.OperBranchId;
            var sheetType = SheetType;
            var branchId = BranchId;
            var customerId = CustomerId;
            var supplierId = "";
            var unitId = "";
            var itemId = ItemId;
            var unitid = UnitId;
            return EntityBiz<ItemBiz, Item>.Proxy.SelectItemUnit(OperId, OperBranchId, sheetType, branchId, customerId, supplierId, unitId, itemId, unitid);
        }
        /// <summary>
        /// Reloads the saved order by id rather than trusting client data. If any line has both
        /// SalesQty and PresentQty at or below zero, it throws SheetExceptions instead of returning
        /// Status 0. Otherwise it approves as the current user.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult rslt = new ObjResult()
            {
                Status = 0,
                Msg = "",
            };
            var model = EntityBiz<SalesOrderBiz, SalesOrder>.Proxy.Load(id);
            if (model.Details.Any(x => x.SalesQty <= 0 && x.PresentQty <= 0))
            {
                throw new SheetExceptions("单据明细中【销售数量】或【赠送数量】必须大于0。");
            }
            EntityBiz<SalesOrderBiz, SalesOrder>.Proxy.Approve(id, true, Sess.User.ID);
            rslt.Status = 1;
            return rslt;
        }
        /// <summary>
        /// OrderStop reports failure through its out message. A non-empty message is returned with
        /// Status 0, and an empty one means the stop succeeded.
        /// </summary>
        protected override ObjResult OnStop(string id, string cancelReason)
        {
            ObjResult rslt = new ObjResult()
            {
                Status = 0,
                Msg = "",
            };
            string s;
            EntityBiz<SalesOrderBiz, SalesOrder>.Proxy.OrderStop(id, Sess.User.ID, cancelReason, out s);
            if (!string.IsNullOrEmpty(s))
            {
                rslt.Msg = s;
                return rslt;
            }
            rslt.Status = 1;
            return rslt;
        }
        /// <summary>
        /// Builds an empty line table and fills it with one row per item token in queryParam.Id,
        /// using the BranchId and CustomerId from param.
        /// </summary>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string id = queryParam.Id;
            string sheetType = param.SheetType;

            var dt = GetTable();
            return GetItemBySheetType(dt, sheetType, id, param);
        }
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string id, dynamic param)
        {
            StringBuilder message = new StringBuilder();
            var BranchId = (string)param.BranchId;
            var CustomerId = (string)param.CustomerId;
            // Tokens are separated by ';' and each has the form itemId$qty. For example,
            // "A001$3;B002" gives A001 with quantity 3 and B002 with quantity 0. A '$' at position
            // 0 is not treated as a separator, because LastIndexOf must be above 0.
            var splitItem = id.Split(';');
            for (int index = 0; index < splitItem.Length; index++)
            {
                var itemid = splitItem[index].LastIndexOf('$') > 0 ? splitItem[index].Substring(0, splitItem[index].LastIndexOf('$')) : splitItem[index].Trim();
                double tempamt = BaseUtil.VarToFloat(splitItem[index].LastIndexOf('$') > 0 ? splitItem[index].Substring(splitItem[index].LastIndexOf('$') + 1) : "0");
                string procMsg;
                // ItemByProc resolves the item for this customer and branch. A non-empty procMsg
                // is appended to the returned Msg, and that token is skipped without adding a row.
                var iter = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc("SO", Sess.User.ID, Sess.User.OperBranchId, BranchId, null, null, CustomerId, itemid, "0", 0, out procMsg, "", "");
                if (!string.IsNullOrEmpty(procMsg) && procMsg != "")
                {
                    message.Append(procMsg);
                    continue;
                }
                var stock = EntityBiz<StockBiz, Stock>.Proxy.LoadByItemBranch(iter.Id, BranchId);
                // Every column written here must exist in GetTable, or the DataRow indexer throws.
                // Those columns are created by name, so they hold strings, which is why later
                // lines read them back with VarToFloat.
                DataRow newRow = dt.NewRow();
                newRow["ItemId"] = iter.Id;
                newRow["Barcode"] = iter.Barcode;
                newRow["ItemName"] = iter.Name;
                newRow["UnitId"] = iter.UnitId;
                newRow["UnitName"] = iter.UnitName;
                newRow["Size"] = iter.Size;
                newRow["SalesQty"] = tempamt;
                newRow["PresentQty"] = 0;
                newRow["OriginPrice"] = iter.SalesPrice;
                newRow["ActualPrice"] = iter.SalesPrice;
                newRow["UnitFactor"] = iter.UnitFactor;
                newRow["RetailPrice"] = iter.RetailPrice;
                newRow["TaxRate"] = iter.SalesTaxRate;
                newRow["DeliveredQty"] = 0;
                newRow["UnitBarcodeFlag"] = iter.UnitBarcodeFlag;
                // Cost comes from the branch stock when that cost is nonzero, scaled to the line
                // unit. For example, a stock cost of 2.5 with UnitFactor 12 gives 30. Otherwise
                // the item's purchase price is used.
                newRow["CostPrice"] = stock != null && !BaseUtil.Dequal(stock.CostPrice, 0) ? (stock.CostPrice * iter.UnitFactor) : BaseUtil.VarToFloat(iter.PurchasePrice);
                newRow["PurchasePrice"] = BaseUtil.VarToFloat(iter.PurchasePrice);

                // Strips tax from the price with the tax rate as a fraction: a price of 113 at
                // rate 0.13 gives 100.
                newRow["UnTaxActualPrice"] = BaseUtil.VarToFloat(newRow["ActualPrice"]) / (1 + iter.SalesTaxRate);
                newRow["StockQty"] = stock != null ? stock.StockQty : iter.StockQty;
                newRow["ProductPlace"] = iter.ProductPlace;
                newRow["Memo"] = iter.Memo;


                // Brand is taken from the first SearchById match. It stays empty when there is no
                // match.
                var items = EntityBiz<ItemBiz, Item>.Proxy.SearchById(iter.Id);
                if (items != null && items.Count > 0)
                {
                    var item = items[0];
                    newRow["ItemBrand"] = item.BrandName;
                }
                // ActualQty is in base units: (SalesQty + PresentQty) times UnitFactor. For
                // example, 3 plus 0 with factor 12 gives 36.
                newRow["ActualQty"] = (BaseUtil.VarToFloat(newRow["SalesQty"]) + BaseUtil.VarToFloat(newRow["PresentQty"])) * BaseUtil.VarToFloat(newRow["UnitFactor"]);
                // When UnitBarcodeFlag is "0", amounts use ActualQty, so 36 at price 2 gives
                // SubAmt 72. Otherwise they use SalesQty, giving 3 times the price, and the retail
                // amount is not scaled by UnitFactor.
                if (BaseUtil.VarToStr(newRow["UnitBarcodeFlag"]).Equals("0"))
                {
                    newRow["SubAmt"] = BaseUtil.VarToFloat(newRow["ActualQty"]) * BaseUtil.VarToFloat(newRow["ActualPrice"]);
                    newRow["OriginSubAmt"] = BaseUtil.VarToFloat(newRow["ActualQty"]) * BaseUtil.VarToFloat(newRow["OriginPrice"]);
                    newRow["CRetailSubAmt"] = (BaseUtil.VarToFloat(newRow["SalesQty"]) + BaseUtil.VarToFloat(newRow["PresentQty"])) * BaseUtil.VarToFloat(newRow["UnitFactor"]) * BaseUtil.VarToFloat(newRow["RetailPrice"]);
                }
                else
                {
                    newRow["SubAmt"] = BaseUtil.VarToFloat(newRow["SalesQty"]) * BaseUtil.VarToFloat(newRow["ActualPrice"]);
                    newRow["OriginSubAmt"] = BaseUtil.VarToFloat(newRow["SalesQty"]) * BaseUtil.VarToFloat(newRow["OriginPrice"]);
                    newRow["CRetailSubAmt"] = (BaseUtil.VarToFloat(newRow["SalesQty"]) + BaseUtil.VarToFloat(newRow["PresentQty"])) * BaseUtil.VarToFloat(newRow["RetailPrice"]);
                }
                // Origin and actual prices are both the item's SalesPrice here, so the discount
                // starts at 0. UnTaxAmt divides SubAmt by 1 plus TaxRate, in the same way as
                // UnTaxActualPrice.
                newRow["DiscountSubAmt"] = BaseUtil.VarToFloat(newRow["OriginSubAmt"]) - BaseUtil.VarToFloat(newRow["SubAmt"]);
                newRow["UnTaxAmt"] = BaseUtil.VarToFloat(newRow["SubAmt"]) / (1 + BaseUtil.VarToFloat(newRow["TaxRate"]));

                dt.Rows.Add(newRow);
            }
            return new ObjResult() { Msg = message.ToString(), Data = dt };
        }
        /// <summary>
        /// Item search for the line combobox. It starts from an empty SelectItemParams decoded from
        /// XML, fills in the sales order context, and asks ListItemByProc for one row from the
        /// first page.
        /// </summary>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            var BranchId = (string)obj.Param.BranchId;
            var CustomerId = (string)obj.Param.CustomerId;

            string xml = @"<?xml version='1.0' encoding='utf-16'?> 
                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            var queryparam = new EntityParams()
            {
                PagerInfo = new PagerInfo() { ActiveIndex = 0, PageSize = 1 },
                SqlFilter = xml
            };
            var selectItemParams = queryparam.SqlFilter.DecodeParams(typeof(SelectItemParams)) as SelectItemParams;
            selectItemParams.SheetType = "SO";
            selectItemParams.OperId = Sess.User.ID;
            selectItemParams.OperBranchId = Sess.User.OperBranchId;
            selectItemParams.BranchId = BranchId.DecodeKeyAsStr();
            selectItemParams.CustomerId = CustomerId.DecodeKeyAsStr();
            string queryVault = obj.QueryParam.FieldValue;

            // Looks up the typed text as an item id or barcode. Exactly one hit narrows the search
            // to that barcode. Zero or several hits fall back to the SQL that Share.GetValueToSql
            // builds from the text.
            var dt_temp = EntityBiz<ItemBiz, Item>.Proxy.GetItemIdBarcode(queryVault, false);
            if (dt_temp.Rows.Count == 1)
            {
                selectItemParams.SQL = string.Format(" and Item.Barcode = '{0}'", BaseUtil.VarToStr(dt_temp.Rows[0]["Barcode"]).Replace("'", "''"));
            }
            else
            {
                selectItemParams.SQL = Share.GetValueToSql(queryVault, "cb");
            }
            if (dt_temp.Rows.Count > 0)
            {
                //如果是扫描最小单位条码，要把前面的SelectSQL替换下
                var dt_temp_2 = dt_temp.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                if (dt_temp_2.Count > 0)
                {
                    selectItemParams.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", BaseUtil.VarToStr(dt_temp_2[0]["Id"]).Replace("'", "''"), BaseUtil.VarToStr(dt_temp_2[0]["Barcode"]).Replace("'", "''"));
                    selectItemParams.SupplierId = null;
                }
            }
            return EntityBiz<ItemBiz, Item>.Proxy.ListItemByProc(queryparam.PagerInfo, selectItemParams);
        }
        /// <summary>
        /// Defines the detail row shape returned to the page. Each column is added by name only,
        /// which gives it the string type.
        /// </summary>
        private DataTable GetTable()
        {
            DataTable dt = new DataTable()
            {
                Columns = {
                    "ItemId",
                    "Barcode",
                    "ItemName",
                    "StockQty",
                    "UnitId",
                    "UnitName",
                    "Size",
                    "SalesQty",
                    "PresentQty",
                    "UnitBarcodeFlag",
                    "UnitFactor",
                    "ActualQty",
                    "OriginPrice",
                    "ActualPrice",
                    "PurchasePrice",
                    "CostPrice",
                    "UnTaxActualPrice",
                    "OriginSubAmt",
                    "SubAmt",
                    "DiscountSubAmt",
                    "RetailPrice",
                    "CRetailSubAmt", 
                    "UnTaxAmt",
                    "TaxRate",
                    "ProductPlace",
                    "ItemBrand",
                    "Memo",
                    "DeliveredQty",
                }
            };
            return dt;
        }
    }
}
