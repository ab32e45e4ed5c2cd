/*
 * Serves the pages for stock adjustment sheets (other in/out sheets) on top of a generic sheet
 * page controller, which calls the On* overrides. It builds the list filter and seeds new sheets
 * from the session user. Before saving, it drops zero-quantity lines, checks dates and, for
 * outbound sheets (IOFlag "-1"), checks stock existence and the negative-stock rule, then fills
 * retail prices. Approval and red reversal reload the stored sheet and repeat a blocking
 * negative-stock check. A reversal builds a mirrored sheet through CopyEntity and passes both
 * sheets to the business layer's Approve. GetTable, GetItemBySheetType and cb_InitializeDataSource
 * supply item rows for the line grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Xml.Serialization;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using GalvaVio.Web;

namespace PelmeRa.Web.Controllers.Stock
{
    /// <summary>
    /// 其他出入库单
    /// </summary>
    public class StockAdjustController : SheetPageController<StockAdjust>
    {
        /// <summary>
        /// Fixed function code handed to the base page controller.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0806";
        }
        /// <summary>
        /// Builds a WHERE fragment for the sheet list, filtering on the query fields the page sent.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            // Starting from " 1=1 " lets every SqlUtil helper append its own "and" clause without
            // tracking whether it is first; a null obj leaves just this plus the approval ordering
            // text.
            string sql = " 1=1 ";
            if (obj != null)
            {
                string sOperDateFrom = obj.OperDateFrom;
                string sOperDateTo = obj.OperDateTo;
                SqlUtil.AndQDoubleLike(ref sql, "a.Id", BaseUtil.VarToStr(obj.Id));
                SqlUtil.AndQSame(ref sql, "a.BranchId", BaseUtil.VarToStr(obj.BranchId));
                SqlUtil.AndQSame(ref sql, "a.Reason", BaseUtil.VarToStr(obj.Reason));
                SqlUtil.AndQSame(ref sql, "a.IOReason", BaseUtil.VarToStr(obj.IOReason));
                SqlUtil.AndQSame(ref sql, "a.OperId", BaseUtil.VarToStr(obj.OperId));
                // Missing bounds are widened rather than skipped, so the date clause is always
                // added. With both fields empty, the range runs from 2000-01-01 to ten years after
                // today.
                DateTime from = string.IsNullOrEmpty(sOperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(sOperDateFrom);
                DateTime to = string.IsNullOrEmpty(sOperDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(sOperDateTo);
                // Both bounds are reduced to yyyy-MM-dd strings, so any time part in the posted
                // values is dropped.
                SqlUtil.AndQSmallDate(ref sql, "a.operDate", from.ToString("yyyy-MM-dd"), to.ToString("yyyy-MM-dd"));
                SqlUtil.AndQSame(ref sql, "a.ApproveFlag", BaseUtil.VarToStr(obj.ApproveFlag));
                SqlUtil.AndQSame(ref sql, "a.IOFlag", BaseUtil.VarToStr(obj.IOFlag));
            }
            // Appended after the filter whether or not obj is null, so the text from
            // GetOrderMultiSQL for this entity type and the current user always ends the fragment.
            sql += MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID);
            return sql;
        }
        protected override object OnLoadListPage()
        {
            // The list page gets the user's default query date range, the cost-price hiding flag
            // and the three dictionary lists used by its drop-downs.
            return new
            {
                BeginDate = user.SheetQueryDaysBegin,
                EndDate = user.SheetQueryDaysEnd,
                HideCostPrice = Sess.User.HideCostPriceFlag,
                Reasons = DictBiz.Proxy.ListReason(),
                IOFlags = DictBiz.Proxy.ListIOFlag(),
                StockAdjustReasons = DictBiz.Proxy.ListStockAdjustReason()
            };
        }
        protected override object OnLoadPage(StockAdjust entity)
        {
            // The edit page gets the same dictionaries and cost-price flag, but no query date
            // range.
            return new
            {
                HideCostPrice = Sess.User.HideCostPriceFlag,
                Reasons = DictBiz.Proxy.ListReason(),
                StockAdjustReasons = DictBiz.Proxy.ListStockAdjustReason(),
                IOFlags = DictBiz.Proxy.ListIOFlag()
            };
        }
        /// <summary>
        /// A new sheet takes its date, operator and operating branch from the session.
        /// </summary>
        protected override void OnNewEntity(StockAdjust entity)
        {
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            // DefaultBranch holds a combined code that is split into key and display value; when
            // it is empty, the branch is left for the user to pick.
            if (!string.IsNullOrEmpty(Sess.User.DefaultBranch))
            {
                string code = Sess.User.DefaultBranch;
                entity.BranchId = BaseUtil.DecodeKeyAsStr(code);
                entity.BranchName = BaseUtil.DecodeValueAsStr(code);
            }
        }
        protected override void OnLoadEntity(StockAdjust entity)
        {
        }
        /// <summary>
        /// Stops at the first failure with Status 0 and a message, otherwise returns Status 1. It
        /// also rewrites entity.Details, so the zero-quantity lines are gone from the entity the
        /// caller goes on to save.
        /// </summary>
        protected override ObjResult OnValidate(StockAdjust entity)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return result;
            }
            // Lines whose ActualQty Dequal treats as zero (precision argument 4) are removed
            // first, so a sheet made only of zero lines fails the empty check below.
            entity.Details = entity.Details.Where(t => !BaseUtil.Dequal(t.ActualQty, 0, 4)).ToList();

            if (entity.Details.Count <= 0)
            {
                result.Msg = "单据明细不能为空。";
                return result;
            }
            foreach (StockAdjustEntry item in entity.Details)
            {
                // DateTime.MinValue marks an unset date, so only filled-in dates are
                // range-checked.
                if (item.ProductionDate != System.DateTime.MinValue && Convert.ToDateTime(item.ProductionDate) > DateTime.Now)
                {
                    result.Msg = "商品[" + item.ItemId + "]" + item.ItemName + ",生产日期不允许大于当天。";
                    return result;
                }
                // The comparison is <=, so a production date of exactly 1990-01-01 is rejected
                // too.
                if (item.ProductionDate != System.DateTime.MinValue && Convert.ToDateTime(item.ProductionDate) <= Convert.ToDateTime("1990-01-01"))
                {
                    result.Msg = "商品[" + item.ItemId + "]" + item.ItemName + ",生产日期不能小于1990年01月01日。";
                    return result;
                }
                // Valid dates on or after 2079-06-07 are rejected, which matches the 2079-06-06
                // limit given in the message.
                if (item.ValidDate != System.DateTime.MinValue && Convert.ToDateTime(item.ValidDate) >= Convert.ToDateTime("2079-06-07"))
                {
                    if (item.ValidDate >= Convert.ToDateTime("2079-06-07"))
                    {
                        result.Msg = "商品[" + item.ItemId + "]" + item.ItemName + ",保质期不允许大于2079年06月06日。";
                        return result;
                    }
                }
                // Only outbound sheets are checked against stock; inbound lines pass once their
                // dates are valid.
                if (entity.IOFlag == "-1")
                {
                    string itemId = item.ItemId;
                    string branchId = entity.BranchId;
                    var branch = BranchBiz.Proxy.Load(branchId);
                    List<BulkItemEntry> bentrylist = new List<BulkItemEntry>();
                    // For branches whose Property is "7" or "8", a line's item may map to a bulk
                    // item, and the stock lookup then uses the bulk item's id. Other branches keep
                    // an empty list, so itemId stays the line's own id.
                    if (branch.Property == "7" || branch.Property == "8")
                    {
                        bentrylist = BulkItemBiz.Proxy.GetBulkItemEntryList(BaseUtil.VarToStr(item.ItemId));
                    }
                    var lineItemId = BaseUtil.VarToStr(item.ItemId);
                    var bulkItem = bentrylist.Find(o => o.ItemId == lineItemId);
                    if (bulkItem != null)
                    {
                        itemId = bulkItem.BulkItemId;
                    }
                    // Single quotes are doubled before the ids are placed inside the quoted filter
                    // literals.
                    EntityParams ep = new EntityParams { SqlFilter = " a.ItemId ='" + (itemId ?? "").Replace("'", "''") + "' and a.BranchId ='" + (branchId ?? "").Replace("'", "''") + "' " };
                    var stocks = StockBiz.Proxy.ListByParams(ep);
                    // A missing stock row for the item and branch rejects the sheet, even before
                    // the negative-stock setting is consulted.
                    if (stocks.Count == 0)
                    {
                        result.Msg = "商品[" + item.ItemId.ToString() + "]" + BaseUtil.VarToStr(item.ItemName) + "在[" + branchId + "]" + BaseUtil.VarToStr(branch.Name) + "未产生出入库业务！";
                        return result;
                    }
                    // The negative-stock rule is consulted only for items whose StockFlag is set.
                    Item itemMode = ItemBiz.Proxy.Load(BaseUtil.VarToStr(item.ItemId));
                    if (itemMode.StockFlag)
                    {
                        string stockoutNo = MiscBiz.Proxy.GetStockNegative(itemMode.ItemClsId, branchId);

                        // The setting from GetStockNegative picks the mode. "1" collects outmsg as
                        // a warning and carries on. "2" returns outmsg as a blocking error. Any
                        // other value skips the check.
                        if (stockoutNo == "1" || stockoutNo == "2")
                        {
                            List<ItemIdAndQty> paramoutlist = new List<ItemIdAndQty>();
                            // The encoded list is rebuilt for every outbound line, and each time
                            // it holds all lines of the sheet, not only the current one.
                            foreach (StockAdjustEntry row in entity.Details)
                            {
                                ItemIdAndQty paramout = new ItemIdAndQty();
                                paramout.ItemId = BaseUtil.VarToStr(row.ItemId);
                                paramout.ActualQty = BaseUtil.VarToFloat(row.ActualQty);
                                paramoutlist.Add(paramout);
                            }
                            string itemstr = StrUtil.EncodeParamsAddRoot(paramoutlist, "IList");
                            int outbillid = 0;
                            string outmsg = "";

                            // lineItemId is always the line's own item, never the bulk item
                            // substituted above, while the encoded list carries every line of the
                            // sheet.
                            if (MiscBiz.Proxy.GetNoStockFlag(entity.BranchId, lineItemId, itemstr, ref outbillid, ref outmsg))
                            {
                                if (stockoutNo == "1")
                                {
                                    // Warnings from several lines are concatenated into one
                                    // message, which still comes back with Status 1 if nothing
                                    // blocks.
                                    result.Msg = result.Msg + outmsg;
                                }
                                if (stockoutNo == "2")
                                {
                                    result.Msg = outmsg;
                                    return result;
                                }
                            }
                        }
                    }
                }
            }
            // Reached only when no check blocked; Msg may still carry mode "1" warnings.
            result.Status = 1;
            return result;
        }
        /// <summary>
        /// Repeats the zero-quantity filter, so the header Amount is summed over exactly the lines
        /// that are stored.
        /// </summary>
        protected override void OnSaveEntity(StockAdjust entity)
        {
            entity.Details = entity.Details.Where(t => !BaseUtil.Dequal(t.ActualQty, 0, 4)).ToList();
            entity.Amount = entity.Details.Sum(p => p.SubAmt);
            entity.IsPosCreate = "0";
            // Only new sheets get a number from GetSheetNo("OO", BranchId), the "OO" type and
            // RedState "0"; on an edit these keep their stored values.
            if (entity.IsNewEntity)
            {
                entity.Id = MiscBiz.Proxy.GetSheetNo("OO", entity.BranchId);
                entity.Type = "OO";
                entity.RedState = "0";
            }
            // Each line's tax rate is overwritten with the item's purchase tax rate, and its
            // retail price is re-derived. A branch retail price above zero wins over the item's
            // own price. For example, with a branch price of 0, an item price of 5 and a quantity
            // of 3, RetailPrice is 5 and RetailAmt is 15.
            foreach (StockAdjustEntry item in entity.Details)
            {
                var tmpItem = ItemBiz.Proxy.Load(item.ItemId);
                var tmpItemBranchRetailPrice = BranchItemBiz.Proxy.GetItemBranchRetailPrice(item.ItemId, entity.BranchId);
                var tmpRetailPrice = tmpItemBranchRetailPrice > 0 ? tmpItemBranchRetailPrice : tmpItem.RetailPrice;
                item.TaxRate = tmpItem.PurchaseTaxRate;
                item.RetailPrice = tmpRetailPrice;
                item.RetailAmt = tmpRetailPrice * item.ActualQty;
            }
        }

        /// <summary>
        /// Works on the stored sheet loaded by id, not on posted data. Missing or already approved
        /// sheets are refused before anything else.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };

            var adjusMode = StockAdjustBiz.Proxy.Load(id);
            if (adjusMode == null || string.IsNullOrEmpty(adjusMode.Id))
            {
                result.Status = 0;
                result.Msg = "未获取到单据信息";

                return result;
            }
            if (adjusMode.ApproveFlag)
            {
                result.Status = 0;
                result.Msg = "单据已审核,无法保存";
                return result;
            }
            //审核单据判断出库模式
            if (adjusMode.IOFlag == "-1")
            {
                string branchId = adjusMode.BranchId;
                // Lines are grouped by ItemId, so each distinct item is checked once. Here only
                // mode "2" blocks; mode "1" warnings from validation are not repeated at approval.
                foreach (var group in adjusMode.Details.ToLookup(r => r.ItemId))
                {
                    Item itemMode = ItemBiz.Proxy.Load(group.Key);
                    if (itemMode.StockFlag && MiscBiz.Proxy.GetStockNegative(itemMode.ItemClsId, branchId) == "2")
                    {
                        List<ItemIdAndQty> paramoutlist = new List<ItemIdAndQty>();
                        foreach (StockAdjustEntry row in adjusMode.Details)
                        {
                            ItemIdAndQty paramout = new ItemIdAndQty();
                            paramout.ItemId = BaseUtil.VarToStr(row.ItemId);
                            paramout.ActualQty = BaseUtil.VarToFloat(row.ActualQty);
                            paramoutlist.Add(paramout);
                        }
                        string itemstr = StrUtil.EncodeParamsAddRoot(paramoutlist, "IList");
                        int outbillid = 0;
                        string outmsg = "";

                        // Like validation, the call receives the whole sheet's line list along
                        // with the single item id; a true result stops approval with outmsg.
                        if (MiscBiz.Proxy.GetNoStockFlag(branchId, itemMode.Id, itemstr, ref outbillid, ref outmsg))
                        {
                            result.Status = 0;
                            result.Msg = outmsg;
                            return result;
                        }

                    }
                }
            }

            // Approval happens only after every item has passed the check.
            StockAdjustBiz.Proxy.Approve(id, Sess.User.ID);
            result.Status = 1;
            return result;
        }
        /// <summary>
        /// Creates a red reversal sheet for a stored sheet and approves it together with the
        /// original through one Approve call.
        /// </summary>
        protected override ObjResult OnReverse(string sheetId)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };

            var adjust = StockAdjustBiz.Proxy.Load(sheetId);
            // A sheet whose RedState is "1" is refused with a message that it was already
            // red-reversed.
            if (adjust.RedState != "1")
            {
                // Reversing an inbound sheet takes stock back out, so it gets the same mode "2"
                // negative-stock check used when approving outbound sheets. Reversing an outbound
                // sheet adds stock and skips the check.
                if (adjust.IOFlag == "1")//作为红冲处理
                {
                    string branchId = adjust.BranchId;
                    foreach (var group in adjust.Details.ToLookup(r => r.ItemId))
                    {
                        Item itemMode = ItemBiz.Proxy.Load(group.Key);
                        if (itemMode.StockFlag && MiscBiz.Proxy.GetStockNegative(itemMode.ItemClsId, branchId) == "2")
                        {
                            List<ItemIdAndQty> paramoutlist = new List<ItemIdAndQty>();
                            foreach (StockAdjustEntry row in adjust.Details)
                            {
                                ItemIdAndQty paramout = new ItemIdAndQty();
                                paramout.ItemId = BaseUtil.VarToStr(row.ItemId);
                                paramout.ActualQty = BaseUtil.VarToFloat(row.ActualQty);
                                paramoutlist.Add(paramout);
                            }
                            string itemstr = StrUtil.EncodeParamsAddRoot(paramoutlist, "IList");
                            int outbillid = 0;
                            string outmsg = "";

                            if (MiscBiz.Proxy.GetNoStockFlag(branchId, itemMode.Id, itemstr, ref outbillid, ref outmsg))
                            {
                                result.Status = 0;
                                result.Msg = outmsg;
                                return result;
                            }

                        }
                    }
                }

                // The copy has its IOFlag negated and is linked to the original through
                // RedSheetId; the Approve overload receives both sheets.
                var newAdjust = CopyEntity(adjust, true);
                StockAdjustBiz.Proxy.Approve(sheetId, Sess.User.ID, newAdjust, adjust);
                // The message naming the new sheet is set here and returned with Status 1 below.
                result.Msg = "红冲成功,产生红冲单据[" + newAdjust.Id + "]";
            }
            else
            {
                result.Status = 0;
                result.Msg = "该单已被红冲,不能多次红冲！";
                return result;
            }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Builds an unapproved copy of a sheet with a fresh number. With isRedFlag, the direction
        /// is flipped, the memo is replaced, RedState is set to "2" and the copy is linked back to
        /// the original.
        /// </summary>
        private StockAdjust CopyEntity(StockAdjust oldEntity, bool isRedFlag)
        {
            // True when the source is itself a red copy; it only matters for a non-red copy, whose
            // memo is then cleared.
            var isUnAudite = oldEntity.RedState == "2";
            // The new number comes from GetSheetNo using the session user's OrganNo, while
            // BranchId comes from the source. Negating the IOFlag turns "1" into "-1" and "-1"
            // into "1"; Amount and line quantities are copied unchanged.
            StockAdjust entity = new StockAdjust
            {
                Id = MiscBiz.Proxy.GetSheetNo("OO", Sess.User.OrganNo),
                Type = oldEntity.Type,
                BranchId = oldEntity.BranchId,
                IOFlag = isRedFlag ? BaseUtil.VarToStr(-BaseUtil.VarToInt(oldEntity.IOFlag)) : oldEntity.IOFlag,
                Reason = oldEntity.Reason,
                IOReason = oldEntity.IOReason,
                Amount = oldEntity.Amount,
                OperId = Sess.User.ID,
                OperDate = System.DateTime.Now,
                OperBranchId = Sess.User.OrganNo,
                ApproveFlag = false,
                Memo = isRedFlag ? "红冲单" : (isUnAudite ? "" : oldEntity.Memo),
                DocumentSummaryId = oldEntity.DocumentSummaryId,
                RedState = isRedFlag ? "2" : "0",
                RedSheetId = isRedFlag ? oldEntity.Id : null,
            };
            // Each source line is copied field by field under the new SheetId, keeping its
            // Sequence; fields not listed here start at their defaults.
            foreach (StockAdjustEntry entry in oldEntity.Details)
            {
                StockAdjustEntry newEntry = new StockAdjustEntry
                {
                    SheetId = entity.Id,
                    Sequence = entry.Sequence,
                    ItemId = entry.ItemId,
                    ActualQty = entry.ActualQty,
                    PieceQty = entry.PieceQty,
                    ActualPrice = entry.ActualPrice,
                    SubAmt = entry.SubAmt,
                    TaxRate = entry.TaxRate,
                    InTaxRate = entry.InTaxRate,
                    ProductionDate = entry.ProductionDate,
                    ValidDate = entry.ValidDate,
                    Memo = entry.Memo,
                };
                entity.Details.Add(newEntry);
            }
            return entity;
        }
        /// <summary>
        /// queryParam.Id carries a ';'-separated list of item tokens, which are resolved into grid
        /// rows.
        /// </summary>
        protected override dynamic OnGetDataById(dynamic queryParam, dynamic param)
        {
            string id = queryParam.Id;
            string sheetType = param.SheetType;
            DataTable dt = GetTable();
            return GetItemBySheetType(dt, sheetType, id, param);
        }
        /// <summary>
        /// Each token may end in "$qty", and its text before a '#' decides whether the token is
        /// empty. For "A001$3", the ids sent are "A001" and the quantity is 3. A token without '$'
        /// is sent trimmed, with quantity 0.
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string str_item, dynamic param)
        {
            StringBuilder sb = new StringBuilder();
            string map_branchId = param.BranchId;
            string[] strarys = str_item.Split(new char[] { ';' });
            for (int i = 0; i < strarys.Length; i++)
            {
                var t_itemId = strarys[i];
                // index > 0 means a '#' in the first position is not cut off.
                int index = t_itemId.IndexOf('#');
                if (index > 0)
                {
                    t_itemId = t_itemId.Substring(0, index);
                }
                if (BaseUtil.VarToStr(t_itemId) == "")
                {
                    continue;
                }

                var tempStrIds = strarys[i].LastIndexOf('$') > 0 ? strarys[i].Substring(0, strarys[i].LastIndexOf('$')) : strarys[i].Trim();

                double qty = BaseUtil.VarToFloat(strarys[i].LastIndexOf('$') > 0 ? strarys[i].Substring(strarys[i].LastIndexOf('$') + 1) : "0");

                string outStr;
                // A non-empty outStr is treated as an error text for that token. It is collected
                // and no row is added, so one bad token does not stop the others.
                var itemProc = ItemBiz.Proxy.ItemByProc("OO", Sess.User.ID, Sess.User.OperBranchId, map_branchId, null, null, null, tempStrIds, null,0, out outStr,"","");
                if (!string.IsNullOrEmpty(outStr) && outStr != "")
                {
                    sb.Append(outStr);
                }
                else
                {
                    DataRow row = dt.NewRow();
                    row["ItemId"] = itemProc.Id;//商品编码
                    row["Barcode"] = itemProc.Barcode;
                    row["ItemName"] = itemProc.Name;//商品名称
                    row["UnitId"] = itemProc.UnitId;//计量单位
                    row["UnitName"] = itemProc.UnitName;
                    row["Size"] = itemProc.Size;//规格
                    row["ActualQty"] = qty;//数量
                    row["PieceQty"] = 0;
                    row["ActualPrice"] = itemProc.ActualPrice;//采购价
                    row["RetailPrice"] = itemProc.RetailPrice;//零售价
                    row["TaxRate"] = itemProc.PurchaseTaxRate;//采购价税率
                    row["InTaxRate"] = itemProc.PurchaseTaxRate;//进项税率
                    row["ShelfLife"] = itemProc.ShelfLife;//保质期
                    row["ProductionDate"] = System.DBNull.Value;//生产日期
                    row["ValidDate"] = System.DBNull.Value;//有效日期
                    row["StockQty"] = itemProc.StockQty;//系统库存
                    row["Memo"] = "";//备注
                    // Amounts are derived from the row just filled. With quantity 2, price 10 and
                    // tax rate 0.13, SubAmt is 20 and SubTaxAmt is 20 / 1.13, about 17.70.
                    // RetailUnTaxAmt also divides by the purchase tax rate.
                    row["SubAmt"] = BaseUtil.VarToFloat(row["ActualQty"]) * BaseUtil.VarToFloat(row["ActualPrice"]);//含税金额
                    row["SubTaxAmt"] = BaseUtil.VarToFloat(row["ActualQty"]) * BaseUtil.VarToFloat(row["ActualPrice"]) / (1 + BaseUtil.VarToFloat(row["TaxRate"]));//不含税金额
                    row["RetailAmt"] = BaseUtil.VarToFloat(row["ActualQty"]) * BaseUtil.VarToFloat(row["RetailPrice"]);//零售含税金额
                    row["RetailUnTaxAmt"] = BaseUtil.VarToFloat(row["RetailAmt"]) / (1 + BaseUtil.VarToFloat(row["TaxRate"]));//零售不含税金额

                    dt.Rows.Add(row);
                }
            }

            // Msg joins the error texts of every failed token, and Data holds the rows that
            // resolved.
            return new ObjResult { Msg = sb.ToString(), Data = dt };
        }

        /// <summary>
        /// Feeds the item lookup combo. It fills a default SelectItemParams for sheet type "OO" and
        /// queries one row of items matching the typed text.
        /// </summary>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            string operBranchId = obj.Param.BranchId;
            // An empty serialized SelectItemParams is decoded to get a default instance, which is
            // then filled in field by field.
            string xmlString =
                        @"<?xml version='1.0' encoding='utf-16'?> 
                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams p = new EntityParams();
            p.PagerInfo = new PagerInfo { PageSize = 1, ActiveIndex = 0 };
            p.SqlFilter = xmlString;
            SelectItemParams param = StrUtil.DecodeParams(p.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            param.SheetType = "OO";
            param.OperId = Sess.User.ID;
            param.OperBranchId = Sess.User.OperBranchId;
            // The posted branch is a combined code; only its key part is used.
            param.BranchId = BaseUtil.DecodeKeyAsStr(operBranchId);
            string str_itemId = obj.QueryParam.FieldValue;
            // When the typed text resolves to exactly one row, the query matches that row's
            // barcode. Otherwise Share.GetValueToSql builds the clause from the raw text.
            DataTable dt = ItemBiz.Proxy.GetItemIdBarcode(str_itemId, false);
            if (dt.Rows.Count == 1)
            {
                param.SQL = string.Format(" and Item.Barcode = '{0}'", BaseUtil.VarToStr(dt.Rows[0]["Barcode"]).Replace("'", "''"));
            }
            else
            {
                param.SQL = Share.GetValueToSql(str_itemId, "cb");
            }
            return ItemBiz.Proxy.ListItemByProc(p.PagerInfo, param);
        }
        /// <summary>
        /// Columns are created without a type, so DataTable gives each one the string type. The
        /// names must match those written by GetItemBySheetType, which never sets FlowId.
        /// </summary>
        protected DataTable GetTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("FlowId");
            dt.Columns.Add("ItemId");
            dt.Columns.Add("Barcode");
            dt.Columns.Add("ItemName");
            dt.Columns.Add("UnitId");
            dt.Columns.Add("UnitName");
            dt.Columns.Add("Size");
            dt.Columns.Add("ActualQty");
            dt.Columns.Add("PieceQty");
            dt.Columns.Add("ActualPrice");
            dt.Columns.Add("SubAmt");
            dt.Columns.Add("SubTaxAmt");
            dt.Columns.Add("RetailPrice");
            dt.Columns.Add("RetailAmt");
            dt.Columns.Add("TaxRate");
            dt.Columns.Add("InTaxRate");
            dt.Columns.Add("RetailUnTaxAmt");
            dt.Columns.Add("ShelfLife");
            dt.Columns.Add("ProductionDate");
            dt.Columns.Add("ValidDate");
            dt.Columns.Add("StockQty");
            dt.Columns.Add("Memo");
            return dt;
        }
    }
}
