/*
 * Serves the pages for a stock-count sheet, built on the SheetPageController hooks. It builds the
 * list page's SQL filter, fills operator defaults on new sheets and gives a sheet number on first
 * save. Grid rows come from three paths: all items linked to a shelf, a ';'-separated list of
 * entries, or a combo-box search. The first two copy ItemBiz results into the column layout from
 * GetTable, and the third returns ItemBiz's table as it comes. Values spliced into SQL text go
 * through QuoteLiteral.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.Mvc;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using TellaVan.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Stock
{
    /// <summary>
    /// 盘点（转货架上商品）
    /// </summary>
    public class StockPretakingController : SheetPageController<StockPretaking>
    {
        protected override string GetFuncId()
        {
            return "0899";
        }

        /// <summary>
        /// Gives the list page the user's default query day range so it can preset the bill-number
        /// date filters.
        /// </summary>
        protected override object OnLoadListPage()
        {
            //singleBillNoDaysBegin:单据号日期开始
            //singleBillNoDaysEnd:单据号日期截止
            //加载时间参数
            return new
            {
                singleBillNoDaysBegin = Sess.User.SheetQueryDaysBegin,
                singleBillNoDaysEnd = Sess.User.SheetQueryDaysEnd
            };
        }

        /// <summary>
        /// obj(
        /// Id:单据号
        /// ItemShelfId:货架ＩＤ
        /// OperId:操作员ＩＤ
        /// OperDateFrom:制单开始
        /// OperDateTo:制单截止
        /// )
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override string OnSqlFilter(dynamic obj)
        {
            string singleBillNo = obj.Id;
            string singleSupplierId = obj.ItemShelfId;
            string singleOperId = obj.OperId;
            string singleBillDateFrom = obj.OperDateFrom;
            string singleBillDateTo = obj.OperDateTo;
            // Starts with an always-true clause so each later condition can be appended with AND.
            string filter = " 1=1 ";
            // Bill id and shelf id match by pattern, while the operator key is decoded first and
            // matched exactly.
            SqlUtil.AndQDoubleLike(ref filter, "a.Id", BaseUtil.VarToStr(singleBillNo));
            SqlUtil.AndQDoubleLike(ref filter, "d.Id", BaseUtil.VarToStr(singleSupplierId));
            SqlUtil.AndQSame(ref filter, "a.OperId", BaseUtil.DecodeKeyAsStr(singleOperId));
            // Missing bounds fall back to wide limits: an empty From becomes the fixed start in
            // the code and an empty To becomes ten years after today.
            DateTime singleBillDateFromValue = string.IsNullOrEmpty(singleBillDateFrom)
                ? BaseUtil.VarToDate("2000-01-01")
                : BaseUtil.VarToDate(singleBillDateFrom);
            DateTime singleBillDateToValue = string.IsNullOrEmpty(singleBillDateTo)
                ? DateTime.Today.AddYears(10)
                : BaseUtil.VarToDate(singleBillDateTo);
            // Both bounds are passed as yyyy-MM-dd strings, so any time part is dropped.
            SqlUtil.AndQSmallDate(ref filter, "a.operDate", singleBillDateFromValue.ToString("yyyy-MM-dd"),
                singleBillDateToValue.ToString("yyyy-MM-dd"));
            // Users whose SuperGrantFlag is not "1" only see sheets whose BranchId is among the
            // branches the database function returns for their user ID.
            if (Sess.User.SuperGrantFlag != "1")
            {
                filter += " AND a.BranchId in (SELECT BranchId FROM  Sys_Fn_Select_OperatorBranch('" + QuoteLiteral(Sess.User.ID) + "'))";
            }
            return filter;
        }

        /// <summary>
        /// Fills a fresh sheet with the current user as operator, the current time, and the user's
        /// OrganNo as operator branch.
        /// </summary>
        protected override void OnNewEntity(StockPretaking entity)
        {
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
        }

        /// <summary>
        /// Only new sheets get a number, drawn from MiscBiz for the sheet's BranchId, so BranchId
        /// must be set before saving; saved sheets keep their Id and Type.
        /// </summary>
        protected override void OnSaveEntity(StockPretaking entity)
        {
            if (entity.IsNewEntity)
            {
                entity.Id = MiscBiz.Proxy.GetSheetNo("YP", entity.BranchId);
                entity.Type = "YP";
            }
        }

        /// <summary>
        /// Loads every item linked to a shelf key into the grid table. Status stays 0 on any
        /// failure and becomes 1 only when the lookup ends without an error message.
        /// </summary>
        [System.Web.Http.HttpGet]
        public ObjResult GetItemListByShelfId(string uniquenessStr, string branchId)
        {
            var result = new ObjResult();
            result.Status = 0;
            // The key is decoded before lookup; the result is a ';'-separated id string, empty
            // when the shelf has no items.
            var itemIds = ItemShelfEntryBiz.Proxy.GetItemIdList(BaseUtil.DecodeKeyAsStr(uniquenessStr));
            var dt = GetTable();
            DbUtil.DeleteAll(dt);
            if (!string.IsNullOrEmpty(itemIds))
            {
                var strArr = itemIds.Split(';');
                if (strArr.Length > 0)
                {
                    foreach (var strItem in strArr.ToArray())
                    {
                        itemIds = itemIds + ";" + strItem;
                    }
                }
                itemIds = itemIds.Trim(';');
                // Each ';'-separated id is quote-escaped and wrapped, so a string X;Y turns into
                // ('X','Y') for use in an IN list.
                itemIds = "('" + string.Join("','", itemIds.Split(';').Select(x => QuoteLiteral(x)).ToArray()) + "')";
                if (itemIds != "")
                {
                    var errMsg = string.Empty;
                    // The procedure reports problems through errMsg; rows are copied first, but a
                    // non-empty errMsg returns only the message, with Status 0 and no Data.
                    var itemTb = ItemBiz.Proxy.SelectListItemByProc("YP", Sess.User.ID, 
                        Sess.User.OperBranchId, branchId, null,null, itemIds, out errMsg);
                    for (int i = 0; i < itemTb.Rows.Count; i++)
                    {
                        DataRow rw = itemTb.Rows[i];
                        DataRow dr = dt.NewRow();
                        dr["ItemId"] = rw["ItemId"];
                        dr["Barcode"] = rw["Barcode"];
                        dr["ItemName"] = rw["ItemName"];
                        dr["UnitId"] = rw["UnitId"];
                        dr["UnitName"] = rw["UnitName"];
                        dr["Size"] = rw["Size"];
                        dr["UnitFactor"] = rw["UnitFactor"];
                        dr["StockQty"] = rw["StockQty"];
                        dr["ItemShelfId"] = rw["ItemShelfId"];
                        dt.Rows.Add(dr);
                    }
                    if (errMsg.Length > 0)
                    {
                        result.Msg = errMsg;
                        return result;
                    }
                }
            }
            else
            {
                // An empty id string returns the fixed no-linked-items message with Status 0.
                result.Msg = "无关联商品";
                return result;
            }
            result.Status = 1;
            result.Data = dt;
            return result;
        }

        /// <summary>
        /// The query Id holds the ';'-separated entries to resolve into a fresh grid table.
        /// </summary>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string id = queryParam.Id;
            string sheetType = param.SheetType;
            DataTable dt = GetTable();
            return GetItemBySheetType(dt, sheetType, id, param);
        }

        /// <summary>
        /// Looks up each ';'-separated entry through ItemBiz.ItemByProc and adds one row per
        /// success; error messages are concatenated into Msg, so a partial result carries both rows
        /// and errors.
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string id, dynamic param)
        {
            StringBuilder errItem = new StringBuilder();
            string branchId = param.BranchId;
            string[] strArr = id.Split(';');
            for (int i = 0; i < strArr.Length; i++)
            {
                var itemId = strArr[i];

                // A '#' after the first character cuts the entry for the emptiness check, e.g.
                // A01#2 is checked as A01; an entry starting with '#' is kept whole.
                int hashIndex = itemId.IndexOf('#');
                if (hashIndex > 0)
                {
                    itemId = itemId.Substring(0, hashIndex);
                }
                if (BaseUtil.VarToStr(itemId) != "")
                {
                    // The lookup key is the text before the last '$' when that '$' is past the
                    // first character, otherwise the whole entry trimmed: B02$3 looks up B02,
                    // while A01#2 looks up A01#2 as is.
                    var itemBarcode =  strArr[i].LastIndexOf('$') > 0 ? strArr[i].Substring(0, strArr[i].LastIndexOf('$')) :strArr[i].Trim();
                    string errmsg;
                    var itemProc = ItemBiz.Proxy.ItemByProc("YP", Sess.User.ID, Sess.User.OperBranchId, branchId, null, null, null, itemBarcode, null, 0, out errmsg);
                    if (!string.IsNullOrEmpty(errmsg) && errmsg != "")
                    {
                        errItem.Append(errmsg);
                    }
                    else
                    {
                        DataRow dr = dt.NewRow();
                        dr["ItemId"] = itemProc.Id;
                        dr["Barcode"] = itemProc.Barcode;
                        dr["ItemName"] = itemProc.Name;
                        dr["UnitId"] = itemProc.UnitId;
                        dr["UnitName"] = itemProc.UnitName;
                        dr["Size"] = itemProc.Size;
                        dr["UnitFactor"] = itemProc.UnitFactor;
                        dr["StockQty"] = itemProc.StockQty;
                        dr["ItemShelfId"] = itemProc.ItemShelfId;
                        dt.Rows.Add(dr);
                    }
                }
            }
            return new ObjResult()
            {
                Msg = errItem.ToString(),
                Data = dt
            };
        }

        /// <summary>
        /// Answers the item combo-box search: builds default SelectItemParams from an empty XML
        /// document, fills sheet type, operator and the decoded branch, and asks ItemBiz for page
        /// index 0 with page size 1.
        /// </summary>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            string param = obj.Param.BranchId;
            string branchId = BaseUtil.DecodeKeyAsStr(param);
            var saveXml =
                @"<?xml version='1.0' encoding='utf-16'?> 
                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams par = new EntityParams();
            par.PagerInfo = new PagerInfo()
            {
                ActiveIndex = 0,
                PageSize = 1
            };
            par.SqlFilter = saveXml;
            SelectItemParams pPara = StrUtil.DecodeParams(par.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            pPara.SheetType = "YP";
            pPara.OperId = Sess.User.ID;
            pPara.OperBranchId = Sess.User.OperBranchId;
            pPara.BranchId = branchId;
            string stryStr = obj.QueryParam.FieldValue;
            // The typed text is first matched to items; exactly one match filters by its barcode,
            // otherwise Share.GetValueToSql builds the filter from the raw text.
            var errItem = ItemBiz.Proxy.GetItemIdBarcode(stryStr, false, "", "");
            if (errItem.Rows.Count == 1)
                pPara.SQL = string.Format(" and Item.Barcode = '{0}'", QuoteLiteral(errItem.Rows[0]["Barcode"]));
            else
                pPara.SQL = Share.GetValueToSql(stryStr, "cb");

            // Any matched row flagged "1" overrides both choices: the filter becomes that row's Id
            // and Barcode, and SupplierId is cleared.
            if (errItem.Rows.Count > 0)
            {
                var rows = (from x in errItem.AsEnumerable() where x["flag"].ToString() == "1" select x).ToList();
                if (rows.Count > 0)
                {
                    pPara.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", QuoteLiteral(rows[0]["Id"]),
                        QuoteLiteral(rows[0]["Barcode"]));
                    pPara.SupplierId = null;
                }
            }
            return ItemBiz.Proxy.ListItemByProc(par.PagerInfo, pPara);
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. it's becomes
        /// it''s; a null value gives an empty string.
        /// </summary>
        private static string QuoteLiteral(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Builds the grid layout shared by the shelf and entry loaders; columns added by name
        /// alone are string-typed, so values such as StockQty are stored as text.
        /// </summary>
        private DataTable GetTable()
        {
            DataTable dt = new DataTable()
            {
                Columns = {
                    "Id","ItemId","Barcode","ItemName","UnitId","UnitName",
                    "Size","UnitFactor","ItemShelfId","StockQty"
                }
            };
            return dt;
        }
    }
}
