/*
 * Builds the HTML preview shown after a user uploads import entries for a sheet page, marking each
 * uploaded line as confirmed, skipped or needing a choice among several matching items.
 * PreviewUploadedFile drives it: it resets the shared ErrorItem and CheckRepeat tables, then
 * renders every entry, either one at a time or, when ImportParam is set, through ViewHtml, which
 * matches all entries in a single query. Rendering fills EntryStatusDict and ErrorItem, and
 * PreviewUploadedFile then puts both in session with the entry list and CheckRepeat. Entries
 * recorded in ErrorItem are rendered again, and the skipped ones are gathered into a separate
 * error table. FormatDistributionStr later reads the stored entry list back from session and adds
 * up quantities per item and branch.
 */
using LanteTec.Model;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using log4net;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Http;
using PelmeRa.Web.Global;
using ElleRio;
using Aspose.Cells;
using System.Net.Http;

namespace PelmeRa.Web.Controllers.Page
{
    public partial class SheetPageController<T> : ListPageController<T> where T : LanteTec.Model.Entity
    {
        /// <summary>
        /// 预览上传的文件
        /// </summary>
        private string PreviewUploadedFile(List<String> entryList, string pageTitle, out string errorDataHtml)
        {
            // ErrorItem and CheckRepeat are shared fields rebuilt on every preview, so rows from
            // an earlier upload are not carried into this one. ViewHtml adds rows to ErrorItem
            // during rendering, and RetrieveRowIndicatorError reads CheckRepeat.
            ErrorItem = new DataTable();
            ErrorItem.Columns.Add("Status");
            ErrorItem.Columns.Add("ItemId");
            CheckRepeat = new DataTable();
            CheckRepeat.Columns.Add("ItemId");
            CheckRepeat.Columns.Add("BranchId");
            // sb holds the main preview table and sbError collects rows rendered again for entries
            // found in ErrorItem. sbError2 is the error-only output returned through
            // errorDataHtml, and it starts with the same header row as the main table.
            System.Text.StringBuilder sb = new StringBuilder();
            System.Text.StringBuilder sbError = new StringBuilder();
            System.Text.StringBuilder sbError2 = new StringBuilder();
            sb.Append("<table cellpadding='0' id='grid' cellspacing='0' border='0' class='importingTable'>");
            sb.AppendFormat("<tr>{0}</tr>", RetrieveTitleRow());
            sbError2.AppendFormat("<tr>{0}</tr>", RetrieveTitleRow());
            // The converted list, not the raw entryList, is what gets rendered, matched against
            // errors and stored in session.
            List<String> UploadedEntryList = GetUploadedEntryList(entryList);
            // A null, empty or "undefined" ImportParam selects per-entry rendering. Any other
            // value goes to ViewHtml, which splits it on commas and reads parts 0 to 6, so it must
            // hold at least seven parts.
            if (ImportParam == null || ImportParam == "" || ImportParam == "undefined")
            {
                //添加档案通用
                for (int i = 0; i < UploadedEntryList.Count; ++i)
                {
                    string entry = UploadedEntryList[i];
                    sb.Append(DecorateEntryForPreview(entry, i));
                }
            }
            else
            {
                //添加档案盘点单
                sb.Append(ViewHtml(UploadedEntryList));
            }

            // Second pass: each entry is tested against every ErrorItem row by checking whether it
            // contains the stored id followed by a comma. For example, the stored "'A01" trims to
            // "A01", so entry "A01,5" matches. An entry matching several error rows is rendered
            // once per match.
            for (int i = 0; i < UploadedEntryList.Count; ++i)
            {
                string entry = UploadedEntryList[i];
                if (ErrorItem != null && ErrorItem.Rows.Count > 0)
                {
                    foreach (DataRow dr in ErrorItem.Rows)
                    {
                        // Ids are stored with a leading apostrophe, which is stripped here before
                        // the comparison.
                        string itemid = dr["ItemId"].ToString().Trim('\'').Trim();
                        if (entry.Contains(itemid + ","))
                        {
                            string errorMsg = dr["Status"].ToString();
                            StringBuilder sberror = DecorateEntryForPreviewError(entry, i, errorMsg);
                            sbError.Append(sberror);
                        }
                    }
                }
            }
            // These session values are what the later import steps and FormatDistributionStr read.
            // EntryStatusDict holds the status each rendered row received, keyed by zero-based row
            // index.
            this.SessionExt().Set<List<String>>(SheetPageController<T>.ENTRY_LIST_SESS_ID, UploadedEntryList);
            this.SessionExt().Set<DataTable>("ErrorItem", ErrorItem);
            this.SessionExt().Set<DataTable>("CheckRepeat", CheckRepeat);
            this.SessionExt().Set<Dictionary<int, ItemEntryStatus>>(SheetPageController<T>.ENTRY_STATUS_SESS_ID, EntryStatusDict);

            // Splitting on "</tr>" cuts the collected error HTML into rows and drops the closing
            // tag, which is added back when a row is kept. Only rows marked data-status='skip' are
            // kept.
            string[] sbErrors = sbError.ToString().Split(new string[] { "</tr>" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string errorValue in sbErrors)
            {
                string errorTr = errorValue;
                if (errorTr.Contains("data-status='skip'"))
                {
                    // Removing the icon's opening text and its closing "'></i>" leaves the tooltip
                    // message as plain cell text. For example, "<i class='imdeleteIco'
                    // title='MSG'></i>" becomes "MSG".
                    errorTr = errorTr.Replace("<i class='imdeleteIco' title='", "");
                    errorTr = errorTr.Replace("'></i>", "");
                    sbError2.AppendFormat("{0}</tr>", errorTr);
                }
            }
            // Only the main preview is wrapped in a table element; errorDataHtml is a bare
            // sequence of rows, starting with the header row.
            sb.Append("</table>");
            errorDataHtml = sbError2.ToString();
            return sb.ToString();
        }
        #region 盘点录入单转换
        /// <summary>
        /// 盘点录入单转换Html
        /// </summary>
        /// <param name="UploadedEntryList"></param>
        /// <returns></returns>
        private string ViewHtml(List<string> UploadedEntryList)
        {
            // duplicateStringBuilder is a shared field reset on each call; it collects only the
            // multi-match row blocks rendered below.
            duplicateStringBuilder=new StringBuilder();
            duplicateStringBuilder.Append("");
            // Part 0 is a sheet type code, parts 1 and 2 are passed to the lookup (part 1 also
            // filters the batch check), part 3 may become _appInvtId, and part 6 is parsed as a
            // number.
            string[] ImportParamList = ImportParam.ToString().Split(',');
            System.Text.StringBuilder sb = new StringBuilder();
            // Each entry becomes an insert with FlowId set to its 1-based position and Id set to
            // its key. This lets query results map back to the upload row, so the third entry gets
            // FlowId 3 and then rowIndex 2. Apostrophes in the key are doubled by SqlQuote.
            for (int rowIndex = 0; rowIndex < UploadedEntryList.Count; rowIndex++)
            {
                string entry = UploadedEntryList[rowIndex];
                string pk = RetrievePkFromEntry(entry);
                sb.Append(" insert into TempImportItem(FlowId,Id,Barcode) values(" + (rowIndex + 1) + ",'" + SqlQuote(pk) + "',''); ");
            }
            //删除临时同户表数据，导入新的临时表数据
            ItemLoader.CreateTempTable(sb.ToString());
            string _PageTitle = PageTitle;
            // tdBtn placeholders: {0} is the rowspan, {1} the 1-based row number, {2} the icon
            // class and {3} the tooltip carrying the status message. In tdItemTxt, {0} is leading
            // markup (empty or a radio), {1} the item id in a label pointing at element {5}, and
            // {2} to {4} the name, barcode and third-party code.
            string tdBtn = @"
    	<td rowspan='{0}'><em>{1}</em></td>
        <td rowspan='{0}'><i class='{2}' title='{3}'></i></td>";
            string tdItemTxt = @"
        <td><p class='importingTdTit'>{0}<label for='{5}'>{1}</label></p></td>
        <td>{2}</td>
        <td>{3}</td>
        <td>{4}</td>";
            // For the listed sheet codes, _appInvtId is passed as an empty string when the
            // Purchase_Manage_ItemSup setting for the user's organ is "0".
            string _appInvtId = BaseUtil.VarToStr(ImportParamList[3]);
            //配送申请，配送发货单，退库申请，退库单,进销存的配送应收,配送应付
            if (BaseUtil.VarToStr(ImportParamList[0]) == "PU" || BaseUtil.VarToStr(ImportParamList[0]) == "PO" || BaseUtil.VarToStr(ImportParamList[0]) == "PI" || BaseUtil.VarToStr(ImportParamList[0]) == "RO" || BaseUtil.VarToStr(ImportParamList[0]) == "PY" || BaseUtil.VarToStr(ImportParamList[0]) == "GI")
            {
                if (BaseUtil.VarToStr(SysSettingBiz.Proxy.LoadByKey("Purchase_Manage_ItemSup", Sess.User.OrganNo).Value) == "0")
                {
                    _appInvtId = "";
                }
            }
            sb = new StringBuilder();
            // Each result row carries FlowId, Id (the uploaded key), ItemId, name, barcode,
            // thirdPartyId, Counts, Iscontinue and Message. The loop expects the Counts candidate
            // rows of one FlowId to be adjacent, because it skips over them as a block.
            DataTable dt = ItemLoader.GetItemCheckImportList(
                BaseUtil.VarToStr(ImportParamList[0]),
                Sess.User.ID,
                Sess.User.OperBranchId,
                BaseUtil.VarToStr(ImportParamList[1]),
                BaseUtil.VarToStr(ImportParamList[2]),
                _appInvtId,
                BaseUtil.VarToStr(ImportParamList[4]),
                BaseUtil.VarToStr(ImportParamList[5]),
                BaseUtil.VarToFloat(ImportParamList[6]));
            for (int pIndex = 0; pIndex < dt.Rows.Count; pIndex++)
            {
                // FlowId is 1-based, so subtracting 1 gives the index into UploadedEntryList and
                // EntryStatusDict.
                int rowIndex = BaseUtil.VarToInt(dt.Rows[pIndex]["FlowId"].ToString()) - 1;

                string pk_Table = BaseUtil.VarToStr(dt.Rows[pIndex]["Id"].ToString());
                string pk = BaseUtil.VarToStr(dt.Rows[pIndex]["ItemId"].ToString());
                string name = BaseUtil.VarToStr(dt.Rows[pIndex]["name"].ToString());
                string barCode = BaseUtil.VarToStr(dt.Rows[pIndex]["barcode"].ToString());
                string thirdPartyID = BaseUtil.VarToStr(dt.Rows[pIndex]["thirdPartyId"].ToString());
                int Counts = BaseUtil.VarToInt(dt.Rows[pIndex]["Counts"].ToString());
                // Counts of 1 with a non-empty ItemId means exactly one item matched the uploaded
                // key.
                if (Counts == 1 && pk != "")
                {
                    bool canNext = true;
                    // On the batch stocktake page, the third comma field of the entry is a batch
                    // id. A batch id that has no stock record for this item in branch part 1
                    // blocks the import, but an empty batch id passes.
                    if (_PageTitle == "批次商品盘点单")
                    {
                        string[] entryArr = UploadedEntryList[rowIndex].Split(',');
                        string batchID = entryArr != null && entryArr.Length > 2 ? entryArr[2] : "";
                        if (!string.IsNullOrEmpty(batchID))
                        {
                            EntityParams param = new EntityParams();
                            param.SqlFilter = " a.BatchId = '" + SqlQuote(batchID) + "' and a.ItemId = '" + SqlQuote(pk) +"' and a.BranchId ='"  + SqlQuote(BaseUtil.VarToStr(ImportParamList[1])) + "' ";
                            if (BatchManagementStockBiz.Proxy.SearchByParams(param) == null)
                            {
                                canNext = false;
                            }
                        }
                    }
                    // An Iscontinue of "1" means the query itself rejected the row. Its Message
                    // becomes both the tooltip and the ErrorItem status, and the key is stored
                    // with a leading apostrophe that the preview pass later strips.
                    if (BaseUtil.VarToStr(dt.Rows[pIndex]["Iscontinue"].ToString()) == "1")
                    {
                        sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                        sb.AppendFormat(tdBtn, 1, rowIndex + 1, "imdeleteIco", BaseUtil.VarToStr(dt.Rows[pIndex]["Message"].ToString()));
                        sb.AppendFormat(tdItemTxt, string.Format(""), pk, name, barCode, thirdPartyID, "");
                        EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NoShow, "", "");
                        //保存过滤的数据
                        DataRow row = ErrorItem.NewRow();
                        row["Status"] = BaseUtil.VarToStr(dt.Rows[pIndex]["Message"].ToString());
                        row["ItemId"] = "'" + pk_Table;
                        ErrorItem.Rows.Add(row);

                    }
                    else if (!canNext && _PageTitle == "批次商品盘点单")
                    {
                        sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                        sb.AppendFormat(tdBtn, 1, rowIndex + 1, "imdeleteIco", "此商品导入的批次号不存在");
                        sb.AppendFormat(tdItemTxt, string.Format(""), pk, name, barCode, thirdPartyID, "");
                        EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NoShow, "", "");
                        //保存过滤的数据
                        DataRow row = ErrorItem.NewRow();
                        row["Status"] = "此商品导入的批次号不存在" ;
                        row["ItemId"] = "'" + pk_Table;
                        ErrorItem.Rows.Add(row);
                    }
                    else
                    {
                        sb.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, pk));
                        // On the stocktake entry page, a barcode that IsExistsBarCodeUnit reports
                        // for this item changes only the tooltip to a large-pack warning; the row
                        // is still confirmed.
                        if (ItemBiz.Proxy.IsExistsBarCodeUnit(barCode, pk) && _PageTitle == "盘点录入单")
                        {
                            //盘点录入简易录入
                            string tdBtn3 = @"
    	                    <td rowspan='{0}'><em>{1}</em></td>
                            <td rowspan='{0}'><i class='imselectIco' class='{2}'  title='{3}'></i></td>";
                            sb.AppendFormat(tdBtn3, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入,但请注意是大包装商品:" + barCode.Trim());
                        }
                        else
                        {
                            sb.AppendFormat(tdBtn, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                        }
                        sb.AppendFormat(tdItemTxt, string.Format(""), pk, name, barCode, thirdPartyID, "");
                        // Confirmed statuses carry the matched item id and barcode for the later
                        // import.
                        EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, pk, barCode);
                    }
                    sb.Append(RetrieveEmptyCols(UploadedEntryList[rowIndex]));
                    sb.Append("</tr>");
                }
                else if (Counts > 1 && pk != "")
                {
                    // With several candidates, the ones the query did not reject (Iscontinue "0")
                    // are counted. If exactly one is left, the row is confirmed with it directly;
                    // for example, three candidates with two rejected confirm the third.
                    var dtFlow = dt.Rows.Cast<DataRow>().Where(a => BaseUtil.VarToInt(a["FlowId"].ToString()) == rowIndex + 1 && BaseUtil.VarToStr(a["Iscontinue"].ToString()) == "0").ToList();
                    if (dtFlow.Count() == 1)
                    {
                        sb.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, BaseUtil.VarToStr(dtFlow[0]["ItemId"].ToString())));
                        sb.AppendFormat(tdBtn, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                        sb.AppendFormat(tdItemTxt, string.Format(""), BaseUtil.VarToStr(dtFlow[0]["ItemId"].ToString()), BaseUtil.VarToStr(dtFlow[0]["name"].ToString()), BaseUtil.VarToStr(dtFlow[0]["barcode"].ToString()), BaseUtil.VarToStr(dtFlow[0]["thirdPartyId"].ToString()), "");
                        EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, BaseUtil.VarToStr(dtFlow[0]["ItemId"].ToString()), BaseUtil.VarToStr(dtFlow[0]["barcode"].ToString()));
                        sb.Append(RetrieveEmptyCols(UploadedEntryList[rowIndex]));
                        sb.Append("</tr>");
                    }
                    else
                    {
                        // Otherwise the row becomes a choice block. The first tr holds
                        // data-status='duplicate' and the number and status cells spanning Counts
                        // rows. Each candidate gets its own tr with a radio that calls
                        // onSelectItem with "ItemId#Barcode" and the row index. All the radios
                        // share the name row_{rowIndex}, so only one can be picked per upload row.
                        StringBuilder sbtr = new StringBuilder();
                        sbtr.Append(string.Format("<tr data-row-index='{0}' data-status='duplicate' data-value='' style='color:red'>", rowIndex));
                        sbtr.AppendFormat(tdBtn, Counts, rowIndex + 1, "imselectIco", "查询到多个匹配商品，请选择其中一个。");
                        int itemIndex = 0;
                        // The candidates are read from the rows pIndex through pIndex+Counts-1 of
                        // the result table.
                        for (int i = pIndex; i < (pIndex + Counts); ++i)
                        {
                            string _ItemId = dt.Rows[i]["ItemId"].ToString();
                            string _Name = dt.Rows[i]["name"].ToString();
                            string _BarCode = dt.Rows[i]["barcode"].ToString();
                            string _thirdPartyID = dt.Rows[i]["thirdPartyId"].ToString();
                            string _RadioId = String.Format("r_{0}_{1}", rowIndex, itemIndex);
                            if (itemIndex > 0)
                            {
                                sbtr.Append(string.Format("<tr data-row-index='{0}' style='color:red'>", rowIndex));
                            }
                            sbtr.AppendFormat(tdItemTxt, string.Format("<input type='radio' id='{0}' onclick=\"onSelectItem('{2}','{1}');\" class='radioLeft' data-row-index='{1}' name='row_{1}' />", _RadioId, rowIndex, _ItemId.Trim() + "#" + _BarCode.Trim()), _ItemId, _Name, _BarCode, _thirdPartyID, _RadioId);
                            sbtr.Append(RetrieveEmptyCols(UploadedEntryList[rowIndex]));
                            sbtr.Append("</tr>");
                            itemIndex++;
                        }
                        // A Duplicate status has no item id until the user picks one of the
                        // radios.
                        EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Duplicate, "", "");
                        sb.Append(sbtr.ToString());
                        duplicateStringBuilder.Append(sbtr.ToString());
                    }
                    // This skips the remaining candidate rows, with the loop's own increment
                    // stepping past the last one. For example, pIndex 4 with Counts 3 becomes 6,
                    // and the next iteration starts at 7.
                    pIndex = pIndex + Counts - 1;
                }
                else
                {
                    // The fallback covers a Counts of 0 or an empty ItemId. The uploaded key is
                    // HTML-encoded before it is shown, and the row is recorded in ErrorItem with a
                    // fixed not-found status.
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                    sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    sb.AppendFormat(tdBtn, 1, rowIndex + 1, "imdeleteIco", "商品不存在或者错误生鲜码，系统自动跳过。");
                    sb.AppendFormat(tdItemTxt, string.Format("{0}", HttpUtility.HtmlEncode(pk_Table)), "", "", "", "", "");
                    sb.Append(RetrieveEmptyCols(UploadedEntryList[rowIndex]));
                    sb.Append("</tr>");
                    DataRow row = ErrorItem.NewRow();
                    row["Status"] = "商品不存在";
                    row["ItemId"] = "'" + pk_Table;
                    ErrorItem.Rows.Add(row);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlQuote(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal, and
            // turns null into an empty string. For example, O'Neil becomes O''Neil.
            return value == null ? "" : value.Replace("'", "''");
        }
        #endregion
        #region 返回树开头节点表头
        /// <summary>
        /// 返回树开头节点
        /// </summary>
        private string RetrieveTitleRow()
        {
            // The six fixed headers line up with the six cells produced by tdBtn and tdItemTxt.
            // One more header follows for each entry in EditColList.
            StringBuilder sb = new StringBuilder(@"
    	<th width='40px'>序号</th>
        <th width='40px'>状态</th>
        <th width='110px'>商品编号</th>
        <th width='110px'>商品名称</th>
        <th width='110px'>国际条码</th>
        <th width='110px'>第三方编码</th>");
            foreach (EditCols ec in EditColList)
            {
                sb.AppendFormat("<th width='auto'>{0}</th>", ec.title);
            }
            return sb.ToString();
        }
        #endregion
        #region 修饰行记录
        /// <summary>
        /// 修饰行记录
        /// </summary>
        private StringBuilder DecorateEntryForPreview(string entry, int rowIndex)
        {
            // An empty entry yields an empty builder, so no row is rendered and no status is set
            // for that index here.
            if (string.IsNullOrEmpty(entry))
            {
                return new StringBuilder();
            }
            return RetrieveRowIndicator(entry, rowIndex);
        }
        #endregion
        /// <summary>
        /// 重新绑定商品状态列表。
        /// </summary>
        private void ReBindEntryStatusDict()
        {
            // Stores the current EntryStatusDict under the same session key PreviewUploadedFile
            // uses. It is needed whenever the dictionary changes after the preview, so the session
            // holds the current statuses.
            this.SessionExt().Set<Dictionary<int, ItemEntryStatus>>(SheetPageController<T>.ENTRY_STATUS_SESS_ID, EntryStatusDict);
        }
        #region 修饰行记录error
        /// <summary>
        /// 修饰行记录
        /// </summary>
        private StringBuilder RetrieveRowIndicatorError(string entry, int rowIndex, string errorMsg)
        {
            // ImportParam must be non-null here because it is split unconditionally. Only part 2
            // is read, and only on the distribution page.
            string _pageTitle = PageTitle;
            //代码值
            string[] ImportParamList = ImportParam.Split(',');
            string pk = RetrievePkFromEntry(entry);
            DataTable Decorated;
            // The distribution page looks the key up including item names, while other pages
            // include third-party ids. So the same key can match a different number of rows
            // depending on the page.
            if (_pageTitle == "配送分货单")
            {
                Decorated = ItemLoader.GetItemKeyIncludeName(pk);
            }
            else
            {
                Decorated = ItemLoader.GetItemKeyIncludeThirdPartyId(pk, true);
            }
            string tdBtn = @"
    	<td rowspan='{0}'><em>{1}</em></td>
        <td rowspan='{0}'><i class='{2}' title='{3}'></i></td>
";
            string tdItemTxt = @"
        <td><p class='importingTdTit'>{0}<label for='{5}'>{1}</label></p></td>
        <td>{2}</td>
        <td>{3}</td>
        <td>{4}</td>";
            System.Text.StringBuilder sb = new StringBuilder();
            // No match: the row is skipped and marked NotExisted, and the encoded key is shown in
            // place of an item.
            if (Decorated.Rows.Count == 0)
            {	// Item Not Exists
                EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                sb.AppendFormat(tdBtn, 1, rowIndex + 1, "imdeleteIco", "商品不存在或者错误生鲜码，系统自动跳过。");
                sb.AppendFormat(tdItemTxt, string.Format("{0}", HttpUtility.HtmlEncode(pk)), "", "", "", "", "");
                sb.Append(RetrieveEmptyCols(entry));
                sb.Append("</tr>");
            }
            else if (Decorated.Rows.Count > 1)
            {
                // More Than One
                if (_pageTitle == "配送分货单")
                {//根据Name找到多个，取第一个
                    DataRow drMutil = Decorated.Rows[0];
                    string pk_Mutil = BaseUtil.VarToStr(drMutil["Id"]);
                    string name_Mutil = BaseUtil.VarToStr(drMutil["Name"]);
                    string barCode_Mutil = BaseUtil.VarToStr(drMutil["BarCode"]);
                    string thirdPartyId_Mutil = BaseUtil.VarToStr(drMutil["ThirdPartyID"]);
                    sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    sb.AppendFormat(tdBtn, 1, rowIndex + 1, "imdeleteIco", "信息存在多条，可能是国际条码或商品名称重复，系统自动跳过。");
                    sb.AppendFormat(tdItemTxt, string.Format(""), pk_Mutil, name_Mutil, barCode_Mutil, thirdPartyId_Mutil, "");
                    sb.Append(RetrieveEmptyCols(entry));
                    sb.Append("</tr>");
                }
                else
                {
                    // On other pages, several matches produce the same radio-choice block as
                    // ViewHtml, with one tr per match sharing the row_{rowIndex} radio name.
                    sb.Append(string.Format("<tr data-row-index='{0}' data-status='duplicate' data-value='' style='color:red'>", rowIndex));
                    sb.AppendFormat(tdBtn, Decorated.Rows.Count, rowIndex + 1, "imselectIco", "查询到多个匹配商品，请选择其中一个。");
                    int i = 0;
                    foreach (DataRow dr in Decorated.Rows)
                    {
                        string _ItemId = BaseUtil.VarToStr(dr["Id"]);
                        string _Name = BaseUtil.VarToStr(dr["Name"]);
                        string _BarCode = BaseUtil.VarToStr(dr["BarCode"]);
                        string _thirdPartyID = BaseUtil.VarToStr(dr["ThirdPartyID"]);
                        string _RadioId = String.Format("r_{0}_{1}", rowIndex, i);
                        if (i > 0)
                        {
                            sb.Append(string.Format("<tr data-row-index='{0}' style='color:red'>", rowIndex));
                        }
                        sb.AppendFormat(tdItemTxt, string.Format("<input type='radio' id='{0}' onclick=\"onSelectItem('{2}','{1}');\" class='radioLeft' data-row-index='{1}' name='row_{1}' />", _RadioId, rowIndex, _ItemId.Trim() + "#" + _BarCode.Trim()), _ItemId, _Name, _BarCode, _thirdPartyID, _RadioId);
                        sb.Append(RetrieveEmptyCols(entry));
                        sb.Append("</tr>");
                        ++i;
                    }
                }
            }
            else
            {	// Single row for item
                DataTable dtBranch;
                DataRow dr = Decorated.Rows[0];
                string id = BaseUtil.VarToStr(dr["Id"]);
                string name = BaseUtil.VarToStr(dr["Name"]);
                string barCode = BaseUtil.VarToStr(dr["BarCode"]);
                string thirdPartyID = BaseUtil.VarToStr(dr["ThirdPartyID"]);
                if (dr.Table.Columns.Contains("BranchId"))
                {
                    string BranchId = BaseUtil.VarToStr(dr["BranchId"]);
                    BranchBiz.Proxy.Load(BranchId);
                }

                ItemBiz.Proxy.Load(id);
                //检查分货单的门店
                if (_pageTitle == "配送分货单")
                {
                    // Distribution entries are item, branch code, and so on. Part 2 of ImportParam
                    // holds the branches the user selected, and the branch code is looked up by id
                    // or name.
                    string _SetBranchIds = ImportParamList[2];
                    string[] branchListCount = entry.Split(',');
                    if (branchListCount.Length > 1)
                    {
                        string branchCode = BaseUtil.VarToStr(branchListCount[1]);
                        dtBranch = BranchBiz.Proxy.GetBranchesByIdAndName(branchCode);
                        if (dtBranch.Rows.Count > 0 && branchListCount.Length > 1)
                        {
                            // When the branch is found, the entry is rebuilt as item, branch name,
                            // branch code before it goes to RetrieveEmptyCols. For example,
                            // "A01,S02,10" becomes "A01,<branch name>,S02".
                            entry = BaseUtil.VarToStr(branchListCount[0]) + "," + BaseUtil.VarToStr(dtBranch.Rows[0]["Name"]) + "," + BaseUtil.VarToStr(branchListCount[1]);
                        }
                        // The row is skipped unless the branch exists and its Id appears within
                        // the selected-branches text.
                        if (dtBranch == null || dtBranch.Rows.Count == 0 || !_SetBranchIds.Contains(BaseUtil.VarToStr(dtBranch.Rows[0]["Id"])))
                        {
                            sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                            sb.AppendFormat(tdBtn, 1, rowIndex + 1, "imdeleteIco", "机构编码不存在或未选择此机构，系统自动跳过。");
                            sb.AppendFormat(tdItemTxt, string.Format(""), id, name, barCode, thirdPartyID, "");
                        }
                        else if (CheckRepeat.Rows.Count > 0 && (CheckRepeat.Rows.Cast<DataRow>().Where(a => BaseUtil.VarToStr(a["ItemId"]) == id && BaseUtil.VarToStr(a["BranchId"]) == BaseUtil.VarToStr(dtBranch.Rows[0]["Id"]))).Count() > 0)
                        {
                            sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                            sb.AppendFormat(tdBtn, 1, rowIndex + 1, "imdeleteIco", "机构存在重复，系统自动跳过。");
                            sb.AppendFormat(tdItemTxt, string.Format(""), id, name, barCode, thirdPartyID, "");
                        }
                        else
                        {
                            sb.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, id));
                            sb.AppendFormat(tdBtn, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                            sb.AppendFormat(tdItemTxt, string.Format(""), id, name, barCode, thirdPartyID, "");
                        }

                    }
                    else
                    {
                        // An entry without a second comma field has no branch, so it is skipped as
                        // incomplete.
                        sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                        sb.AppendFormat(tdBtn, 1, rowIndex + 1, "imdeleteIco", "信息不完整，系统自动跳过。");
                        sb.AppendFormat(tdItemTxt, string.Format(""), id, name, barCode, thirdPartyID, "");
                    }
                }
                else
                {//批量出错
                    // On other pages a single match still ends up skipped, and the errorMsg passed
                    // in is shown as the tooltip.
                    sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    sb.AppendFormat(tdBtn, 1, rowIndex + 1, "imdeleteIco", errorMsg);
                    sb.AppendFormat(tdItemTxt, string.Format(""), id, name, barCode, thirdPartyID, "");
                }
                sb.Append(RetrieveEmptyCols(entry));
                sb.Append("</tr>");
            }
            return sb;
        }
        #endregion
        #region 分货单工具
        /// <summary>
        /// 商品编号,机构|分货数量;...,分货总数
        /// </summary>
        /// <returns></returns>
        List<String> FormatDistributionStr()
        {
            // Returns one string per distinct item in the form item,branch|qty;branch|qty;,total.
            // It reads the entry list PreviewUploadedFile put in session, and entries with fewer
            // than three comma fields are ignored.
            List<String> orderList = new List<String>();
            string[] branchList = new string[] { };
            string orderStr = "";
            string ItemId = "";
            // 遍历分货单的临时数据
            List<String> UploadedEntryList = this.SessionExt().Get<List<String>>(ENTRY_LIST_SESS_ID);//文本txt信息
            foreach (string value in UploadedEntryList)
            {
                branchList = value.Split(',');
                if (branchList.Length >= 3)
                {
                    ItemId = branchList[0];

                    // An item is aggregated only once: an item whose id already starts an entry in
                    // orderList is skipped.
                    bool IsExits = false;
                    // 用 Item 找相同的单号 首先验证该单子有没有被拼接

                    foreach (string _order in orderList)
                    {
                        if (_order.Split(',')[0] == ItemId)
                        {
                            IsExits = true;
                            break;
                        }
                    }
                    // 拼接单
                    if (!IsExits)
                    {
                        orderStr = ItemId + ",";
                        double DisCount = 0;
                        Dictionary<string, double> DicBranch = new Dictionary<string, double>();
                        // The inner pass rescans every entry for the same item. It resolves each
                        // branch code to its Id when GetBranchesByIdAndName finds one and
                        // otherwise keeps the raw code, so two codes that resolve to the same Id
                        // are merged.
                        foreach (string odValue in UploadedEntryList)
                        {
                            branchList = odValue.Split(',');
                            if (branchList.Length >= 3)
                            {
                                if (ItemId == branchList[0])
                                {
                                    string BranchId = branchList[1];
                                    DataTable _branchIdTable = BranchBiz.Proxy.GetBranchesByIdAndName(BranchId);
                                    if (_branchIdTable.Rows.Count > 0)
                                    {
                                        BranchId = BaseUtil.VarToStr(_branchIdTable.Rows[0]["Id"]);
                                    }
                                    if (DicBranch.ContainsKey(BranchId))
                                    {
                                        DicBranch[BranchId] += BaseUtil.VarToFloat(branchList[2]);
                                    }
                                    else
                                    {
                                        DicBranch.Add(BranchId, BaseUtil.VarToFloat(branchList[2]));
                                    }
                                }
                            }
                        }
                        // Example, with S1 and S2 resolving to themselves: entries "A01,S1,2",
                        // "A01,S1,3" and "A01,S2,5" give "A01,S1|5;S2|5;,10". The branches appear
                        // in the order the dictionary enumerates them.
                        foreach (KeyValuePair<string, double> kv in DicBranch)
                        {
                            DisCount += kv.Value;
                            orderStr = orderStr + kv.Key + "|" + kv.Value.ToString() + ";";
                        }
                        orderStr = orderStr + "," + DisCount;
                        orderList.Add(orderStr);
                    }
                }
            }
            return orderList;
        }
        #endregion
    }
}
