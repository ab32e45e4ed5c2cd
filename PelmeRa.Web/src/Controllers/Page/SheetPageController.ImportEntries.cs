/*
 * Turns uploaded import lines into an HTML preview table for a sheet page and records a per-row
 * verdict for each line. GetUploadedEntryList first normalizes the raw lines: it pads or trims
 * each one to the edit column count and splits fresh-produce barcodes. It caches the result.
 * RetrieveRowIndicator is then called once per row index. It resolves the row's key to items and
 * picks skip, duplicate or confirm. It stores that verdict in EntryStatusDict, appends one row to
 * ErrorItem and returns the row markup, with trailing cells from RetrieveEmptyCols. CheckRepeat is
 * shared across those calls, so for distribution sheets the first row for an item and branch pair
 * wins and later ones are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using LanteTec.Model;
using PelmeRa.Web.Models;
using PelmeRa.Bll;
using ZalvoRa.Core;
using PelmeRa.Model;
using System.Data;
using System.Text;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Text.RegularExpressions;
namespace PelmeRa.Web.Controllers.Page
{
    public partial class SheetPageController<T> : ListPageController<T> where T : Entity
    {
	    /// <summary>
	    /// Created on first read so callers never see null; keyed by the zero-based row index, and
	    /// a later RetrieveRowIndicator call for the same index replaces the earlier status.
	    /// </summary>
	    private Dictionary<int, ItemEntryStatus> EntryStatusDict
        {
            get
            {
                if(_entryStatusDict == null)
                {
                    _entryStatusDict = new Dictionary<int, ItemEntryStatus>();
                }
                return _entryStatusDict;
            }
        }

        /// <summary>
        /// Cached from ItemBiz.Proxy on first access; only the key lookups in RetrieveRowIndicator
        /// go through it, while single-item loads call ItemBiz.Proxy directly.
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
        /// RetrieveRowIndicator treats this value as the sheet type and compares it against fixed
        /// sheet names to choose the lookup query and which skip rules apply.
        /// </summary>
        public string PageTitle { get; set; }

        /// <summary>
        /// Its Count is the target column count shared by AddLength, which fixes the number of
        /// commas, and RetrieveEmptyCols, which fixes the number of trailing cells.
        /// </summary>
        public List<EditCols> EditColList { get; set; }

        public string ImportParam { get; set; }

        /// <summary>
        /// Created on first read, so callers can add to it without a null check.
        /// </summary>
        private List<string> NotExistingKeyList
        {
            get
            {
                if(_notExistingKeyList == null)
                {
                    _notExistingKeyList = new List<string>();
                }
                return _notExistingKeyList;
            }
        }


        /// <summary>
        /// Created on first read, so callers can add to it without a null check.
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

        private StringBuilder StringBuilderForPreview { get; set; }

        /// <summary>
        /// Builds one preview row, or several rows when a key matches more than one item. The
        /// display number is rowIndex + 1, so index 0 shows as row 1. The status stored under
        /// rowIndex is what later decides whether the row imports.
        /// </summary>
        private StringBuilder RetrieveRowIndicator(string entry, int rowIndex)
        {

            string sheetType = PageTitle;
            // ImportParam must be set before this runs. Position 2 is read only for the batch
            // stocktake and distribution sheets, which then need at least three comma-separated
            // parts.
            string[] importArr = ImportParam.Split(',');
            var entryArr = entry.Split(',');

            var pk = RetrievePkFromEntry(entry);
            DataTable dt;
            // The distribution sheet resolves the key with a query that includes item names; every
            // other sheet uses the query that includes third-party ids.
            if (sheetType == "配送分货单")
            { 
              dt  = ItemLoader.GetItemKeyIncludeName(pk);
            }
            else
            {
                dt = ItemLoader.GetItemKeyIncludeThirdPartyId(pk, true);
            }
            

            // Placeholders: {0} is the rowspan, {1} the one-based row number, {2} the icon class
            // and {3} the tooltip text shown to the user.
            var tdTemplate = @"
    	<td rowspan='{0}'><em>{1}</em></td>
        <td rowspan='{0}'><i class='{2}' title='{3}'></i></td>
";
            // Placeholders: {0} leading content (a radio input or nothing), {1} item id, {2} name,
            // {3} barcode, {4} third-party id, {5} the id the label points at.
            var itemTemplate = @"
        <td><p class='importingTdTit'>{0}<label for='{5}'>{1}</label></p></td>
        <td>{2}</td>
        <td>{3}</td>
        <td>{4}</td>";
            var result = new StringBuilder();
            if (dt.Rows.Count == 0)
            {
                // No matching item: the row is marked NotExisted with empty id and barcode. Only
                // the HTML-encoded key is shown, followed by the entry's remaining fields.
                EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted,"","");
                result.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>",rowIndex));
                
                result.AppendFormat(tdTemplate, 1, rowIndex + 1, "imdeleteIco", "商品不存在或者错误生鲜码，系统自动跳过。");
                result.AppendFormat(itemTemplate, HttpUtility.HtmlEncode(pk), "", "", "", "", "");
                result.Append(RetrieveEmptyCols(entry));
                result.Append("</tr>");
                //向错误表添加数据
                var dr = ErrorItem.NewRow();
                // Each call adds exactly one ErrorItem row, and only this no-match case gets a
                // non-blank status. The key is stored with a leading apostrophe in every case.
                dr["Status"] = "不存在";
                dr["ItemId"] = "'" + pk;
                ErrorItem.Rows.Add(dr);

            }
            else if (dt.Rows.Count > 1)
            {
                //查询到多个相同商品时如果导入的商品是配送分货单，就跳过这些多个相同的商品。
                if (sheetType == "配送分货单")
                {
                    // On the distribution sheet an ambiguous key is skipped rather than offered
                    // for choice; only the first match is displayed.
                    DataRow row = dt.Rows[0];
                    var id = BaseUtil.VarToStr(row["Id"]);
                    var test = BaseUtil.VarToStr(row["Name"]);
                    var barcode = BaseUtil.VarToStr(row["BarCode"]);
                    var thirdpartyid = BaseUtil.VarToStr(row["ThirdPartyID"]);
                    result.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));

                    result.AppendFormat(tdTemplate, 1, rowIndex + 1, "imdeleteIco", "信息存在多条，可能是国际条码或商品名称重复，系统自动跳过。");
                    // Formatting an empty format string yields an empty string, so the first item
                    // cell carries no radio input in this and every other single-row case.
                    result.AppendFormat(itemTemplate, string.Format("", rowIndex), id, test, barcode, thirdpartyid, "");
                    result.Append(RetrieveEmptyCols(entry));
                    result.Append("</tr>");
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                   
                   
                }
                else
                {
                    //查询到多个相同商品时，导入弹出框要显示红色。
                    result.Append(string.Format("<tr data-row-index='{0}' data-status='duplicate' data-value='' style='color:red'>", rowIndex));
                    // The number and icon cells span every candidate row. For example, 3 matches
                    // give rowspan 3: the first tr is opened above and the loop opens the other
                    // two.
                    result.AppendFormat(tdTemplate, dt.Rows.Count, rowIndex + 1, "imselectIco", "查询到多个匹配商品，请选择其中一个。");
                    var i = 0;
                    foreach (DataRow npk in dt.Rows)
                    {
                        var id = BaseUtil.VarToStr(npk["Id"]);
                        var name = BaseUtil.VarToStr(npk["Name"]);
                        var barcode = BaseUtil.VarToStr(npk["BarCode"]);
                        var thirdpartyid = BaseUtil.VarToStr(npk["ThirdPartyID"]);
                        // Radio ids follow r_{row}_{i}, so the second candidate of index 4 is
                        // r_4_1. The shared name row_4 lets only one be picked, and onclick passes
                        // the trimmed "id#barcode" pair with the row index.
                        var randedioId = string.Format("r_{0}_{1}", rowIndex, i);
                        // The first candidate reuses the tr opened before the loop, so only later
                        // candidates open their own.
                        if (i > 0)
                        {
                            result.Append(string.Format("<tr data-row-index='{0}' style='color:red'>", rowIndex));
                        }
                        result.AppendFormat(itemTemplate, string.Format("<input type='radio' id='{0}' onclick=\"onSelectItem('{2}','{1}');\" class='radioLeft' data-row-index='{1}' name='row_{1}' />", randedioId, rowIndex, id.Trim()+"#"+barcode.Trim()), id, name, barcode, thirdpartyid, randedioId);
                        result.Append(RetrieveEmptyCols(entry));
                        result.Append("</tr>");
                        i++;
                    }
                    // The row stays Duplicate with no id or barcode until a radio choice supplies
                    // one.
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Duplicate, "", "");
                }
                //向错误表添加数据
                var dr = ErrorItem.NewRow();
                // Both multi-match outcomes, skipped or awaiting choice, add an ErrorItem row with
                // a blank status.
                dr["Status"] = " ";
                dr["ItemId"] = "'" + pk;
                ErrorItem.Rows.Add(dr);
            }
            else
            {
                // Exactly one match: the item then goes through an ordered chain of skip rules,
                // and the first rule that applies decides the row.
                DataRow row = dt.Rows[0];
                var id = BaseUtil.VarToStr(row["Id"]);
                var test = BaseUtil.VarToStr(row["Name"]);
                var barcode = BaseUtil.VarToStr(row["BarCode"]);
                var thirdpartyid = BaseUtil.VarToStr(row["ThirdPartyID"]);
                // A default Branch is kept when the lookup result has no BranchId column; the
                // batch and bulk-component checks below still read its Id and Property.
                Branch branchInfo = new Branch();
                if (row.Table.Columns.Contains("BranchId"))
                {
                    var BranchId = BaseUtil.VarToStr(row["BranchId"]);
                    branchInfo = BranchBiz.Proxy.Load(BranchId);//机构信息
                }
                Item itemInfo = ItemBiz.Proxy.Load(id);//商品信息
                var isItemCombine = ItemCombineBiz.Proxy.IsExistParentId3(id, "0");//是否是组合商品
                // Starts true, so the batch rule further down can only fire on the batch stocktake
                // sheet, the one place this flag is changed.
                bool isBatcknoNum = true;//批次编号是否存在
                if (sheetType == "批次商品盘点单")//库存盘点录入时明确商品是批次的要验证下批次号是不是真实的
                {
                    // The batch number comes from ImportParam position 2, not from the uploaded
                    // line, so every row on the page is checked against the same batch.
                    string batckno = importArr[2];
                    var itemEntryToBranch = new EntityParams();
                    itemEntryToBranch.SqlFilter = " a.BatchId = '" + batckno.Replace("'", "''") + "' and a.ItemId = '" + itemInfo.Id + "' and a.BranchId ='" + branchInfo.Id + "' ";
                    // A null search result counts as the batch not existing for this item and
                    // branch.
                    if (BatchManagementStockBiz.Proxy.SearchByParams(itemEntryToBranch) == null)
                    {
                        isBatcknoNum = false;
                    }
                }
                //验证不可出库商品
                if (itemInfo.ItemStatus == "2")
                {
                    result.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));

                    result.AppendFormat(tdTemplate, 1, rowIndex + 1, "imdeleteIco", "商品是淘汰商品，系统自动跳过。");
                    result.AppendFormat(itemTemplate, string.Format("", rowIndex), id, test, barcode, thirdpartyid, "");
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                   
                }
                //其他服务商商品（收费门户使用的设置的服务类商品）
                else if (itemInfo.ServesItemFlag == true)
                {
                    result.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));

                    result.AppendFormat(tdTemplate, 1, rowIndex + 1, "imdeleteIco", "商品是服务类商品，系统自动跳过。");
                    result.AppendFormat(itemTemplate, string.Format("", rowIndex), id, test, barcode, thirdpartyid, "");
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                    
                } 
                //联营商品验证（库存指标录入单例外，库存指标录入需要录入联营商品，且库存指标录入只能是普通商品和组合子商品）
                else if (((itemInfo.SellWay.ToUpper() == "B" && sheetType != "库存指标录入单")) || (itemInfo.SellWay.ToUpper() == "B" && sheetType == "库存指标录入单" && itemInfo.StockFlag == false))
                {
                    result.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));

                    result.AppendFormat(tdTemplate, 1, rowIndex + 1, "imdeleteIco", "商品是联营商品，系统自动跳过。");
                    result.AppendFormat(itemTemplate, string.Format("", rowIndex), id, test, barcode, thirdpartyid, "");
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                    
                }
                //（套餐）验证是否是套餐主商品
                else if (itemInfo.ComboFlag == true)
                {
                    result.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));

                    result.AppendFormat(tdTemplate, 1, rowIndex + 1, "imdeleteIco", "商品是套餐主商品，系统自动跳过。");
                    result.AppendFormat(itemTemplate, string.Format("", rowIndex), id, test, barcode, thirdpartyid, "");
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                   
                }
                //（若干成分商品子商品）
                else if (!String.IsNullOrEmpty(itemInfo.ParentId) &&
                    (sheetType == "采购订单" || sheetType == "验收入库单" || sheetType == "直配订单" || sheetType == "赠送入库单" || sheetType == "采购预退单" ||
                    sheetType == "采购退货单" || sheetType == "调进货价单" || sheetType == "询价单"))
                {
                    // An item with a non-empty ParentId is skipped only on the listed purchasing,
                    // receiving, return, price and inquiry sheets; other sheets let it through.
                    result.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));

                    result.AppendFormat(tdTemplate, 1, rowIndex + 1, "imdeleteIco", "商品是等级子商品，系统自动跳过。");
                    result.AppendFormat(itemTemplate, string.Format("", rowIndex), id, test, barcode, thirdpartyid, "");
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                    
                }
                //（组合商品）验证是否是组合商品
                else if (sheetType == "库存指标录入单" & isItemCombine == true)
                {
                    // The combined-item test applies only on the stock index entry sheet;
                    // isItemCombine is computed for every single match whether or not it is used.
                    result.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));

                    result.AppendFormat(tdTemplate, 1, rowIndex + 1, "imdeleteIco", "商品是组合父商品，系统自动跳过。");
                    result.AppendFormat(itemTemplate, string.Format("", rowIndex), id, test, barcode, thirdpartyid, "");
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                    
                }
                //（散装商品）验证是否是散装商品(价签除外（需要能进价签，在商品定价新增时修改价签）)
                else if (!BaseUtil.IsEmpty(sheetType) && itemInfo.BulkItemFlag && sheetType != "价签申请单")
                {
                    // Bulk items are skipped on any non-empty sheet type except the price label
                    // request sheet.
                    result.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));

                    result.AppendFormat(tdTemplate, 1, rowIndex + 1, "imdeleteIco", "商品是散装商品，系统自动跳过。");
                    result.AppendFormat(itemTemplate, string.Format("", rowIndex), id, test, barcode, thirdpartyid, "");
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                
                }
                //（散装成分商品）盘点类单据中跳过
                else if (!BaseUtil.IsEmpty(sheetType)
                    && (sheetType == "出清商品快速盘点" || sheetType == "快速盘点单" || sheetType == "预盘单" || sheetType == "盘点录入单" || sheetType == "批次商品盘点单")
                    && BulkItemBiz.Proxy.IsBulkItem(itemInfo.Id, 2)
                    && (branchInfo.Property == "7" || branchInfo.Property == "8"))
                {
                    // Bulk component items are skipped only on the listed stocktake sheets and
                    // only when the branch Property is "7" or "8".
                    result.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));

                    result.AppendFormat(tdTemplate, 1, rowIndex + 1, "imdeleteIco", "商品是散装成分商品，系统自动跳过。");
                    result.AppendFormat(itemTemplate, string.Format("", rowIndex), id, test, barcode, thirdpartyid, "");
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                }
                //库存录入明确商品是批次的要验证下批次号是不是真实的
                else if (isBatcknoNum == false && sheetType == "批次商品盘点单")
                {
                    // Reached only when none of the earlier skip rules applied, so an item that is
                    // skipped for another reason is never reported for a missing batch.
                    result.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));

                    result.AppendFormat(tdTemplate, 1, rowIndex + 1, "imdeleteIco", "该商品导入的批次号不存在，系统自动跳过。");
                    result.AppendFormat(itemTemplate, string.Format("", rowIndex), id, test, barcode, thirdpartyid, "");
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                }
                else if (sheetType == "配送分货单")
                {
                    //校验
                    string codeMark = importArr[0];
                    // For distribution sheets the uploaded line is expected to hold key, branch
                    // code and one more field, and the resolved branch id must appear within this
                    // import parameter.
                    string distUnit = importArr[2];
                    string[] entryCol = entry.Split(',');
                    // A line with only the key cannot name a branch, so it drops to the
                    // "incomplete information" skip at the end.
                    if (entryCol.Length > 1)
                    {
                        string BranchCode = BaseUtil.VarToStr(entryCol[1]);
                        DataTable branch = BranchBiz.Proxy.GetBranchesByIdAndName(BranchCode);
                        if (branch.Rows.Count > 0 && entryCol.Length > 1)
                        {
                            // The entry is rebuilt with the branch code replaced by the branch
                            // name, so the trailing cells added after the chain show the name.
                            entry = BaseUtil.VarToStr(entryCol[0]) + "," + BaseUtil.VarToStr(branch.Rows[0]["Name"]) + "," + BaseUtil.VarToStr(entryCol[2]);
                        }
                        // Skips when no branch matches the code or when the branch id is not
                        // contained in the chosen distribution units; the check is a substring
                        // test on that parameter.
                        if (branch == null || branch.Rows.Count == 0 || !distUnit.Contains(BaseUtil.VarToStr(branch.Rows[0]["Id"])))//机构是否存在
                        {
                            result.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));

                            result.AppendFormat(tdTemplate, 1, rowIndex + 1, "imdeleteIco", "机构编码不存在或未选择此机构，系统自动跳过。");
                            result.AppendFormat(itemTemplate, string.Format("", rowIndex), id, test, barcode, thirdpartyid, "");
                            EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                        }
                        else if (CheckRepeat.Rows.Count > 0 && CheckRepeat.Rows.Cast<DataRow>().Where(a => (BaseUtil.VarToStr(a["ItemId"]) == id && BaseUtil.VarToStr(a["BranchId"]) == BaseUtil.VarToStr(branch.Rows[0]["Id"]) )).Count() > 0)
                        {
                            // CheckRepeat holds item and branch pairs confirmed by earlier calls,
                            // so a second row for the same pair is skipped and the first one in
                            // upload order is kept.
                            result.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));

                            result.AppendFormat(tdTemplate, 1, rowIndex + 1, "imdeleteIco", "机构存在重复，系统自动跳过。");
                            result.AppendFormat(itemTemplate, string.Format("", rowIndex), id, test, barcode, thirdpartyid, "");
                            EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                        }
                        else
                        {
                            // A confirmed row carries the item id in data-value and is stored as
                            // Confirmed with its id and barcode.
                            result.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, id));

                            result.AppendFormat(tdTemplate, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                            result.AppendFormat(itemTemplate, string.Format("", rowIndex), id, test, barcode, thirdpartyid, "");
                            EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed,id,barcode);
                            //重复的
                            DataRow repeatRow = CheckRepeat.NewRow();
                            // Recording the pair here is what lets later calls detect the repeat;
                            // a skipped row records nothing.
                            repeatRow["ItemId"] = BaseUtil.VarToStr(id);
                            repeatRow["BranchId"] = BaseUtil.VarToStr(branch.Rows[0]["Id"]);
                            CheckRepeat.Rows.Add(repeatRow);
                        }
                    }
                    else
                    {
                        result.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));

                        result.AppendFormat(tdTemplate, 1, rowIndex + 1, "imdeleteIco", "信息不完整，系统自动跳过。");
                        result.AppendFormat(itemTemplate, string.Format("", rowIndex), id, test, barcode, thirdpartyid, "");
                        EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                       
                    }
                }
                else
                {
                    // Any single match that survives every skip rule on other sheets is confirmed;
                    // only the tooltip text varies.
                    result.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, id));
                    // On the stocktake entry sheet, a barcode that IsExistsBarCodeUnit reports for
                    // the item still confirms, but the tooltip warns of a large package and names
                    // the trimmed barcode.
                    if (ItemBiz.Proxy.IsExistsBarCodeUnit(barcode, id) && sheetType == "盘点录入单")
                    {
                        string warntemplate = @"
    	                    <td rowspan='{0}'><em>{1}</em></td>
                            <td rowspan='{0}'><i  class='imselectIco' class='{2}' title='{3}'></i></td>";
                        result.AppendFormat(warntemplate, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入,但请注意是大包装商品:" + barcode.Trim());
                        result.AppendFormat(itemTemplate, string.Format("", rowIndex), id, test, barcode, thirdpartyid, "");
                        EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, id, barcode);
                    }
                    else
                    {
                        result.AppendFormat(tdTemplate, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                        result.AppendFormat(itemTemplate, string.Format("", rowIndex), id, test, barcode, thirdpartyid, "");
                        EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, id, barcode);
                    }
                }

                // Every single-match outcome closes its row here, and the trailing cells use the
                // entry as possibly rewritten by the distribution branch.
                result.Append(RetrieveEmptyCols(entry));
                result.Append("</tr>");
                // Single matches add an ErrorItem row with a blank status whether they were
                // confirmed or skipped.
                var dr = ErrorItem.NewRow();
                dr["Status"] = " ";
                dr["ItemId"] = "'" + pk;
                ErrorItem.Rows.Add(dr);
            }
            return result;

        }


        /// <summary>
        /// 根据上传的记录拼接除主键外的各列，列数不足时补空列。
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        private string RetrieveEmptyCols(string entry)
        {
            // Emits one cell per field after the key, then pads with empty cells. Example:
            // EditColList.Count 5 and 3 fields give 2 field cells, and the loop runs for i = 0, 1,
            // 2, giving 5 cells in all. A line padded by AddLength has Count + 1 fields, so the
            // loop does not run.
            StringBuilder resultSB = new StringBuilder();
            var entryArr = entry.Split(',');
            foreach (string field in entryArr.Skip(1))
            {

                resultSB.Append(DecorateProp(field));
            }
            //增加空行数不足时的长度
            for (int i = 0; i <= EditColList.Count - entryArr.Length; i++)
            {

                resultSB.Append(DecorateProp(""));
            }

            return resultSB.ToString();
        }

        /// <summary>
        /// Takes the first field, turns backticks into commas because commas separate fields, and
        /// removes REG_ILLEGAL_REPLACEMENT matches. The one-part and many-part cases of the '#'
        /// split both return that same cleaned field.
        /// </summary>
        private string RetrievePkFromEntry(string entry)
        {
            string[] entryArr = entry.Split(',');
            if (entryArr.Length == 0)
            {
                return "";
            }
            string[] pkArr = REG_ILLEGAL_REPLACEMENT.Replace(entryArr[0].Replace('`', ','), "").Split('#');
            if (pkArr.Length == 1)
            {
                return pkArr[0];
            }
            return REG_ILLEGAL_REPLACEMENT.Replace(entryArr[0].Replace('`', ','), "");
        }

         /// <summary>
         /// Null yields no cell at all, while an empty string still yields a cell.
         /// </summary>
         private string DecorateProp(string prop)
         {
             if (prop == null)
             {
                 return "";
             }
            // Empty values render as &nbsp; so the cell keeps its height. Other values are
            // HTML-encoded before output.
            return string.Format("<td>{0}</td>", string.IsNullOrEmpty(prop) ? "&nbsp;" : HttpUtility.HtmlEncode(prop));
        }

        /// <summary>
        /// 若实体转出后长度的长度不够，补足。
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        private string AddLength(string entry)
        {
            // Works on comma counts, not field counts, and the result always has exactly
            // EditColList.Count commas.
            string paddedEntry = "";
            int NumCol = EditColList.Count;
            int numforEntry = Regex.Matches(entry, ",").Count;
            if (NumCol > numforEntry)
            {
                // Example: 4 columns and "a,b" (1 comma) get 3 more commas, giving "a,b,,,".
                paddedEntry = entry;
                for (int i=0;i<NumCol-numforEntry;i++)
                {
                    paddedEntry = paddedEntry + ",";
                }
            }
            else if (NumCol == numforEntry)
            {
                paddedEntry = entry;
            }
            else
            {
                
                List<string> fields = entry.Split(',').ToList();
                // Removing from the highest index down keeps earlier indexes valid. Example: 3
                // columns and "a,b,c,d,e,f" (5 commas) remove indexes 5 and 4, leaving "a,b,c,d".
                for (int i=numforEntry;i>NumCol;i--)
                {
                    fields.RemoveAt(i);
                }
               paddedEntry = string.Join(",", fields.ToArray()); 
            }
            return paddedEntry;
        }
        /// <summary>
        /// 获取上传的记录，补足列数，并拆分生鲜码
        /// </summary>
        public List<string> GetUploadedEntryList(List<string> uploadedEntrys)
        {
            // The list is filled only while it is empty, so later calls return the cached list and
            // ignore their argument; null input throws only on the filling call.
            if (uploadedEntryList.Count == 0)
            {
                if (uploadedEntrys == null)
                {
                    throw new InvalidOperationException("没有读取到上传文档信息");
                }

                foreach (string uploadedEntry in uploadedEntrys)
                {
                    string paddedEntry = AddLength(uploadedEntry);
                    // The setting is loaded again for each uploaded line inside the loop.
                    SysSetting sysSetting = SysSettingBiz.Proxy.Load("Fresh_BarCode_Mark");//获取系统参数,生鲜易码类别标识
                    // The length test guarantees Substring(0, 2) has two characters to read.
                    if (sysSetting != null && paddedEntry.Length > 1)
                    {
                        // A line is treated as a fresh-produce code when its first two characters
                        // equal the trimmed setting value.
                        string codeMark = paddedEntry.Substring(0, 2); //获取实体标识
                        if (sysSetting.Value.Trim() == codeMark)
                        {
                            // Only 13- or 18-character first fields are split; other lengths under
                            // the same prefix are kept as padded.
                            if (paddedEntry.Split(',')[0].Length == 13 || paddedEntry.Split(',')[0].Length == 18)
                            {
                                Dictionary<string, string> items = CommonUtil.GetItemInfo(paddedEntry.Split(',')[0]);//生鲜易码条码拆分
                                if (paddedEntry.Split(',')[0].Length == 13)
                                {

                                    // A 13-character code becomes barcode and weight, with the
                                    // weight formatted to four decimals (1.5 becomes "1.5000").
                                    // The other fields of the line are not carried over and the
                                    // new line is not re-padded.
                                    string temp = items["ItemBarcode"] + "," + BaseUtil.VarToFloat(items["ItemWeight"]).ToString("f4");
                                    uploadedEntryList.Add(temp);

                                }
                                else if (paddedEntry.Split(',')[0].Length == 18)
                                {

                                    // An 18-character code also yields a price, giving barcode,
                                    // weight and price, each number formatted to four decimals.
                                    string temp = items["ItemBarcode"] + "," + BaseUtil.VarToFloat(items["ItemWeight"]).ToString("f4") + "," + BaseUtil.VarToFloat(items["ItemPrice"]).ToString("f4");
                                    uploadedEntryList.Add(temp);
                                }
                            }
                            else
                            {
                                uploadedEntryList.Add(paddedEntry);
                            }
                        }
                        else
                        {
                            uploadedEntryList.Add(paddedEntry);
                        }
                    }
                    else
                    {
                        uploadedEntryList.Add(paddedEntry);
                    }
                }
            }
            return uploadedEntryList;
        }

        /// <summary>
        /// Readable by anyone but settable only inside this class.
        /// </summary>
        public bool NeedRefreshEntryPkList
        {
            get { return needRefreshEntryPkList; }
            private set { needRefreshEntryPkList = value; }
        }

        /// <summary>
        /// 成本调整单只能导入存在成本调整明细的商品
        /// </summary>
        private bool IsImportItem(string ItemId, string BarCode, string pagetitle, string ImportParam)
        {

            // Only the cost adjustment sheet restricts imports, returning true only when
            // getItemEntry gives a non-null table with at least one row; any other page title
            // gives true.
            bool result = false;
            Item item = ItemBiz.Proxy.Load(ItemId);
            if (pagetitle == "成本调整单")
            {

                DataTable dt = CostPriceAdjustBiz.Proxy.getItemEntry(item.Id, "");
                if (dt != null && dt.Rows.Count > 0)
                {

                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = true;
            }
            return result;
        }
         /// <summary>
        /// 获取树菜单信息
        /// 此功能为了被子类重写使用
        /// </summary>
        /// <returns></returns>
        public virtual DataTable GetTreeData()
        {
            // Default has no tree and returns null; subclasses override this to supply one.
            return null;
        }
        /// <summary>
        /// 根据传入ID获取树信息，供子类重写
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual DataTable GetTreeData(string id)
        {
            // Default returns null for any id; subclasses override this to look up a tree by id.
            return null;
        }
        /// <summary>
        /// 获得树信息
        /// </summary>
        /// <returns></returns>
        // Post基类方法
        [System.Web.Http.AcceptVerbs("Post")]
        public DataTable GetTreeDataBase(object obj)
        {
            // The posted body is ignored and the parameterless GetTreeData supplies the result.
            return GetTreeData();
        }
        // Post子类方法
        [System.Web.Http.AcceptVerbs("Post")]
        public DataTable GetTreeDataById(object obj)
        {

            // Reads Id from the posted object at runtime and trims it when non-empty; null or
            // empty ids pass through to GetTreeData unchanged.
            string id = ((dynamic)obj).Id;
            if (!string.IsNullOrEmpty(id))
                id = id.Trim();
            return GetTreeData(id);
        }


    }
}
