/*
 * Builds the HTML preview shown before uploaded item entries are imported. Each entry is a
 * comma-separated line: its first column holds the item key and the remaining columns line up with
 * EditColList. Entries are matched against item data either in one batch (ViewHtml, through a
 * temporary table and a single check query) or one at a time (RetrieveRowIndicator). Each entry is
 * rendered as a table row marked confirm, duplicate (with a radio button per candidate) or skip.
 * Both paths record each entry's outcome in EntryStatusDict, keyed by zero-based row index, and
 * append a row to ErrorItem; ReBindEntryStatusDict then stores that dictionary in the session.
 * RetrieveTitleRow supplies the header in the same column order, and IsImportItem separately
 * decides whether a chosen item may be imported for the current page title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using PelmeRa.Bll;
using PelmeRa.Model;
using ZalvoRa.Core;
using Newtonsoft.Json;
using System.Data;
using System.Text;
using PelmeRa.Web.Models;
using PelmeRa.Web.Global;
using PelmeRa.Web.Controllers.Page;

namespace PelmeRa.Web.Controllers.Stock
{
    public partial class ItemShelfController : TreePageController<ItemShelf>
    {

        #region 创建临时表格内容
        /// <summary>
        /// 创建临时表格内容
        /// </summary>
        private string ViewHtml(List<string> UploadedEntryList)
        {
            // ImportParam must split into at least seven comma-separated values. Positions 0 to 5
            // go to the check query as strings and position 6 as a number, so a shorter value
            // throws IndexOutOfRangeException.
            string[] ParamArray = ImportParam.ToString().Split(',');
            // Collects one insert per uploaded entry into a single SQL batch. FlowId is the
            // entry's one-based position, and that is how query results are mapped back to their
            // entry.
            StringBuilder sbuilder = new StringBuilder();
            for (int i = 0; i < UploadedEntryList.Count; i++)
            {
                string key = RetrievePkFromEntry(UploadedEntryList[i]);
                // Single quotes in the key are doubled so the key stays one SQL string literal;
                // for example, O'Brien is written as 'O''Brien'.
                sbuilder.Append(" insert into TempImportItem(FlowId,Id,Barcode) values(" + (i + 1).ToString() + ",'" + key.Replace("'", "''") + "',''); ");
            }

            // Fills the temporary table in one call. The check query below receives no entry keys
            // directly, only ImportParam values and the user's ID and branch.
            ItemLoader.CreateTempTable(sbuilder.ToString());

            // First two cells of an entry, the sequence number and the status icon: {0} is the
            // rowspan, {1} the one-based number, {2} the icon class and {3} the tooltip text.
            string rowIndicatorTempl = @"
    	<td rowspan='{0}'><em>{1}</em></td>
        <td rowspan='{0}'><i class='{2}' title='{3}'></i></td>";

            // The four item cells: {0} is an optional radio button placed before the item id
            // label, {1} the item id, {2} the name, {3} the barcode, {4} the third-party code and
            // {5} the radio id the label points to. Without a radio, {0} and {5} are empty.
            string rowPropTempl = @"
        <td><p class='importingTdTit'>{0}<label for='{5}'>{1}</label></p></td>
        <td>{2}</td>
        <td>{3}</td>
        <td>{4}</td>";
            StringBuilder entriesHtml = new StringBuilder();
            // Result rows must come grouped by entry, with Counts on a group's first row giving
            // how many candidate rows the entry has. The loop below relies on this grouping when
            // it jumps over a duplicate group.
            DataTable dt = ItemLoader.GetItemCheckImportList(BaseUtil.VarToStr(ParamArray[0]), Sess.User.ID, Sess.User.OperBranchId, BaseUtil.VarToStr(ParamArray[1]), BaseUtil.VarToStr(ParamArray[2]), BaseUtil.VarToStr(ParamArray[3]), BaseUtil.VarToStr(ParamArray[4]), BaseUtil.VarToStr(ParamArray[5]), BaseUtil.VarToFloat(ParamArray[6]));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // FlowId is one-based, so subtracting one gives both the index into
                // UploadedEntryList and the EntryStatusDict key. For example, FlowId 3 maps to
                // entry index 2, which is displayed as row number 3.
                int rowIndex =BaseUtil.VarToInt(dt.Rows[i]["FlowId"].ToString()) - 1;
                string oriId = BaseUtil.VarToStr(dt.Rows[i]["Id"].ToString());
                string itemId = BaseUtil.VarToStr(dt.Rows[i]["ItemId"].ToString());
                string itemName = BaseUtil.VarToStr(dt.Rows[i]["name"].ToString());
                string barCode = BaseUtil.VarToStr(dt.Rows[i]["barcode"].ToString());
                string thirdPartyId = BaseUtil.VarToStr(dt.Rows[i]["thirdPartyId"].ToString());
                int number = BaseUtil.VarToInt(dt.Rows[i]["Counts"].ToString());
                // Exactly one match with a non-empty item id. The entry is shown as skipped when
                // the row's Iscontinue flag is "1", otherwise as confirmed.
                if (number == 1 && itemId != "")
                {
                    // Skipped rows use the query's Message column as the tooltip and are recorded
                    // as NoShow, with no item id or barcode.
                    if (BaseUtil.VarToStr(dt.Rows[i]["Iscontinue"].ToString()) == "1")
                    {
                        entriesHtml.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                        entriesHtml.AppendFormat(rowIndicatorTempl, 1, rowIndex + 1, "imdeleteIco", BaseUtil.VarToStr(dt.Rows[i]["Message"].ToString()));
                        // string.Format("", rowIndex) always yields an empty string, so no radio
                        // button is rendered for a single match.
                        entriesHtml.AppendFormat(rowPropTempl, string.Format("", rowIndex), HttpUtility.HtmlEncode(itemId), HttpUtility.HtmlEncode(itemName), HttpUtility.HtmlEncode(barCode), HttpUtility.HtmlEncode(thirdPartyId), "");
                        this.EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NoShow, "", "");
                    }
                    else
                    {
                        // The confirm row carries the matched item id in data-value, HTML-encoded
                        // because it sits inside a quoted attribute.
                        entriesHtml.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, HttpUtility.HtmlEncode(itemId)));
                        entriesHtml.AppendFormat(rowIndicatorTempl, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                        entriesHtml.AppendFormat(rowPropTempl, string.Format("", rowIndex), HttpUtility.HtmlEncode(itemId), HttpUtility.HtmlEncode(itemName), HttpUtility.HtmlEncode(barCode), HttpUtility.HtmlEncode(thirdPartyId), "");
                        // In this loop, Confirmed is the only status that stores an item id and a
                        // barcode for the entry.
                        this.EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, itemId, barCode);
                    }
                    // Appends the entry's own extra columns (everything after the key), padded to
                    // the EditColList width, so every row is as wide as the header.
                    entriesHtml.Append(this.RetrieveEmptyCols(UploadedEntryList[rowIndex]));
                    entriesHtml.Append("</tr>");
                    // Every matched entry, whether skipped or confirmed, adds an ErrorItem row
                    // with a blank status; its item id is prefixed with an apostrophe.
                    DataRow row = ErrorItem.NewRow();
                    row["Status"] = " ";
                    row["ItemId"] = "'" + oriId;
                    ErrorItem.Rows.Add(row);
                }
                //重复
                else if (number > 1 && itemId != "")
                {
                    // Several candidates. The first candidate shares the row that opens with the
                    // sequence and status cells, whose rowspan is the candidate count. Each
                    // further candidate opens its own row with the same data-row-index.
                    StringBuilder duplicateEntryHtml = new StringBuilder();
                    duplicateEntryHtml.Append(string.Format("<tr data-row-index='{0}' data-status='duplicate' data-value=''>", rowIndex));
                    duplicateEntryHtml.AppendFormat(rowIndicatorTempl, number, rowIndex + 1, "imselectIco", "查询到多个匹配商品，请选择其中一个。");
                    // duplicateRadioIndex counts the candidates actually shown and lastValidRow
                    // remembers the last of them, so the group can be collapsed afterwards if only
                    // zero or one remains.
                    int duplicateRadioIndex = 0;
                    int lastValidRow = i;
                    // Walks the whole group, result rows i through i + number - 1. Rows with
                    // Iscontinue "1" are left out of the choice.
                    for (var j = i; j < i + number; j++)
                    {
                       if (BaseUtil.VarToStr(dt.Rows[j]["Iscontinue"].ToString()) == "1")
                       {
                       }
                       else
                       {

                           string innerItemId = dt.Rows[j]["ItemId"].ToString();
                           string innerItemName = dt.Rows[j]["name"].ToString();
                           string innerBarCode = dt.Rows[j]["barcode"].ToString();
                           string innerthirdPartyId = dt.Rows[j]["thirdPartyId"].ToString();
                           // Radio ids take the form r_{row}_{n}; for example, r_4_1 is the second
                           // candidate of entry index 4. All radios of one entry share the name
                           // row_{row}, so only one can be checked.
                           string duplicateRadioId = string.Format("r_{0}_{1}", rowIndex, duplicateRadioIndex);
                           if (duplicateRadioIndex > 0)
                           {
                               duplicateEntryHtml.Append(string.Format("<tr data-row-index='{0}'>", rowIndex));
                           }
                           // The item id is JavaScript-string-encoded and then HTML-encoded,
                           // because it becomes a quoted argument of onSelectItem inside an
                           // onclick attribute. The row index is passed as the second argument.
                           duplicateEntryHtml.AppendFormat(rowPropTempl, string.Format("<input type='radio' id='{0}' onclick=\"onSelectItem('{2}','{1}');\" class='radioLeft' data-row-index='{1}' name='row_{1}' />", duplicateRadioId, rowIndex, HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(innerItemId))), HttpUtility.HtmlEncode(innerItemId), HttpUtility.HtmlEncode(innerItemName), HttpUtility.HtmlEncode(innerBarCode), HttpUtility.HtmlEncode(innerthirdPartyId), duplicateRadioId);
                           duplicateEntryHtml.Append(this.RetrieveEmptyCols(UploadedEntryList[rowIndex]));
                           duplicateEntryHtml.Append("</tr>");
                           duplicateRadioIndex++;
                           lastValidRow = j;
                       }
                    }
                    // The status is provisionally Duplicate. The two checks below replace both the
                    // HTML and this status when filtering leaves zero or one candidate.
                    this.EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Duplicate, "", "");
                    // No candidate remains. The whole group collapses to a single skip row built
                    // from the group's first row and its Message, and is recorded as NoShow.
                    if (duplicateRadioIndex == 0)
                    {
                        duplicateEntryHtml = new StringBuilder();
                        duplicateEntryHtml.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                        duplicateEntryHtml.AppendFormat(rowIndicatorTempl, 1, rowIndex + 1, "imdeleteIco", BaseUtil.VarToStr(dt.Rows[i]["Message"].ToString()));
                        duplicateEntryHtml.AppendFormat(rowPropTempl, string.Format("", rowIndex), HttpUtility.HtmlEncode(itemId), HttpUtility.HtmlEncode(itemName), HttpUtility.HtmlEncode(barCode), HttpUtility.HtmlEncode(thirdPartyId), "");
                        this.EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NoShow, "", "");
                        duplicateEntryHtml.Append(this.RetrieveEmptyCols(UploadedEntryList[rowIndex]));
                        duplicateEntryHtml.Append("</tr>");
                    }
                    // Exactly one candidate remains, and it is shown as a plain confirmed row
                    // taken from lastValidRow. For example, three matches of which two have
                    // Iscontinue "1" end up looking like a single match.
                    if (duplicateRadioIndex == 1)
                    {
                        itemId = BaseUtil.VarToStr(dt.Rows[lastValidRow]["ItemId"].ToString());
                        itemName = BaseUtil.VarToStr(dt.Rows[lastValidRow]["name"].ToString());
                        barCode = BaseUtil.VarToStr(dt.Rows[lastValidRow]["barcode"].ToString());
                        thirdPartyId = BaseUtil.VarToStr(dt.Rows[lastValidRow]["thirdPartyId"].ToString());
                        duplicateEntryHtml = new StringBuilder();
                        duplicateEntryHtml.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, HttpUtility.HtmlEncode(itemId)));
                        duplicateEntryHtml.AppendFormat(rowIndicatorTempl, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                        duplicateEntryHtml.AppendFormat(rowPropTempl, string.Format("", rowIndex), HttpUtility.HtmlEncode(itemId), HttpUtility.HtmlEncode(itemName), HttpUtility.HtmlEncode(barCode), HttpUtility.HtmlEncode(thirdPartyId), "");
                        this.EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, itemId, barCode);
                        duplicateEntryHtml.Append(this.RetrieveEmptyCols(UploadedEntryList[rowIndex]));
                        duplicateEntryHtml.Append("</tr>");
                    }
                    entriesHtml.Append(duplicateEntryHtml.ToString());
                    // Moves i to the last row of the group so the loop's i++ lands on the next
                    // entry's first row. For example, i = 5 with number = 3 sets i to 7, and the
                    // next pass reads row 8.
                    i = i + number - 1;
                    DataRow row = ErrorItem.NewRow();
                    row["Status"] = " ";
                    row["ItemId"] = "'" + oriId;
                    ErrorItem.Rows.Add(row);
                }
                //不存在
                else
                {
                    // No usable match (any other count, or an empty item id). The entry is shown
                    // with only its key and recorded as NotExisted.
                    this.EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                    entriesHtml.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    // Keys of length 13 or 18 get the wrong-fresh-code message and any other
                    // length gets the item-not-found message; both are skipped.
                    if (oriId.Length == 13 || oriId.Length == 18)
                    {
                        entriesHtml.AppendFormat(rowIndicatorTempl, 1, rowIndex + 1, "imdeleteIco", "错误生鲜码，系统自动跳过。");
                    }
                    else
                    {
                        entriesHtml.AppendFormat(rowIndicatorTempl, 1, rowIndex + 1, "imdeleteIco", "商品不存在，系统自动跳过。");
                    }
                    // The raw key fills the radio slot of the template, so it appears just before
                    // an empty label.
                    entriesHtml.AppendFormat(rowPropTempl, HttpUtility.HtmlEncode(oriId), "", "", "", "", "");
                    entriesHtml.Append(this.RetrieveEmptyCols(UploadedEntryList[rowIndex]));
                    entriesHtml.Append("</tr>");
                    // Unlike matched entries, these ErrorItem rows carry the "不存在" status text.
                    DataRow dr = ErrorItem.NewRow();
                    dr["Status"] = "不存在";
                    dr["ItemId"] = "'" + oriId;
                    ErrorItem.Rows.Add(dr);
                }
            }

            return entriesHtml.ToString();
        }
        /// <summary>
        /// Builds the header cells in the order the row builders emit them: six fixed columns for
        /// the two indicator cells and four item cells, then one column per EditColList entry using
        /// its title. Any change here must be matched in rowIndicatorTempl, rowPropTempl and
        /// RetrieveEmptyCols.
        /// </summary>
        private string RetrieveTitleRow()
        {
            StringBuilder sTitle = new StringBuilder(@"
    	<th width='40px'>序号</th>
        <th width='40px'>状态</th>
        <th width='110px'>商品编号</th>
        <th width='110px'>商品名称</th>
        <th width='110px'>国际条码</th>
        <th width='110px'>第三方编码</th>");

            foreach (var entryCol in this.EditColList)
            {
                sTitle.AppendFormat("<th width='auto'>{0}</th>", entryCol.title);
            }
            return sTitle.ToString();
        }

        /// <summary>
        /// 处理每行的显示状态
        /// </summary>
        /// <param name="entry">条目内容</param>
        /// <param name="rowIndex">行数</param>
        /// <returns>html字符串</returns>
        private StringBuilder DecorateEntryForPreview(string entry, int rowIndex)
        {
            // A null or empty entry produces an empty builder and leaves EntryStatusDict and
            // ErrorItem untouched, so that row index gets no status entry.
            if (string.IsNullOrEmpty(entry))
            {
                return new StringBuilder();
            }

            return this.RetrieveRowIndicator(entry, rowIndex);
        }

        //重新绑定状态缓存数组
        private void ReBindEntryStatusDict()
        {
            // Writes EntryStatusDict into the session under ENTRY_STATUS_SESS_ID, so it belongs
            // after the row builders have filled the dictionary.
            this.SessionExt().Set(ENTRY_STATUS_SESS_ID, this.EntryStatusDict);
        }

        /// <summary>
        /// 取每行开头的显示，正常/删除/选择
        /// </summary>
        private StringBuilder RetrieveRowIndicator(string entry, int rowIndex)
        {
            // Per-entry counterpart of ViewHtml. It does one lookup by key, with third-party ids
            // included, and then the page title decides which single matches are skipped.
            string pagetitle = this.PageTitle;
            string key = this.RetrievePkFromEntry(entry);
            // One query per entry; the columns read below are Id, Name, BarCode and ThirdPartyID.
            DataTable imatches = ItemLoader.GetItemKeyIncludeThirdPartyId(key, true);

            const string rowIndicatorTempl = @"
    	<td rowspan='{0}'><em>{1}</em></td>
        <td rowspan='{0}'><i class='{2}' title='{3}'></i></td>
";

            const string rowPropTempl = @"
        <td><p class='importingTdTit'>{0}<label for='{5}'>{1}</label></p></td>
        <td>{2}</td>
        <td>{3}</td>
        <td>{4}</td>";
            StringBuilder entriesHtml = new StringBuilder();
            // No match produces the same skip row, NotExisted status and "不存在" ErrorItem row as
            // the batch path.
            if (imatches.Rows.Count == 0)
            {
                this.EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                entriesHtml.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                if (key.Length == 13 || key.Length == 18)
                {
                    entriesHtml.AppendFormat(rowIndicatorTempl, 1, rowIndex + 1, "imdeleteIco", "错误生鲜码，系统自动跳过。");
                }
                else
                {
                    entriesHtml.AppendFormat(rowIndicatorTempl, 1, rowIndex + 1, "imdeleteIco", "商品不存在，系统自动跳过。");
                }
                entriesHtml.AppendFormat(rowPropTempl, HttpUtility.HtmlEncode(key), "", "", "", "", "");
                entriesHtml.Append(this.RetrieveEmptyCols(entry));
                entriesHtml.Append("</tr>");
                DataRow dr = ErrorItem.NewRow();
                dr["Status"] = "不存在";
                dr["ItemId"] = "'" + key;
                ErrorItem.Rows.Add(dr);
            }
            else if (imatches.Rows.Count > 1)
            {
                entriesHtml.Append(string.Format("<tr data-row-index='{0}' data-status='duplicate' data-value=''>", rowIndex));
                // The indicator cells span all candidates, because every candidate is shown here
                // without any filtering.
                entriesHtml.AppendFormat(rowIndicatorTempl, imatches.Rows.Count, rowIndex + 1, "imselectIco", "查询到多个匹配商品，请选择其中一个。");
                int radioIndex = 0;
                foreach (DataRow ki in imatches.Rows)
                {
                    string _id = BaseUtil.VarToStr(ki["Id"]);
                    string _name = BaseUtil.VarToStr(ki["Name"]);
                    string _barcode = BaseUtil.VarToStr(ki["BarCode"]);
                    string _thirdpartyid = BaseUtil.VarToStr(ki["ThirdPartyID"]);
                    string radioId = string.Format("r_{0}_{1}", rowIndex, radioIndex);
                    if (radioIndex > 0)
                    {
                        entriesHtml.Append(string.Format("<tr data-row-index='{0}'>", rowIndex));
                    }
                    // Each candidate gets a radio button whose onclick passes its item id and the
                    // row index, using the same id and name scheme as ViewHtml.
                    entriesHtml.AppendFormat(rowPropTempl, string.Format("<input type='radio' id='{0}' onclick=\"onSelectItem('{2}','{1}');\" class='radioLeft' data-row-index='{1}' name='row_{1}' />", radioId, rowIndex, _id), _id, _name, _barcode, _thirdpartyid, radioId);
                    entriesHtml.Append(this.RetrieveEmptyCols(entry));
                    entriesHtml.Append("</tr>");
                    radioIndex++;
                }
                // Duplicate is recorded with no item id; the choice made through the radio buttons
                // is not stored by this method.
                this.EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Duplicate, "", "");
                DataRow row = ErrorItem.NewRow();
                row["Status"] = " ";
                row["ItemId"] = "'" + key;
                ErrorItem.Rows.Add(row);
            }
            else
            {
                DataRow ki = imatches.Rows[0];
                string _id = BaseUtil.VarToStr(ki["Id"]);
                string _name = BaseUtil.VarToStr(ki["Name"]);
                string _barcode = BaseUtil.VarToStr(ki["BarCode"]);
                string _thirdpartyid = BaseUtil.VarToStr(ki["ThirdPartyID"]);

                //禁止
                Item entity = EntityBiz<ItemBiz, Item>.Proxy.Load(_id);
                // The entity is loaded by the matched id and the rules run in order, with the
                // first applicable one winning; for example, a bulk item that also has status "2"
                // is reported as bulk. Status "2" items are skipped except on the two stock-count
                // page titles, and status "4" items only on the "商品陈列" page.
                if (entity.BulkItemFlag)
                {
                    entriesHtml.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    entriesHtml.AppendFormat(rowIndicatorTempl, 1, rowIndex + 1, "imdeleteIco", "商品是散装商品，系统自动跳过。");
                    entriesHtml.AppendFormat(rowPropTempl, string.Format("", rowIndex), _id, _name, _barcode, _thirdpartyid, "");
                    // Every rule-based skip here is recorded as NotExisted, the same status as an
                    // unknown key, rather than NoShow as in the batch path.
                    this.EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                }
                else if (entity.ItemStatus == "2" && pagetitle != "盘点录入单" && pagetitle != "快速盘点单")
                {
                    entriesHtml.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    entriesHtml.AppendFormat(rowIndicatorTempl, 1, rowIndex + 1, "imdeleteIco", "商品是淘汰商品，系统自动跳过。");
                    entriesHtml.AppendFormat(rowPropTempl, string.Format("", rowIndex), _id, _name, _barcode, _thirdpartyid, "");
                    this.EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                }
                else if (entity.ItemStatus == "4" && pagetitle == "商品陈列")
                {
                    entriesHtml.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    entriesHtml.AppendFormat(rowIndicatorTempl, 1, rowIndex + 1, "imdeleteIco", "商品是停售商品，系统自动跳过。");
                    entriesHtml.AppendFormat(rowPropTempl, string.Format("", rowIndex), _id, _name, _barcode, _thirdpartyid, "");
                    this.EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                }
                else if (entity.ServesItemFlag)
                {
                    entriesHtml.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    entriesHtml.AppendFormat(rowIndicatorTempl, 1, rowIndex + 1, "imdeleteIco", "商品是服务类商品，系统自动跳过。");
                    entriesHtml.AppendFormat(rowPropTempl, string.Format("", rowIndex), _id, _name, _barcode, _thirdpartyid, "");
                    this.EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                }
                else if (entity.SellWay.ToUpper() == "B" && !entity.StockFlag && (pagetitle == "采购订单" || pagetitle == "验收入库单" || pagetitle == "赠送入库单"))
                {
                    // SellWay "B" without StockFlag is skipped only on the three listed purchasing
                    // and receiving pages; ToUpper makes the SellWay comparison case-insensitive.
                    entriesHtml.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    entriesHtml.AppendFormat(rowIndicatorTempl, 1, rowIndex + 1, "imdeleteIco", "商品是联营商品，系统自动跳过。");
                    entriesHtml.AppendFormat(rowPropTempl, string.Format("", rowIndex), _id, _name, _barcode, _thirdpartyid, "");
                    this.EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                }
                else if (!string.IsNullOrEmpty(entity.ParentId) && (pagetitle == "采购订单" || pagetitle == "验收入库单" || pagetitle == "直配订单" || pagetitle == "赠送入库单" || pagetitle == "采购预退单" || pagetitle == "采购退货单" || pagetitle == "调进货价单" || pagetitle == "询价单" || pagetitle == "快速盘点单"))
                {
                    // Items with a ParentId are skipped on the listed purchasing, pricing, inquiry
                    // and quick stock-count pages.
                    entriesHtml.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    entriesHtml.AppendFormat(rowIndicatorTempl, 1, rowIndex + 1, "imdeleteIco", "商品是等级子商品，系统自动跳过。");
                    entriesHtml.AppendFormat(rowPropTempl, string.Format("", rowIndex), _id, _name, _barcode, _thirdpartyid, "");
                    this.EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                }
                else
                {
                    entriesHtml.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, _id));
                    entriesHtml.AppendFormat(rowIndicatorTempl, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                    entriesHtml.AppendFormat(rowPropTempl, string.Format("", rowIndex), _id, _name, _barcode, _thirdpartyid, "");
                    // Only this branch stores the item id and barcode, so only it yields a
                    // Confirmed entry.
                    this.EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, _id, _barcode);
                }
                // Shared by every single-match outcome, skipped or confirmed: the entry's columns,
                // the closing tag and a blank-status ErrorItem row.
                entriesHtml.Append(this.RetrieveEmptyCols(entry));
                entriesHtml.Append("</tr>");
                DataRow row = ErrorItem.NewRow();
                row["Status"] = " ";
                row["ItemId"] = "'" + key;
                ErrorItem.Rows.Add(row);
            }
            return entriesHtml;
        }
        /// <summary>
        /// Decides whether an item may be imported on the given page. The rules are checked in
        /// order; most rejecting branches return at once, and the others fall through to the final
        /// return with false.
        /// </summary>
        private bool IsImportItem(string ItemId, string BarCode, string pagetitle, string ImportParam)
        {
            bool isExistItem = false;

            // The item is loaded once, and every rule below reads from this object.
            Item obj_Item = EntityBiz<ItemBiz, Item>.Proxy.Load(ItemId);

            // On the fresh-produce pricing, loss and promotion pages, an item whose ValuationFlag
            // is "0" is rejected before any other rule runs.
            if (pagetitle == "生鲜商品调进价单" || pagetitle == "生鲜商品调价单" || pagetitle == "生鲜损耗单" || pagetitle == "生鲜时段促销" || pagetitle == "指定商品时段特价" || pagetitle == "指定商品时段折扣")
            {
                if (obj_Item.ValuationFlag == "0")
                {
                    isExistItem = false;
                    return isExistItem;
                }
            }
            //限制 日清商品  ；新增日清商品快速盘点限制
            //如果商品状态为淘汰的则无法导入采购系列单据，只能导入盘点录入单、快速盘点单
            if (pagetitle == "日清商品快速盘点")
            {
                // This page title rejects every item that reaches this point, since nothing later
                // sets isExistItem to true.
                isExistItem = false;
            }
            //ItemStatus	商品状态（停售 4，淘汰2，正在引进1，正常0）
            else if (obj_Item.ItemStatus == "1" && (pagetitle == "采购计划单"
                || pagetitle == "智能采购" || pagetitle == "物流模式定义"
                || pagetitle == "采购订单" || pagetitle == "采购预退单"
                || pagetitle == "采购退货单" || pagetitle == "调进货价单"
                || pagetitle == "促销计划进价单" || pagetitle == "直配订单"
                || pagetitle == "验收入库单" || pagetitle == "自采调价单"
                || pagetitle == "赠送入库单"))
            {
                // Status "1" blocks only the listed purchasing pages; on any other page the chain
                // goes on to the next rule.
                isExistItem = false;
                return isExistItem;
            }
            else if (obj_Item.ItemStatus == "2" && pagetitle != "盘点录入单" && pagetitle != "快速盘点单")
            {
                // As in RetrieveRowIndicator, status "2" items are allowed only on the two
                // stock-count pages.
                isExistItem = false;
            }

            //服务类商品
            else if (obj_Item.ServesItemFlag == true)
            {
                isExistItem = false;
            }

            //采购系列限制联营商品,联营库出货商品可以盘点
            else if (obj_Item.SellWay.ToUpper() == "B" && !obj_Item.StockFlag
                && (pagetitle == "采购订单"//联营商品
                || pagetitle == "智能采购"
                || pagetitle == "直配订单"
                || pagetitle == "配退申请单"
                || pagetitle == "验收入库单"
                || pagetitle == "成本调整单"
                || pagetitle == "赠送入库单"
                || pagetitle == "采购预退单" || pagetitle == "采购退货单" || pagetitle == "采购计划单"
                || pagetitle == "移仓单" || pagetitle == "库存调整单"
                || pagetitle == "调拨申请单" || pagetitle == "快速盘点单"
                || pagetitle == "盘点录入单"
                || pagetitle == "配送单" || pagetitle == "促销单" || pagetitle == "预盘单" || pagetitle == "要货申请单"))
            {
                // SellWay "B" without StockFlag is refused on a longer page list than in
                // RetrieveRowIndicator, and that list includes the stock-count pages.
                isExistItem = false;
                return isExistItem;
            }
            //等级商品
            else if (!string.IsNullOrEmpty(obj_Item.ParentId) && (pagetitle == "采购订单" || pagetitle == "采购计划单" || pagetitle == "验收入库单" || pagetitle == "直配订单"
                || pagetitle == "赠送入库单" || pagetitle == "采购预退单" || pagetitle == "采购退货单" || pagetitle == "调进货价单" || pagetitle == "成本调整单"
                || pagetitle == "盘点录入单" || pagetitle == "询价单" || pagetitle == "快速盘点单" || pagetitle == "生鲜商品调进价单" || pagetitle == "生鲜损耗单"
                || pagetitle == "预盘单" || pagetitle == "库存调整单" || pagetitle == "智能采购" || pagetitle == "配送单" || pagetitle == "要货申请单"
                || pagetitle == "配退申请单" || pagetitle == "调拨申请单"||pagetitle=="调拨出库单"))
            {
                // Items with a ParentId are refused on the listed pages; this list is wider than
                // the one in RetrieveRowIndicator, for example it includes "调拨出库单".
                isExistItem = false;
                return isExistItem;
            }
            //商品的成本价小于等于0的禁止进入(成本调整单)
            else if (pagetitle == "成本调整单" && BaseUtil.VarToFloat(obj_Item.PurchasePrice) <= 0)
            {
                // On the cost adjustment page, an item whose PurchasePrice converts to zero or
                // less is refused.
                isExistItem = false;
            }
            //因为必须要商品跟商品关系里面有数据才能进行高级搜索,如果有空的参数则取消限制
            else if (ImportParam == null || ImportParam == "" || ImportParam == "undefined")
            {
                // Without import parameters (null, empty or the literal "undefined"), none of the
                // branch or supplier checks below apply and the item is accepted.
                isExistItem = true;
            }
            else
            {
                string[] ParamArray = ImportParam.Split(',');
                // Position 1 is read as branchId and position 2 as supId. A value containing ';'
                // or equal to the literal "null" becomes empty; for example, "X,B01,S01" gives B01
                // and S01, while "X,B01;B02,S01" gives an empty branchId.
                string branchId = ParamArray[1].IndexOf(';') > -1 ? "" : ParamArray[1];
                if (branchId == null || branchId == "null")
                {
                    branchId = "";
                }
                string supId = ParamArray[2].IndexOf(';') > -1 ? "" : ParamArray[2];
                if (supId == null || supId == "null")
                {
                    supId = "";
                }
                // clide starts as true and can only be cleared on the cost adjustment page. When
                // it is false, isExistItem keeps its initial false and the item is refused.
                bool clide = true;
                if (pagetitle == "采购订单" || pagetitle == "验收入库单" || pagetitle == "采购预退单" || pagetitle == "采购退货单")
                {
                    // On the four purchasing pages, a branch whose Property is 6, 7 or 8 limits
                    // the item to the ids returned by GetAutoPurchaseSelf for this supplier and
                    // branch. For any other branch, dt stays empty and no limit applies.
                    Branch branch = EntityBiz<BranchBiz, Branch>.Proxy.Load(branchId);
                    DataTable dt = new DataTable();
                    if (branch.Property == "6" || branch.Property == "7" || branch.Property == "8")//配送中心、配送服务社、配送中心直送
                    {
                        dt = EntityBiz<PurchaseOrderBiz, PurchaseOrder>.Proxy.GetAutoPurchaseSelf(supId, branchId);
                    }
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // Ids from the list are trimmed before comparison, so trailing padding in
                        // the stored ids does not cause a mismatch.
                        if (!dt.AsEnumerable().Select(d => d.Field<string>("Id").Trim()).ToArray().Contains(BaseUtil.VarToStr(obj_Item.Id.Trim())))
                        {
                            isExistItem = false;
                            return isExistItem;
                        }
                    }
                }
                if (pagetitle == "成本调整单")
                {
                    // On the cost adjustment page the check continues only if getItemEntry returns
                    // rows for this item at this branch.
                    DataTable dt = EntityBiz<CostPriceAdjustBiz, CostPriceAdjust>.Proxy.getItemEntry(obj_Item.Id, branchId);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        clide = true;
                    }
                    else
                    {
                        clide = false;
                    }
                }
                if (clide == true)
                {
                    // When the system setting Purchase_Manage_ItemSup is "1" (its default is "0"),
                    // a given supplier must be linked to the item first. The branch scope check
                    // that follows is identical in both branches of this condition.
                    if (DataBiz<MiscBiz>.Proxy.GetSystemValue("Purchase_Manage_ItemSup", "0") == "1")
                    {
                        // With an empty supId the supplier link check is skipped and the branch
                        // scope check runs instead.
                        if (!EntityBiz<ItemSupBiz, ItemSup>.Proxy.IsExistItemSupplier(obj_Item.Id, supId) && supId != "")
                        {
                            isExistItem = false;
                        }
                        else if (!string.IsNullOrEmpty(branchId))
                        {
                            //采购订单、入库单、入库单退货,查询机构上级
                            if (EntityBiz<BranchBiz, Branch>.Proxy.Load(branchId).Property == "9")
                            {
                                // A branch with Property "9" is checked against its parent
                                // branch's ManageScope instead of its own.
                                branchId = EntityBiz<BranchBiz, Branch>.Proxy.Load(branchId).ParentId;
                            }
                            // An empty or null ManageScope means the branch has no scope limit,
                            // and the item is accepted.
                            string manageScope = EntityBiz<BranchBiz, Branch>.Proxy.Load(branchId).ManageScope;
                            if (manageScope == "" || manageScope == null)
                            {
                                isExistItem = true;
                            }
                            else
                            {
                                // The item is accepted only if one of its scope rows has this
                                // item's id and the branch's ManageScope as its id. If rows exist
                                // but none match, isExistItem stays false.
                                DataTable scopeDt = EntityBiz<BranchManageScopeBiz, BranchManageScope>.Proxy.GetScopeByItem(obj_Item.Id);
                                if (scopeDt != null && scopeDt.Rows.Count > 0)
                                {
                                    foreach (DataRow dr in scopeDt.Rows)
                                    {
                                        if (dr["itemid"].ToString().Trim() == obj_Item.Id && dr["id"].ToString().Trim() == manageScope)
                                        {
                                            isExistItem = true;
                                        }
                                    }
                                }
                                else
                                {
                                    isExistItem = false;
                                }
                            }
                        }
                        else
                        {
                            // With no branch id, the item is accepted once the supplier check has
                            // passed.
                            isExistItem = true;
                        }
                    }
                    else
                    {
                        // Same branch scope check as above, but without the supplier link
                        // requirement.
                        if (!string.IsNullOrEmpty(branchId))
                        {
                            //采购订单、入库单、入库单退货,查询机构上级
                            if (EntityBiz<BranchBiz, Branch>.Proxy.Load(branchId).Property == "9")
                            {
                                branchId = EntityBiz<BranchBiz, Branch>.Proxy.Load(branchId).ParentId;
                            }
                            string manageScope = EntityBiz<BranchBiz, Branch>.Proxy.Load(branchId).ManageScope;
                            if (manageScope == "" || manageScope == null)
                            {
                                isExistItem = true;
                            }
                            else
                            {
                                DataTable scopeDt = EntityBiz<BranchManageScopeBiz, BranchManageScope>.Proxy.GetScopeByItem(obj_Item.Id);
                                if (scopeDt != null && scopeDt.Rows.Count > 0)
                                {
                                    foreach (DataRow dr in scopeDt.Rows)
                                    {
                                        if (dr["itemid"].ToString().Trim() == obj_Item.Id && dr["id"].ToString().Trim() == manageScope)
                                        {
                                            isExistItem = true;
                                        }
                                    }
                                }
                                else
                                {
                                    isExistItem = false;
                                }
                            }
                        }
                        else
                        {
                            isExistItem = true;
                        }
                    }
                }
            }
            return isExistItem;
        }
        /// <summary>
        /// Renders every column after the key as a cell, then pads with empty cells up to
        /// EditColList.Count. For example, with three edit columns, "K,5" splits into two parts and
        /// gives one cell for 5; the pad loop then runs from 0 to 3 - 2 inclusive and adds two more
        /// cells. An entry with more columns than EditColList gets all of them rendered and no
        /// padding.
        /// </summary>
        private string RetrieveEmptyCols(string entry)
        {

            StringBuilder sbuilder = new StringBuilder();
            string[] arrEntry = entry.Split(',');
            foreach (string EntryColumn in arrEntry.Skip(1))
            {
                sbuilder.Append(this.DecorateProp(EntryColumn));
            }
            for (int i = 0; i <= this.EditColList.Count - arrEntry.Length; i++)
            {
                sbuilder.Append(this.DecorateProp(""));
            }
            return sbuilder.ToString();
        }
        private string RetrievePkFromEntry(string entry)
        {
            string[] ColArry = entry.Split(',');
            if (ColArry.Length == 0)
            {
                return "";
            }
            // The first column may hold several keys separated by '#'. Backticks are first turned
            // into commas, matches of REG_ILLEGAL_REPLACEMENT are removed, and only then is the
            // split on '#' done.
            string[] KeyInfo = REG_ILLEGAL_REPLACEMENT.Replace(ColArry[0].Replace('`', ','), "").Split('#');
            if (KeyInfo.Length == 1)
            {
                return KeyInfo[0];
            }
            else
            {
                // With several keys, the entry's last column holds the zero-based index of the key
                // to use; for example, "A#B#C,x,1" returns B. An empty last column returns "", and
                // a non-numeric or out-of-range value throws.
                string _Value = ColArry[ColArry.Length - 1].ToString();
                if ((_Value) != "")
                {
                    return KeyInfo[Int32.Parse(_Value)];
                }
                else
                {
                    return "";
                }
            }
        }
        /// <summary>
        /// 装饰属性值
        /// </summary>
        private string DecorateProp(string prop)
        {
            // A null prop produces no cell at all, while an empty one produces a cell holding
            // &nbsp; so the cell keeps its shape.
            if (prop == null)
            {
                return "";
            }
            return string.Format("<td>{0}</td>", string.IsNullOrEmpty(prop) ? "&nbsp;" : HttpUtility.HtmlEncode(prop));
        }
        /// <summary>
        /// Normalizes an entry to exactly EditColList.Count commas, that is the key plus one value
        /// per edit column, by appending commas or dropping trailing columns.
        /// </summary>
        private string AddLength(string entry)
        {
            string strEntry = "";
            int ClosLength = this.EditColList.Count;
            // This counts commas, not columns, so ColumnLength is one less than the number of
            // parts after a split.
            int ColumnLength = System.Text.RegularExpressions.Regex.Matches(entry, ",").Count;
            if (ClosLength > ColumnLength)
            {
                strEntry = entry;
                for (int i = 0; i < ClosLength - ColumnLength; i++)
                {
                    strEntry = strEntry + ",";
                }
            }
            else if (ClosLength == ColumnLength)
            {
                strEntry = entry;
            }
            else
            {
                List<string> ColTitleIdNames = entry.Split(',').ToList<string>();
                // Removing from the highest index down keeps the lower indexes valid. For example,
                // with two edit columns, "K,a,b,c" has three commas; the part at index 3 is
                // removed and "K,a,b" is returned.
                for (var i = ColumnLength; i > ClosLength; i--)
                {
                    ColTitleIdNames.RemoveAt(i);
                }
                strEntry = string.Join(",", ColTitleIdNames.ToArray());
            }
            return strEntry;
        }

        #endregion
    }
}
