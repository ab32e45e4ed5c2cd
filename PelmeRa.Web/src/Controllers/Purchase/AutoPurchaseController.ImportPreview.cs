/*
 * Builds the HTML rows of an import preview table, in which each uploaded entry is matched against
 * items and marked as confirmed, skipped or needing a choice among several matches. ViewHtml
 * handles a whole list in one pass: it writes the keys into a temporary table and reads back one
 * grouped result set. DecorateEntryForPreview and RetrieveRowIndicator instead check one entry at
 * a time, with per-item rules that depend on the page title and ImportParam. Both paths record
 * each row's outcome in EntryStatusDict under its zero-based row index and append a line to
 * ErrorItem. Both also close each row with the entry's extra fields from RetrieveEmptyCols, whose
 * cells line up with the columns RetrieveTitleRow adds from EditColList. ReBindEntryStatusDict
 * stores the dictionary in session.
 */
using ZalvoRa.Core;
using TellaVan.Model;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;
namespace PelmeRa.Web.Controllers.Purchase
{
    public partial class AutoPurchaseController : BasePageController
    {
        /// <summary>
        /// 预览导入内容
        /// </summary>
        /// <param name="UploadedEntryList"></param>
        /// <returns></returns>
        private string ViewHtml(List<string> UploadedEntryList)
        {
            // ImportParam is read as a comma-separated list and the check query below uses fields
            // 0 to 6, so fewer than seven fields make the indexing throw; field 6 is converted to
            // a float.
            string[] beanThermos = ImportParam.ToString().Split(',');
            StringBuilder sb = new StringBuilder();
            // Each entry becomes one insert with FlowId set to its one-based position, so the
            // first entry gets FlowId 1; FlowId is how result rows are mapped back to
            // UploadedEntryList below.
            for (int i = 0; i < UploadedEntryList.Count; i++)
            {
                string entry = RetrievePkFromEntry(UploadedEntryList[i]);
                // Single quotes are doubled because the key is spliced into a SQL string literal:
                // a key A'B is inserted as 'A''B'.
                string safeEntry = entry == null ? null : entry.Replace("'", "''");
                sb.Append(" insert into TempImportItem(FlowId,Id,Barcode) values(" + (i + 1) + ",'" + safeEntry + "',''); ");
            }
            // The whole batch of inserts is passed as one string and runs before
            // GetItemCheckImportList is called.
            ItemLoader.CreateTempTable(sb.ToString());
            string checkHtml = @"
    	<td rowspan='{0}'><em>{1}</em></td>
        <td rowspan='{0}'><i class='{2}' title='{3}'></i></td>";//0为合并行数 1代表总序号 2为性质 3为鼠标放在状态上会有的说明
            // Slot {0} holds the radio input or the raw key, {1} the item code inside a label
            // whose for attribute is {5}, and {2} to {4} the name, barcode and third-party code.
            string brHtml = @"
        <td><p class='importingTdTit'>{0}<label for='{5}'>{1}</label></p></td>
        <td>{2}</td>
        <td>{3}</td>
        <td>{4}</td>";
            StringBuilder htmlCode = new StringBuilder();
            DataTable dt = ItemLoader.GetItemCheckImportList(BaseUtil.VarToStr(beanThermos[0]), Sess.User.ID, Sess.User.OperBranchId, BaseUtil.VarToStr(beanThermos[1]), BaseUtil.VarToStr(beanThermos[2]), BaseUtil.VarToStr(beanThermos[3]), BaseUtil.VarToStr(beanThermos[4]), BaseUtil.VarToStr(beanThermos[5]), BaseUtil.VarToFloat(beanThermos[6]));
            // The loop relies on the result holding the rows of one FlowId next to each other,
            // each carrying its group size in Counts, because the duplicate branch reads rows i to
            // i+Counts-1 and then jumps past them.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // FlowId was written as position+1, so subtracting one gives the zero-based index
                // into UploadedEntryList, which is also the key in EntryStatusDict and the
                // data-row-index value.
                var ItemNumber = BaseUtil.VarToInt(dt.Rows[i]["FlowId"].ToString()) - 1;
                var id = BaseUtil.VarToStr(dt.Rows[i]["Id"].ToString());//id为输入的matchKey
                var itemid = BaseUtil.VarToStr(dt.Rows[i]["ItemId"].ToString());//itemid为其它编码标识
                var name = BaseUtil.VarToStr(dt.Rows[i]["name"].ToString());//name为name
                var barcode = BaseUtil.VarToStr(dt.Rows[i]["barcode"].ToString());//barocde为barcode
                var thirdPartyId = BaseUtil.VarToStr(dt.Rows[i]["thirdPartyId"].ToString());//third为第三方编码
                var count = BaseUtil.VarToInt(dt.Rows[i]["Counts"].ToString());
                // Exactly one match: a row with Iscontinue "1" is shown as skipped, with that
                // row's Message as tooltip; any other row is confirmed with its item code and
                // barcode.
                if (count == 1 && itemid != "")
                {
                    if (BaseUtil.VarToStr(dt.Rows[i]["Iscontinue"].ToString()) == "1")
                    {
                        // A discontinued single match is recorded as NoShow rather than
                        // NotExisted.
                        htmlCode.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", ItemNumber));
                        // Message is HTML-encoded because it is placed inside a title attribute.
                        htmlCode.AppendFormat(checkHtml, 1, ItemNumber + 1, "imdeleteIco", HttpUtility.HtmlEncode(BaseUtil.VarToStr(dt.Rows[i]["Message"].ToString())));
                        htmlCode.AppendFormat(brHtml, string.Format("<input type='radio' disabled='true' checked='true' class='radioLeft' data-row-index='{0}' name='row_{0}' />", ItemNumber), HttpUtility.HtmlEncode(itemid), HttpUtility.HtmlEncode(name), HttpUtility.HtmlEncode(barcode), HttpUtility.HtmlEncode(thirdPartyId), "");
                        EntryStatusDict[ItemNumber] = new ItemEntryStatus(ItemNumber, EntryStatus.NoShow, "", "");
                    }
                    else
                    {
                        htmlCode.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", ItemNumber, HttpUtility.HtmlEncode(itemid)));
                        htmlCode.AppendFormat(checkHtml, 1, ItemNumber + 1, "imPonfirmIco", "状态正常，可以导入。");
                        htmlCode.AppendFormat(brHtml, string.Format("<input type='radio' disabled='true' checked='true' class='radioLeft' data-row-index='{0}' name='row_{0}' />", ItemNumber), HttpUtility.HtmlEncode(itemid), HttpUtility.HtmlEncode(name), HttpUtility.HtmlEncode(barcode), HttpUtility.HtmlEncode(thirdPartyId), "");
                        EntryStatusDict[ItemNumber] = new ItemEntryStatus(ItemNumber, EntryStatus.Confirmed, itemid, barcode);
                    }
                    // The entry's own extra fields are looked up by ItemNumber, not by i, because
                    // i counts result rows and runs ahead of the entry index once a duplicate
                    // group has been passed.
                    htmlCode.Append(RetrieveEmptyCols(UploadedEntryList[ItemNumber]));
                    htmlCode.Append("</tr>");
                    // Matched entries get a blank Status line in ErrorItem; only unmatched entries
                    // further down get 不存在.
                    DataRow dr = ErrorItem.NewRow();
                    dr["Status"] = " ";
                    dr["ItemId"] = "'" + id;//解决code为1开始的代号会有问题，原因是默认了int类型，所以要加‘’；
                    ErrorItem.Rows.Add(dr);
                }
                else if (count > 1 && itemid != "")
                {
                    // Several matches: sb2 collects one table row per candidate that is not
                    // discontinued. The first row carries the rowspan cells and the rest only the
                    // candidate cells, each with a radio whose click calls onSelectItem with the
                    // item code and row index.
                    StringBuilder sb2 = new StringBuilder();
                    sb2.Append(string.Format("<tr data-row-index='{0}' data-status='duplicate' data-value=''>", ItemNumber));
                    sb2.AppendFormat(checkHtml, count, ItemNumber + 1, "imselectIco", "查询到多个匹配商品，请选择其中一个。");
                    // o counts the candidates actually shown and also numbers the radio ids, e.g.
                    // r_4_0 and r_4_1 for two candidates of entry index 4.
                    var o = 0;
                    for (int j = i; j < i + count; j++)
                    {
                        if (!(BaseUtil.VarToStr(dt.Rows[j]["Iscontinue"].ToString()) == "1"))
                        {
                            var itemid2 = dt.Rows[j]["ItemId"].ToString();
                            var name2 = dt.Rows[j]["name"].ToString();
                            var barcode2 = dt.Rows[j]["barcode"].ToString();
                            var thirdPartyId2 = dt.Rows[j]["thirdPartyId"].ToString();
                            var radioId = string.Format("r_{0}_{1}", ItemNumber, o);
                            // The last shown candidate's values are kept so the single-candidate
                            // case below can render it as a plain confirmed row.
                            itemid = itemid2; name = name2; barcode = barcode2; thirdPartyId = thirdPartyId2;
                            if (o > 0)
                            {
                                sb2.Append(string.Format("<tr data-row-index='{0}'>", ItemNumber));
                            }
                            // The item code is JavaScript-encoded for the quoted onclick argument,
                            // then HTML-encoded for the attribute that contains it.
                            sb2.AppendFormat(brHtml, string.Format("<input type='radio' id='{0}' onclick=\"onSelectItem('{2}','{1}');\" class='radioLeft' data-row-index='{1}' name='row_{1}' />", radioId, ItemNumber, HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(itemid2))), HttpUtility.HtmlEncode(itemid2), HttpUtility.HtmlEncode(name2), HttpUtility.HtmlEncode(barcode2), HttpUtility.HtmlEncode(thirdPartyId2), radioId);
                            sb2.Append(RetrieveEmptyCols(UploadedEntryList[ItemNumber]));
                            sb2.Append("</tr>");
                            o++;
                        }
                    }
                    // Duplicate is the default outcome and is overwritten below when o ends at 0
                    // or 1.
                    EntryStatusDict[ItemNumber] = new ItemEntryStatus(ItemNumber, EntryStatus.Duplicate, "", "");
                    // If every candidate was discontinued, the candidate rows are discarded and
                    // one skipped row is shown with the group's first Message; itemid and the
                    // other fields still hold the first row's values because nothing overwrote
                    // them.
                    if (o == 0)
                    {
                        sb2 = new StringBuilder();
                        sb2.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", ItemNumber));
                        sb2.AppendFormat(checkHtml, 1, ItemNumber + 1, "imdeleteIco", HttpUtility.HtmlEncode(BaseUtil.VarToStr(dt.Rows[i]["Message"].ToString())));
                        sb2.AppendFormat(brHtml, string.Format("<input type='radio' disabled='true' checked='true' class='radioLeft' data-row-index='{0}' name='row_{0}' />", ItemNumber), HttpUtility.HtmlEncode(itemid), HttpUtility.HtmlEncode(name), HttpUtility.HtmlEncode(barcode), HttpUtility.HtmlEncode(thirdPartyId), "");
                        EntryStatusDict[ItemNumber] = new ItemEntryStatus(ItemNumber, EntryStatus.NoShow, "", "");
                        sb2.Append(RetrieveEmptyCols(UploadedEntryList[ItemNumber]));
                        sb2.Append("</tr>");
                    }
                    // With one remaining candidate no choice is needed, so it is shown as
                    // confirmed; for example, a group of 3 with 2 discontinued yields a single
                    // confirmed row.
                    if (o == 1)
                    {
                        sb2 = new StringBuilder();
                        sb2.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", ItemNumber, HttpUtility.HtmlEncode(itemid)));
                        sb2.AppendFormat(checkHtml, 1, ItemNumber + 1, "imPonfirmIco", "状态正常，可以导入。");
                        sb2.AppendFormat(brHtml, string.Format("<input type='radio' disabled='true' checked='true' class='radioLeft' data-row-index='{0}' name='row_{0}' />", ItemNumber), HttpUtility.HtmlEncode(itemid), HttpUtility.HtmlEncode(name), HttpUtility.HtmlEncode(barcode), HttpUtility.HtmlEncode(thirdPartyId), "");
                        EntryStatusDict[ItemNumber] = new ItemEntryStatus(ItemNumber, EntryStatus.Confirmed, itemid, barcode);
                        sb2.Append(RetrieveEmptyCols(UploadedEntryList[ItemNumber]));
                        sb2.Append("</tr>");
                    }
                    htmlCode.Append(sb2.ToString());
                    // Moves i to the last row of the group so that the loop's increment lands on
                    // the next FlowId: with count 3 at i 5, the next row read is 8.
                    i = i + count - 1;
                    DataRow dr = ErrorItem.NewRow();
                    dr["Status"] = " ";
                    dr["ItemId"] = "'" + id;
                    ErrorItem.Rows.Add(dr);
                }
                else
                {
                    // No match or an empty ItemId: the entry is marked NotExisted and its raw key
                    // is shown in place of the item columns.
                    EntryStatusDict[ItemNumber] = new ItemEntryStatus(ItemNumber, EntryStatus.NotExisted, "", "");
                    htmlCode.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", ItemNumber));
                    // Keys of 13 or 18 characters get a different message; RetrieveRowIndicator
                    // applies the same length rule.
                    if (id.Length == 13 || id.Length == 18)
                    {
                        htmlCode.AppendFormat(checkHtml, 1, ItemNumber + 1, "imdeleteIco", "错误生鲜码，系统自动跳过。");
                    }
                    else
                    {
                        htmlCode.AppendFormat(checkHtml, 1, ItemNumber + 1, "imdeleteIco", "商品不存在，系统自动跳过。");
                    }
                    // The raw key fills the radio slot and every other item slot is empty, so the
                    // label has no text.
                    htmlCode.AppendFormat(brHtml, HttpUtility.HtmlEncode(id), "", "", "", "", "");
                    htmlCode.Append(RetrieveEmptyCols(UploadedEntryList[ItemNumber]));
                    htmlCode.Append("</tr>");
                    DataRow dr = ErrorItem.NewRow();
                    dr["Status"] = "不存在";
                    dr["ItemId"] = "'" + id; ;//解决code为1开始的代号会有问题，原因是默认了int类型，所以要加‘’；
                    ErrorItem.Rows.Add(dr);
                }
            }
            return htmlCode.ToString();
        }
        /// <summary>
        /// 生成显示表头
        /// </summary>
        /// <returns></returns>
        private string RetrieveTitleRow()
        {
            // The six fixed headers match the index, status and four item cells that each body row
            // starts with; one extra header per EditColList entry lines up with the cells from
            // RetrieveEmptyCols.
            StringBuilder htmlTitle = new StringBuilder(@"
    	<th width='40px'>序号</th>
        <th width='40px'>状态</th>
        <th width='110px'>商品编号</th>
        <th width='110px'>商品名称</th>
        <th width='110px'>国际条码</th>
        <th width='110px'>第三方编码</th>");
            foreach (EditCols col in EditColList)
            {
                htmlTitle.AppendFormat("<th width='auto'>{0}</th>", col.title);
            }
            return htmlTitle.ToString();
        }
        /// <summary>
        /// 生成显示列表
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        private string RetrieveEmptyCols(string entry)
        {

            StringBuilder htmlCols = new StringBuilder();
            string[] compositEntry = entry.Split(',');
            // The first comma field is skipped, and each later field becomes one cell in order.
            foreach (var prop in compositEntry.Skip(1))
            {
                htmlCols.Append(DecorateProp(prop));
            }
            // Pads with blank cells until the row has EditColList.Count extra cells. With 4 edit
            // columns and entry "K,1,2" (length 3), two field cells are written and the loop runs
            // for i 0 and 1, adding two blanks. An entry with more fields than columns gets no
            // padding, and all of its surplus cells are still written.
            for (int i = 0; i <= (EditColList.Count - compositEntry.Length); i++)//生成尾部空白表格
            {
                htmlCols.Append(DecorateProp(""));
            }
            return htmlCols.ToString();
        }
        /// <summary>
        /// 封装列
        /// </summary>
        /// <param name="prop"></param>
        /// <returns></returns>
        private string DecorateProp(string prop)
        {
            // A null field yields no cell at all, while an empty field yields a cell holding a
            // non-breaking space instead of nothing.
            if (prop == null)
            {
                return "";
            }
            return string.Format("<td>{0}</td>", string.IsNullOrEmpty(prop) ? "&nbsp;" : HttpUtility.HtmlEncode(prop));
        }
        private StringBuilder DecorateEntryForPreview(string entry, int rowIndex)
        {
            // Empty or null entries produce no markup and change neither EntryStatusDict nor
            // ErrorItem.
            if (string.IsNullOrEmpty(entry))
            {
                return new StringBuilder();
            }
            return RetrieveRowIndicator(entry, rowIndex);
        }
        /// <summary>
        /// 刷新EntryStatusDict到session里面
        /// </summary>
        private void ReBindEntryStatusDict()
        {
            // Stores the EntryStatusDict that ViewHtml and RetrieveRowIndicator fill into the
            // session under ENTRY_STATUS_SESS_ID.
            this.SessionExt().Set(ENTRY_STATUS_SESS_ID, EntryStatusDict);
        }  
        /// <summary>
        /// 查询 结果
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        private StringBuilder RetrieveRowIndicator(string entry, int rowIndex)
        {
            // PageTitle decides which of the later skip rules apply; it is compared against fixed
            // page names below.
            string d = PageTitle;
            var id = RetrievePkFromEntry(entry);
            // Looks up the items matching the entry's key; the row count chooses among the
            // not-found, duplicate and single-match branches.
            var dt = ItemLoader.GetItemKeyIncludeThirdPartyId(id, true);
            //生成差异表头
            string checkHtml = @"
    	<td rowspan='{0}'><em>{1}</em></td>
        <td rowspan='{0}'><i class='{2}' title='{3}'></i></td>
";//0为合并行数 1代表总序号 2为性质 3为鼠标放在状态上会有的说明
            string brHtml = @"
        <td><p class='importingTdTit'>{0}<label for='{5}'>{1}</label></p></td>
        <td>{2}</td>
        <td>{3}</td>
        <td>{4}</td>";
            StringBuilder sb = new StringBuilder();

            // No match: the entry is marked NotExisted and gets a 不存在 line in ErrorItem, as in
            // ViewHtml.
            if (dt.Rows.Count == 0)
            {

                EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                if (id.Length == 13 || id.Length == 18)
                {
                    sb.AppendFormat(checkHtml, 1, rowIndex + 1, "imdeleteIco", "错误生鲜码，系统自动跳过。");
                }
                else
                {
                    sb.AppendFormat(checkHtml, 1, rowIndex + 1, "imdeleteIco", "商品不存在，系统自动跳过。");
                }
                sb.AppendFormat(brHtml, HttpUtility.HtmlEncode(id), "", "", "", "", "");
                sb.Append(RetrieveEmptyCols(entry));
                sb.Append("</tr>");
                DataRow dr = ErrorItem.NewRow();
                dr["Status"] = "不存在";
                dr["ItemId"] = "'"+ id; ;//解决code为1开始的代号会有问题，原因是默认了int类型，所以要加‘’；
                ErrorItem.Rows.Add(dr);
            }
            else if (dt.Rows.Count > 1)
            {
                // Several matches: one table row per match, all sharing the rowspan of the first
                // row. Unlike ViewHtml, no match is filtered out here, so the radios are numbered
                // 0 to Rows.Count-1.
                sb.Append(string.Format("<tr data-row-index='{0}' data-status='duplicate' data-value=''>", rowIndex));
                sb.AppendFormat(checkHtml, dt.Rows.Count, rowIndex + 1, "imselectIco", "查询到多个匹配商品，请选择其中一个。");
                var index = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    var itemid = BaseUtil.VarToStr(dr["Id"]);
                    var name = BaseUtil.VarToStr(dr["Name"]);
                    var barcode = BaseUtil.VarToStr(dr["BarCode"]);
                    var third = BaseUtil.VarToStr(dr["ThirdPartyID"]);
                    var radioId = string.Format("r_{0}_{1}", rowIndex, index);
                    if (index > 0)
                    {
                        sb.Append(string.Format("<tr data-row-index='{0}'>", rowIndex));
                    }
                    sb.AppendFormat(brHtml, string.Format("<input type='radio' id='{0}' onclick=\"onSelectItem('{2}','{1}');\" class='radioLeft' data-row-index='{1}' name='row_{1}' />", radioId, rowIndex, HttpUtility.HtmlEncode(HttpUtility.JavaScriptStringEncode(itemid))), HttpUtility.HtmlEncode(itemid), HttpUtility.HtmlEncode(name), HttpUtility.HtmlEncode(barcode), HttpUtility.HtmlEncode(third), radioId);
                    sb.Append(RetrieveEmptyCols(entry));
                    sb.Append("</tr>");
                    ++index;
                }
                EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Duplicate, "", "");
                DataRow edr = ErrorItem.NewRow();
                edr["Status"] = " ";
                edr["ItemId"] = "'" + id; ;//解决code为1开始的代号会有问题，原因是默认了int类型，所以要加‘’；
                ErrorItem.Rows.Add(edr);
            }
            else
            {
                // Exactly one match: the item is loaded and run through the skip rules in order,
                // and the first rule that holds decides the outcome. Name and third-party code are
                // encoded once here because every branch below writes them into cells.
                var dr = dt.Rows[0];
                var itemid = BaseUtil.VarToStr(dr["Id"]);
                var name = HttpUtility.HtmlEncode(BaseUtil.VarToStr(dr["Name"]));
                var barcode = BaseUtil.VarToStr(dr["BarCode"]);
                var third = HttpUtility.HtmlEncode(BaseUtil.VarToStr(dr["ThirdPartyID"]));
                var htmlItemid = HttpUtility.HtmlEncode(itemid);
                var htmlBarcode = HttpUtility.HtmlEncode(barcode);
                Item t = ItemBiz.Proxy.Load(itemid);
                // Bulk items are skipped on every page.
                if (t.BulkItemFlag)
                {
                    sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    sb.AppendFormat(checkHtml, 1, rowIndex + 1, "imdeleteIco", "商品是散装商品，系统自动跳过。");
                    // In this branch and those below, the first brHtml slot is formatted from an
                    // empty string, so a single match shows no radio.
                    sb.AppendFormat(brHtml, string.Format("", rowIndex), htmlItemid, name, htmlBarcode, third, "");
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                }
                else if (t.ItemStatus == "1" && d == "智能采购")
                {
                    // Status "1" is skipped only on the 智能采购 page; statuses "2" and "4" below are
                    // skipped on any page.
                    sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    sb.AppendFormat(checkHtml, 1, rowIndex + 1, "imdeleteIco", "商品是预淘汰商品，系统自动跳过。");
                    sb.AppendFormat(brHtml, string.Format("", rowIndex), htmlItemid, name, htmlBarcode, third, "");
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                }
                else if (t.ItemStatus == "2")
                {
                    sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    sb.AppendFormat(checkHtml, 1, rowIndex + 1, "imdeleteIco", "商品是淘汰商品，系统自动跳过。");
                    sb.AppendFormat(brHtml, string.Format("", rowIndex), htmlItemid, name, htmlBarcode, third, "");
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                }
                else if (t.ItemStatus == "4")
                {
                    sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    sb.AppendFormat(checkHtml, 1, rowIndex + 1, "imdeleteIco", "商品是预淘汰商品，系统自动跳过。");
                    sb.AppendFormat(brHtml, string.Format("", rowIndex), htmlItemid, name, htmlBarcode, third, "");
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");

                }
                else if (t.ServesItemFlag)
                {
                    sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    sb.AppendFormat(checkHtml, 1, rowIndex + 1, "imdeleteIco", "商品是服务类商品，系统自动跳过。");
                    sb.AppendFormat(brHtml, string.Format("", rowIndex), htmlItemid, name, htmlBarcode, third, "");
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                }
                else if (t.SellWay.ToUpper() == "B" && !t.StockFlag&&(d == "智能采购" || d == "采购订单" || d == "验收入库单" || d == "赠送入库单" || d == "采购预退单" || d == "采购退货单" ||d=="采购计划单"|| d == "移仓单"||d == "库存调整单"))
                {
                    // Reached when SellWay is B in any letter case, StockFlag is false and the
                    // page is one of those listed.
                    sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    sb.AppendFormat(checkHtml, 1, rowIndex + 1, "imdeleteIco", "商品是联营不管库存商品，系统自动跳过。");
                    sb.AppendFormat(brHtml, string.Format("", rowIndex), htmlItemid, name, htmlBarcode, third, "");
                    EntryStatusDict[rowIndex] =  new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                }
                else if (!string.IsNullOrEmpty(t.ParentId) && (d == "采购订单" || d == "验收入库单" || d == "直配订单" || d == "赠送入库单" || d == "采购预退单" || d == "采购退货单" || d == "调进货价单" || d == "询价单" || d == "智能采购"))
                {
                    // Items with a ParentId are skipped only on the pages listed in the condition.
                    sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    sb.AppendFormat(checkHtml, 1, rowIndex + 1, "imdeleteIco", "商品是等级子商品，系统自动跳过。");
                    sb.AppendFormat(brHtml, string.Format("", rowIndex), htmlItemid, name, htmlBarcode, third, "");
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                }
                else if (ImportParam == null || ImportParam == "" || ImportParam == "undefined")
                {
                    // Without import parameters no supplier or branch checks apply, so the item is
                    // confirmed.
                    sb.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, htmlItemid));
                    sb.AppendFormat(checkHtml, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                    sb.AppendFormat(brHtml, string.Format("", rowIndex), htmlItemid, name, htmlBarcode, third, "");
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, itemid, barcode);
                }
                else
                { 
                    // Field 1 is read as a branch id and field 2 as a supplier id; a value
                    // containing ';' or the text "null" counts as not given.
                    var ImportInfo = ImportParam.Split(',');
                    var _BranchId = ImportInfo[1].IndexOf(';') > -1 ? "" : ImportInfo[1];
                    if (_BranchId == null || _BranchId == "null") {
                        _BranchId = "";
                    }
                    var SupId = ImportInfo[2].IndexOf(';') > -1 ? "" : ImportInfo[2];
                    if (SupId == null || SupId == "null")
                    {
                        SupId = "";
                    }
                    // When the system setting Purchase_Manage_ItemSup is "1", a supplier check
                    // runs before the branch check; with any other value, including the default
                    // "0", the else part runs only the branch check.
                    if (MiscBiz.Proxy.GetSystemValue("Purchase_Manage_ItemSup", "0") == "1")
                    {
                        // Skips only when a supplier was given and the item has no supply relation
                        // with it; with no supplier, control falls through to the branch check.
                        if (!ItemSupBiz.Proxy.IsExistItemSupplier(itemid, SupId) && SupId!="") {
                            sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                            sb.AppendFormat(checkHtml, 1, rowIndex + 1, "imdeleteIco", "商品与所选供应商不存在供货关系，系统自动跳过。");
                            sb.AppendFormat(brHtml, string.Format("", rowIndex), htmlItemid, name, htmlBarcode, third, "");
                            EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                        }
                        else if (!string.IsNullOrEmpty(_BranchId))
                        {
                                // A branch whose Property is "9" is replaced by its ParentId, so
                                // the manage scope is read from the parent branch.
                                if (BranchBiz.Proxy.Load(_BranchId).Property == "9")
                                {
                                    _BranchId = BranchBiz.Proxy.Load(_BranchId).ParentId;
                                }
                                var _ManageScope = BranchBiz.Proxy.Load(_BranchId).ManageScope;
                                if (string.IsNullOrEmpty(_ManageScope))//当门店没有选择商品的时候
                                {
                                    sb.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, htmlItemid));
                                    sb.AppendFormat(checkHtml, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                                    sb.AppendFormat(brHtml, string.Format("", rowIndex), htmlItemid, name, htmlBarcode, third, "");
                                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, itemid, barcode);
                                }
                                else
                                {
                                    // The item is confirmed only if one of its scope rows has an
                                    // id equal to the branch's ManageScope. If none matches, or no
                                    // rows come back, notConfirmed stays true and the skip row is
                                    // written.
                                    DataTable itemScope = BranchManageScopeBiz.Proxy.GetScopeByItem(t.Id);
                                    bool notConfirmed = true;
                                    if (itemScope != null && itemScope.Rows.Count > 0)
                                    {
                                        foreach (DataRow r in itemScope.Rows)
                                        {
                                            if (r["itemid"].ToString().Trim() == t.Id && r["id"].ToString().Trim() == _ManageScope)
                                            {
                                                sb.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, htmlItemid));
                                                sb.AppendFormat(checkHtml, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                                                sb.AppendFormat(brHtml, string.Format("", rowIndex), htmlItemid, name, htmlBarcode, third, "");
                                                EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, itemid, barcode);
                                                notConfirmed = false;
                                            }
                                        }
                                    }
                                    if (notConfirmed)
                                    {
                                        sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                                        sb.AppendFormat(checkHtml, 1, rowIndex + 1, "imdeleteIco", "商品不在门店经营内，系统自动跳过。");
                                        sb.AppendFormat(brHtml, string.Format("", rowIndex), htmlItemid, name, htmlBarcode, third, "");
                                        EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                                    }
                                }
                        }
                        else
                        {
                            // No branch given and the supplier check passed, so the item is
                            // confirmed.
                            sb.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, htmlItemid));
                            sb.AppendFormat(checkHtml, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                            sb.AppendFormat(brHtml, string.Format("", rowIndex), htmlItemid, name, htmlBarcode, third, "");
                            EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, itemid, barcode);
                        }
                    }
                    else
                    {
                        // Same branch and manage-scope check as above, applied when the supplier
                        // setting is off.
                        if (!string.IsNullOrEmpty(_BranchId))
                        {
                                if (BranchBiz.Proxy.Load(_BranchId).Property == "9")
                                {
                                    _BranchId = BranchBiz.Proxy.Load(_BranchId).ParentId;
                                }
                                var _ManageScope = BranchBiz.Proxy.Load(_BranchId).ManageScope;
                            if (string.IsNullOrEmpty(_ManageScope))//当门店没有选择商品的时候
                            {
                                sb.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, htmlItemid));
                                sb.AppendFormat(checkHtml, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                                sb.AppendFormat(brHtml, string.Format("", rowIndex), htmlItemid, name, htmlBarcode, third, "");
                                EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, itemid, barcode);
                            }
                            else
                            {
                                DataTable itemScope = BranchManageScopeBiz.Proxy.GetScopeByItem(t.Id);
                                bool notConfirmed = true;
                                if (itemScope != null && itemScope.Rows.Count > 0)
                                {
                                    foreach (DataRow r in itemScope.Rows)
                                    {
                                        if (r["itemid"].ToString().Trim() == itemid && r["id"].ToString().Trim() == _ManageScope)
                                        {
                                            sb.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, htmlItemid));
                                            sb.AppendFormat(checkHtml, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                                            sb.AppendFormat(brHtml, string.Format("", rowIndex), htmlItemid, name, htmlBarcode, third, "");
                                            EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, itemid, barcode);
                                            notConfirmed = false;
                                        }
                                    }
                                }
                                if (notConfirmed)
                                {
                                    sb.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                                    sb.AppendFormat(checkHtml, 1, rowIndex + 1, "imdeleteIco", "商品不在门店经营内，系统自动跳过。");
                                    sb.AppendFormat(brHtml, string.Format("", rowIndex), htmlItemid, name, htmlBarcode, third, "");
                                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                                }
                            }
                        }
                        else
                        {
                            // No branch given, so the item is confirmed.
                            sb.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, htmlItemid));
                            sb.AppendFormat(checkHtml, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                            sb.AppendFormat(brHtml, string.Format("", rowIndex), htmlItemid, name, htmlBarcode, third, "");
                            EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, itemid, barcode);
                        }
                    }
                }
                // Every single-match branch leaves its tr open, so the extra fields and the
                // closing tag are added once here.
                sb.Append(RetrieveEmptyCols(entry));
                sb.Append("</tr>");
                // A single match gets a blank Status line in ErrorItem, whether the item was
                // confirmed or skipped.
                DataRow edr = ErrorItem.NewRow();
                edr["Status"] = " ";
                edr["ItemId"] = "'" + id;//解决code为1开始的代号会有问题，原因是默认了int类型，所以要加‘’；
                ErrorItem.Rows.Add(edr);
            }
            return sb;
        }
    }
}
