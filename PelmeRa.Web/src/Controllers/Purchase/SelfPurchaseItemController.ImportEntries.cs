/*
 * Turns uploaded import lines into an HTML preview table for item import and records each line's
 * outcome. GetUploadedEntryList normalizes the raw lines once: AddLength pads or trims each one to
 * the edit-column count, and GetItemInfo decodes fresh-code barcodes into barcode, weight and
 * price fields. RetrieveRowIndicator takes one line, gets its key through RetrievePkFromEntry,
 * looks up matching items and emits table rows marked skip, duplicate or confirm, with trailing
 * cells from RetrieveEmptyCols and DecorateProp. For each line it also stores an ItemEntryStatus
 * in EntryStatusDict and appends one row to ErrorItem. EditColList must be set before either step,
 * since both read its count.
 */
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
namespace PelmeRa.Web.Controllers.Purchase
{
    public partial class SelfPurchaseItemController : TreePageController<DeliveryItemZC>
    {
        /// <summary>
        /// Status per preview row, keyed by the zero-based row index; each RetrieveRowIndicator
        /// call writes its row's entry, so rebuilding a row replaces its earlier outcome. Created
        /// on first access.
        /// </summary>
        private Dictionary<int, ItemEntryStatus> EntryStatusDict
        {
            get
            {
                if (_entryStatusDict == null)
                {
                    _entryStatusDict = new Dictionary<int, ItemEntryStatus>();
                }
                return _entryStatusDict;
            }
        }

        /// <summary>
        /// Caches ItemBiz.Proxy on first use; RetrieveRowIndicator uses it for the key lookup.
        /// </summary>
        private ItemBiz ItemLoader
        {
            get
            {
                if (_itemLoader == null)
                {
                    _itemLoader = ItemBiz.Proxy;
                }
                return _itemLoader;
            }
        }

        /// <summary>
        /// Created empty on first access, so callers can add keys without a null check.
        /// </summary>
        private List<string> NotExistingKeyList
        {
            get
            {
                if (_notExistingKeyList == null)
                {
                    _notExistingKeyList = new List<string>();
                }
                return _notExistingKeyList;
            }
        }

        /// <summary>
        /// Created empty on first access, like NotExistingKeyList.
        /// </summary>
        private List<string> MultipleRowsKeyList
        {
            get
            {
                if (_multipleRowsKeyList == null)
                {
                    _multipleRowsKeyList = new List<string>();
                }
                return _multipleRowsKeyList;
            }
        }

        /// <summary>
        /// Compared against fixed page titles in RetrieveRowIndicator to decide which skip rules
        /// apply.
        /// </summary>
        public string PageTitle { get; set; }
        /// <summary>
        /// Its Count is the number of editable fields after the key: AddLength sizes each line to
        /// that many commas, and RetrieveEmptyCols emits that many trailing cells.
        /// </summary>
        public List<EditCols> EditColList { get; set; }
        /// <summary>
        /// When set, holds comma-separated parts, at least three, and the second names a branch
        /// used for the manage-scope check; a null, empty or "undefined" value skips that check.
        /// </summary>
        public string ImportParam { get; set; }

