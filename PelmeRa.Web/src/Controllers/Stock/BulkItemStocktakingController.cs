/*
 * Implements the list, edit, validate, approve and item-lookup actions for bulk-item stocktaking
 * sheets, filling in the hooks of the generic sheet page controller it derives from. List queries
 * are turned into a SQL filter from the posted JSON. New sheets get operator defaults, and on
 * first save they get a numbered id of type "SZ". Item entry parses a ';'-separated string,
 * expands any bulk item into its component items and builds one untyped DataTable row per item,
 * with stock, sale and amount figures derived from the last stocktake. Approval is refused while
 * any component of the sheet's bulk items has not been counted.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using GalvaVio.Web;
using ZalvoRa.Core;
using DbUtil = ZalvoRa.Core.DbUtil;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Web.Http;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Data;

namespace PelmeRa.Web.Controllers.Stock
{
    /// <summary>
    /// Sheet controller for BulkItemStocktaking entities; it supplies only the overrides, and the
    /// base class decides when each one runs.
    /// </summary>
    public class BulkItemStocktakingController : Page.SheetPageController<BulkItemStocktaking>
    {
        protected override string GetFuncId()
        {
            return "0818";
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            // The " 1=1 " seed lets every later condition be appended as an "and" clause; it is
            // also the whole filter when no query object is posted.
            string sb = " 1=1 ";

            if (obj == null)
            {
                return sb;
            }

            string operDateFrom = "";
            string operDateTo = "";

            // Date bounds are only collected inside the loop, so a single date-range condition is
            // added after it whatever order the keys arrive in.
            foreach (KeyValuePair<string, JToken> token in (JObject)obj)
            {
                if (token.Key == "OperDateFrom")
                {
                    operDateFrom = token.Value.ToString();
                }
                else if (token.Key == "OperDateTo")
                {
                    operDateTo = token.Value.ToString();
                }
                else if (token.Key == "Id")
                {
                    // The sheet id uses the double-sided like match, while the branch, operator
                    // and approval flag below must match exactly.
                    SqlUtil.AndQDoubleLike(ref sb, "a.Id", BaseUtil.VarToStr(token.Value));
                }
                else if (token.Key == "BranchId")
                {
                    SqlUtil.AndQSame(ref sb, "a.BranchId", BaseUtil.VarToStr(token.Value));
                }
                else if (token.Key == "OperId")
                {
                    SqlUtil.AndQSame(ref sb, "a.OperId", BaseUtil.VarToStr(token.Value));
                }
                else if (token.Key == "ApproveFlag")
                {
                    SqlUtil.AndQSame(ref sb, "a.ApproveFlag", BaseUtil.VarToStr(token.Value));
                }
                else if (Regex.IsMatch(token.Key, @"^\w+$"))
                {
                    // Any other key is used as a column name only if it consists purely of word
                    // characters, and it is then matched with a double-sided like.
                    SqlUtil.AndQDoubleLike(ref sb, "a." + token.Key, BaseUtil.VarToStr(token.Value));
                }

            }

            // Missing bounds widen the range: from 2000-01-01 up to ten years after today, so only
            // the bounds the user supplied actually narrow the list.
            DateTime fromDate = string.IsNullOrEmpty(operDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(operDateFrom);
            DateTime toDate = string.IsNullOrEmpty(operDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(operDateTo);

            SqlUtil.AndQSmallDate(ref sb, "a.operDate", fromDate.ToString("yyyy-MM-dd"), toDate.ToString("yyyy-MM-dd"));

            return sb;
        }

        /// <summary>
        /// Pre-fills the list page's date filter with the current user's default query range.
        /// </summary>
        protected override dynamic OnLoadListPage()
        {
            return new
            {
                OperDateFrom = user.SheetQueryDaysBegin,
                OperDateTo = user.SheetQueryDaysEnd
            };
        }

        /// <summary>
        /// Passes the user's HideCostPriceFlag to the edit page.
        /// </summary>
        protected override dynamic OnLoadPage(BulkItemStocktaking entity)
        {
            return new
            {
                HideCostPriceFlag = Sess.User.HideCostPriceFlag
            };
        }

        /// <summary>
        /// New sheets default to the logged-in user as operator, the user's organ as operating
        /// branch and the current time as operation date.
        /// </summary>
        protected override void OnNewEntity(BulkItemStocktaking entity)
        {
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperDate = DateTime.Now;
        }

        protected override void OnSaveEntity(BulkItemStocktaking entity)
        {
            // Only a new sheet draws a number from the "SZ" sequence of the user's organ; a sheet
            // being edited keeps its existing id and type.
            if (entity.IsNewEntity)
            {
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("SZ", Sess.User.OrganNo);
                entity.Type = "SZ";
            }
        }

        /// <summary>
        /// Checks run in order and the first failing memo check returns with Status 0; reaching the
        /// end sets Status 1.
        /// </summary>
        protected override ObjResult OnValidate(BulkItemStocktaking entity)
        {
            ObjResult result = new ObjResult()
            {
                Status = 0,
                Msg = ""
            };

            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过50位字符（50个汉字）！"; return result;
            }

            // Counts the detail rows whose memo fails the same length check as the header memo; a
            // single such row fails validation.
            int memoCount = entity.Details.AsEnumerable().Where(row => !WebUI.LenValidate(row.Memo, 100)).Count();

            if (memoCount > 0)
            {
                result.Msg = "单据明细中【备注】内容长度不能超过50位字符。"; return result;
            }

            // With a branch set, looks for other sheets of that branch whose ApproveFlag is not 1;
            // single quotes are doubled before the values are put into the filter.
            if (!string.IsNullOrEmpty(entity.BranchId))
            {
                EntityParams eps = new EntityParams();
                if (entity.IsNewEntity)
                {
                    eps.SqlFilter = " a.BranchId = '" + entity.BranchId.Replace("'", "''") + "' and a.ApproveFlag <> 1  ";
                }
                else
                {
                    // When editing, the sheet's own trimmed id is excluded so that it does not
                    // count as a conflict with itself.
                    eps.SqlFilter = " a.BranchId = '" + entity.BranchId.Replace("'", "''") + "' and a.ApproveFlag <> 1 and a.Id !='" + entity.Id.Trim().Replace("'", "''") + "'";
                }

                List<BulkItemStocktaking> unapprovedSheets = BulkItemStocktakingBiz.Proxy.ListByParams(eps);
                if (unapprovedSheets.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    // The message names the branch and is followed by one line per unapproved
                    // sheet id.
                    sb.AppendLine(string.Format("机构/仓库[{0}]{1}存在未审核的散装商品盘点单:", entity.BranchId, entity.BranchName));

                    foreach (BulkItemStocktaking sheet in unapprovedSheets)
                    {
                        sb.AppendLine(sheet.Id);
                    }

                    if (!string.IsNullOrEmpty(sb.ToString()))
                    {
                        result.Msg = sb.ToString();
                    }
                }
            }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Approval goes ahead only if no component item of the sheet's bulk items is missing a
        /// stock count.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult()
            {
                Status = 0,
                Msg = ""
            };

            BulkItemStocktaking sheet = BulkItemStocktakingBiz.Proxy.Load(id);

            // Builds a quoted, comma-separated id list for an SQL IN clause, e.g. details A and
            // B'1 give 'A','B''1'.
            string itemStr = string.Join(",", sheet.Details.Select(x => { return ("'" + x.ItemId.Trim().Replace("'", "''") + "'"); }));

            DataTable dt = BulkItemStocktakingBiz.Proxy.GetNoBulkItemStocktaking(itemStr);

            // Each returned row names a bulk item and an uncounted component; the messages are
            // joined, Status stays 0 and Approve is not called.
            if (dt.Rows.Count > 0)
            {
                string msg = "";
                foreach (DataRow row in dt.Rows)
                {
                    msg += string.Format("散装商品[{0}]的成分[{1}]没有盘点;", BaseUtil.VarToStr(row["BulkItemId"]), BaseUtil.VarToStr(row["ItemId"]));
                }
                result.Msg = msg;
                return result;
            }

            BulkItemStocktakingBiz.Proxy.Approve(id, true, Sess.User.ID);

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// queryParam.Id carries the ';'-separated item string, and each call starts from a fresh,
        /// empty table.
        /// </summary>
        protected override dynamic OnGetDataById(dynamic queryParam, dynamic param)
        {
            string str_barCode = queryParam.Id;
            string sheetType = param.SheetType;
            DataTable dt = GetTable();
            return GetItemBySheetType(dt, sheetType, str_barCode, param);
        }
        /// <summary>
        /// Resolves each entry to an item, expands bulk items into their components, adds or merges
        /// rows, then recomputes the derived columns of all rows; lookup problems are collected in
        /// Msg rather than stopping the loop.
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string str_item, dynamic param)
        {
            string str_branchId = BaseUtil.VarToStr(param.BranchId);
            StringBuilder sbMsg = new StringBuilder();
            // Entries look like "code", "code$qty" or "code#x$qty"; e.g. "6901#x$3" yields code
            // 6901 with quantity 3, and "6901$5" yields code 6901 with quantity 5.
            string[] strItems = str_item.Split(';');
            string operDate = param.OperDate;
            for (int i = 0; i < strItems.Length; i++)
            {
                double copyqty = 0;
                // Text after '#' is only read for a quantity after '$', and the code keeps just
                // the part before '#'.
                if (BaseUtil.VarToStr(strItems[i]) != "" && strItems[i].IndexOf('#') > -1)
                {
                    //从商品查出来的
                    if (strItems[i].Split('#')[1].IndexOf('$') > 0)
                    {
                        copyqty = BaseUtil.VarToFloat(strItems[i].Split('#')[1].Split('$')[1]);
                    }

                    strItems[i] = strItems[i].Split('#')[0];
                }
                // '$' must come after at least one character; at position 0 it is not taken as the
                // quantity separator.
                if (strItems[i].IndexOf('$') > 0)
                {
                    //修改数量
                    copyqty = BaseUtil.VarToFloat(strItems[i].Split('$')[1]);
                    strItems[i] = strItems[i].Split('$')[0];
                }
                if (BaseUtil.VarToStr(strItems[i]) != "")
                {
                    //1.录入条码或者商品拼音获取商品
                    string itemMsg;
                    // Looks up the entered code as an "SZ" item for the user and target branch; a
                    // non-empty message means the entry is skipped.
                    ItemProc it = ItemBiz.Proxy.ItemByProc("SZ", Sess.User.ID, Sess.User.OperBranchId, str_branchId,
                        null, null, null, strItems[i], null, 0, out itemMsg);

                    if (!string.IsNullOrEmpty(itemMsg))
                    {
                        sbMsg.Append(itemMsg);
                        continue;
                    }

                    // Items whose BulkItemFlag is not "1" go in as they are; otherwise the item's
                    // component list replaces it.
                    if (it.BulkItemFlag != "1")
                    {
                        //非散装商品直接加到dt里
                        DataRow row = AddItem(dt, it, str_branchId, operDate, copyqty);
                        //导入数据
                        ImportData(row, it.Id, i);
                        //根据明细表中的列合并前保留的明细列
                        DbUtil.MergeRows(dt, row, "ItemId", "StocktakingQty");
                    }
                    else
                    {
                        //查出散装商品
                        BulkItem bulkItem = EntityBiz<BulkItemBiz, BulkItem>.Proxy.Load(it.Id);
                        // Each component is looked up on its own and gets the entry's quantity; a
                        // bulk item without components only adds a message.
                        if (bulkItem.Details != null && bulkItem.Details.Count > 0)
                        {
                            //循环散装商品每一项
                            foreach (BulkItemEntry bulkRow in bulkItem.Details)
                            {
                                string bulkMsg;
                                ItemProc itBulk = ItemBiz.Proxy.ItemByProc("SZ", Sess.User.ID, Sess.User.OperBranchId, str_branchId,
                                    null, null, null, bulkRow.ItemId, null, 0, out bulkMsg);

                                if (!BaseUtil.IsEmpty(bulkMsg))
                                {
                                    sbMsg.Append(bulkMsg);
                                    continue;
                                }

                                //成分商品加到dt里
                                DataRow row = AddItem(dt, itBulk, str_branchId, operDate, copyqty);
                                //导入数据
                                if (BaseUtil.VarToBool(BaseUtil.VarToStr(param.IsImport)))
                                {
                                    // Component rows take import values only when param.IsImport
                                    // is true, matched by the bulk item id rather than the
                                    // component id.
                                    ImportData(row, bulkRow.BulkItemId, i);
                                }
                                //根据明细表中的列合并前保留的明细列
                                DbUtil.MergeRows(dt, row, "ItemId", "StocktakingQty");
                            }
                        }
                        else
                        {
                            sbMsg.Append("商品[" + it.Id + "]" + it.Barcode + "是散装商品，但没有配置成分商品;");
                        }
                    }
                }
            }

            // Recomputes the derived columns of every row, merged ones included; e.g.
            // StocktakingQty 3, UnitFactor 2, LastQty 10, InQty 5, OutQty 2 gives ActualQty 6 and
            // SaleQty 7.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                // Fields of a deleted row cannot be read through the default row version, so such
                // rows are skipped.
                if (row.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                row["ActualQty"] = BaseUtil.VarToFloat(row["StocktakingQty"]) * BaseUtil.VarToFloat(row["UnitFactor"]);
                row["SaleQty"] = BaseUtil.VarToFloat(row["LastQty"]) + BaseUtil.VarToFloat(row["InQty"]) - BaseUtil.VarToFloat(row["OutQty"]) - BaseUtil.VarToFloat(row["ActualQty"]);
                // CostAmt uses the converted quantity; RetailAmt prices the computed sale
                // quantity.
                row["CostAmt"] = BaseUtil.VarToFloat(row["ActualQty"]) * BaseUtil.VarToFloat(row["CostPrice"]);
                row["RetailAmt"] = BaseUtil.VarToFloat(row["RetailPrice"]) * BaseUtil.VarToFloat(row["SaleQty"]);
            }
            return new ObjResult()
            {
                Msg = sbMsg.ToString(),
                Data = dt
            };
        }

        /// <summary>
        /// 添加商品到dt，显示在界面上
        /// </summary>
        private DataRow AddItem(DataTable dt, ItemProc it, string branchId, string operDate, double copyqty = 0)
        {
            // The row is only created here, not added to the table; the callers pass it on to
            // MergeRows.
            DataRow row = dt.NewRow();
            row["ItemId"] = it.Id;
            row["Barcode"] = it.Barcode;
            row["ItemName"] = it.Name;
            row["UnitId"] = it.UnitId;
            row["UnitName"] = it.UnitName;
            row["Size"] = it.Size;
            row["UnitFactor"] = it.UnitFactor;
            row["ActualQty"] = 0;
            // The entered quantity goes in as the stocktake quantity; stock movement figures start
            // at zero in case no earlier stocktake data exists.
            row["StocktakingQty"] = copyqty;
            row["LastQty"] = 0;
            row["InQty"] = 0;
            row["OutQty"] = 0;
            row["CostPrice"] = it.CostPrice;

            // Only the first returned row is used, giving the previous stocktake quantity as
            // LastQty plus the in and out quantities for the item, branch and date.
            DataTable dtBulkItemStocktaking = BulkItemStocktakingBiz.Proxy.GetBulkItemStocktaking(it.Id, branchId, operDate);
            if (dtBulkItemStocktaking.Rows.Count > 0)
            {
                DataRow tempRow = dtBulkItemStocktaking.Rows[0];
                row["LastQty"] = BaseUtil.VarToFloat(tempRow["StocktakingQty"]);
                row["InQty"] = BaseUtil.VarToFloat(tempRow["InQty"]);
                row["OutQty"] = BaseUtil.VarToFloat(tempRow["OutQty"]);
                double stockAmt = BaseUtil.VarToFloat(tempRow["StockAmt"]);
                double stockQty = BaseUtil.VarToFloat(tempRow["StockQty"]);
                // The cost price is replaced by the average stock cost only when both amount and
                // quantity are positive, e.g. 120 / 40 gives 3; otherwise the item's cost price
                // stays.
                if (stockAmt > 0 && stockQty > 0)
                {
                    row["CostPrice"] = stockAmt / stockQty;
                }
            }

            // Provisional values that use StocktakingQty; GetItemBySheetType recomputes them from
            // ActualQty afterwards.
            row["SaleQty"] = BaseUtil.VarToFloat(row["LastQty"]) + BaseUtil.VarToFloat(row["InQty"]) - BaseUtil.VarToFloat(row["OutQty"]) - BaseUtil.VarToFloat(row["StocktakingQty"]);
            row["RetailPrice"] = it.RetailPrice;
            row["CostAmt"] = 0;
            row["RetailAmt"] = it.RetailPrice * BaseUtil.VarToFloat(row["SaleQty"]);
            row["TaxRate"] = BaseUtil.VarToStr(it.PurchaseTaxRate);
            row["InTaxRate"] = BaseUtil.VarToStr(it.PurchaseTaxRate);
            row["Memo"] = "";


            return row;
        }

        /// <summary>
        /// Serves the combo-box item search: with page size 1 and sheet type "SC", it lists the
        /// items tied through BulkItemEntry to what the user typed.
        /// </summary>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            string str_strBranchId = obj.Param.BranchId;

            string emtityparams = @"<?xml version='1.0' encoding='utf-16'?> 
                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";

            EntityParams qp = new EntityParams();
            qp.PagerInfo = new PagerInfo();
            qp.PagerInfo.ActiveIndex = 0;
            qp.PagerInfo.PageSize = 1;
            qp.SqlFilter = emtityparams;

            // Gets a SelectItemParams object from an XML document that holds no fields, then sets
            // its fields directly.
            SelectItemParams entityParams = StrUtil.DecodeParams(qp.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            entityParams.SheetType = "SC";
            entityParams.OperId = Sess.User.ID;
            entityParams.OperBranchId = Sess.User.OperBranchId;
            // The branch id arrives encoded and is decoded before use.
            entityParams.BranchId = BaseUtil.DecodeKeyAsStr(str_strBranchId);

            string valueStr = obj.QueryParam.FieldValue;
            //散装商品，要把成份商品放出来
            DataTable dt = ItemBiz.Proxy.GetItemIdBarcode(valueStr, false, "", "");
            // Exactly one matching item restricts the list to the components of that item and to
            // the item itself as a component; any other count falls back to a subquery built from
            // the typed value.
            if (dt.Rows.Count == 1)
            {
                //是散装商品或者成份商品
                entityParams.SQL = string.Format(" and Item.Id in (select ItemId from BulkItemEntry where BulkItemId = '{0}' or ItemId='{0}')  ", BaseUtil.VarToStr(dt.Rows[0]["Id"]).Replace("'", "''"));
            }
            else
            {
                //不是散装商品或者成份商品，放出条码或者拼音一样的商品
                string itemIdSql = "select Id  from  Item where 1=1 " + Share.GetValueToSql(valueStr, "cb");
                entityParams.SQL = string.Format(" and Item.Id in (select ItemId from BulkItemEntry where BulkItemId in ({0}) or ItemId in ({0}))  "
                    , itemIdSql);
            }

            return ItemBiz.Proxy.ListItemByProc(qp.PagerInfo, entityParams);

        }

        /// <summary>
        /// Columns added by name alone are string-typed, so numbers are stored as text and read
        /// back through VarToFloat.
        /// </summary>
        private DataTable GetTable()
        {
            return new DataTable
            {
                Columns = { "FlowId", "ItemId", "Barcode", "ItemName", "UnitId", "UnitName", "Size", "UnitFactor", "ActualQty", "StocktakingQty", "LastQty", "InQty", "OutQty", "CostPrice", "CostAmt", "RetailPrice", "SaleQty", "RetailAmt", "TaxRate", "InTaxRate", "Memo" }
            };
        }

        /// <summary>
        /// 导入数据
        /// </summary>
        private void ImportData(DataRow row, string itemId, int indexRow)
        {
            // Takes the imported entry lines and editable column list from the session; lines are
            // matched to items by their position in the entry string.
            List<string> entryList = this.SessionExt().Get<List<string>>(ENTRY_LIST_SESS_ID);
            List<EditCols> colList = this.SessionExt().Get<List<EditCols>>("EditColList");

            // An import line applies only if it exists at the same index and its first comma
            // field, cut at '#', equals the given item id.
            if (entryList.Count > 0 && entryList.Count > indexRow && object.Equals(entryList[indexRow].Split(',')[0].Split('#')[0], itemId))
            {
                SetImportValue(row, entryList[indexRow].Split(','), colList, "", "");
            }
        }

        /// <summary>
        /// Share.js 中GetCtrlValue()方法，查询商品时执行
        /// </summary>
        [HttpPost]
        public dynamic GetBulkItemData(dynamic obj)
        {
            // Like cb_InitializeDataSource, but with up to 50 rows per page, the branch id used as
            // posted and an empty mode passed to GetValueToSql.
            string valueStr = obj.QueryParam.FieldValue;
            EntityParams qp = new EntityParams();
            qp.PagerInfo = new PagerInfo();
            qp.PagerInfo.ActiveIndex = 0;
            qp.PagerInfo.PageSize = 50;
            SelectItemParams entityParams = new SelectItemParams();
            entityParams.SheetType = "SC";
            entityParams.OperId = Sess.User.ID;
            entityParams.OperBranchId = Sess.User.OperBranchId;

            entityParams.BranchId = obj.Param.BranchId;

            //散装商品，要把成份商品放出来
            DataTable dt = ItemBiz.Proxy.GetItemIdBarcode(valueStr, false, "", "");
            // The same rule applies: one match lists that item's bulk relations, and otherwise a
            // subquery built from the typed value is used.
            if (dt.Rows.Count == 1)
            {
                //是散装商品或者成份商品
                entityParams.SQL = string.Format(" and Item.Id in (select ItemId from BulkItemEntry where BulkItemId = '{0}' or ItemId='{0}')  ", BaseUtil.VarToStr(dt.Rows[0]["Id"]).Replace("'", "''"));
            }
            else
            {
                //不是散装商品或者成份商品，放出条码或者拼音一样的商品
                string itemIdSql = "select Id  from  Item where 1=1 " + Share.GetValueToSql(valueStr, "");
                entityParams.SQL = string.Format(" and Item.Id in (select ItemId from BulkItemEntry where BulkItemId in ({0}) or ItemId in ({0}))  "
                    , itemIdSql);
            }

            // Object initializers run in order, so TotalCount is read from the pager after the
            // list call has run.
            return new PagedList() { DataList = ItemBiz.Proxy.ListItemByProc(qp.PagerInfo, entityParams), TotalCount = qp.PagerInfo.GetRecordCount() };
        }
    }
}
