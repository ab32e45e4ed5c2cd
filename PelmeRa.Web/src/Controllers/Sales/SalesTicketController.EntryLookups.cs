/*
 * Backs the sales ticket entry screen with lookups: a payment pre-check that decides whether to
 * show the X1/X2 payment screen, customer details with a computed pay date, item unit lookups, and
 * scanning of weight-code barcodes into a ticket detail row. The partial controller's endpoints
 * are independent of each other and read the signed-in user through Sess.User. AddItemInfo and
 * OnGetDataById both start from the row schema that GetTable returns, so a detail row built here
 * has the same columns as one loaded for an existing sheet. Failures are reported through
 * ObjResult with Status 0 and a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Web;
using System.Web.Http;

using ZalvoRa.Core;

using Newtonsoft.Json;

using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Bll.Retail;

using System.Data;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;

using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Sales
{
    /// <summary>
    /// 销售小票
    /// </summary>
    public partial class SalesTicketController:
        PelmeRa.Web.Controllers.Page.SheetPageController<PelmeRa.Model.SalesTicket>
    {
        /// <summary>
        /// 获取等待付款金额
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public object GetMustPay(PelmeRa.Model.SalesTicket entity)
        {
            // Status stays 0 on every early return below and is set to 1 only when the response
            // data is built.
            ObjResult result = new ObjResult();
            result.Status = 0;

            bool ShowEvtatixPay = false;
            // Only the X1/X2 check uses this numeric copy; the response sends entity.Amount back
            // unchanged.
            double MustPayAmount = BaseUtil.VarToFloat(entity.Amount, 2);

            // These stay empty strings for any other pay way, so the client gets ShowEvtatixPay
            // false with blank settings.
            string CustBranchId = "";
            string CustKey = "";
            string EvtatixDefaultType = "";
            string EvtatixOrderNo = "";

            //判断是否是选择享钱支付，但是目前存在【零用付款】的支付方式。所以需要判断支付方式为享钱的编码，显示二维码界面。
            /// X1.享钱
            /// X2.享钱零钱
            if (BaseUtil.VarToStr(entity.PayWay).Trim() == "X1"
                || BaseUtil.VarToStr(entity.PayWay).Trim() == "X2")
            {
                // The branch checks run in order and stop at the first failure: no branch, then a
                // non-positive amount, then no settings row, then a blank CustBranchId, then a
                // blank CustKey.
                if (string.IsNullOrEmpty(entity.BranchId))
                {
                    result.Msg = "结算门店为空，不允许使用享钱支付";
                    result.Status = 0;
                    return result;
                }
                if (MustPayAmount <= 0)
                {
                    result.Msg = "付款金额大于0才能使用享钱付款";
                    result.Status = 0;
                    return result; 
                }

                // Only the first row of the branch settings table is read; extra rows are ignored.
                DataTable dtLoadEvtatix = EvtatixBranchSetBiz.Proxy.GetEvtatixBranchSetData(entity.BranchId);
                if (dtLoadEvtatix != null && dtLoadEvtatix.Rows.Count > 0)
                {
                    CustBranchId = BaseUtil.VarToStr(dtLoadEvtatix.Rows[0]["EvtatixCustBranchId"], "").Trim();
                    CustKey = BaseUtil.VarToStr(dtLoadEvtatix.Rows[0]["EvtatixCustKey"], "").Trim();
                    // A missing value falls back to "0", so an unset default type becomes "1"
                    // after the remapping below.
                    EvtatixDefaultType = BaseUtil.VarToStr(dtLoadEvtatix.Rows[0]["EvtatixDefaultType"], "0").Trim();
                }
                else
                {
                    result.Msg = "零售-门店享钱设置中未配置享钱信息，不允许使用享钱支付。\n";
                    result.Status = 0;
                    return result;
                }

                if (string.IsNullOrEmpty(BaseUtil.VarToStr(CustBranchId).Trim()))
                {
                    result.Msg = string.Format("零售-门店享钱设置中未配置[享钱分店编码]，不允许使用享钱支付。\n");
                    result.Status = 0;
                    return result;
                }
                if (string.IsNullOrEmpty(BaseUtil.VarToStr(CustKey).Trim()))
                {
                    result.Msg = string.Format("零售-门店享钱设置中未配置[享钱秘钥]，不允许使用享钱支付。\n");
                    result.Status = 0;
                    return result;
                }

                // Remaps the stored type: "0" becomes "1" and "2" becomes "0", while "1" and any
                // other value pass through. The "0" test runs first, so a value changed to "1" is
                // not remapped again.
                if (EvtatixDefaultType == "0")
                {
                    EvtatixDefaultType = "1";
                }
                if (EvtatixDefaultType == "2")
                {
                    EvtatixDefaultType = "0";
                }
                // A new sheet number with the "CS" prefix serves as the order serial for the
                // payment; one is drawn on every successful X1/X2 call, including repeated calls
                // for the same ticket.
                EvtatixOrderNo = MiscBiz.Proxy.GetSheetNo("CS", Sess.User.OrganNo);

                ShowEvtatixPay = true;
            }

            // Every field is sent for all pay ways, so the client must check ShowEvtatixPay before
            // using the settings.
            result.Data = new ///自定义数据
            {
                ShowEvtatixPay,     //bool true标识是享钱支付，false未享钱支付,//用来显示享钱的操作界面。
                entity.Amount,//应支付金额
                CustBranchId,
                CustKey,
                EvtatixDefaultType,
                EvtatixOrderNo, ///订单流水号。
            };
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 根据客户ID取客户等信息
        /// </summary>
        /// <param name="CustomerId"></param>
        /// <returns></returns>
        [HttpGet]
        public object SelectCustomer(string CustomerId)
        {
            // With an empty CustomerId no lookup happens and the client gets these defaults: empty
            // strings and zero amounts.
            string SalesMan = "";
            string SalesManName = "";
            string CustAddr = "";
            string Mobile = "";
            string ContactInfo = "";
            string Linkman = "";
            double CreditLine = 0;
            double CurrAmount = 0;
            string PayDate = "";
            string CustPreDepositAmt = "";
            string CustSettleFlag = "";/// 账期客户才会有这个
            if (!string.IsNullOrEmpty(CustomerId))
            {
                Customer swhere = CustomerBiz.Proxy.Load(CustomerId);
                SalesMan = swhere.SalesMan;
                SalesManName = swhere.SalesManName;
                CustAddr = swhere.Addr;
                Mobile = swhere.Mobile;
                // Uses the mobile alone when the phone is blank, otherwise phone and mobile joined
                // by a slash, then two spaces and the address; e.g. Tel "123", Mobile "456", Addr
                // "A St" gives "123/456  A St".
                ContactInfo = (BaseUtil.VarToStr(swhere.Tel) == "" ? BaseUtil.VarToStr(swhere.Mobile) : BaseUtil.VarToStr(swhere.Tel) + "/" + BaseUtil.VarToStr(swhere.Mobile)) + "  " + swhere.Addr;
                Linkman = swhere.Linkman;
                CreditLine = swhere.CreditLine;
                // The unpaid balance comes from a separate query, not from the loaded customer
                // record.
                CurrAmount = CustomerBiz.Proxy.GetCustomerUnpaidAccount(CustomerId);
                int settleDays = swhere.SettleDays;
                // No settlement days means no credit term: the system value
                // Sales_SalesTicket_PayDateFlag chooses between today and an empty pay date.
                if (settleDays <= 0)
                {
                    if (MiscBiz.Proxy.GetSystemValue("Sales_SalesTicket_PayDateFlag", "0") == "1")
                    {
                        PayDate = DateTime.Now.ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        PayDate = "";
                    }
                }
                else
                {
                    // With credit terms the due date counts from today; e.g. 30 settlement days
                    // gives the date 30 days ahead, formatted yyyy-MM-dd.
                    PayDate = DateTime.Now.AddDays(settleDays).ToString("yyyy-MM-dd");
                }
                // The pre-deposit amount comes from GetPreDepositAmt, which returns it already as
                // a string.
                CustPreDepositAmt = this.GetPreDepositAmt(CustomerId);
                CustSettleFlag = swhere.SettleFlag;
            }
            return new
            {
                SalesMan,
                SalesManName,
                CustAddr,
                CustMobile = Mobile,
                ContactInfo,
                Linkman,
                CreditLine,
                CurrAmount,
                PayDate,
                CustPreDepositAmt,
                CustSettleFlag

            };
        }        

        /// <summary>
        /// 取得小票的所有包装
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        public DataTable GetItemUnits(dynamic obj)
        {
            // Reads ItemId from the posted JSON body; the four fixed flags are passed through to
            // ItemBiz unchanged.
            string id = obj.ItemId;
            return ItemBiz.Proxy.GetItemUnits(id, true, false, true, false);
        }

        /// <summary>
        /// 选择货品包装
        /// </summary>
        /// <param name="SheetType"></param>
        /// <param name="BranchId"></param>
        /// <param name="CustomerId"></param>
        /// <param name="ItemId"></param>
        /// <param name="UnitId"></param>
        /// <returns></returns>
        [HttpGet]
        public object SelectItemUnit(
            string SheetType,
            string BranchId,
            string CustomerId,
            string ItemId,
            string UnitId)
        {
            // Operator and operator branch come from the session, not the request; department and
            // supplier are always empty for a sales ticket.
            string OperId = Sess.User.ID;
            string OperBranchId = Sess.User.OperBranchId;
            string _SheetType = SheetType;
            string _BranchId = BranchId;
            string _CustomerId = CustomerId;
            string _DeptId = "";
            string _SupplierId = "";
            string _ItemId = ItemId;
            string _UnitId = UnitId;
            return ItemBiz.Proxy.SelectItemUnit(OperId, OperBranchId, _SheetType, _BranchId, _CustomerId, _DeptId, _SupplierId, _ItemId, _UnitId);
        }

        /// <summary>
        /// 扫描条码录入商品
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public object AddItemInfo(PelmeRa.Model.SalesTicket entity)
        {
            // TextItemNo carries the scanned code; an empty code returns Status 0 with an empty
            // message and builds no row.
            string barcode = entity.TextItemNo;
            ObjResult result = new ObjResult() { Status=0,Msg=""};
            if (string.IsNullOrEmpty(barcode))
            {
                return new { Result = result };
            }

            string errorMsg = string.Empty;
            string branchId = entity.BranchId;
            string customerId = entity.CustomerId;

            // Splits the scanned code into the ItemBarcode, ItemWeight and ItemPrice entries that
            // the rest of this method reads.
            Dictionary<string, string> NewBarcode = CommonUtil.GetItemInfo(barcode);

            // A blank ItemBarcode means the code could not be parsed as a weight code; the input
            // box is cleared and the scan rejected.
            if (string.IsNullOrEmpty(NewBarcode["ItemBarcode"].Trim()))
            {
                entity.TextItemNo = string.Empty;
                string strMsg = string.Format("[{0}]重量码格式不正确，请重新输入。", barcode);
                result.Msg = strMsg;
                return new { Result = result };
            }

            // Loaded only to read ValuationFlag; if no item matches, the method goes on and the
            // procedure search below decides whether the item exists.
            PelmeRa.Model.Item ItemTemp = ItemBiz.Proxy.LoadByBarcode(NewBarcode["ItemBarcode"].Trim());

            //验证商品是否是称重评估还是计数
            /***
             *0 为计数,非 0 都是称重的
             */
            if (ItemTemp != null && ItemTemp.ValuationFlag == "0")
            {
                result.Msg = "请录入生鲜商品。";
                return new { Result = result };
            }

            EntityParams entityParams = new EntityParams();   
            // One page of 50 rows is enough because only the first matching item is used.
            entityParams.PagerInfo = new PagerInfo
            {
                ActiveIndex = 0,
                PageSize = 50
            };
            entityParams.SqlFilter = @"<?xml version='1.0' encoding='utf-16'?> 
                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            // The empty XML document deserializes into a blank SelectItemParams, which is then
            // filled in for an "SI" sheet at the ticket's branch.
            var swhere = StrUtil.DecodeParams(entityParams.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            swhere.SheetType = "SI";
            swhere.OperId = Sess.User.ID;
            swhere.OperBranchId = Sess.User.OperBranchId;
            swhere.BranchId = branchId;
            swhere.Barcode = NewBarcode["ItemBarcode"];

            var dt = ItemBiz.Proxy.ListItemByProc(entityParams.PagerInfo, swhere);
            if (dt == null || dt.Rows.Count <= 0)
            {
                entity.TextItemNo = string.Empty;
                string strMsg = string.Format("[{0}]重量码对应的商品不存在，请重新输入。", barcode);
                result.Msg = strMsg;
                return new { Result = result };
            }

            // When several items share the barcode, the first row returned by the search is used.
            string ItemId = dt.Rows[0]["Id"].ToString().Trim();

            // Loads the full item with the prices that apply to this branch and customer; a
            // non-empty errorMsg means the lookup failed.
            var _item = ItemBiz.Proxy.ItemByProc("SI", Sess.User.ID, Sess.User.OperBranchId,
                         branchId, null, null, customerId, ItemId, "0",
                         0, out errorMsg, "", "");
            if (!string.IsNullOrEmpty(errorMsg) && errorMsg.Length > 0)
            {
                /// 为空表示【正常】返回的数据，非空表示有错误
                entity.TextItemNo = string.Empty;
                string strMsg = string.Format("[{0}]重量码对应的商品不存在，请重新输入。", barcode);
                result.Msg = strMsg;
                return new { Result = result };
            }

            // GetTable supplies an empty detail table with the ticket's column layout; the row is
            // built in it and returned as DtItem.
            DataTable dt1 = GetTable();
            var _stock = StockBiz.Proxy.LoadByItemBranch(_item.Id, branchId);
            DataRow row = dt1.NewRow();
            row["ItemId"] = _item.Id;
            row["Barcode"] = _item.Barcode;
            row["ItemName"] = _item.Name;
            row["UnitId"] = _item.UnitId;
            row["UnitName"] = _item.UnitName;
            row["Size"] = _item.Size;
            row["ShelfLife"] = _item.ShelfLife;
            row["BatchNo"] = DBNull.Value;
            row["UnitFactor"] = _item.UnitFactor;
            // ValuationFlag "1" always sells the weight read from the barcode; "2" does so only
            // when the accuracy setting is on, otherwise one unit, like any other flag.
            if (ItemTemp != null && ItemTemp.ValuationFlag == "1")// 1 是称重 2 是称重计数,判断重量精确度是否开启
            {
                row["SalesQty"] = BaseUtil.VarToFloat(NewBarcode["ItemWeight"]);
            }
            else if (ItemTemp != null && ItemTemp.ValuationFlag == "2")
            {
                string QuantityAccurate = "0"; //重量精确度标志 0：不精确 1：精确 

                // Fresh_QuantityAccurate_Flag is read per scan; a missing or blank setting keeps
                // the default "0".
                var setting = SysSettingBiz.Proxy.Load("Fresh_QuantityAccurate_Flag");
                if (setting != null && !string.IsNullOrEmpty(setting.Value))
                {
                    QuantityAccurate = setting.Value.Trim();
                }

                if (QuantityAccurate == "1")//如果开启准确性按条码中重量加上
                {
                    row["SalesQty"] = BaseUtil.VarToFloat(NewBarcode["ItemWeight"]);
                }
                else// 不开启准确性重量等于1
                {
                    row["SalesQty"] = 1;
                }
            }
            else
            {
                row["SalesQty"] = 1;
            }
            row["PresentQty"] = 0;

            row["ActualQty"] = (BaseUtil.VarToFloat(row["SalesQty"]) * _item.UnitFactor).ToString("f3");
            row["JzSalesPrice"] = BaseUtil.VarToFloat(_item.JZPrice);
            row["OriginPrice"] = BaseUtil.VarToFloat(_item.SalesPrice);
            //18位重量码取条码中的价格
            row["ActualPrice"] = barcode.Length == 18 ? BaseUtil.VarToFloat(NewBarcode["ItemPrice"]) : _item.SalesPrice;
            // Discount is the actual price over JZPrice, to 4 decimals; e.g. 8 over 10 gives 0.8.
            // A zero JZPrice gives 0 and avoids dividing by zero.
            row["ItemDiscount"] = Math.Abs(BaseUtil.VarToFloat(_item.JZPrice)) > 0
                                        ? BaseUtil.VarToFloat(BaseUtil.VarToFloat(row["ActualPrice"]) / BaseUtil.VarToFloat(_item.JZPrice), 4)
                                        : 0;
            row["SubAmt"] = 0;
            row["OriginSubAmt"] = 0;
            row["DiscountSubAmt"] = 0;
            row["UnitBarcodeFlag"] = _item.UnitBarcodeFlag;
            // Uses the branch stock cost when a stock record exists and its cost is not zero to 4
            // decimals; otherwise the cost comes from GetItemCostPrice.
            row["CostPrice"] = _stock != null && !BaseUtil.Dequal(_stock.CostPrice, 0, 4)
                                    ? _stock.CostPrice
                                    : StockBiz.Proxy.GetItemCostPrice(_item.Id, branchId);
            row["CostAmt"] = BaseUtil.VarToFloat(row["CostPrice"]) * BaseUtil.VarToFloat(row["ActualQty"]);
            // For unit-barcode items the cost is scaled by UnitFactor, so CostPrice is per package
            // and not per base unit.
            if (BaseUtil.VarToStr(row["UnitBarcodeFlag"]) == "1")
            {
                row["CostPrice"] = BaseUtil.VarToFloat(row["CostPrice"]) * BaseUtil.VarToFloat(row["UnitFactor"]);
            }
            row["PurchasePrice"] = BaseUtil.VarToFloat(_item.PurchasePrice);
            row["RetailPrice"] = _item.RetailPrice;
            row["TaxRate"] = _item.SalesTaxRate;
            row["InTaxRate"] = _item.PurchaseTaxRate;
            row["ProductionDate"] = DBNull.Value;
            row["ValidDate"] = DBNull.Value;
            row["BatchMGTFlag"] = _item.BatchMGTFlag;
            // For batch-managed items a batch ID is fetched for the branch, and its production and
            // validity dates are looked up; quotes in the IDs are doubled inside the filter text.
            if (_item.BatchMGTFlag == "1")
            {
                row["BatchId"] = ItemBiz.Proxy.GeBatchId("Get", entity.BranchId, _item.Id);

                EntityParams entityParams1 = new EntityParams();
                entityParams1.SqlFilter = " a.BatchId = '" + BaseUtil.VarToStr(row["BatchId"]).Replace("'", "''") + "' and a.ItemId = '" + BaseUtil.VarToStr(_item.Id).Replace("'", "''") + "' and BranchId ='" + BaseUtil.VarToStr(branchId).Replace("'", "''") + "' ";
                var batches = BatchManagementStockBiz.Proxy.SearchByParams(entityParams1);
                if (batches != null)
                {
                    row["ProductionDate"] = DateToVar(batches.ProductionDate);
                    row["ValidDate"] = DateToVar(batches.ValidityDate);
                }
            }
            else
            {
                row["BatchId"] = "";
            }

            row["PieceQty"] = 0;
            row["IndustryAmt"] = 0;
            var items = ItemBiz.Proxy.SearchById(_item.Id, "", null);
            if (items != null && items.Count > 0)
            {
                var item = items[0];
                row["ItemBrand"] = item.BrandName;
            }
            // ActualQty is recomputed here as base-unit quantity including presents; e.g. SalesQty
            // 1.5 and UnitFactor 1 gives 1.5.
            row["ActualQty"] = (BaseUtil.VarToFloat(row["SalesQty"])
                                    + BaseUtil.VarToFloat(row["PresentQty"])) * BaseUtil.VarToFloat(row["UnitFactor"]);
            // Flag "0" prices per base unit, so quantity is scaled by UnitFactor; e.g. 1.5 × 1 ×
            // 10 gives SubAmt 15, at origin price 12 OriginSubAmt 18, and DiscountSubAmt 3.
            if (BaseUtil.VarToStr(row["UnitBarcodeFlag"]) == "0")
            {
                row["SubAmt"] = BaseUtil.VarToFloat(row["SalesQty"]) * BaseUtil.VarToFloat(row["UnitFactor"]) * BaseUtil.VarToFloat(row["ActualPrice"]);
                row["OriginSubAmt"] = BaseUtil.VarToFloat(row["SalesQty"]) * BaseUtil.VarToFloat(row["UnitFactor"]) * BaseUtil.VarToFloat(row["OriginPrice"]);
                row["DiscountSubAmt"] = BaseUtil.VarToFloat(row["OriginSubAmt"]) - BaseUtil.VarToFloat(row["SubAmt"]);
                row["CRetailSubAmt"] = (BaseUtil.VarToFloat(row["SalesQty"]) + BaseUtil.VarToFloat(row["PresentQty"])) * BaseUtil.VarToFloat(row["UnitFactor"]) * BaseUtil.VarToFloat(row["RetailPrice"]);
                row["CostAmt"] = BaseUtil.VarToFloat(row["ActualQty"]) * BaseUtil.VarToFloat(row["CostPrice"]);
            }
            else
            {
                // For unit-barcode items the price is already per package, so UnitFactor is left
                // out of the amounts.
                row["SubAmt"] = BaseUtil.VarToFloat(row["SalesQty"]) * BaseUtil.VarToFloat(row["ActualPrice"]);
                row["OriginSubAmt"] = BaseUtil.VarToFloat(row["SalesQty"]) * BaseUtil.VarToFloat(row["OriginPrice"]);
                row["DiscountSubAmt"] = BaseUtil.VarToFloat(row["OriginSubAmt"]) - BaseUtil.VarToFloat(row["SubAmt"]);
                row["CRetailSubAmt"] = (BaseUtil.VarToFloat(row["SalesQty"]) + BaseUtil.VarToFloat(row["PresentQty"])) * BaseUtil.VarToFloat(row["RetailPrice"]);
                row["CostAmt"] = (BaseUtil.VarToFloat(row["SalesQty"]) + BaseUtil.VarToFloat(row["PresentQty"])) * BaseUtil.VarToFloat(row["CostPrice"]);
            }

            // Removes tax from the sub amount to 2 decimals; e.g. SubAmt 15 at TaxRate 0.13 gives
            // 15 / 1.13 = 13.27.
            row["UnTaxAmt"] = BaseUtil.VarToFloat(BaseUtil.VarToFloat(row["SubAmt"]) / (1 + BaseUtil.VarToFloat(row["TaxRate"])), 2);
            row["TotalAmt"] = BaseUtil.VarToFloat(row["SubAmt"]) + BaseUtil.VarToFloat(row["IndustryAmt"]);
            // A row already in the table with the same item and price has quantities and amounts
            // added to it, so the same item at one price keeps one line; a new item or price gets
            // its own row.
            var rows = dt1.Select(string.Format(" ItemId = '{0}' and ActualPrice = {1} ", BaseUtil.VarToStr(row["ItemId"]), BaseUtil.VarToFloat(row["ActualPrice"])));
            if (rows != null && rows.Count() > 0)
            {
                var dr = rows[0];
                dr["SalesQty"] = BaseUtil.VarToFloat(dr["SalesQty"]) + BaseUtil.VarToFloat(row["SalesQty"]);
                dr["PresentQty"] = BaseUtil.VarToFloat(dr["PresentQty"]) + BaseUtil.VarToFloat(row["PresentQty"]);
                dr["ActualQty"] = BaseUtil.VarToFloat(dr["ActualQty"]) + BaseUtil.VarToFloat(row["ActualQty"]);
                dr["SubAmt"] = BaseUtil.VarToFloat(dr["SubAmt"]) + BaseUtil.VarToFloat(row["SubAmt"]);
                dr["OriginSubAmt"] = BaseUtil.VarToFloat(dr["OriginSubAmt"]) + BaseUtil.VarToFloat(row["OriginSubAmt"]);
                dr["DiscountSubAmt"] = BaseUtil.VarToFloat(dr["DiscountSubAmt"]) + BaseUtil.VarToFloat(row["DiscountSubAmt"]);
            }
            else
            {
                dt1.Rows.Add(row);
            }
            // Clearing TextItemNo in the returned entity empties the scan box for the next code.
            entity.TextItemNo = string.Empty;
            result.Status = 1;
            return new { Result = result, Entity = entity, DtItem = dt1 };
        }

        //获得查询列表
        protected override object OnGetDataById(object queryParam, object param)
        {
            // Id comes from the query parameters and SheetType from the second parameter; the full
            // second parameter is also passed on to GetItemBySheetType.
            string Id = ((dynamic)queryParam).Id;
            string Type = ((dynamic)param).SheetType;
            // A fresh table from GetTable gives the loaded detail rows the same columns as rows
            // built by AddItemInfo.
            DataTable data = GetTable();
            
            return GetItemBySheetType(data, Type, Id, (dynamic)param);
        }
    }
}