        /// <summary>
        /// Builds the preview HTML for one line and records its outcome. The number of matches for
        /// the key picks the branch: none gives one skip row, several give a group of radio-button
        /// rows to choose from, and exactly one runs the item through status, type and manage-scope
        /// filters to end as skip or confirm. Every path adds one row to ErrorItem and sets
        /// EntryStatusDict[rowIndex].
        /// </summary>
        private StringBuilder RetrieveRowIndicator(string entry, int rowIndex)
        {
            string title = PageTitle;
            string key = RetrievePkFromEntry(entry);
            // Returns one row per matching item with Id, Name, BarCode and ThirdPartyID columns;
            // the row count alone decides which branch below runs.
            DataTable tbl = ItemLoader.GetItemKeyIncludeThirdPartyId(key, true);
            // Placeholders: {0} rowspan, {1} one-based row number shown to the user, {2} icon
            // class, {3} tooltip message. The rowspan lets one number and icon cover every
            // candidate row of a duplicate key.
            string indicatorContent =
    @"
    	<td rowspan='{0}'><em>{1}</em></td>
        <td rowspan='{0}'><i class='{2}' title='{3}'></i></td>
";
            // Placeholders: {0} leading markup such as a radio button or the raw key, {1} label
            // text, {2} name, {3} barcode, {4} third-party id, {5} the element id the label points
            // to.
            string tdContent =
@"
        <td><p class='importingTdTit'>{0}<label for='{5}'>{1}</label></p></td>
        <td>{2}</td>
        <td>{3}</td>
        <td>{4}</td>";
            StringBuilder sb = new StringBuilder();
            if (tbl.Rows.Count == 0)//没有相符的条目
            {
                EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                // A 13- or 18-character key has the length of a fresh code; GetItemInfo hands back
                // the whole code as the barcode when it cannot match it to an item, so such keys
                // get the fresh-code error text instead of the not-found text.
                if (key.Length == 13 || key.Length == 18)
                {
                    sb.AppendFormat(indicatorContent, 1, rowIndex + 1, "imdeleteIco", "错误生鲜码，系统自动跳过。");
                }
                else
                {
                    sb.AppendFormat(indicatorContent, 1, rowIndex + 1, "imdeleteIco", "商品不存在，系统自动跳过。");
                }
                // The HTML-encoded key fills the first cell; label and item columns stay empty
                // because nothing matched.
                sb.AppendFormat(tdContent, HttpUtility.HtmlEncode(key), "", "", "", "", "");
                sb.Append(RetrieveEmptyCols(entry));
                sb.Append("</tr>");

                DataRow row = ErrorItem.NewRow();
                row["Status"] = "不存在";
                row["ItemId"] = "'" + key;
                ErrorItem.Rows.Add(row);
            }
            else if (tbl.Rows.Count > 1) //相符的条目不止一条, 需供用户选择
            {
                // Only the first candidate opens its tr with data-status and the indicator cells;
                // later candidates open plain trs, since the rowspan, set to the match count,
                // already covers them. Example: three matches for row 4 give three trs, the first
                // showing row number 5 with rowspan 3.
                sb.Append(string.Format("<tr data-row-index='{0}' data-status='duplicate' data-value=''>", rowIndex));
                sb.AppendFormat(indicatorContent, tbl.Rows.Count, rowIndex + 1, "imselectIco", "查询到多个匹配商品，请选择其中一个。");
                int innerIndex = 0;
                foreach (DataRow item in tbl.Rows)
                {
                    string itemId = BaseUtil.VarToStr(item["Id"]);
                    string itemName = HttpUtility.HtmlEncode(BaseUtil.VarToStr(item["Name"]));
                    string barCode = HttpUtility.HtmlEncode(BaseUtil.VarToStr(item["BarCode"]));
                    string thirdPartyId = HttpUtility.HtmlEncode(BaseUtil.VarToStr(item["ThirdPartyID"]));
                    // Unique per candidate, e.g. r_4_2 for the third match of row 4; it is the
                    // radio's id and the label's for target, so clicking the item id selects the
                    // radio.
                    string id = "r_" + rowIndex + "_" + innerIndex;
                    if (innerIndex > 0)
                    {
                        sb.Append(string.Format("<tr data-row-index='{0}'>", rowIndex));
                    }
                    // The item id is JavaScript-string encoded and then HTML encoded because it
                    // sits inside a quoted argument of an onclick attribute; all radios of one row
                    // share the name row_{rowIndex}, so only one can be checked.
                    sb.AppendFormat(tdContent,
                        string.Format("<input type='radio' id='{0}' onclick=\"onSelectItem('{2}','{1}');\" class='radioLeft' data-row-index='{1}' name='row_{1}' />", id, rowIndex, HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(itemId))),
                        HttpUtility.HtmlEncode(itemId), itemName, barCode, thirdPartyId, id);
                    // Each candidate row repeats the entry's own field cells.
                    sb.Append(RetrieveEmptyCols(entry));
                    sb.Append("</tr>");
                    innerIndex += 1;
                }
                // Recorded as Duplicate with empty id and barcode; the choice between candidates
                // is left to the page's onSelectItem handler. ErrorItem gets the key with a blank
                // status, as the single-match path does at the tp label.
                EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Duplicate, "", "");

