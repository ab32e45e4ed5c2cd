/*
 * Handles the second step of a sheet import for the page controller. The posted selections are
 * merged into entry lists and status maps that are already held in session, and the primary keys
 * of the kept entries are sent back to the client. Import parses the request and calls
 * MergeEntryList. MergeEntryList applies each row's chosen item id and barcode, drops rows that
 * are rejected or marked as missing or hidden, and writes the entry list back to session. It also
 * sets NeedRefreshEntryPkList, so UploadedEntryPkList rebuilds its keys from that list on the next
 * read. ClearSession removes all of this state, and ValidateFile and DecorateEntryForPreviewError
 * support upload checking and preview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Net.Http;
using System.Data;
using System.Web.Http;
using System.Text;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Model.View;
using PelmeRa.Web.Models;
using PelmeRa.Web.Global;
using System.IO;
using LanteTec.Bll;
using LanteTec.Model;
using System.Dynamic;
using Aspose.Cells;

namespace PelmeRa.Web.Controllers.Page
{
    public partial class SheetPageController<T> : ListPageController<T> where T : Entity
    {
        /// <summary>
        /// Copies ImportParam and PageTitle from the request into the controller's own properties
        /// before merging. MergeEntryList reads this.PageTitle as well as its parameter.
        /// </summary>
        [HttpPost]
        public object Import(dynamic obj)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "", Data = "" };
            string data = "";
            if (obj.data != null)
            {
                data = obj.data.Value;
            }
            if (obj.ImportParam != null)
            {
                ImportParam = obj.ImportParam.Value;
            }
            if (obj.PageTitle != null)
            {
                PageTitle = obj.PageTitle.Value;
            }
            // MergeEntryList reports failure only through this out string, and an empty string
            // means success. On failure the result keeps Status 0, and the session key list is not
            // updated.
            string ErrMsg = "";
            this.MergeEntryList(data, ImportParam, PageTitle, out ErrMsg);
            if (!string.IsNullOrEmpty(ErrMsg))
            {
                result.Msg = ErrMsg;
                return result;
            }
            // For this one page title the stored key list is de-duplicated. The Data string built
            // below still joins the full, non-distinct list.
            if (PageTitle == "配送分货单")
            {
                this.SessionExt().Set(ENTRY_PK_LIST_SESS_ID, UploadedEntryPkList.Distinct().ToList());
            }
            else
            {
                this.SessionExt().Set(ENTRY_PK_LIST_SESS_ID, UploadedEntryPkList);
            }
            StringBuilder builder = new StringBuilder();

            foreach (string enp in UploadedEntryPkList)
            {
                builder.Append(enp + ";");
            }
            // Cuts the trailing ';'. For example, keys A and B build "A;B;", which becomes "A;B".
            // With no keys, Data stays "".
            if (builder.ToString() != "")
            {
                result.Data = builder.ToString().Substring(0, builder.ToString().Length - 1);
            }
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// 解析从前台传来的Data,合并入导入条目列表
        /// </summary>
        /// <param name="data"></param>
        private void MergeEntryList(string data, string ImportParam, string PageTitle, out string ErrMsg)
        {
            // Each entry in data has the form "rowIndex:value", and entries are separated by ';'.
            // The value is an item id, optionally followed by "#barcode", for example
            // "3:1001#6900". Rows that IsImportItem rejects, or whose status is NotExisted or
            // NoShow, are collected by row index and removed from the session entry list at the
            // end.
            ErrMsg = "";
            List<int> toRemovedEntryIndexList = new List<int>();

            String[] items = ZalvoRa.Core.BaseUtil.VarToStr(data).Split(';');
            var dicEntryStatus = EntryStatusDictFromSess;

            foreach (var ctl in items)
            {
                if (string.IsNullOrEmpty(ctl))
                {
                    continue;
                }
                int cIndex = ZalvoRa.Core.BaseUtil.VarToInt(ctl.Split(':')[0]);
                var finalItemIdOrBarcodeString = ZalvoRa.Core.BaseUtil.VarToStr(ctl.Split(':')[1]);
                string barcode = "";
                // If there is no '#' or nothing after it, barcode stays "", and the barcode is
                // then loaded from the item with this id.
                if (finalItemIdOrBarcodeString.Contains("#"))
                {
                    var splitArray = finalItemIdOrBarcodeString.Split('#');
                    if (splitArray != null && splitArray.Length > 1)
                    {
                        finalItemIdOrBarcodeString = splitArray[0];
                        barcode = splitArray[1];
                    }
                }
                var finalBarcode = barcode != "" ? barcode :
                                            ItemBiz.Proxy.Load(finalItemIdOrBarcodeString).Barcode;
                if (IsImportItem(finalItemIdOrBarcodeString, finalBarcode, PageTitle, ImportParam))
                {
                    // Finds the status entry by its RowIndex field, not by the dictionary key.
                    // Only the barcode that was typed in is stored here, so it can be "".
                    var correspondedEntryStatus = dicEntryStatus.Where(
                                                        t => t.Value.RowIndex == cIndex).FirstOrDefault();
                    correspondedEntryStatus.Value.FinalItemIdValue = finalItemIdOrBarcodeString;
                    correspondedEntryStatus.Value.FinalItemBarcodeValue = barcode;
                }
                else
                {
                    toRemovedEntryIndexList.Add(cIndex);
                }
            }

            // Writes the updated map back to session, so the status read below and the rewrite
            // loop both see these changes.
            this.SessionExt().Set(ENTRY_STATUS_SESS_ID, dicEntryStatus);

            var notToImportEntryStatusList = EntryStatusDictFromSess.Where(
                            t => t.Value.Status == EntryStatus.NotExisted || t.Value.Status == EntryStatus.NoShow).ToList();

            notToImportEntryStatusList.ForEach(t =>
            {
                toRemovedEntryIndexList.Add(t.Value.RowIndex);
            });

            List<string> UploadedEntryStrList = this.SessionExt().Get<List<string>>(ENTRY_LIST_SESS_ID);

            // An empty entry list in session is treated as bad import data, and nothing is
            // rewritten.
            if (UploadedEntryStrList.Count == 0)
            {
                ErrMsg = "导入的数据有误,请检查数据正确性.";
                return;
            }

            #region 修正Entry中的ItemId, 将BarCode换成相应的ItemId
            {
                var dicEntryStatusTmp = EntryStatusDictFromSess;
                for (int i = 0; i < UploadedEntryStrList.Count; i++)
                {
                    var entryStr = UploadedEntryStrList[i];
                    if (!string.IsNullOrEmpty(RetrievePkFromEntry(entryStr)))
                    {
                        //根据索引 获取对应的状态status
                        var sta = dicEntryStatusTmp[i];
                        int commaIndex = entryStr.IndexOf(',');
                        string cm = "";
                        // Keeps everything from the first comma onward, comma included. For
                        // example, "X,5,2" gives cm ",5,2", and the entry becomes "1001#6900,5,2".
                        if (commaIndex > 0)
                        {
                            cm = entryStr.Substring(commaIndex);
                        }
                        var finalDataValue = sta.FinalItemIdValue + "#" + sta.FinalItemBarcodeValue + cm;
                        UploadedEntryStrList[i] = finalDataValue;
                    }
                    else
                    {
                        // Entries with no key are replaced by a placeholder that has an empty id
                        // and barcode.
                        UploadedEntryStrList[i] = "#,0";
                    }
                }
                #endregion
                // Removing from the highest index down keeps the remaining indices valid. With
                // {1,4}, index 4 is removed first, so row 4 is still the original row 4. Distinct
                // prevents the same row from being removed twice.
                foreach (var index in toRemovedEntryIndexList.Distinct().OrderByDescending(index => index))
                {
                    UploadedEntryStrList.RemoveAt(index);
                    NeedRefreshEntryPkList = true;
                }
                // For this page title the stored list comes from FormatDistributionStr rather than
                // from the list that was just rewritten.
                if (this.PageTitle == "配送分货单")
                {
                    this.SessionExt().Set(ENTRY_LIST_SESS_ID, FormatDistributionStr());
                }
                else
                {
                    this.SessionExt().Set(ENTRY_LIST_SESS_ID, UploadedEntryStrList);
                }
            }
        }

        /// <summary>
        /// Caches the key of each session entry, taken in list order through RetrievePkFromEntry.
        /// The cache is rebuilt when it is empty or when NeedRefreshEntryPkList is set. The flag is
        /// cleared before the rebuild starts.
        /// </summary>
        public List<string> UploadedEntryPkList
        {
            get
            {
                if (uploadedEntryPkList == null || NeedRefreshEntryPkList)
                {
                    NeedRefreshEntryPkList = false;
                    uploadedEntryPkList = new List<string>();
                    this.SessionExt().Get<List<string>>(ENTRY_LIST_SESS_ID).ForEach(
                        t =>
                        {
                            uploadedEntryPkList.Add(RetrievePkFromEntry(t));
                        });
                }
                return uploadedEntryPkList;
            }
        }

        private Dictionary<int, ItemEntryStatus> EntryStatusDictFromSess
        {
            get
            {
                // When the session has no map, a new empty dictionary is returned but not saved.
                // Callers must set it back for any changes to persist.
                return this.SessionExt().Get<Dictionary<int, ItemEntryStatus>>(ENTRY_STATUS_SESS_ID)
                    ?? new Dictionary<int, ItemEntryStatus>();
            }
            set
            {
                this.SessionExt().Set(ENTRY_STATUS_SESS_ID, value);
            }
        }

        /// <summary>
        /// 导出异常表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public string ExportError()
        {
            CommonUtil common = new CommonUtil();
            DataRow row=null;
            
            // Looks for the first row in the session error table whose trimmed Status equals the
            // given text. The method returns "" in every case.
            DataTable errorItemTable = this.SessionExt().Get<DataTable>("ErrorItem");
            foreach (DataRow ro in errorItemTable.Rows)
            {
                if (ro["Status"].ToString().Trim() == "不存在")
                {
                     row = ro;
                     break;
                }
            }

            return "";
        }



        //异常表清除session
        [HttpGet]
        public bool ClearSession()
        {
            // Removes the three import keys and the "EditColList" and "ErrorItem" entries. The
            // return value reflects only the last removal.
            this.SessionExt().RemoveSession(ENTRY_LIST_SESS_ID);

            this.SessionExt().RemoveSession(ENTRY_PK_LIST_SESS_ID);

            this.SessionExt().RemoveSession(ENTRY_STATUS_SESS_ID);

            this.SessionExt().RemoveSession("EditColList");

            return this.SessionExt().RemoveSession("ErrorItem");
        }

        /// <summary>
        /// 验证导入文件格式的正确性
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        private string ValidateFile(HttpFileCollection files, ref string fileExtension)
        {
            // Returns "" when the file is valid and otherwise returns a message. Only the first
            // file is checked. fileExtension is set only when at least one file was posted, and it
            // is lowercased, so ".XLSX" passes. Excel files whose name contains the marker text
            // are rejected, while .txt files skip that check.
            string[] AllowedFormats = { ".xls", ".xlsx", ".txt" };
            if (files.Count == 0)
            {
                return "请选择需要导入的文件。";
            }

            fileExtension = System.IO.Path.GetExtension(files[0].FileName).ToLower();
            if (!AllowedFormats.Contains(fileExtension))
            {
                return "请确认选择的文件类型为'.xls 或 .xlsx 或 .txt'。";
            }
            else if (fileExtension.Equals(".xls") || fileExtension.Equals(".xlsx"))
            {
                if (files[0].FileName.Contains("_异常"))
                {
                    return "不能将异常文件导入。";
                }
            }
            return "";
        }

        private StringBuilder DecorateEntryForPreviewError(string entry, int rowIndex, string errorStatus)
        {
            // Returns an empty builder for a null or empty entry instead of calling
            // RetrieveRowIndicatorError.
            if (string.IsNullOrEmpty(entry))
            {
                return new StringBuilder();
            }
            return RetrieveRowIndicatorError(entry, rowIndex, errorStatus);
        }
    }
}
