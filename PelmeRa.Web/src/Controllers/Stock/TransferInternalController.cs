/*
 * Manages internal transfer sheets of type "IO" that move stock from BranchId to DestBranchId, by
 * overriding the hooks of SheetPageController. List queries turn a JSON object of filter keys into
 * a SQL where-fragment, then append a date range and the multi-stage approval clause. A new sheet
 * is stamped with the session user and default branch. Before saving, OnValidate rejects bad
 * branch pairs, empty or duplicate detail rows and short batch stock, and OnSaveEntity then
 * assigns a sheet number and recomputes quantities and subtotals. Approval reloads the stored
 * sheet and checks stock item by item, while item lookups fill detail rows shaped by GetTable.
 */
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Stock
{
    /// <summary>
    /// 内部调拨单
    /// </summary>
    public class TransferInternalController : SheetPageController<TransferInternal>
    {
        /// <summary>
        /// Supplies the function id for this sheet page as a fixed string constant.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0808";
        }

        /// <summary>
        /// 查询条件
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override string OnSqlFilter(object obj)
        {
            // Starts with an always-true condition so the SqlUtil helpers can append further
            // conditions to it.
            string sql = " 1=1 ";

            // With a null filter object the result is just " 1=1 ", with no date range and no
            // approval clause.
            if (obj != null)
            {
                // Date bounds are only collected during the loop and applied once after it,
                // because both ends are needed for a single range clause.
                string OperDateFrom = "";
                string OperDateTo = "";
                JObject dyn = (JObject)obj;

                // Each JSON property becomes at most one condition: the four named keys use
                // AndQSame, the date keys are deferred, and any other key that passes the pattern
                // check is matched with AndQDoubleLike on the same-named column of alias a.
                foreach (var p in dyn)
                {
                    if (p.Key == "OperDateFrom")
                    {
                        OperDateFrom = p.Value.ToString();
                    }
                    else if (p.Key == "OperDateTo")
                    {
                        OperDateTo = p.Value.ToString();
                    }
                    else if (p.Key == "BranchId")
                    {
                        SqlUtil.AndQSame(ref sql, "a.BranchId", BaseUtil.VarToStr(p.Value));
                    }
                    else if (p.Key == "DestBranchId")
                    {
                        SqlUtil.AndQSame(ref sql, "a.DestBranchId", BaseUtil.VarToStr(p.Value));
                    }
                    else if (p.Key == "OperId")
                    {
                        SqlUtil.AndQSame(ref sql, "a.OperId", BaseUtil.VarToStr(p.Value));
                    }
                    else if (p.Key == "ApproveFlag")
                    {
                        SqlUtil.AndQSame(ref sql, "a.ApproveFlag", BaseUtil.VarToStr(p.Value));
                    }
                    else if (Regex.IsMatch(p.Key, "^[A-Za-z_][A-Za-z0-9_]*$"))
                    {
                        SqlUtil.AndQDoubleLike(ref sql, "a." + p.Key, BaseUtil.VarToStr(p.Value));
                    }
                }

                // Missing bounds fall back to the fixed 2000-01-01 and to ten years past today, so
                // a filter without dates still gets a range clause.
                DateTime start = OperDateFrom == "" ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom);
                DateTime end = OperDateTo == "" ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(OperDateTo);
                // Both bounds are reduced to yyyy-MM-dd strings, dropping any time part before the
                // range is applied to a.operDate.
                SqlUtil.AndQSmallDate(ref sql, "a.operDate", start.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"));
                // Appended last, after the date range, for this entity type and the current user
                // with an empty extra-key array.
                sql += EntityBiz<MultiStageApproveSetupBiz, MultiStageApproveSetup>.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID, new string[0]);
            }
            return sql;
        }

        /// <summary>
        /// 加载导航查询条件
        /// </summary>
        /// <returns></returns>
        protected override object OnLoadListPage()
        {
            string start = user.SheetQueryDaysBegin;  //时间往前推几天
            string end = user.SheetQueryDaysEnd;   //时间往后推几天

            // The user's two day settings are passed through unchanged as the start and end
            // properties.
            return new
            {
                start = start,
                end = end,
            };
        }

        /// <summary>
        /// 加载明细页面
        /// </summary>
        /// <returns></returns>
        protected override object OnLoadPage(TransferInternal entity)
        {
            // Only the session user's HideCostPriceFlag goes to the detail page; the entity
            // argument is not read.
            return new
            {
                HideCostPriceFlag = Sess.User.HideCostPriceFlag
            };
        }

        /// <summary>
        /// 新单据操作
        /// </summary>
        /// <returns></returns>
        protected override void OnNewEntity(TransferInternal entity)
        {
            // A new sheet takes the current time, and the session user as operator and operating
            // organisation.
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;

            // When the user has a default branch, its encoded value is split into key and value so
            // the source branch id and name start prefilled.
            if (!string.IsNullOrEmpty(Sess.User.DefaultBranch))
            {
                string param = Sess.User.DefaultBranch;
                entity.BranchId = BaseUtil.DecodeKeyAsStr(param);
                entity.BranchName = BaseUtil.DecodeValueAsStr(param);
            }
        }

        /// <summary>
        /// 加载单据操作
        /// </summary>
        /// <returns></returns>
        protected override void OnLoadEntity(TransferInternal entity)
        {
            //没有特别的事情需要做
        }

        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override ObjResult OnValidate(TransferInternal entity)
        {
            // Status stays 0 on every early return and becomes 1 only after all checks pass; Msg
            // carries the first failure found.
            ObjResult objResult = new ObjResult { Status = 0, Msg = "" };
            if (string.IsNullOrEmpty(entity.BranchId))
            {
                objResult.Msg = "请选择调出仓库。";
                return objResult;
            }
            if (string.IsNullOrEmpty(entity.DestBranchId))
            {
                objResult.Msg = "请选择调入仓库。";
                return objResult;
            }
            // The checks run in order, so a missing source is reported before a missing
            // destination or an identical pair.
            if (entity.BranchId == entity.DestBranchId)
            {
                objResult.Msg = "调入仓和调出仓不允许相同。";
                return objResult;
            }

            // Both branches are mapped through GetMainBranch and must give the same result, so
            // warehouses under different main branches cannot be paired.
            string MainBranch = EntityBiz<BranchBiz, Branch>.Proxy.GetMainBranch(entity.BranchId);
            string MainBranch1 = EntityBiz<BranchBiz, Branch>.Proxy.GetMainBranch(entity.DestBranchId);
            if (MainBranch != MainBranch1)
            {
                objResult.Msg = "调入仓和调出仓必须是同一个机构(或下属仓库)。";
                return objResult;
            }
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                objResult.Msg = "备注长度不能超过100位字符（50个汉字）！";
                return objResult;
            }

            // Rows whose TransferQty BaseUtil.Dequal treats as equal to 0 at precision 4 are
            // removed from the entity itself, so a sheet holding only such rows fails as empty.
            entity.Details = entity.Details
                    .Where(t => !BaseUtil.Dequal(t.TransferQty, 0, 4))
                    .ToList();

            //验证数量
            if (entity.Details.Count <= 0)
            {
                objResult.Msg = "单据明细不能为空。";
                return objResult;
            }

            //同一个商品不允许录入两遍批次信息相同的情况
            StringBuilder StrMessage = new StringBuilder();
            // Groups rows that have a non-empty BatchId by item and batch, so rows without a batch
            // never count as duplicates. For example, two rows of item A with batch B1 give
            // rowCount 2 and fail, while A/B1 and A/B2 pass.
            var CheckRepeatRows = entity.Details
                .AsEnumerable()
                .Where(a => !string.IsNullOrEmpty(a.BatchId))
                .GroupBy(c => new { c.ItemId, c.BatchId })
                .Select(CheckRepeat => new
                {
                    CheckRepeat.Key.ItemId,
                    CheckRepeat.Key.BatchId,
                    rowCount = CheckRepeat.Count()
                });
            // The grouping is lazy and is enumerated again by the rowCount filter below.
            if (CheckRepeatRows.Count() > 0)
            {
                var checkItem = CheckRepeatRows.Where(a => a.rowCount > 1).ToList();
                foreach (var Row in checkItem)
                {
                    StrMessage.Append("商品编码" + Row.ItemId + ",");
                }
                // Any group with more than one row makes the builder non-empty, and validation
                // fails with the generic duplicate message.
                if (StrMessage.ToString() != "")
                {
                    objResult.Msg = "这些商品的批次号不能重复！";
                    return objResult;
                }
            }

            //验证商品批次是否正确，库存量是否正确
            foreach (var item in entity.Details)
            {
                //如果是批次商品
                if (item.BatchMGTFlag == "1")
                {
                    //验证批次编码
                    if (string.IsNullOrEmpty(item.BatchId))
                    {
                        // A batch-managed row with no batch id stops validation, and the message
                        // shows its trimmed item id and name.
                        objResult.Msg = "[" + BaseUtil.VarToStr(item.ItemId, "").Trim() + "]" + BaseUtil.VarToStr(item.ItemName, "").Trim() + "属于批次商品，批次号不允许为空！";
                        return objResult;
                    }

                    //验证库存量
                    if (BaseUtil.VarToFloat(item.ActualQty) > 0)
                    {
                        //自动分配批次号的商品不进行验证
                        if (BaseUtil.VarToStr(item.BatchId, "").Trim() != "自动分配")
                        {
                            // Uses the row's ActualQty as it arrives, since this method does not
                            // recompute it. A true result from CheckBatchStock is read as
                            // insufficient stock and stops validation at that row.
                            var YesorNo = EntityBiz<BatchStocktakingBiz, BatchStocktaking>.Proxy.CheckBatchStock(item.BatchId, entity.BranchId, item.ItemId, item.ActualQty);

                            if (YesorNo)
                            {
                                objResult.Msg = "商品[" + item.ItemId.ToString() + "]" + BaseUtil.VarToStr(item.ItemName) + ",此批次" + BaseUtil.VarToStr(item.BatchId) + "商品库存量不足。";
                                return objResult;
                            }
                        }
                    }
                }
            }

            objResult.Status = 1;
            return objResult;
        }

        /// <summary>
        /// 保存操作
        /// </summary>
        /// <returns></returns>
        protected override void OnSaveEntity(TransferInternal entity)
        {
            // The same zero-quantity filter as in OnValidate, so saving works on the rows that
            // validation checked.
            entity.Details = entity.Details
                    .Where(t => !BaseUtil.Dequal(t.TransferQty, 0, 4))
                    .ToList();

            //常规化单据明细金额
            //因为单据设计界面中，是依依输入单位数量、实际数量、进价、小计金额，计算逻辑无法同时兼顾四个量进行正确的运算。
            //所以实现逻辑依次根据实际数量和小计金额进行了运算，必然导致了小计金额和实际数量之间的误差，最终导致小计金额、成本价之间的误差
            //因此，最终保存单据明细时，需要固定实际价格使得所有单据的成本价均衡，那么最后只能将小计金额调整为正确值
            if (entity.IsNewEntity)
            {
                // Only a new sheet gets a number, from the "IO" sequence of the user's
                // organisation, plus its type; an existing sheet keeps its id.
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("IO", Sess.User.OrganNo);
                entity.Type = "IO";
            }
            foreach (var item in entity.Details)
            {
                // ActualQty is recomputed from TransferQty and UnitFactor on every row, replacing
                // any incoming value; for example, 3 transfer units with a factor of 12 give 36.
                item.ActualQty = item.TransferQty * BaseUtil.VarToFloat(item.UnitFactor);
                // SubAmt is rounded to 2 places from ActualQty and ActualPrice, e.g. 36 × 4.1234
                // = 148.4424 → 148.44.
                item.SubAmt = Math.Round(item.ActualQty * item.ActualPrice, 2);
            }
        }

        /// <summary>
        /// 审核操作
        /// </summary>
        /// <returns></returns>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult objResult = new ObjResult { Status = 0, Msg = "" };
            // The sheet is reloaded by id, so approval checks the stored details and not anything
            // posted with the request.
            TransferInternal entity = EntityBiz<TransferInternalBiz, TransferInternal>.Proxy.Load(id);
            if (entity == null || string.IsNullOrEmpty(entity.Id))
            {
                objResult.Msg = "单据不存在，审核失败。";
                return objResult;
            }
            string branchId = entity.BranchId;
            // Distinct item ids of the sheet, so each item is loaded and checked once.
            var this_items = from r in entity.Details.AsEnumerable()
                             group r by r.ItemId into ItemIds
                             select ItemIds.Key;
            foreach (string itemid in this_items)
            {
                var itemObj = EntityBiz<ItemBiz, Item>.Proxy.Load(itemid);
                // The stock check below runs only for stock-tracked items whose GetStockNegative
                // result for their class and the source branch is "2".
                if (itemObj.StockFlag && DataBiz<MiscBiz>.Proxy.GetStockNegative(itemObj.ItemClsId, branchId, "") == "2")
                {
                    //验证不允许销负
                    List<ItemIdAndQty> ItemArr = new List<ItemIdAndQty>();
                    // The list holds every detail row of the sheet, not just the rows of itemid,
                    // and is rebuilt for each item that qualifies; the item id is passed to
                    // GetNoStockFlag separately.
                    foreach (var d in entity.Details)
                    {
                        ItemIdAndQty detail = new ItemIdAndQty();
                        detail.ItemId = BaseUtil.VarToStr(d.ItemId);
                        detail.ActualQty = BaseUtil.VarToFloat(d.ActualQty);
                        ItemArr.Add(detail);
                    }
                    // The rows are encoded as one parameter string under the root name "IList".
                    string json = StrUtil.EncodeParamsAddRoot(ItemArr, "IList");
                    int count = 0;
                    string title = "";
                    // A true result stops approval, and the title filled in by GetNoStockFlag
                    // becomes the message.
                    if (DataBiz<MiscBiz>.Proxy.GetNoStockFlag(branchId, itemObj.Id, json, ref count, ref title))
                    {
                        objResult.Msg = title;
                        return objResult;
                    }
                }
            }
            // Reached only after every item has passed, so a single failing item leaves the whole
            // sheet unapproved.
            EntityBiz<TransferInternalBiz, TransferInternal>.Proxy.Approve(id, true, Sess.User.ID);
            objResult.Status = 1;
            return objResult;
        }
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            // queryParam.Id holds one or more item codes separated by ';', each optionally
            // followed by '$' and a quantity, which GetItemBySheetType parses.
            string sId = queryParam.Id;
            string sheetType = param.SheetType;
            System.Data.DataTable dt = GetTable();

            return GetItemBySheetType(dt, sheetType, sId, param);
        }
        protected override System.Data.DataTable cb_InitializeDataSource(dynamic obj)
        {
            // The branch arrives as an encoded key/value string, and only its key is used when
            // setting q.BranchId.
            string branchId = obj.Param.BranchId;
            // An empty SelectItemParams XML document is decoded so that a fresh object is
            // available whose fields can be set below.
            string sqlfilter = @"<?xml version='1.0' encoding='utf-16'?> 
                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";

            EntityParams pms = new EntityParams();
            // The query asks for page index 0 with a page size of 1.
            pms.PagerInfo = new PagerInfo()
            {
                ActiveIndex = 0,
                PageSize = 1,
            };
            pms.SqlFilter = sqlfilter;
            SelectItemParams q = StrUtil.DecodeParams(pms.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            q.SheetType = "IO";
            q.OperId = Sess.User.ID;
            q.OperBranchId = Sess.User.OperBranchId;
            q.BranchId = BaseUtil.DecodeKeyAsStr(branchId);

            string searchText = obj.QueryParam.FieldValue;
            // If the search text resolves to exactly one item, the filter pins that item's
            // barcode; otherwise the raw text goes through Share.GetValueToSql with the "cb" mode.
            DataTable dt = EntityBiz<ItemBiz, Item>.Proxy.GetItemIdBarcode(searchText, false, "", "");
            if (dt.Rows.Count == 1)
            {
                // Single quotes in the barcode are doubled so the value stays inside the quoted
                // SQL literal.
                q.SQL = string.Format(" and Item.Barcode = '{0}'", BaseUtil.VarToStr(dt.Rows[0]["Barcode"]).Replace("'", "''"));
            }
            else
            {
                q.SQL = Share.GetValueToSql(searchText, "cb");
            }

            return EntityBiz<ItemBiz, Item>.Proxy.ListItemByProc(pms.PagerInfo, q);
        }

        /// <summary>
        /// 获取表结构
        /// </summary>
        /// <returns></returns>
        protected DataTable GetTable()
        {
            // The column names match the detail fields filled by GetItemBySheetType, which leaves
            // FlowId and Memo unset.
            return new DataTable()
            {
                Columns = {                     
                    "FlowId"
                            , "ItemId"
                            , "Barcode"
                            , "ItemName"
                            , "UnitId"
                            , "UnitName"
                            , "Size"
                            , "TransferQty"
                            , "UnitFactor"
                            , "ActualQty"
                            , "ActualPrice"
                            , "SubAmt"
                            , "TaxRate"
                            , "InTaxRate"
                            , "StockQty"
                            , "Memo"
                            , "BatchMGTFlag"
                            , "BatchId"
                }
            };
        }

        /// <summary>
        /// Looks each entry up for the source and destination branch and adds one row per item
        /// found. Lookup errors are joined into Msg while Data still returns the rows that
        /// succeeded; Status is not set.
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string str_item, dynamic param)
        {
            string branchId = param.BranchId;
            string destBranchId = param.DestBranchId;
            StringBuilder strMessage = new StringBuilder();

            string[] arrItem = str_item.Split(';');
            for (int i = 0; i < arrItem.Length; i++)
            {
                // The last '$' splits the code from the quantity. For example, "6901234$2.5" gives
                // code "6901234" and qty 2.5, while "6901234" alone gives qty 0; a '$' at index 0
                // is not treated as a separator.
                string model = arrItem[i].LastIndexOf('$') > 0 ? arrItem[i].Substring(0, arrItem[i].LastIndexOf('$')) : arrItem[i].Trim();
                double qty = BaseUtil.VarToFloat(arrItem[i].LastIndexOf('$') > 0 ? arrItem[i].Substring(arrItem[i].LastIndexOf('$') + 1) : "0");
                string errMsg;

                ItemProc item = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc(
                    "IO",
                    Sess.User.ID,
                    Sess.User.OperBranchId,
                    branchId,
                    destBranchId,
                    null,
                    null,
                    model,
                    "0",
                    0,
                    out errMsg,
                    "",
                    ""
                );
                // A non-empty errMsg skips the row, and messages from several entries are appended
                // with no separator.
                if (!string.IsNullOrEmpty(errMsg) && errMsg != "")
                {
                    strMessage.Append(errMsg);
                }
                else
                {
                    DataRow dr = dt.NewRow();

                    dr["ItemId"] = item.Id;
                    dr["Barcode"] = item.Barcode;
                    dr["ItemName"] = item.Name;
                    dr["UnitId"] = item.UnitId;
                    dr["UnitName"] = item.UnitName;
                    dr["Size"] = item.Size;
                    dr["TransferQty"] = qty;
                    dr["UnitFactor"] = item.UnitFactor;
                    dr["ActualPrice"] = item.CostPrice;

                    // TaxRate takes the sales rate when the destination branch's Property is "8"
                    // and the purchase rate otherwise, while InTaxRate always takes the purchase
                    // rate.
                    if (EntityBiz<BranchBiz, Branch>.Proxy.Load(destBranchId).Property == "8")
                    {
                        dr["TaxRate"] = item.SalesTaxRate;
                    }
                    else
                    {
                        dr["TaxRate"] = item.PurchaseTaxRate;
                    }
                    dr["InTaxRate"] = item.PurchaseTaxRate;
                    dr["BatchMGTFlag"] = item.BatchMGTFlag;
                    if (item.BatchMGTFlag == "1")
                    {
                        // A batch-managed item gets a batch id from GeBatchId for the source
                        // branch; other items get an empty BatchId.
                        dr["BatchId"] = EntityBiz<ItemBiz, Item>.Proxy.GeBatchId("Get", branchId, item.Id);
                    }
                    else
                    {
                        dr["BatchId"] = "";
                    }
                    dr["StockQty"] = item.StockQty;

                    // Computed from the fields just set on the row, and unlike OnSaveEntity SubAmt
                    // is not rounded here; for example, 2 × 12 × 4.1234 gives 98.9616.
                    dr["ActualQty"] = BaseUtil.VarToFloat(dr["TransferQty"]) * BaseUtil.VarToFloat(dr["UnitFactor"]);
                    dr["SubAmt"] = BaseUtil.VarToFloat(dr["ActualQty"]) * BaseUtil.VarToFloat(dr["ActualPrice"]);

                    dt.Rows.Add(dr);
                }
            }
            return new ObjResult
            {
                Msg = strMessage.ToString(),
                Data = dt
            };
        }

    }
}
