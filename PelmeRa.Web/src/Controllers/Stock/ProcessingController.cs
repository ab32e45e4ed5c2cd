/*
 * Runs the web API for processing sheets, which turn raw-material lines (Flag "0") into
 * finished-product lines (Flag "1") at a branch. The overrides are hooks of the
 * SheetPageController base. OnSqlFilter builds the list query, OnNewEntity fills defaults,
 * OnValidate gates a save, OnSaveEntity stamps the header and tax rates, and OnSaveAfter writes
 * the detail lines under the sheet id stamped earlier. OnGetDataById turns scanned codes into
 * candidate detail rows shaped by CreateTable, and SelectBOM returns a bill-of-materials list for
 * the form. The state the hooks share is the session user and the results of the business proxies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Http;
using PelmeRa.Bll;
using PelmeRa.Model;
using ZalvoRa.Core;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using System.Linq.Expressions;
using Newtonsoft.Json.Linq;
using System.Data;
using PelmeRa.Model.BaseInfo;
using TellaVan.Model;
using PelmeRa.Bll.BaseInfo;

namespace PelmeRa.Web.Controllers.Stock
{
    public class ProcessingController : SheetPageController<Processing>
    {
        protected override string GetFuncId()
        {
            return "0821";
        }
        /// <summary> 重写SqlFilter </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            // Starts from an always-true condition, so clauses added through the ref parameter can
            // be chained onto it whether or not any filter is present.
            string sql = " 1=1 ";
            if (obj != null)
            {
                string operDateFrom = "";
                string operDateTo = "";
                string processMan = "";
                // Keys are routed by name. The date bounds and ProcessMan are kept for later, and
                // BranchId is skipped here so it is added once below as an exact match. Any other
                // key made only of letters, digits and underscores becomes a fuzzy match on the
                // same-named column under alias a. Keys with other characters are dropped, so they
                // never reach the SQL text.
                foreach (var item in (JObject)obj)
                {
                    if (item.Key == "OperDateFrom")
                    {
                        operDateFrom = item.Value.ToString();
                    }
                    else if (item.Key == "OperDateTo")
                    {
                        operDateTo = item.Value.ToString();
                    }
                    else if (item.Key == "BranchId")
                    {
                        continue;
                    }
                    else if (item.Key == "ProcessMan")
                    {
                        processMan = item.Value.ToString();
                    }
                    else if (Regex.IsMatch(item.Key, "^[A-Za-z0-9_]+$"))
                    {
                        SqlUtil.AndQDoubleLike(ref sql, "a." + item.Key, item.Value.VarToStr());
                    }
                }
                SqlUtil.AndQSame(ref sql, "a.BranchId", BaseUtil.VarToStr(obj.BranchId));
                // Missing bounds widen the range: an empty From falls back to the fixed early date
                // and an empty To to ten years past today. Both bounds are formatted as yyyy-MM-dd
                // before being passed on.
                var dateFrom = string.IsNullOrEmpty(operDateFrom) ? "2000-01-01".VarToDate() : operDateFrom.VarToDate();
                var dateTo = string.IsNullOrEmpty(operDateTo) ? DateTime.Today.AddYears(10) : operDateTo.VarToDate();
                SqlUtil.AndQSmallDate(ref sql, "a.operDate", dateFrom.ToString("yyyy-MM-dd"), dateTo.ToString("yyyy-MM-dd"));
                SqlUtil.AndQSame(ref sql, "a.ProcessMan", processMan);
            }
            return sql;
        }
        /// <summary> 重写OnLoadListPage </summary>

        protected override object OnLoadListPage()
        {
            // Sends the logged-in user's default begin and end query days to the list page.
            string activeDaysBeginDef = user.SheetQueryDaysBegin;
            string activeDaysEndDef = user.SheetQueryDaysEnd;
            return new { activeDaysBeginDef = activeDaysBeginDef, activeDaysEndDef = activeDaysEndDef };
        }
        /// <summary> 重写OnNewEntity </summary>
        protected override void OnNewEntity(Processing entity)
        {
            // A new sheet starts at the operator's current branch, stamped with the operator and
            // the current time. ReverseFlag false means validation will check the raw-material
            // lines for stock.
            entity.BranchId = Sess.User.OperBranchId;
            entity.BranchName = Sess.User.OperBranchName;
            entity.OperDate = DateTime.Now;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.ReverseFlag = false;
        }
        /// <summary> 重写OnLoadEntity </summary>
        protected override void OnLoadEntity(Processing entity)
        {
        }

        /// <summary> [高级版]用保存时开放此方法，做保存前的验证 </summary>
        protected override ObjResult OnValidate(Processing entity)
        {
            // Status stays 0 on every early return, and only reaching the end sets it to 1. A
            // negative-stock warning still ends with Status 1 but leaves its text in Msg.
            ObjResult objReslt = new ObjResult() { Status = 0, Msg = "" };
            if (string.IsNullOrEmpty(entity.BranchId))
            {
                objReslt.Msg = "请选择门店/机构。";
                return objReslt;
            }
            // Rejects any item used both as raw material and as finished product. For example, raw
            // lines A,B and finished lines B,C intersect on B.
            if (entity.Details.Where(f => f.Flag == "0").Select(f => f.ItemId).Intersect(entity.Details.Where(s => s.Flag == "1").Select(s => s.ItemId)).Any())
            {
                objReslt.Msg = "原料和成品不能选择同样的商品。";
                return objReslt;
            }
            // Only the first row of the branch's scope table decides whether scope applies. If
            // that row has an empty ItemId, isScopeItem stays false and no line is checked against
            // scope. This reads Rows[0], so the call must return at least one row.
            var dt = ItemClsManageScopeBiz.Proxy.GetScopeItemByBranch(entity.BranchId);
            DataRow[] drs = new DataRow[0];
            var itemIdx = "";
            bool isScopeItem = false;
            if (!string.IsNullOrEmpty(dt.Rows[0]["ItemId"].ToString()))
            {
                isScopeItem = true;
            }
            // The first finished line that is a fresh-cut item, or any line that is a bulk-item
            // component, stops validation at once. Out-of-scope items are instead collected so
            // that all of them are reported together.
            foreach (var item in entity.Details)
            {
                if (item.Flag == "1" && ItemBiz.Proxy.IsFreshCutItem(item.ItemId, "1"))
                {
                    objReslt.Msg = "商品[" + item.ItemId + "]生鲜分割商品,请检查明细。";
                    return objReslt;
                }
                if (BulkItemBiz.Proxy.IsBulkItem(item.ItemId, 2))
                {
                    objReslt.Msg = "商品[" + item.ItemId + "]是散装商品的成分。";
                    return objReslt;
                }
                //检查商品范围是否合法
                if (isScopeItem)
                {
                    // Single quotes in the id are doubled so the value stays one string literal
                    // inside the DataTable.Select filter expression.
                    drs = dt.Select("ItemId = '" + BaseUtil.VarToStr(item.ItemId).Replace("'", "''") + "'");
                    if (drs.Length == 0)
                    {
                        itemIdx += item.ItemId + ",";
                    }
                }
            }
            if (isScopeItem&&itemIdx.Length>0)
            {
                // Drops the trailing comma before building the message, so the collected "A,B," is
                // reported as A,B.
                itemIdx = ("商品[" + itemIdx.Remove(itemIdx.Length - 1, 1) + "]不在机构经营范围中!");
                objReslt.Msg = itemIdx;
                return objReslt;
            }
            //负库存检查
            StringBuilder warnedItems = new StringBuilder();
            StringBuilder blockedItems = new StringBuilder();
            // Only lines whose stock goes down are checked: finished-product lines when the sheet
            // is reversed, raw-material lines otherwise. An item is checked only when it is
            // stock-managed, and its class's negative-stock setting at this branch decides the
            // outcome.
            var branchId = entity.BranchId;
            if (entity.ReverseFlag)
            {
                //1成品
                #region 商品列表转成ltItemIdAndQty
                foreach (var item in entity.Details.Where(x=>x.Flag=="1").ToList())
                {
                    Item itemNew = ItemBiz.Proxy.Load(item.ItemId);
                    if (itemNew.StockFlag)
                    {
                        // Setting "1" only collects a warning in warnedItems. Setting "2" collects a
                        // blocking error in blockedItems. Any other value skips the check.
                        string negativeFlagSet = MiscBiz.Proxy.GetStockNegative(itemNew.ItemClsId, branchId, "");
                        if (negativeFlagSet == "1")
                        {
                            // The line's item and quantity are wrapped in a one-element list,
                            // encoded under the IList root and passed as the request parameter. A
                            // true result from GetNoStockFlag adds the item to the warning list.
                            List<ItemIdAndQty> ltItemIdAndQty = new List<ItemIdAndQty>();
                            ItemIdAndQty mItemIdAndQty = new ItemIdAndQty();
                            mItemIdAndQty.ItemId = BaseUtil.VarToStr(item.ItemId);
                            mItemIdAndQty.ActualQty = BaseUtil.VarToFloat(item.ProcessingQty);
                            ltItemIdAndQty.Add(mItemIdAndQty);
                            string requestParam = StrUtil.EncodeParamsAddRoot(ltItemIdAndQty, "IList");
                            int negativeFlag = 0;
                            string varMsg = "";
                            if (MiscBiz.Proxy.GetNoStockFlag(branchId, itemNew.Id, requestParam, ref negativeFlag, ref varMsg))
                            {
                                warnedItems.Append("[" + itemNew.Id + "]" + itemNew.Name + ",");
                            }
                        }
                        if (negativeFlagSet == "2")
                        {
                            // Same check as for setting "1", but a true result lands in
                            // blockedItems and will fail validation.
                            List<ItemIdAndQty> ltItemIdAndQty = new List<ItemIdAndQty>();
                            ItemIdAndQty mItemIdAndQty = new ItemIdAndQty();
                            mItemIdAndQty.ItemId = BaseUtil.VarToStr(item.ItemId);
                            mItemIdAndQty.ActualQty = BaseUtil.VarToFloat(item.ProcessingQty);
                            ltItemIdAndQty.Add(mItemIdAndQty);
                            string requestParam = StrUtil.EncodeParamsAddRoot(ltItemIdAndQty, "IList");
                            int negativeFlag = 0;
                            string varMsg = "";
                            if (MiscBiz.Proxy.GetNoStockFlag(branchId, itemNew.Id, requestParam, ref negativeFlag, ref varMsg))
                            {
                                blockedItems.Append("[" + itemNew.Id + "]" + itemNew.Name + ",");
                            }
                        }
                    }
                }
                #endregion
            }
            else
            {
                //0原料
                #region 商品列表转成ltItemIdAndQty
                foreach (var item in entity.Details.Where(x => x.Flag == "0").ToList())
                {
                    Item itemNew = ItemBiz.Proxy.Load(item.ItemId);
                    if (itemNew.StockFlag)
                    {
                        string negativeFlagSet = MiscBiz.Proxy.GetStockNegative(itemNew.ItemClsId, branchId, "");
                        if (negativeFlagSet == "1")
                        {
                            List<ItemIdAndQty> ltItemIdAndQty = new List<ItemIdAndQty>();
                            ItemIdAndQty mItemIdAndQty = new ItemIdAndQty();
                            mItemIdAndQty.ItemId = BaseUtil.VarToStr(item.ItemId);
                            mItemIdAndQty.ActualQty = BaseUtil.VarToFloat(item.ProcessingQty);
                            ltItemIdAndQty.Add(mItemIdAndQty);
                            string requestParam = StrUtil.EncodeParamsAddRoot(ltItemIdAndQty, "IList");
                            int negativeFlag = 0;
                            string varMsg = "";
                            if (MiscBiz.Proxy.GetNoStockFlag(branchId, itemNew.Id, requestParam, ref negativeFlag, ref varMsg))
                            {
                                warnedItems.Append("[" + itemNew.Id + "]" + itemNew.Name + ",");
                            }
                        }
                        if (negativeFlagSet == "2")
                        {
                            List<ItemIdAndQty> ltItemIdAndQty = new List<ItemIdAndQty>();
                            ItemIdAndQty mItemIdAndQty = new ItemIdAndQty();
                            mItemIdAndQty.ItemId = BaseUtil.VarToStr(item.ItemId);
                            mItemIdAndQty.ActualQty = BaseUtil.VarToFloat(item.ProcessingQty);
                            ltItemIdAndQty.Add(mItemIdAndQty);
                            string requestParam = StrUtil.EncodeParamsAddRoot(ltItemIdAndQty, "IList");
                            int negativeFlag = 0;
                            string varMsg = "";
                            if (MiscBiz.Proxy.GetNoStockFlag(branchId, itemNew.Id, requestParam, ref negativeFlag, ref varMsg))
                            {
                                blockedItems.Append("[" + itemNew.Id + "]" + itemNew.Name + ",");
                            }
                        }
                    }
                }
                #endregion
            }
            // Warnings only set Msg. If items are also blocked, the blocking message replaces the
            // warning text and the method returns with Status 0.
            if (warnedItems.ToString() != "")
            {
                objReslt.Msg = "商品" + warnedItems.ToString() + "加工后商品库存量为负数。";
            }
            if (blockedItems.ToString() != "")
            {
                objReslt.Msg = "商品" + blockedItems.ToString() + "不允许负库存加工。";
                return objReslt;
            }
            objReslt.Status = 1; return objReslt;
        }
        /// <summary> 重写OnSaveEntity </summary>
        protected override void OnSaveEntity(Processing entity)
        {
            // A new sheet gets type JG, a sheet number from GetSheetNo keyed by type and the
            // user's organ number, and a fresh operation time and operator, replacing the values
            // set in OnNewEntity.
            if (entity.IsNewEntity)
            {
                entity.Type = "JG"; //"加工缴库单";
                entity.Id = MiscBiz.Proxy.GetSheetNo(entity.Type, Sess.User.OrganNo);
                entity.OperDate = DateTime.Now;
                entity.OperId = Sess.User.ID;
            }
            // A null BOMId is stored as an empty string.
            if (string.IsNullOrEmpty(entity.BOMId))
            {
                entity.BOMId = string.Empty;
            }
            foreach (var item in entity.Details)
            {
                // Raw-material lines (Flag "0") take the item's sales tax rate and all other lines
                // its regular tax rate. InTaxRate always uses the regular rate.
                item.TaxRate = item.Flag.VarToStr() == "0" ? ItemBiz.Proxy.GetSalesTaxRateByItemId(item.ItemId) : ItemBiz.Proxy.GetTaxRateByItemId(item.ItemId);
                item.InTaxRate = ItemBiz.Proxy.GetTaxRateByItemId(item.ItemId);
            }
        }
        /// <summary> 重写OnSaveAfter </summary>
        protected override void OnSaveAfter(Processing entity)
        {
            // Lines are numbered from 0 in list order and tied to entity.Id, which OnSaveEntity
            // sets for new sheets. All lines are then written in one AddEntry call.
            var sequence = 0;
            foreach (var item in entity.Details)
            {
                item.Sequence = sequence++;
                item.SheetId = entity.Id;
            }

            ProcessingBiz.Proxy.AddEntry(entity.Details);
        }
        /// <summary> 单据审核 </summary>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult objResult = new ObjResult() { Status = 0, Msg = "" };
            // Status becomes 1 once Approve returns, and this method adds no checks of its own.
            ProcessingBiz.Proxy.Approve(id, Sess.User.ID);
            objResult.Status = 1; return objResult;
        }


        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };
            string idx = queryParam.Id;
            string branchId = param.BranchId;
            var dt = CreateTable();
            StringBuilder rejectMessages = new StringBuilder();
            // The query id holds several codes separated by ';'. Each part is cut at '#' wherever
            // it occurs, but at '$' only when the '$' is not the first character, and empty parts
            // are skipped. For example, "1001#2;;2002$5;$7" yields 1001, 2002 and "$7" unchanged.
            string[] qdmjsl = idx.Split(';');
            for (int i = 0; i < qdmjsl.Length; i++)
            {
                if (BaseUtil.VarToStr(qdmjsl[i]) != "")
                {
                    if (qdmjsl[i].IndexOf('#') > -1)
                    {
                        qdmjsl[i] = qdmjsl[i].Split('#')[0];
                    }
                    if (qdmjsl[i].IndexOf('$') > 0)
                    {
                        qdmjsl[i] = qdmjsl[i].Split('$')[0];
                    }
                    if (BaseUtil.VarToStr(qdmjsl[i]) != "")
                    {
                        // Looks up the code for a JG sheet at the operator's branch and the
                        // requested branch. A non-empty msg means the code was refused, so its
                        // text is collected and no row is added.
                        ItemProc ip = ItemBiz.Proxy.ItemByProc("JG", Sess.User.ID, Sess.User.OperBranchId, branchId, null, null, null, qdmjsl[i], "0", 0, out var msg, "", "");
                        if (!String.IsNullOrEmpty(msg) && msg != "")
                        {
                            rejectMessages.Append(msg);
                        }
                        else if (ip.UnitBarcodeFlag == "1")
                        {
                            // A code that resolves to a large-package barcode is refused, with a
                            // hint to scan the matching small-package barcode.
                            rejectMessages.Append("商品[" + ip.Id + "]大包装商品，请选对应的小包装条码。");
                        }

                        else
                        {
                            // Each accepted code becomes one row with quantity 1, and the Flag
                            // column is left empty here. A code given twice produces two separate
                            // rows.
                            System.Data.DataRow dr = dt.NewRow();
                            dr["ItemId"] = ip.Id;
                            dr["ItemName"] = ip.Name;
                            dr["ProcessingQty"] = 1;
                            dr["RetailPrice"] = ip.RetailPrice;
                            dr["ItemValuationFlag"] = ip.ValuationFlag;
                            dr["StockQty"] = ip.StockQty;
                            dr["IsHandle"] = "1";
                            dt.Rows.Add(dr);
                        }
                    }
                }
            }
            // Status is always 1 here. Refused codes are reported only through Msg, returned
            // together with any rows that did resolve.
            result.Status = 1;
            result.Msg = rejectMessages.ToString();
            result.Data = dt;
            return result;
        }
        /// <summary>
        /// Gives the column layout of the rows OnGetDataById returns. Columns are added by name
        /// only, so they are string-typed and values are stored as strings.
        /// </summary>
        private System.Data.DataTable CreateTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("ItemId");
            dt.Columns.Add("ItemName");
            dt.Columns.Add("ProcessingQty");
            dt.Columns.Add("RetailPrice");
            dt.Columns.Add("Flag");
            dt.Columns.Add("ItemValuationFlag");
            dt.Columns.Add("StockQty");
            dt.Columns.Add("IsHandle");
            return dt;
        }
        /// <summary> 执行指定BOM清单 </summary>
        [HttpGet]
        public DataTable SelectBOM(string BOMId, string branchId)
        {
            // GET endpoint that returns the entry lines of the given BOM sheet for the branch, as
            // loaded by BOMBiz.
            return BOMBiz.Proxy.GetEntryinfoBySheetId(BOMId, branchId);
        }
    }
}
