/*
 * Runs a two-step batch import for the purchase page. DoBatchImport takes an uploaded Excel or
 * text file, turns it into comma-separated entry strings, and returns an HTML preview table plus a
 * table of skipped rows. It stores the entry list, a row-status dictionary and an error DataTable
 * in session. Import then takes rowIndex:itemId pairs, writes the chosen item ids into those
 * session statuses, and rewrites each session entry as "itemId#barcode,...,flag". It drops rows
 * whose status is NotExisted and returns the remaining keys joined by semicolons, so it relies on
 * session state set by an earlier DoBatchImport.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using System.Web;
using System.Net.Http;
using System.Web.Http;
using System.IO;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;
using NPOI.HSSF.UserModel;
using System.Web.UI.HtmlControls;
using System.Text;
using PelmeRa.Model;
using PelmeRa.Bll;
using ZalvoRa.Core;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using PelmeRa.Web.Global;

namespace PelmeRa.Web.Controllers.Purchase
{
    /// <summary>
    /// Summary description for BatchImport
    /// </summary>
    public partial class AutoPurchaseController : BasePageController
    {
        [HttpPost]
        public object DoBatchImport()
        {
            string editCols = HttpContext.Current.Request["editCols"];
            // The column settings arrive as JSON and are kept in session under "EditColList" as
            // well as on the controller.
            EditColList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<EditCols>>(editCols);
            this.SessionExt().Set<List<EditCols>>("EditColList", EditColList);
            ImportParam = HttpContext.Current.Request["importParam"];
            this.PageTitle = HttpContext.Current.Request["PageTitle"];
            string loadPath = HttpContext.Current.Server.MapPath("~");
            HttpFileCollection fc = HttpContext.Current.Request.Files;

            // 检查上传文件是否可用
            String extensionName = String.Empty;
            // ValidateFile returns "" on success and sets extensionName through ref. A failure is
            // returned as a bare string, whereas the later errors return an object with msg and ds
            // = 0.
            string validationResult = ValidateFile(fc, ref extensionName);
            if (validationResult != "")
            {
                return validationResult;
            }

            List<string> entries = null;

            if (extensionName.Equals(".xls") || extensionName.Equals(".xlsx"))
            {
                // The '`' passed here is the same character RetrievePkFromEntry turns back into
                // ',' inside an entry's first field.
                entries = ExcelHelper.ReadExcelFileAsStringList(fc[0].InputStream, ',', '`');
            }
            else if (extensionName.Equals(".txt"))
            {
                // Represents a Text file encoded in ANSI or UTF-8 or Unicode.
                entries = TxtUtil.ReadTxtFileAsStringList(fc[0].InputStream);

                // 在文本文件中, tab char ('\t', 0x0009) is the default delimiter.
                for (int i = 0; i < entries.Count(); i++)
                {
                    // Tabs become commas so text rows split the same way as Excel rows. A line
                    // holding both tabs and commas is split on both.
                    if (entries[i].Contains('\t'))
                    {
                        entries[i] = entries[i].Replace('\t', ',');
                    }
                }
            }
            else
            {
                string msg = String.Format("不受支持的文件类型：{0}，请上传Excel文件(.xls, .xlsx)或文本文件(.txt)。", extensionName);
                return new { msg = msg,ds=0 };
            }

            if (entries.Count == 0)
            {
                return new { msg = "此文件内容为空。", ds = 0 };
            }
            string errorDataHtml;
            // ds is the column count of the first entry, e.g. "a,b,c" gives 3. It is returned with
            // the preview html and the skipped-rows html in hh.
            int ds = entries[0].Split(new char[] { ',' }).Length;
            return new { html = PreviewUploadedFile(entries, this.PageTitle, out errorDataHtml), hh = errorDataHtml, ds = ds };
        }

        [HttpPost]
        public ObjResult Import(dynamic obj)
        {
            // Status starts as 1. Data is only filled when at least one key remains after the
            // merge.
            ObjResult result = new ObjResult { Status = 1, Msg = "" };
            string data = "";
            if (obj.data != null)
            {
                // Both fields are optional. A missing data leaves an empty string, and a missing
                // ImportParam keeps the property's current value.
                data = (string)obj.data.Value;
            }
            if (obj.ImportParam != null)
            {
                ImportParam = (string)obj.ImportParam.Value;
            }
            // The title is fixed here, whatever PageTitle DoBatchImport received.
            PageTitle = "智能采购";

            this.MergeEntryList(data, ImportParam, PageTitle);
            // MergeEntryList may set NeedRefreshEntryPkList, so this read rebuilds the key list
            // from the rewritten session entries before it is saved.
            this.SessionExt().Set<List<string>>(ENTRY_PK_LIST_SESS_ID, this.UploadedEntryPkList);
            StringBuilder itemIdS = new StringBuilder();
            foreach (string id in UploadedEntryPkList)
            {
                itemIdS.Append(id + ";");
            }
            if (itemIdS.ToString() != "")
            {
                // Drops the trailing ';', e.g. keys "A" and "B" give "A;B".
                result.Data = itemIdS.ToString().Substring(0, itemIdS.ToString().Length - 1);
            }
            return result;
        }


        // Merge the ItemEntry list in session and the local entry list which were stored by last visit.
        private void MergeEntryList(string data, string ImportParam, string PageTitle)
        {
            // 将商品条目列表与数据库中登记的状态表比较。

            List<int> toRemovedEntryIndexList = new List<int>();

            // Expected form is "rowIndex:itemId" pairs separated by ';', e.g. "0:1001;2:1005".
            // Empty segments are skipped below.
            string[] itemIdArr = ZalvoRa.Core.BaseUtil.VarToStr(data).Split(new char[] { ';' });
            Dictionary<int, ItemEntryStatus> statusDict = this.EntryStatusDictFromSess;

            foreach (string itemId in itemIdArr)
            {
                if (!string.IsNullOrEmpty(itemId))
                {
                    var index = BaseUtil.VarToInt(itemId.Split(new char[] { ':' })[0]);
                    var _itemId = BaseUtil.VarToStr(itemId.Split(new char[] { ':' })[1]);
                    // The item is loaded to get its barcode. IsImportItem decides whether this
                    // pair is applied to a status row.
                    if (IsImportItem(_itemId, EntityBiz<ItemBiz, Item>.Proxy.Load(_itemId).Barcode, PageTitle, ImportParam))
                    {
                        {
                            // Rows are matched by RowIndex rather than by dictionary key. An
                            // index without a status entry with that RowIndex is skipped.
                            ItemEntryStatus matchedStatus = statusDict.FirstOrDefault(t => t.Value.RowIndex == index).Value;
                            if (matchedStatus != null)
                            {
                                matchedStatus.FinalItemIdValue = _itemId;
                            }
                        }
                    }
                }

            }

            // Saves the dictionary with the updated FinalItemIdValue entries back to session.
            this.SessionExt().Set<Dictionary<int, ItemEntryStatus>>(ENTRY_STATUS_SESS_ID, statusDict);

            // Collects the RowIndex of every NotExisted row. These are later used directly as list
            // positions for removal.
            this.EntryStatusDictFromSess.Where(t => t.Value.Status == EntryStatus.NotExisted).ToList().ForEach(t =>
            {
                toRemovedEntryIndexList.Add(t.Value.RowIndex);
            });
            // Merge.

            // 上传列表
            var uploadedList = this.SessionExt().Get<List<string>>(ENTRY_LIST_SESS_ID);

            if (uploadedList.Count != 0)
            {

                // Every entry is rewritten in place before any removal, so i still matches the
                // positions used during preview.
                for (int i = 0; i < uploadedList.Count; i++)
                {
                    string uploadedEntry = uploadedList[i];
                    string pkInEntry = this.RetrievePkFromEntry(uploadedEntry); // The barcode or itemId in ItemEntry

                    if (!String.IsNullOrEmpty(pkInEntry))
                    {
                        // Here the status is looked up by dictionary key i, while the earlier loop
                        // matched by RowIndex, so both numberings must agree.
                        ItemEntryStatus entryStatus = this.EntryStatusDictFromSess[i];
                        int pos = uploadedEntry.IndexOf(',');
                        string suffixData = "";
                        if (pos > 0)
                        {
                            // The suffix keeps its leading comma. An entry starting with ',' (pos
                            // 0) gets an empty suffix.
                            suffixData = uploadedEntry.Substring(pos);
                        }
                        int isNull = 0;
                        // The flag is 1 when the entry's key is the final barcode, else 0.
                        if (pkInEntry == entryStatus.FinalItemBarcodeValue)
                        {
                            isNull = 1;//说明条形码不为空
                        }
                        // E.g. id "1001", barcode "690123" and entry "690123,Apple,5" give
                        // "1001#690123,Apple,5,1".
                        string newEntry = entryStatus.FinalItemIdValue
                            + "#" + entryStatus.FinalItemBarcodeValue
                            + suffixData +","+ isNull;

                        uploadedList[i] = newEntry;
                    }
                    else
                    {
                        // Rows without a key become "#,0".
                        uploadedList[i] = "#,0";
                    }
                }

                // Removing from the highest index down keeps the lower indexes valid. Removing 2
                // before 5 would shift the old row 5 to position 4.
                foreach (int toRemovedEntryIndex in toRemovedEntryIndexList.OrderByDescending(index => index))
                {
                    uploadedList.RemoveAt(toRemovedEntryIndex);
                    // Forces UploadedEntryPkList to rebuild from the shortened list on its next
                    // read.
                    this.NeedRefreshEntryPkList = true;
                }

                this.SessionExt().Set<List<string>>(ENTRY_LIST_SESS_ID, uploadedList);
            }
        }

        private string RetrievePkFromEntry(string entry)
        {

            String[] fieldArr = entry.Split(new char[] { ',' });
            if (fieldArr.Length == 0) return "";

            // In the first field, backticks are turned back into commas, REG_ILLEGAL_REPLACEMENT
            // matches are removed, and the result is split on '#'.
            string[] keyValuePairs = REG_ILLEGAL_REPLACEMENT.Replace(fieldArr[0].Replace('`', ','), "").Split(new char[] { '#' });

            // An entry with no '#' in its first field is its own key.
            if (keyValuePairs.Length == 1) return keyValuePairs[0];

            // Retrieve pk from key.
            if (fieldArr[fieldArr.Length - 1].ToString() != "")
            {
                // A numeric last field selects which '#' part is the key. For
                // "1001#690123,Apple,5,1" the parts are ["1001","690123"] and flag 1 picks
                // "690123", while flag 0 picks "1001". A non-numeric last field returns the
                // literal "itemid".
                return Regex.IsMatch(fieldArr[fieldArr.Length - 1], "^[0-9]+$") ? keyValuePairs[int.Parse(fieldArr[fieldArr.Length - 1])] : "itemid";
            }

            return "";
        }

        public List<string> UploadedEntryPkList
        {
            get
            {
                // The cached list is rebuilt when it is missing or when a merge has removed rows.
                if (uploadedEntryPkList == null || NeedRefreshEntryPkList)
                {
                    this.NeedRefreshEntryPkList = false;
                    uploadedEntryPkList = new List<string>();

                    this.SessionExt().Get<List<string>>(ENTRY_LIST_SESS_ID).ForEach(t =>
                    {
                        uploadedEntryPkList.Add(this.RetrievePkFromEntry(t));
                    });
                }

                return uploadedEntryPkList;
            }
        }

        private Dictionary<int, ItemEntryStatus> EntryStatusDictFromSess
        {
            get
            {
                // When session holds no dictionary, a new empty one is returned but not stored, so
                // changes made to it are lost.
                return this.SessionExt().Get<Dictionary<int, ItemEntryStatus>>(ENTRY_STATUS_SESS_ID) ?? new Dictionary<int, ItemEntryStatus>();
            }
        }

        [HttpPost]
        public string ExportError()
        {
            CommonUtil ComItem = new CommonUtil();
            var dataSource = this.SessionExt().Get<DataTable>("ErrorItem");
            foreach (DataRow item in dataSource.Rows)
            {
                // Scans the stored error rows and stops at the first one whose Status is "不存在".
                // The method returns "" in every case.
                if (item["Status"].ToString().Trim() == "不存在")
                    break;
            }

            return "";
        }

        // 检查文件有效性
        private string ValidateFile(HttpFileCollection files, ref string fileExtension)
        {
            string[] allowedExtension = new string[] { ".xls", ".xlsx", ".txt" };

            if (files.Count == 0)
            {
                return "请选择需要导入的文件。";
            }

            // Lower-casing lets ".XLSX" or ".TXT" pass the check below.
            fileExtension = Path.GetExtension(files[0].FileName).ToLower();

            if (!allowedExtension.Contains(fileExtension))
            {
                return "请确认选择的文件类型为'.xls 或 .xlsx 或 .txt'。";
            }

            if (fileExtension.Equals(".xls") || fileExtension.Equals(".xlsx"))
            {
                // Excel files whose name contains "_异常" are refused.
                if (files[0].FileName.Contains("_异常")) return "不能将异常文件导入。";
            }

            return "";
        }

        // 预览导入的文件
        private string PreviewUploadedFile(List<string> entryList, string pageTitle, out string errorDataHtml)
        {
            //导出异常数据回滚
            ErrorItem = new DataTable();
            // A fresh error table is built on every preview and stored in session once all rows
            // are processed.
            ErrorItem.Columns.Add("Status");//Status:不存在或者不符合条件
            ErrorItem.Columns.Add("ItemId");



            StringBuilder html = new StringBuilder(); // the final html.
            StringBuilder rowsHtml = new StringBuilder(); // the html of all normal rows.
            StringBuilder errorRowsHtml = new StringBuilder();

            html.Append("<table id='grid' cellpadding='0' cellspacing='0' border='0' class='importingTable'>");

            // Title row, e.g. '条码' | '品名'
            html.AppendFormat("<tr>{0}</tr>", this.RetrieveTitleRow());

            // The skipped-rows table gets the same title row as the main table.
            errorRowsHtml.AppendFormat("<tr>{0}</tr>", this.RetrieveTitleRow());

            //预览表格的内容
            List<string> newEntryList = this.GetUploadedEntryList(entryList);

            for (int i = 0; i < newEntryList.Count; i++)
            {
                string entry = newEntryList[i];
                var fieldArr = entry.Split(',');
                // Rows with an empty first field are left out of the html, but their index i is
                // still consumed, so row numbers follow newEntryList positions.
                if (fieldArr.Length == 0 || string.IsNullOrEmpty(fieldArr[0].Trim())) continue;
                string rowHtml = this.DecorateEntryForPreview(entry, i).ToString();
                html.Append(rowHtml);
                rowsHtml.Append(rowHtml);
            }

            // The whole converted list, including the rows skipped in the html, is what Import
            // later rewrites.
            this.SessionExt().Set<List<string>>(ENTRY_LIST_SESS_ID, newEntryList);

            //导出给用户的标记，数据不存在
            this.SessionExt().Set<DataTable>("ErrorItem", ErrorItem);

            // EntryStatusDict is saved after the rows are decorated. MergeEntryList reads it back
            // through EntryStatusDictFromSess.
            this.SessionExt().Set<Dictionary<int, ItemEntryStatus>>(ENTRY_STATUS_SESS_ID, this.EntryStatusDict);

            // Splitting on "</tr>" yields one fragment per row. Only rows marked
            // data-status='skip' are copied to the skipped-rows table.
            foreach (string tr in rowsHtml.ToString().Split(new string[] { "</tr>" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string tmtr = tr;
                if (tmtr.Contains("data-status='skip'"))
                {
                    // Removing the icon tag's opening and closing markup leaves its title text as
                    // plain cell text in the skipped-rows copy.
                    tmtr = tmtr.Replace("<i class='imdeleteIco' title='", "");
                    tmtr = tmtr.Replace("'></i>", "");
                    errorRowsHtml.AppendFormat("{0}</tr>", tmtr);
                }
            }
            html.Append("</table>");
            errorDataHtml = errorRowsHtml.ToString();
            return html.ToString();
        }
    }
}
