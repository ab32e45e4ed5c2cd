/*
 * Handles the batch import of item shelf rows, using session state shared across requests.
 * PreviewUploadedFile turns the uploaded entries into HTML preview tables and stores the entry
 * list, the error table and the entry status dictionary in session. Import then applies the item
 * ids the client chose to those stored entries, drops rows whose status is NotExisted, and returns
 * the remaining primary keys. ClearSession removes all of these keys, so the preview has to run
 * before Import and ClearSession ends the cycle. ValidateFile and SetImportValue check the
 * uploaded file and turn raw field strings into DataRow values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Http;
using System.Data;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Global;
using System.Web;
using NPOI.HSSF.UserModel;
using ZalvoRa.Core;
using NPOI.SS.UserModel;
using System.Text.RegularExpressions;
using PelmeRa.Web.Models;
using TellaVan.Model;
using PelmeRa.Web.Controllers.Page;
using System.IO;
using NPOI.Util;
using log4net;

namespace PelmeRa.Web.Controllers.Stock
{
    public partial class ItemShelfController : TreePageController<ItemShelf>
    {
        /// <summary>
        /// Expects obj.data to hold "rowIndex:itemId" pairs separated by semicolons, and an
        /// optional ImportParam; both stay empty or keep their previous value when absent.
        /// </summary>
        [HttpPost]
        public object Import(dynamic obj)
        {
            ObjResult result = new ObjResult { Status = 1, Msg = "" };
            string ss = "";
            if (obj.data != null)
            {
                ss = obj.data.Value;
            }
            if (obj.ImportParam != null)
            {
                ImportParam = obj.ImportParam.Value;
            }

            PageTitle = "商品成列";
            MergeEntryList(ss, ImportParam, PageTitle);
            // The pk list is read after MergeEntryList has run, so it reflects removed rows; it is
            // stored in session under the pk-list key for later requests.
            this.SessionExt().Set(ENTRY_PK_LIST_SESS_ID, UploadedEntryPkList);
            StringBuilder sb = new StringBuilder();
            foreach (string entry in UploadedEntryPkList)
            {
                sb.Append(entry + ";");
            }
            // Joins the keys with ';' and cuts off the trailing separator, so ["a","b"] becomes
            // "a;b"; with no keys, Data is never assigned.
            if (sb.ToString() != "")
            {
                result.Data = sb.ToString().Substring(0, sb.ToString().Length - 1);
            }
            return result;
        }
        /// <summary>
        /// 数据导入赋值
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="entry"></param>
        /// <param name="editColList"></param>
        protected void SetImportValue(DataRow dr, string[] entry, List<EditCols> editColList)
        {
            // Accepts an optional minus sign, digits and an optional fractional part, so "-12.5"
            // matches but "1e3", "+3" and ".5" do not.
            string IsNumeric = "^(-?\\d+)(\\.\\d+)?$";
            // Starts at 1 because entry[0] is not mapped to any edit column; column k reads
            // entry[k+1], so entry needs at least editColList.Count + 1 elements.
            int fieldIndex = 1;
            foreach (EditCols col in editColList)
            {
                // A blank field leaves the existing DataRow value untouched; only a non-blank
                // field is validated and written.
                if (entry[fieldIndex].ToString().Trim() != "")
                {
                    // A non-numeric number field is stored as "0" and an unparseable date as "",
                    // so bad input is replaced rather than rejected; any other type is copied
                    // verbatim.
                    if (col.type == "number")
                    {
                        Regex RegNumber = new Regex(IsNumeric);
                        if (RegNumber.IsMatch(entry[fieldIndex]))
                        {
                            dr[col.key] = entry[fieldIndex];
                        }
                        else
                        {
                            dr[col.key] = "0";
                        }
                    }
                    else if (col.type == "date")
                    {
                        if (IsDate(entry[fieldIndex]))
                        {
                            dr[col.key] = entry[fieldIndex];
                        }
                        else
                        {
                            dr[col.key] = "";
                        }
                    }
                    else
                    {
                        dr[col.key] = entry[fieldIndex];
                    }
                }
                fieldIndex += 1;
            }
        }
        //是否是日期
        private bool IsDate(string strDate)
        {
            // Relies on DateTime.Parse with the current culture, so whether a string such as
            // "03/04/2020" counts as a date depends on server settings.
            try
            {
                DateTime.Parse(strDate);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Empty virtual hook; derived controllers can override it to fill row cells.
        /// </summary>
        protected virtual void SetCellValue(DataRow dr)
        {

        }
        /// <summary>
        /// 清理SESSION
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public bool ClearSession()
        {
            // These keys are written by PreviewUploadedFile and MergeEntryList; removing them
            // resets the import so a later Import finds no stale entries.
            this.SessionExt().RemoveSession(ENTRY_LIST_SESS_ID);
            this.SessionExt().RemoveSession(ENTRY_PK_LIST_SESS_ID);
            this.SessionExt().RemoveSession(ENTRY_STATUS_SESS_ID);
            //删除列信息
            this.SessionExt().RemoveSession("EditColList");
            //删除错误datatble
            return this.SessionExt().RemoveSession("ErrorItem");
        }
        /// <summary>
        /// Writes the chosen item ids into the session status dictionary, rebuilds each session
        /// entry from its status, then removes the NotExisted rows and flags the pk list for
        /// rebuilding.
        /// </summary>
        private void MergeEntryList(string data, string ImportParam, string PageTitle)
        {
            List<int> toRemovedEntryIndexList = new List<int>();
            // A null data string gives an array holding one empty element, which the empty check
            // below skips.
            string[] strArr = ZalvoRa.Core.BaseUtil.VarToStr(data).Split(';');
            Dictionary<int, ItemEntryStatus> statusDict = this.EntryStatusDictFromSess;
            foreach (string indexedId in strArr)
            {
                // Each token must hold a colon; the item id after it is stored on the status whose
                // RowIndex equals the number before it.
                if (!string.IsNullOrEmpty(indexedId))
                {
                    //索引
                    int cIndex = BaseUtil.VarToInt(indexedId.Split(':')[0]);
                    //获取id的值
                    string id = BaseUtil.VarToStr(indexedId.Split(':')[1]);
                    //赋值
                    statusDict.FirstOrDefault(x => x.Value.RowIndex == cIndex).Value.FinalItemIdValue = id;
                }
            }
            // The updated dictionary is saved back, because the getter may have returned a new
            // dictionary not yet held in session.
            this.SessionExt().Set(ENTRY_STATUS_SESS_ID, statusDict);

            // Only row indexes are collected here; removal waits until every entry has been
            // rewritten, so positions stay aligned with the status dictionary.
            this.EntryStatusDictFromSess.Where(t => t.Value.Status == EntryStatus.NotExisted)
                                        .ToList()
                                        .ForEach(t =>
                                        {
                                            toRemovedEntryIndexList.Add(t.Value.RowIndex);
                                        });

            // This list is the one PreviewUploadedFile stored; it must be present in session for
            // Count to be read.
            List<String> entryList = this.SessionExt().Get<List<String>>(ENTRY_LIST_SESS_ID);

            if (entryList.Count != 0)
            {
                for (int i = 0; i < entryList.Count; i++)
                {
                    string oldEntry = entryList[i];
                    string pkInEntry = RetrievePkFromEntry(oldEntry);
                    // The status is looked up by list position i, so the dictionary keys are
                    // expected to match entry positions.
                    ItemEntryStatus itemStatus = EntryStatusDictFromSess[i];
                    int index = oldEntry.IndexOf(',');
                    string oldEntryTail = "";
                    if (index > 0)
                    {
                        oldEntryTail = oldEntry.Substring(index);
                    }
                    int status = 0;
                    // Keeps everything from the first comma on and appends status 0: with id
                    // "123", barcode "456" and oldEntry "A#B,x,y" the result is "123#456,x,y,0";
                    // without a comma after position 0 it becomes "123#456,0".
                    string newEntry = itemStatus.FinalItemIdValue + "#" + itemStatus.FinalItemBarcodeValue + oldEntryTail + "," + status.ToString();
                    entryList[i] = newEntry;
                }
                // Removing the highest indexes first keeps the lower ones valid; removing 2 and
                // then 5 in ascending order would delete the wrong row.
                foreach (int toRemovedEntryIndex in toRemovedEntryIndexList.OrderByDescending(index => index))
                {
                    entryList.RemoveAt(toRemovedEntryIndex);
                    NeedRefreshEntryPkList = true;
                }
                this.SessionExt().Set(ENTRY_LIST_SESS_ID, entryList);
            }
        }

        /// <summary>
        /// The list is cached and rebuilt from the session entry list only when it is null or
        /// MergeEntryList removed rows; the flag is cleared before rebuilding.
        /// </summary>
        public List<string> UploadedEntryPkList
        {
            get
            {
                if (this.uploadedEntryPkList == null || this.NeedRefreshEntryPkList)
                {
                    this.NeedRefreshEntryPkList = false;
                    this.uploadedEntryPkList = new List<string>();
                    this.SessionExt().Get<List<string>>(ENTRY_LIST_SESS_ID).ForEach(t =>
                    {
                        this.uploadedEntryPkList.Add(this.RetrievePkFromEntry(t));
                    });
                }
                return this.uploadedEntryPkList;
            }
        }
        /// <summary>
        /// Falls back to a new empty dictionary that is not put into session, so callers must Set
        /// it to keep changes.
        /// </summary>
        private Dictionary<int, ItemEntryStatus> EntryStatusDictFromSess
        {
            get
            {
                return this.SessionExt().Get<Dictionary<int, ItemEntryStatus>>(ENTRY_STATUS_SESS_ID) ?? new Dictionary<int, ItemEntryStatus>();
            }
        }
        /// <summary>
        /// Scans the session error table and stops at the first row whose Status is "不存在"; it
        /// returns an empty string in every case.
        /// </summary>
        [HttpPost]
        public string ExportError()
        {
            CommonUtil WriteExcel = new CommonUtil();
            DataTable RetData = this.SessionExt().Get<DataTable>("ErrorItem");
            foreach (DataRow dr in RetData.Rows)
            {
                if (dr["Status"].ToString().Trim() == "不存在")
                {
                    break;
                }
            }
            return "";
        }

        /// <summary>
        /// 文件后缀名校验
        /// </summary>
        /// <param name="files">上传的文件</param>
        /// <returns>校验失败时返回错误信息，通过时返回空字符串</returns>
        private string ValidateFile(HttpFileCollection files, ref string fileExtension)
        {

            // Extensions are compared after lower-casing, so ".XLSX" passes as well.
            string[] allowedExtensionArray = { ".xls", ".xlsx", ".txt" };
            if (files.Count == 0)
            {
                return ("请选择需要导入的文件。");
            }
            // Only the first uploaded file is checked, and its extension is handed back through
            // the ref parameter.
            fileExtension = System.IO.Path.GetExtension(files[0].FileName).ToLower();
            if (!allowedExtensionArray.Contains(fileExtension))
            {
                return ("请确认选择的文件类型为'.xls 或 .xlsx 或 .txt'。");
            }
            if (fileExtension.Equals(".xls") || fileExtension.Equals(".xlsx"))
            {
                // Excel files named with "_异常" are refused, so an exported error file cannot be
                // imported again; .txt files skip this check.
                if (files[0].FileName.Contains("_异常"))
                {
                    return ("不能将异常文件导入。");
                }
            }
            return "";
        }

        /// <summary>
        /// 预览上传的错误数据文件
        /// </summary>
        /// <param name="entryList"></param>
        /// <param name="pageTitle"></param>
        /// <param name="errorDataHtml"></param>
        /// <returns></returns>
        private string PreviewUploadedFile(List<string> entryList, string pageTitle, out string errorDataHtml)
        {
            // A new error table with Status and ItemId columns replaces the previous one each time
            // a preview is built.
            ErrorItem = new DataTable();
            ErrorItem.Columns.Add("Status");//失败原因
            ErrorItem.Columns.Add("ItemId");
            StringBuilder realData = new StringBuilder();
            StringBuilder errorData = new StringBuilder();
            StringBuilder errorDatatemp = new StringBuilder();
            realData.Append("<table  id='grid' cellpadding='0' cellspacing='0' border='0' class='importingTable'>");
            realData.AppendFormat("<tr>{0}</tr>", RetrieveTitleRow());//添加标题
            errorDatatemp.AppendFormat("<tr>{0}</tr>", RetrieveTitleRow());//添加标题             

            List<string> entryListTemp = GetUploadedEntryList(entryList);

            // Without an ImportParam ("undefined" counts as missing) every entry is rendered into
            // both the preview and the error buffer; otherwise ViewHtml renders the preview and
            // the error buffer stays empty.
            if (ImportParam == null || ImportParam == "" || ImportParam == "undefined")
            {
                for (int i = 0; i < entryListTemp.Count; i++)
                {
                    string entry = entryListTemp[i];
                    realData.Append(DecorateEntryForPreview(entry, i));
                    errorData.Append(DecorateEntryForPreview(entry, i));
                }
            }
            else
            {
                //显示添加记录的数据
                realData.Append(ViewHtml(entryListTemp));
            }
            // These three session values are what MergeEntryList, UploadedEntryPkList and
            // ExportError read later.
            this.SessionExt().Set(ENTRY_LIST_SESS_ID, entryListTemp);
            this.SessionExt().Set("ErrorItem", ErrorItem);
            this.SessionExt().Set(ENTRY_STATUS_SESS_ID, EntryStatusDict);

            // Splitting on "</tr>" removes that tag, so it is appended again for each kept row;
            // only rows marked data-status='skip' reach the error HTML.
            foreach (string rowHtml in errorData.ToString().Split(new string[] { "</tr>" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string skippedRowHtml = rowHtml;
                if (skippedRowHtml.Contains("data-status='skip'"))
                {
                    // Removes the delete icon's markup and leaves its title text behind as plain
                    // text in the row.
                    skippedRowHtml = skippedRowHtml.Replace("<i class='imdeleteIco' title='", "");
                    skippedRowHtml = skippedRowHtml.Replace("'></i>", "");
                    errorDatatemp.AppendFormat("{0}</tr>", skippedRowHtml);
                }
            }
            realData.Append("</table>");
            // The error HTML holds the title row and the skipped rows with no table wrapper,
            // unlike the preview, which is closed with "</table>".
            errorDataHtml = errorDatatemp.ToString();
            return realData.ToString();
        }
    }
}