                DataRow row = ErrorItem.NewRow();
                row["Status"] = " ";
                row["ItemId"] = "'" + key;
                ErrorItem.Rows.Add(row);
            }
            else if (tbl.Rows.Count == 1)
            {
                // Raw values go into the status record and the item load; the encoded copies go
                // into the HTML.
                DataRow row = tbl.Rows[0];
                string rawItemId = BaseUtil.VarToStr(row["Id"]);
                string rawBarCode = BaseUtil.VarToStr(row["BarCode"]);
                string itemId = HttpUtility.HtmlEncode(rawItemId);
                string itemName = HttpUtility.HtmlEncode(BaseUtil.VarToStr(row["Name"]));
                string barCode = HttpUtility.HtmlEncode(rawBarCode);
                string thirdPartyId = HttpUtility.HtmlEncode(BaseUtil.VarToStr(row["ThirdPartyID"]));
                // The filters below read flags from the full Item record rather than from the
                // lookup row.
                Item item = ItemBiz.Proxy.Load(rawItemId);
                // Checked in order, and the first that applies decides. ItemStatus "1" is skipped
                // only on the 智能采购 page, while "2" and "4" are skipped on every page. Each skip
                // records NotExisted with empty id and barcode, so skipped rows carry no value to
                // import.
                if (item.BulkItemFlag)
                {
                    sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    sb.AppendFormat(indicatorContent, 1, rowIndex + 1, "imdeleteIco", "商品是散装商品，系统自动跳过。");
                    // string.Format with an empty format ignores rowIndex and yields an empty
                    // string, so no radio or key precedes the item id in single-match rows.
                    sb.AppendFormat(tdContent, string.Format(""
                        , rowIndex), itemId, itemName, barCode, thirdPartyId, "");
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                }
                else if (item.ItemStatus == "1" && title == "智能采购")
                {
                    sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    sb.AppendFormat(indicatorContent, 1, rowIndex + 1, "imdeleteIco", "商品是停购商品，系统自动跳过。");
                    sb.AppendFormat(tdContent, string.Format(""
                        , rowIndex), itemId, itemName, barCode, thirdPartyId, "");
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                }
                else if (item.ItemStatus == "2")
                {
                    sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    sb.AppendFormat(indicatorContent, 1, rowIndex + 1, "imdeleteIco", "商品是淘汰商品，系统自动跳过。");
                    sb.AppendFormat(tdContent, string.Format(""
                        , rowIndex), itemId, itemName, barCode, thirdPartyId, "");
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                }
                else if (item.ItemStatus == "4")
                {
                    sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    sb.AppendFormat(indicatorContent, 1, rowIndex + 1, "imdeleteIco", "商品是停售商品，系统自动跳过。");
                    sb.AppendFormat(tdContent, string.Format(""
                        , rowIndex), itemId, itemName, barCode, thirdPartyId, "");
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                }
                else if (item.ServesItemFlag)//过滤服务类商品
                {
                    sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    sb.AppendFormat(indicatorContent, 1, rowIndex + 1, "imdeleteIco", "商品是服务类商品，系统自动跳过。");
                    sb.AppendFormat(tdContent, string.Format(""
                        , rowIndex), itemId, itemName, barCode, thirdPartyId, "");
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                }
                else//条目符合要求
                {
                    //联营不管库存商品过滤
                    if (item.SellWay.ToUpper() == "B" && !item.StockFlag)
                    {
                        // Reached only for items with SellWay "B" in any letter case and StockFlag
                        // false; on a listed title goto tp skips the remaining checks and closes
                        // the row.
                        if (title == "智能采购" || title == "采购订单" || title == "验收入库单" || title == "赠送入库单"
                            || title == "采购预退单" || title == "采购退货单" || title == "采购计划单" || title == "移仓单" || title == "库存调整单" || title == "物流模式定义")
                        {
                            sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                            sb.AppendFormat(indicatorContent, 1, rowIndex + 1, "imdeleteIco", "商品是联营不管库存商品，系统自动跳过。");
                            sb.AppendFormat(tdContent, string.Format(""
                                        , rowIndex), itemId, itemName, barCode, thirdPartyId, "");
                            EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                            goto tp;
                        }
                    }
                    //过滤有父商品的商品
                    if (!string.IsNullOrEmpty(item.ParentId))
                    {
                        // Items with a ParentId are skipped on this different title list; on other
                        // pages they fall through to the manage-scope check.
                        if (title == "采购订单" || title == "验收入库单" || title == "直配订单" || title == "赠送入库单"
                             || title == "采购预退单" || title == "采购退货单" || title == "调进货价单" || title == "询价单" || title == "智能采购")
                        {
                            sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                            sb.AppendFormat(indicatorContent, 1, rowIndex + 1, "imdeleteIco", "商品是等级子商品，系统自动跳过。");
                            sb.AppendFormat(tdContent, string.Format(""
                                        , rowIndex), itemId, itemName, barCode, thirdPartyId, "");
                            EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                            goto tp;
                        }
                    }
                    //是否经营过滤
                    if (this.ImportParam == null || this.ImportParam == "" || this.ImportParam == "undefined")
                    {
                        // With no import parameter there is no branch to check against, so the
                        // item is confirmed: data-value holds the encoded id and the status record
                        // the raw id and barcode.
                        sb.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, itemId));
                        sb.AppendFormat(indicatorContent, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                        sb.AppendFormat(tdContent, string.Format(""
                               , rowIndex), itemId, itemName, barCode, thirdPartyId, "");
                        EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, rawItemId, rawBarCode);
                    }
                    else
                    {
                        // With fewer than three comma-separated parts, reading param[1] or
                        // param[2] throws. A part containing ';' or equal to "null" is treated as
                        // empty; e.g. "D1,B7;B8,X" gives an empty branch id, so the item is
                        // confirmed without a scope check.
                        String[] param = ImportParam.Split(',');
                        string deptid = param[0];
                        string fatherid = param[1].IndexOf(';') > -1 ? "" : param[1];
                        if (fatherid == null || fatherid == "null")
                        {
                            fatherid = "";
                        }
                        string divisionid = param[2].IndexOf(';') > -1 ? "" : param[2];
                        if (divisionid == null || divisionid == "null")
                        {
                            divisionid = "";
                        }
                        //选择多个门店需要判断商品是否可经营
                        bool OperateByWareHouse = MiscBiz.Proxy.GetSystemValue("Purchase_Manage_ItemSup", "0") == "1" ? true : false;
                        if (OperateByWareHouse)
                        {
                            if (!string.IsNullOrEmpty(fatherid))
                            {
                                // A branch whose Property is "9" is swapped for its parent before
                                // ManageScope is read, so the scope comes from the parent branch.
                                if (BranchBiz.Proxy.Load(fatherid).Property == "9")
                                {
                                    fatherid = BranchBiz.Proxy.Load(fatherid).ParentId;
                                }
                                string managescope = BranchBiz.Proxy.Load(fatherid).ManageScope;
                                // A branch with no ManageScope sets no limit, so the item is
                                // confirmed.
                                if (string.IsNullOrEmpty(managescope))
                                {
                                    sb.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, itemId));
                                    sb.AppendFormat(indicatorContent, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                                    sb.AppendFormat(tdContent, string.Format(""
                                        , rowIndex), itemId, itemName, barCode, thirdPartyId, "");
                                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, rawItemId, rawBarCode);
                                }
                                else
                                {
                                    // Each scope row pairs an item id with a scope id; the item
                                    // passes when a row holds both its id and the branch's
                                    // ManageScope, compared after trimming. IsAdd stays true when
                                    // no row matches or the table is null or empty, and the row is
                                    // then skipped as outside the branch's scope.
                                    DataTable dt = BranchManageScopeBiz.Proxy.GetScopeByItem(item.Id);
                                    bool IsAdd = true;
                                    if (dt != null && dt.Rows.Count > 0)
                                    {
                                        for (int i = 0; i < dt.Rows.Count; i++)
                                        {
                                            if (dt.Rows[i]["itemid"].ToString().Trim() == item.Id && dt.Rows[i]["id"].ToString().Trim() == managescope)
                                            {
                                                sb.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, itemId));
                                                sb.AppendFormat(indicatorContent, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                                                sb.AppendFormat(tdContent, string.Format(""
                                         , rowIndex), itemId, itemName, barCode, thirdPartyId, "");
                                                EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, rawItemId, rawBarCode);
                                                IsAdd = false;
                                            }
                                        }
                                    }
                                    if (IsAdd)
                                    {
                                        sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                                        sb.AppendFormat(indicatorContent, 1, rowIndex + 1, "imdeleteIco", "商品不在门店经营内，系统自动跳过。");
                                        sb.AppendFormat(tdContent, string.Format(""
                                            , rowIndex), itemId, itemName, barCode, thirdPartyId, "");
                                        EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                                    }
                                }
                            }
                            else
                            {
                                sb.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, itemId));
                                sb.AppendFormat(indicatorContent, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                                sb.AppendFormat(tdContent, string.Format(""
                                     , rowIndex), itemId, itemName, barCode, thirdPartyId, "");
                                EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, rawItemId, rawBarCode);
                            }
                        }
                        else
                        {
                            // Same flow as the branch above, matching scope rows against
                            // rawItemId.
                            if (!string.IsNullOrEmpty(fatherid))
                            {
                                if (BranchBiz.Proxy.Load(fatherid).Property == "9")
                                {
                                    fatherid = BranchBiz.Proxy.Load(fatherid).ParentId;
                                }
                                string managescope = BranchBiz.Proxy.Load(fatherid).ManageScope;
                                if (string.IsNullOrEmpty(managescope))
                                {
                                    sb.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, itemId));
                                    sb.AppendFormat(indicatorContent, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                                    sb.AppendFormat(tdContent, string.Format(""
                                      , rowIndex), itemId, itemName, barCode, thirdPartyId, "");
                                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, rawItemId, rawBarCode);
                                }
                                else
                                {
                                    DataTable dt = BranchManageScopeBiz.Proxy.GetScopeByItem(item.Id);
                                    bool IsAdd = true;
                                    if (dt != null && dt.Rows.Count > 0)
                                    {
                                        for (int i = 0; i < dt.Rows.Count; i++)
                                        {
                                            if (dt.Rows[i]["itemid"].ToString().Trim() == rawItemId && dt.Rows[i]["id"].ToString().Trim() == managescope)
                                            {
                                                sb.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, itemId));
                                                sb.AppendFormat(indicatorContent, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                                                sb.AppendFormat(tdContent, string.Format(""
                                           , rowIndex), itemId, itemName, barCode, thirdPartyId, "");
                                                EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, rawItemId, rawBarCode);
                                                IsAdd = false;
                                            }
                                        }
                                    }
                                    if (IsAdd)
                                    {
                                        sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                                        sb.AppendFormat(indicatorContent, 1, rowIndex + 1, "imdeleteIco", "商品不在门店经营内，系统自动跳过。");
                                        sb.AppendFormat(tdContent, string.Format(""
                                            , rowIndex), itemId, itemName, barCode, thirdPartyId, "");
                                        EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                                    }
                                }
                            }
                            else
                            {
                                sb.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, itemId));
                                sb.AppendFormat(indicatorContent, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                                sb.AppendFormat(tdContent, string.Format(""
                                     , rowIndex), itemId, itemName, barCode, thirdPartyId, "");
                                EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, rawItemId, rawBarCode);
                            }
                        }
                    }
                }
            // Shared tail for every single-match outcome, including the goto jumps: appends the
            // entry's field cells, closes the tr and logs the key in ErrorItem with a blank
            // status.
            tp:
                sb.Append(RetrieveEmptyCols(entry));
                sb.Append("</tr>");
                DataRow rowTp = ErrorItem.NewRow();
                rowTp["Status"] = " ";
                rowTp["ItemId"] = "'" + key;
                ErrorItem.Rows.Add(rowTp);
            }
            return sb;
        }

        /// <summary>
        /// Emits one cell per field after the key, then adds EditColList.Count - parts.Length + 1
        /// empty cells, so an entry with no more fields after the key than edit columns ends with
        /// exactly EditColList.Count cells. Example: 3 edit columns and "A,5" give a cell for 5
        /// plus two &amp;nbsp; cells; a line already sized by AddLength gets no padding.
        /// </summary>
        private string RetrieveEmptyCols(string entry)
        {
            StringBuilder sb = new StringBuilder();
            string[] parts = entry.Split(',');
            foreach (string prop in parts.Skip(1))
            {
                sb.Append(DecorateProp(prop));
            }
            for (int i = 0; i <= EditColList.Count - parts.Length; i++)
            {
                sb.Append(DecorateProp(""));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Matches dot, comma, single quote, space and double quote, all stripped from the key.
        /// </summary>
        private static readonly Regex REG_ILLEGAL_REPLACEMENT =
            new Regex(@"[.\,' ""]");
        /// <summary>
        /// Returns the lookup key from the first comma field. Backticks become commas, which the
        /// regex then removes with the other listed characters, and the rest is split on '#'. A key
        /// without '#' is returned as is. For a '#'-joined key the last comma field chooses: digits
        /// index a segment, e.g. "A#B,x,1" gives "B"; other non-empty text gives the literal
        /// "itemid"; an empty last field gives "". An index past the last segment, or too large for
        /// int, throws.
        /// </summary>
        private string RetrievePkFromEntry(string entry)
        {
            string[] parts = entry.Split(',');
            if (parts.Length == 0)
            {
                return "";
            }
            string[] entryKeyParts = REG_ILLEGAL_REPLACEMENT.Replace(parts[0].Replace('`', ','), "").Split('#');
            if (entryKeyParts.Length == 1)
            {
                return entryKeyParts[0];
            }
            if (parts[parts.Length - 1].ToString() != "") //对拼装式的条目键进行键值判断
            {
                if (Regex.IsMatch(parts[parts.Length - 1], "^[0-9]+$"))
                    return entryKeyParts[int.Parse(parts[parts.Length - 1])];
                return "itemid";
            }
            return "";
        }

        /// <summary>
        /// Null yields no cell; an empty string yields a cell holding &amp;nbsp;; other text is
        /// HTML-encoded into the cell.
        /// </summary>
        private string DecorateProp(string prop)
        {
            if (prop == null)
            {
                return "";
            }
            return string.Format(@"<td>{0}</td>", string.IsNullOrEmpty(prop) ? "&nbsp;" : HttpUtility.HtmlEncode(prop));
        }

        /// <summary>
        /// Sizes an entry to exactly EditColList.Count commas, the key plus one field per edit
        /// column: short entries get trailing commas, long ones lose fields from the end. Example
        /// with 3 columns: "A,1" becomes "A,1,," and "A,1,2,3,4" becomes "A,1,2,3".
        /// </summary>
        private string AddLength(string entry)
        {
            string shortcode = "";
            int k = EditColList.Count;
            // Counts commas, so count + 1 is the number of fields including the key.
            int count = Regex.Matches(entry, ",").Count;
            if (k > count)
            {
                shortcode = entry;
                for (int j = 0; j < k - count; ++j)
                {
                    shortcode += ",";
                }
            }
            else if (k == count)
            {
                shortcode = entry;
            }
            else if (k < count)
            {
                List<string> arr = entry.Split(',').ToList<String>();
                // The split gives count + 1 items at indexes 0..count; removing from index count
                // down to k + 1 keeps indexes 0..k.
                for (int i = count; i > k; i--)
                {
                    arr.RemoveAt(i);
                }
                shortcode = string.Join(",", arr.ToArray());
            }
            return shortcode;
        }

        //处理带重量和金额的生鲜码
        public Dictionary<string, string> GetItemInfo(string strItemNo)
        {
            // Decodes a fresh code laid out as a 2-character mark, a 5-character item number, a
            // 5-digit weight and, in 18-character codes, a 5-digit price. Example: "2212345012345"
            // with mark 22 gives item number 12345 and weight 01.234. Input shorter than 2
            // characters, or shorter than 12 once the mark matches, makes Substring throw.
            int cmId = 2;
            int cmItemno = 5;
            int cmWeight = 5;
            int cmProc = 5;
            string cvItemWeight = "0";
            string cvItemPrice = "0";
            string cvItemNo = string.Empty;
            string gcode = string.Empty;
            // Default mark, replaced by the trimmed Fresh_BarCode_Mark setting when that setting
            // has a non-empty value.
            string cFreshCodeMark = "22";        //生鲜系统参数设置
            SysSetting sysSet = SysSettingBiz.Proxy.Load("Fresh_BarCode_Mark");
            if (sysSet != null && !string.IsNullOrEmpty(sysSet.Value))
            {
                cFreshCodeMark = sysSet.Value.Trim();
            }

            Dictionary<string, string> dic = new Dictionary<string, string>();
            // The first two characters are compared with the mark.
            gcode = strItemNo.Substring(0, cmId);

            if (!string.IsNullOrEmpty(gcode) && gcode == cFreshCodeMark)
            {
                cvItemNo = strItemNo.Substring(cmId, cmItemno);
                cvItemWeight = strItemNo.Substring(cmId + cmItemno, cmWeight);
                // The weight always gets three decimals: "01234" becomes "01.234".
                cvItemWeight = cvItemWeight.Substring(0, 2) + "." + cvItemWeight.Substring(2, 3);
                // The price is read only from 18-character codes and only when Fresh_Money_Decimal
                // has a value; otherwise it stays "0".
                if (strItemNo.Length == 18)
                {
                    SysSetting setting = SysSettingBiz.Proxy.Load("Fresh_Money_Decimal");
                    if (setting != null && !string.IsNullOrWhiteSpace(setting.Value))
                    {
                        int ptDecm = BaseUtil.VarToInt(setting.Value);
                        cvItemPrice = strItemNo.Substring(cmId + cmItemno + cmWeight, cmProc);
                        // The setting gives how many trailing digits are decimals, e.g. "00550"
                        // with 2 becomes "005.50"; a value above 5 or below 0 makes Substring
                        // throw.
                        cvItemPrice = cvItemPrice.Substring(0, cvItemPrice.Length - ptDecm) + "." + cvItemPrice.Substring(cvItemPrice.Length - ptDecm, ptDecm);
                    }
                }
            }
            dic.Add("ItemBarcode", cvItemNo);
            dic.Add("ItemWeight", cvItemWeight);
            dic.Add("ItemPrice", cvItemPrice);
            //判断条码与编辑是否一致，如果不一致，则按录入的条码处理
            Item _item = ItemBiz.Proxy.LoadByBarcode(dic["ItemBarcode"].Trim());
            // Falls back to the raw code with zero weight and price when the decoded number finds
            // no item, or the item has ValuationFlag "0" or a non-null ParentId; a non-matching
            // mark leaves the number empty before this lookup.
            if (_item == null || _item.ValuationFlag == "0" || _item.ParentId != null)
            {
                dic["ItemBarcode"] = strItemNo;
                dic["ItemWeight"] = "0";
                dic["ItemPrice"] = "0";
            }
            return dic;
        }
        public bool NeedRefreshEntryPkList
        {
            get
            {
                return needRefreshEntryPkList;
            }
            private set
            {
                needRefreshEntryPkList = value;
            }
        }
        /// <summary>
        /// Filled once by GetUploadedEntryList and reused on later calls.
        /// </summary>
        private List<string> uploadedEntryList = new List<string>();
        /// <summary>
        /// Builds the normalized list on the first call that finds the cache empty and gets a
        /// non-null list; later calls return the cached list and ignore their argument, while an
        /// empty input leaves the cache empty for the next call. Each line is sized by AddLength; a
        /// line whose first two characters equal the Fresh_BarCode_Mark setting and whose key is 13
        /// or 18 characters is rebuilt from GetItemInfo, and every other line is kept as sized.
        /// </summary>
        public List<string> GetUploadedEntryList(List<string> uploadedEntrys)
        {
            if (uploadedEntryList.Count == 0 && uploadedEntrys != null)
            {
                foreach (var entry in uploadedEntrys)
                {
                    string shortcode = AddLength(entry);
                    // Loaded again for every line; the mark test runs only when the setting exists
                    // and the sized line has at least two characters.
                    SysSetting sysSet = SysSettingBiz.Proxy.Load("Fresh_BarCode_Mark");
                    if (sysSet != null && shortcode.Length > 1)
                    {
                        string gcode = shortcode.Substring(0, 2);
                        if (sysSet.Value.Trim() == gcode)
                        {
                            if (shortcode.Split(',')[0].Length == 13 || shortcode.Split(',')[0].Length == 18)
                            {
                                Dictionary<string, string> dic = GetItemInfo(shortcode.Split(',')[0]);
                                if (shortcode.Split(',')[0].Length == 13)
                                {
                                    // A 13-character code becomes "barcode,weight" with the weight
                                    // formatted to four decimals; the rebuilt line drops the
                                    // entry's other fields and is not resized by AddLength.
                                    string strShortCode = dic["ItemBarcode"] + ',' + BaseUtil.VarToFloat(dic["ItemWeight"]).ToString("f4");
                                    uploadedEntryList.Add(strShortCode);
                                }
                                else if (shortcode.Split(',')[0].Length == 18)
                                {
                                    // An 18-character code adds the price, also formatted to four
                                    // decimals.
                                    string strShortCode = dic["ItemBarcode"] + ',' + BaseUtil.VarToFloat(dic["ItemWeight"]).ToString("f4") + ',' + BaseUtil.VarToFloat(dic["ItemPrice"]).ToString("f4");
                                    uploadedEntryList.Add(strShortCode);
                                }
                            }
                            else
                            {
                                uploadedEntryList.Add(shortcode);
                            }
                        }
                        else
                        {
                            uploadedEntryList.Add(shortcode);
                        }

                    }
                    else
                    {
                        uploadedEntryList.Add(shortcode);
                    }
                }
            }
            return uploadedEntryList;
        }
        private StringBuilder StringBuilderForPreview { get; set; }
    }
}
