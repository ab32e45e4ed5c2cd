/*
 * Serves the brief stocktaking sheet, sheet type "PQ". It turns list-query JSON into a SQL filter
 * and stamps operator defaults on new sheets. On save it numbers the sheet and recomputes system
 * and balance quantities for unit-barcode lines. It also validates, approves, and builds detail
 * rows from a pretaking sheet or from scanned code strings. The session user (Sess.User) supplies
 * operator and branch values throughout, and GetTable fixes the column set that both row-building
 * paths fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Http;
using ZalvoRa.Core;
using DbUtil = ZalvoRa.Core.DbUtil;
using LanteTec.Model;
using PelmeRa.Model;
using PelmeRa.Bll;
using GalvaVio.Web;
using PelmeRa.Web.Models;
using System.Data;
using Newtonsoft.Json.Linq;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Stock
{
    public class BriefStocktakingController : SheetPageController<BriefStocktaking>
    {
        protected override string GetFuncId()
        {
            return "0811";
        }

        /// <summary>
        /// Starts from " 1=1 " so each SqlUtil.AndQ helper can append its clause. Each JSON key is
        /// routed once. OperDateFrom and OperDateTo are held for the date range, Id gets a
        /// double-like match, and BranchId, OperId and ApproveFlag get exact matches. Any other key
        /// becomes a like match on "a." plus the key. A null obj returns just " 1=1 ", with no date
        /// clause.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {

            string sFilter = " 1=1 ";
            if (obj != null)
            {
                string opd_start = "";
                string opd_end = "";
                foreach (KeyValuePair<string, JToken> p in (JObject)obj)
                {
                    if (p.Key == "OperDateFrom") { opd_start = p.Value.ToString(); continue; }
                    if (p.Key == "OperDateTo") { opd_end = p.Value.ToString(); continue; }

                    if (p.Key == "Id")
                    {
                        SqlUtil.AndQDoubleLike(ref sFilter, "a.Id", BaseUtil.VarToStr(p.Value));
                        continue;
                    }
                    if (p.Key == "BranchId")
                    {
                        SqlUtil.AndQSame(ref sFilter, "a.BranchId", BaseUtil.VarToStr(p.Value));
                        continue;
                    }
                    if (p.Key == "OperId")
                    {
                        SqlUtil.AndQSame(ref sFilter, "a.OperId", BaseUtil.VarToStr(p.Value));
                        continue;
                    }
                    if (p.Key == "ApproveFlag")
                    {
                        SqlUtil.AndQSame(ref sFilter, "a.ApproveFlag", BaseUtil.VarToStr(p.Value));
                        continue;
                    }

                    // A key that fails IsColumnName is dropped, so only plain identifiers are
                    // placed after "a." as column names.
                    if (!IsColumnName(p.Key))
                    {
                        continue;
                    }
                    SqlUtil.AndQDoubleLike(ref sFilter, "a." + p.Key, BaseUtil.VarToStr(p.Value));
                }
                // A missing bound falls back to a fixed early date or to ten years past today, so
                // the operDate range clause is always added once obj is present. Sending only
                // OperDateTo gives a range from the fixed floor up to that date.
                DateTime dateFrom = string.IsNullOrEmpty(opd_start) ?
                        BaseUtil.VarToDate("2000-01-01") :
                        BaseUtil.VarToDate(opd_start);
                DateTime dateTo = string.IsNullOrEmpty(opd_end) ?
                        DateTime.Today.AddYears(10) :
                        BaseUtil.VarToDate(opd_end);
                SqlUtil.AndQSmallDate(ref sFilter, "a.operDate", dateFrom.ToString("yyyy-MM-dd"),
                    dateTo.ToString("yyyy-MM-dd"));

            }
            return sFilter;
        }

        /// <summary>
        /// The first character must be a letter or underscore, and every character must be an ASCII
        /// letter, digit or underscore. "Memo" and "_x1" pass, while "a.Id", "1x" and null or empty
        /// fail. A non-ASCII first letter passes the first test but fails the All check.
        /// </summary>
        private static bool IsColumnName(string name)
        {
            if (string.IsNullOrEmpty(name) || !(char.IsLetter(name[0]) || name[0] == '_'))
            {
                return false;
            }
            return name.All(c => (c < 128 && char.IsLetterOrDigit(c)) || c == '_');
        }

        /// <summary>
        /// Hands the list page the user's default query-day bounds so it can prefill its date
        /// range.
        /// </summary>
        protected override object OnLoadListPage()
        {
            string dayBegin = user.SheetQueryDaysBegin;
            string dayEnd = user.SheetQueryDaysEnd;
            return new
            {
                QueryDaysBegin = dayBegin,
                QueryDaysEnd = dayEnd,
            };
        }

        /// <summary>
        /// Returns the session user's hide-cost-price flag to the sheet page.
        /// </summary>
        protected override object OnLoadPage(BriefStocktaking entity)
        {
            return new
            {
                HideCostPriceFlag = Sess.User.HideCostPriceFlag,
            };
        }

        /// <summary>
        /// New sheets take operator id and name from the session, OperBranchId from the user's
        /// OrganNo, and the current time.
        /// </summary>
        protected override void OnNewEntity(BriefStocktaking entity)
        {
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperDate = DateTime.Now;
        }

        protected override void OnLoadEntity(BriefStocktaking entity)
        {

        }


        /// <summary>
        /// Only new sheets get a number, from GetSheetNo with prefix "PQ" and the user's OrganNo,
        /// so edits keep their id. IsPosCreate is reset to "0" on every save.
        /// </summary>
        protected override void OnSaveEntity(BriefStocktaking entity)
        {
            if (entity.IsNewEntity)
            {
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("PQ", Sess.User.OrganNo);
                entity.Type = "PQ";
            }
            entity.IsPosCreate = "0";
            foreach (var item in entity.Details)
            {
                var itemInfo = EntityBiz<ItemBiz, Item>.Proxy.Load(item.ItemId);
                // A line is flagged "0" when its barcode equals the item's own barcode and "1"
                // otherwise. Only "1" lines are recomputed below, and "0" lines keep their
                // submitted quantities.
                item.UnitBarcodeFlag = itemInfo.Barcode == item.Barcode ? "0" : "1";
                if (item.UnitBarcodeFlag == "1")
                {
                    // If the same item also appears on a line not flagged "1", this unit-barcode
                    // line gets system quantity 0 and its whole actual quantity becomes balance.
                    // Example: actual 12 at cost 2 gives balance 12 and amount 24. Lines later in
                    // the list still carry their incoming flag here, because the loop has not
                    // reached them yet.
                    if (entity.Details.Where(x => x.ItemId == item.ItemId && x.UnitBarcodeFlag != "1").ToList().Count() > 0)
                    {
                        item.SystemQty = 0;
                        item.BalanceQty = item.ActualQty;
                        item.BalanceAmount = item.ActualQty * item.CostPrice;
                    }
                    else
                    {
                        // With no base-barcode line for the item, branch stock is looked up, and
                        // missing stock counts as 0. Example: stock 5, actual 12, cost 2 gives
                        // system 5, balance 7 and amount 14.
                        var stockInfo = EntityBiz<StockBiz, PelmeRa.Model.Stock>.Proxy.LoadByItemBranch(item.ItemId, entity.BranchId);
                        item.SystemQty = stockInfo != null ? stockInfo.StockQty : 0;
                        item.BalanceQty = item.ActualQty - (stockInfo != null ? stockInfo.StockQty : 0);
                        item.BalanceAmount = item.BalanceQty * item.CostPrice;
                    }
                }
            };
        }

        /// <summary>
        /// Returns status 0 with a message on the first blocking problem. Otherwise it returns
        /// status 1, possibly still carrying a warning message.
        /// </summary>
        protected override ObjResult OnValidate(BriefStocktaking entity)
        {
            ObjResult objResult = new ObjResult() { Status = 0, Msg = "" };

            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                objResult.Msg = "备注长度不能超过50位字符（50个汉字）！";
                return objResult;
            };
            StringBuilder builder = new StringBuilder();
            // Finds other unapproved sheets for the same branch, with single quotes doubled in the
            // spliced values. An edited sheet excludes its own trimmed id so it does not match
            // itself.
            if (!string.IsNullOrEmpty(entity.BranchId))
            {
                EntityParams entityParams = new EntityParams();
                if (entity.IsNewEntity)
                {
                    entityParams.SqlFilter = " a.BranchId = '" + entity.BranchId.Replace("'", "''") + "' and a.ApproveFlag <> 1  ";
                }
                else
                {
                    entityParams.SqlFilter = " a.BranchId = '" + entity.BranchId.Replace("'", "''") + "' and a.ApproveFlag <> 1 and a.Id !='" + entity.Id.Trim().Replace("'", "''") + "'";
                }
                List<BriefStocktaking> stocks = EntityBiz<BriefStocktakingBiz, BriefStocktaking>.Proxy.ListByParams(entityParams);
                if (stocks.Count > 0)
                {
                    builder.AppendLine("机构/仓库" + entity.BranchName + "存在未审核的快速盘点单:");
                    foreach (var stock in stocks)
                    {
                        builder.AppendLine(stock.Id);
                    }
                }
            }
            // Open sheets are only reported: the message is kept, but status is not set to failure
            // here. If every line then passes, the result is status 1 with this list in Msg.
            if (!string.IsNullOrEmpty(builder.ToString()))
            {

                objResult.Msg = builder.ToString();
            }

            foreach (var item in entity.Details)
            {

                // Each line must satisfy BalanceQty = ActualQty − SystemQty after rounding
                // both sides to 3 decimals. For example, actual 10 with system 7 needs a balance
                // of 3. The first line that does not match ends validation with status 0 and
                // replaces any earlier message.
                if (!BaseUtil.Dequal(BaseUtil.VarToFloat(item.BalanceQty, 3), BaseUtil.VarToFloat(item.ActualQty - item.SystemQty, 3), 4))
                {
                    objResult.Msg = "商品：" + BaseUtil.VarToStr(item.ItemId, "").Trim() + "["
                             + BaseUtil.VarToStr(item.ItemName, "").Trim() + "]盘点数量与系统库存、盈亏数量不符,请重新输入数量！";
                    return objResult;
                }
            }

            objResult.Status = 1;
            return objResult;
        }

        /// <summary>
        /// Passes the id, true and the user id to the business layer's Approve, and reports status
        /// 1 once that call returns.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult();

            EntityBiz<BriefStocktakingBiz, BriefStocktaking>.Proxy.Approve(id, true, Sess.User.ID);

            result.Status = 1;

            return result;
        }

        /// <summary>
        /// Builds detail rows from a pretaking sheet for the given branch. Each pretaking line is
        /// checked through ItemByProc with sheet type "PQ", and item errors are collected. If any
        /// error occurs, the whole result is status 0 with the joined messages, and the rows are
        /// not returned.
        /// </summary>
        [HttpGet]
        public ObjResult SelectByPretaking(string pretatingId, string branchId)
        {
            ObjResult objResult = new ObjResult() { Status = 0 };
            DataTable dt = GetTable();
            DbUtil.DeleteAll(dt);
            var msg = new StringBuilder();
            StockPretaking stockPretaking = EntityBiz<StockPretakingBiz, StockPretaking>.Proxy.Load(pretatingId);
            if (stockPretaking != null)
            {
                if (stockPretaking.Details != null && stockPretaking.Details.Count > 0)
                {
                    for (int i = 0; i < stockPretaking.Details.Count; i++)
                    {
                        string errorMsg;
                        ItemProc itemInfo = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc("PQ", Sess.User.ID, Sess.User.OperBranchId, branchId, null, null, null, stockPretaking.Details[i].ItemId, null, 0, out errorMsg, "", "");

                        if (!string.IsNullOrEmpty(errorMsg) && errorMsg != "")
                        {
                            msg.Append(errorMsg);

                        }
                        else
                        {
                            DataRow newrow = dt.NewRow();
                            newrow["Barcode"] = stockPretaking.Details[i].Barcode;
                            newrow["ItemId"] = stockPretaking.Details[i].ItemId;
                            newrow["ItemName"] = stockPretaking.Details[i].ItemName;
                            newrow["UnitId"] = stockPretaking.Details[i].UnitId;
                            newrow["UnitName"] = stockPretaking.Details[i].UnitName;
                            newrow["Size"] = stockPretaking.Details[i].Size;
                            newrow["StocktakingQty"] = 0;
                            newrow["UnitFactor"] = stockPretaking.Details[i].UnitFactor;
                            // A blank pretaking actual quantity becomes "0" so the balance
                            // subtraction below has a number to parse.
                            newrow["ActualQty"] = string.IsNullOrEmpty(stockPretaking.Details[i].ActualQty) ? "0" : stockPretaking.Details[i].ActualQty;

                            newrow["PieceQty"] = 0;
                            newrow["SystemQty"] = BaseUtil.VarToStr(stockPretaking.Details[i].StockQty);
                            // Balance is actual minus the pretaking stock quantity, and its amount
                            // uses the item's current cost price. Example: actual "8", stock 10,
                            // cost 3 gives balance -2 and amount -6.
                            newrow["BalanceQty"] = BaseUtil.VarToStr(BaseUtil.VarToFloat(newrow["ActualQty"]) - BaseUtil.VarToFloat(newrow["SystemQty"]));
                            newrow["TaxRate"] = itemInfo.PurchaseTaxRate;
                            newrow["InTaxRate"] = itemInfo.PurchaseTaxRate;
                            newrow["CostPrice"] = itemInfo.CostPrice;
                            newrow["BalanceAmount"] = Convert.ToDecimal(newrow["BalanceQty"]) * Convert.ToDecimal(newrow["CostPrice"]);
                            newrow["CRetailPrice"] = stockPretaking.Details[i].RetailPrice;
                            newrow["CRetailSubAmt"] = 0;
                            newrow["Memo"] = "";
                            newrow["SellWay"] = "";
                            newrow["UnitBarcodeFlag"] = stockPretaking.Details[i].UnitBarcodeFlag;

                            dt.Rows.Add(newrow);
                        }
                    }
                }
                else
                {
                    objResult.Status = 0;
                    objResult.Msg = "未找到预盘单明细信息";
                    return objResult;
                }
            }
            else
            {
                objResult.Status = 0;
                objResult.Msg = "未找到预盘单信息";
                return objResult;
            }

            if (msg.Length > 0)
            {
                objResult.Status = 0;
                objResult.Msg = msg.ToString();
                return objResult;
            }

            objResult.Data = dt;
            objResult.Status = 1;
            return objResult;
        }

        /// <summary>
        /// Splits nothing itself and passes the raw id string and params to GetItemBySheetType with
        /// a fresh table.
        /// </summary>
        protected override dynamic OnGetDataById(dynamic queryParam, dynamic param)
        {
            string id = queryParam.Id;
            string sheetType = param.SheetType;
            var dt = GetTable();
            return GetItemBySheetType(dt, sheetType, id, param);

        }

        /// <summary>
        /// id is a ';'-separated list of entries. Empty entries are skipped. Unlike
        /// SelectByPretaking, a failed entry is skipped while the other rows are still returned,
        /// with all item errors joined in Msg and Status left at its default.
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string id, dynamic param)
        {
            string allocateBranchId = param.BranchId;
            StringBuilder sbErrorMsg = new StringBuilder();
            string[] strCodes = id.Split(';');

            for (int i = 0; i < strCodes.Length; i++)
            {
                if (BaseUtil.VarToStr(strCodes[i]) != "")
                {
                    // Text after the last '$' is the counted quantity, but only when '$' is not
                    // the first character. Without it the quantity is 0. The code is trimmed only
                    // when there is no such '$'.
                    string strcode = strCodes[i].LastIndexOf('$') > 0 ? strCodes[i].Substring(0, strCodes[i].LastIndexOf('$')) : strCodes[i].Trim();
                    double countedQty = BaseUtil.VarToFloat(strCodes[i].LastIndexOf('$') > 0 ? strCodes[i].Substring(strCodes[i].LastIndexOf('$') + 1) : "0");

                    // Anything from the first '#' onward is dropped from the code, unless '#' is
                    // the first character. Example: "6901#x$2" gives code "6901" and counted
                    // quantity 2.
                    if (strcode.IndexOf('#') > 0)
                    {
                        string[] strAmout = strcode.Split('#');
                        strcode = strAmout[0];
                    }
                    string errorMsg;
                    ItemProc itemInfo = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc("PQ", Sess.User.ID, Sess.User.OperBranchId, allocateBranchId, null, null, null, strcode, null, 0, out errorMsg, "", "");
                    if (!string.IsNullOrEmpty(errorMsg) && errorMsg != "")
                    {
                        sbErrorMsg.Append(errorMsg);
                        continue;
                    }
                    var stockInfo = EntityBiz<StockBiz, PelmeRa.Model.Stock>.Proxy.LoadByItemBranch(itemInfo.Id, allocateBranchId);
                    DataRow newrow = dt.NewRow();
                    newrow["ItemId"] = itemInfo.Id;
                    newrow["Barcode"] = itemInfo.Barcode;
                    newrow["ItemName"] = itemInfo.Name;
                    newrow["UnitId"] = itemInfo.UnitId;
                    newrow["UnitName"] = itemInfo.UnitName;
                    newrow["Size"] = itemInfo.Size;
                    newrow["UnitFactor"] = itemInfo.UnitFactor;
                    newrow["PieceQty"] = 0;
                    newrow["StocktakingQty"] = countedQty;
                    // Counted units are scaled by the unit factor into actual quantity. Example: 2
                    // counted at factor 12 gives actual 24, and stock 20 then leaves balance 4,
                    // which at cost 1.5 gives amount 6.
                    newrow["ActualQty"] = BaseUtil.VarToFloat(newrow["StocktakingQty"]) * BaseUtil.VarToFloat(newrow["UnitFactor"]);
                    newrow["CostPrice"] = itemInfo.CostPrice;

                    newrow["SystemQty"] = stockInfo != null ? stockInfo.StockQty : 0;
                    newrow["BalanceQty"] = stockInfo != null
                                                ? BaseUtil.VarToFloat(newrow["ActualQty"]) - stockInfo.StockQty
                                                : BaseUtil.VarToFloat(newrow["ActualQty"]);
                    newrow["BalanceAmount"] = Convert.ToDecimal(newrow["BalanceQty"]) * Convert.ToDecimal(newrow["CostPrice"]);

                    newrow["TaxRate"] = itemInfo.PurchaseTaxRate;
                    newrow["InTaxRate"] = itemInfo.PurchaseTaxRate;
                    newrow["Memo"] = "";
                    newrow["CRetailPrice"] = itemInfo.RetailPrice;
                    newrow["UnitBarcodeFlag"] = itemInfo.UnitBarcodeFlag;
                    // Both retail subtotal and cost amount multiply the counted quantity, not the
                    // scaled actual quantity, by the price.
                    newrow["CRetailSubAmt"] = Convert.ToDecimal(newrow["StocktakingQty"]) * Convert.ToDecimal(newrow["CRetailPrice"]);
                    newrow["CostAmt"] = Convert.ToDecimal(newrow["StocktakingQty"]) * Convert.ToDecimal(newrow["CostPrice"]);
                    dt.Rows.Add(newrow);
                }
            }

            return new ObjResult { Msg = sbErrorMsg.ToString(), Data = dt };
        }

        /// <summary>
        /// Feeds an item lookup box for a single result page of size 1. SelectItemParams is decoded
        /// from an empty XML template, then filled with sheet type "PQ", the operator, and the
        /// decoded branch key.
        /// </summary>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {

            string allocateBranchId = obj.Param.BranchId;
            string QueryParam = @"<?xml version='1.0' encoding='utf-16'?> 
                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams entityParams = new EntityParams { PagerInfo = new PagerInfo { ActiveIndex = 0, PageSize = 1 }, SqlFilter = QueryParam };
            SelectItemParams selectItemParams =
                   StrUtil.DecodeParams(entityParams.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            selectItemParams.SheetType = "PQ";
            selectItemParams.OperId = Sess.User.ID;
            selectItemParams.OperBranchId = Sess.User.OperBranchId;
            selectItemParams.BranchId = BaseUtil.DecodeKeyAsStr(allocateBranchId);

            string itemGridInfo = obj.QueryParam.FieldValue;

            DataTable dt = EntityBiz<ItemBiz, Item>.Proxy.GetItemIdBarcode(itemGridInfo, false, "", "");

            // When the typed text resolves to exactly one item, the query filters on that item's
            // barcode with quotes doubled. Otherwise Share.GetValueToSql builds the filter from
            // the raw text.
            if (dt.Rows.Count == 1)
            {
                selectItemParams.SQL = string.Format(" and Item.Barcode = '{0}'", BaseUtil.VarToStr(dt.Rows[0]["Barcode"]).Replace("'", "''"));
            }
            else
            {
                selectItemParams.SQL = Share.GetValueToSql(itemGridInfo, "cb");
            }

            return EntityBiz<ItemBiz, Item>.Proxy.ListItemByProc(entityParams.PagerInfo, selectItemParams);
        }
        /// <summary>
        /// Columns are added by name only, so each one holds strings, and the Convert.ToDecimal
        /// calls above parse those strings. FlowId is never filled by this controller. SellWay is
        /// filled only from a pretaking sheet, and CostAmt only from code strings.
        /// </summary>
        private DataTable GetTable()
        {
            DataTable dt = new DataTable
            {
                Columns = { "FlowId", "ItemId", "Barcode", "ItemName", "UnitId", "UnitName", "Size", "StocktakingQty", "UnitFactor", "ActualQty", "PieceQty",
                            "SystemQty", "BalanceQty", "TaxRate", "InTaxRate", "CostPrice", "CostAmt", "BalanceAmount", "CRetailPrice", "CRetailSubAmt","Memo","SellWay","UnitBarcodeFlag"}
            };

            return dt;
        }
    }
}
