/*
 * Handles importing item entries into the receipt edit page, keeping all edit state in session
 * under the entry list, entry status and entry pk list keys. Import reads the posted entry string
 * and calls MergeEntryList. MergeEntryList writes pks into the status dictionary, rebuilds or
 * drops entries in the saved entry list, and flags the cached pk list for rebuilding. Import then
 * reads UploadedEntryPkList, stores it in session and returns it joined. ClearSession removes
 * these keys when the page is opened, and ValidateFile checks an uploaded file before import.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Http;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using PelmeRa.Web.Global;
using PelmeRa.Web.Controllers.Page;
using ZalvoRa.Core;

namespace PelmeRa.Web.Controllers.Purchase
{
    /// <summary>    
    /// 描 述：小票管理
    /// </summary>  
    public partial class SelfPurchaseItemController : TreePageController<DeliveryItemZC>
    {
        /// <summary>
        /// 导入入口
        /// 将导入的条目字符串与已保存的条目合并，并将条目pk列表缓存到session中
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ObjResult Import(dynamic obj)
        {
            // Status 1 is returned even when nothing was imported; Data stays unset when the pk
            // list is empty.
            ObjResult result = new ObjResult { Status = 1, Msg = "" };
            string data = ""; 
            //条目数据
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
            // The merge must run before UploadedEntryPkList is read, because it may set
            // NeedRefreshEntryPkList so the list is rebuilt from the merged entries.
            MergeEntryList(data, ImportParam, PageTitle);
            this.SessionExt().Set(ENTRY_PK_LIST_SESS_ID, UploadedEntryPkList);
            StringBuilder joinedPks = new StringBuilder();
            foreach (var pk in UploadedEntryPkList)
            {
                joinedPks.Append(pk + ";");
            }
            if (joinedPks.ToString() != "")
            {
                // Each pk is appended with a trailing ';' and the last character is cut off, so
                // pks "A" and "B" give "A;B".
                result.Data = joinedPks.ToString().Substring(0, joinedPks.ToString().Length - 1);
            }
            return result;
        }

        /// <summary>
        /// 清空在打开页面时的session作废数据
        /// 解决删了小票，又进入输出小票编辑页面时，仍显示相关编辑信息的问题
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public bool ClearSession()
        {
            this.SessionExt().RemoveSession(ENTRY_LIST_SESS_ID);
            this.SessionExt().RemoveSession(ENTRY_PK_LIST_SESS_ID);
            this.SessionExt().RemoveSession(ENTRY_STATUS_SESS_ID);
            this.SessionExt().RemoveSession("EditColList");
            // Only the result of this last removal is returned; the earlier keys are removed
            // regardless.
            return this.SessionExt().RemoveSession("ErrorItem");
        }
        /// <summary>
        /// 导入时，将导入的条目字符串，与之前采购小票中保存的条目字符串进行合并.
        /// </summary>
        private void MergeEntryList(string data, string ImportParam, string PageTitle)
        {
            List<int> toRemovedEntryIndexList = new List<int>();
            // Each entry is read as "rowIndex:pk", so "3:P9" puts P9 on the status whose RowIndex
            // is 3; empty pieces, such as one after a trailing ';', are skipped.
            string[] allEntryArray = data.VarToStr().Split(';');
            //将条码对应的商品id更新到条目状态信息中
            Dictionary<int, ItemEntryStatus> entryStatusDict = this.EntryStatusDictFromSess;
            foreach (string newEntry in allEntryArray)
            {
                if (string.IsNullOrEmpty(newEntry))
                {
                    continue;
                }
                int cIndex = newEntry.Split(':')[0].VarToInt();
                string pk = newEntry.Split(':')[1].VarToStr();
                Item item = ItemBiz.Proxy.Load(pk);
                if (IsImportItem(pk, item.Barcode, PageTitle, ImportParam))
                {
                    // FirstOrDefault on a dictionary yields a default pair whose Value is null
                    // when no RowIndex matches, hence the null check.
                    ItemEntryStatus matchedStatus = entryStatusDict.FirstOrDefault(t => t.Value.RowIndex == cIndex).Value;
                    if (matchedStatus != null)
                    {
                        matchedStatus.FinalItemIdValue = pk;
                    }
                }
            }
            // The dictionary is written back here because EntryStatusDictFromSess reads the
            // session on every access, and the next step must see the new ids.
            this.SessionExt().Set(ENTRY_STATUS_SESS_ID, entryStatusDict);
            //删掉状态是不存在的种类
            this.EntryStatusDictFromSess.Where(t => t.Value.Status == EntryStatus.NotExisted).ToList().ForEach(t =>
            {
                // These RowIndex values are later used as positions in the saved entry list.
                toRemovedEntryIndexList.Add(t.Value.RowIndex);
            });
            //将条码对应的商品id更新到已有条目中
            List<string> listEntryOld = this.SessionExt().Get<List<string>>(ENTRY_LIST_SESS_ID); 
            if (listEntryOld.Count != 0)
            {
                for (int i = 0; i < listEntryOld.Count; i++)
                {
                    string entContent = listEntryOld[i];
                    if (!string.IsNullOrEmpty(RetrievePkFromEntry(entContent)))
                    {
                        // The status is looked up with the list position i as the dictionary key.
                        ItemEntryStatus entryStatus = this.EntryStatusDictFromSess[i];
                        int commaIndex = entContent.IndexOf(',');
                        string suffix = "";
                        if (commaIndex > 0)
                        {
                            suffix = entContent.Substring(commaIndex);
                        }
                        int count = 0;
                        // Traced: "x#y,2" whose status holds id P1 and barcode B1 becomes
                        // "P1#B1,2,0"; an entry with no comma becomes "P1#B1,0".
                        string n = entryStatus.FinalItemIdValue + "#" + entryStatus.FinalItemBarcodeValue + suffix + "," + count;
                        listEntryOld[i] = n;
                    }
                    else
                    {
                        // Entries with no pk are reset to an empty "#,0" entry.
                        listEntryOld[i] = "#" + ",0";
                    }
                }
                // Removing from the highest index down keeps the lower indices still to be removed
                // pointing at the same entries.
                toRemovedEntryIndexList.OrderByDescending(index => index).ToList().ForEach(index =>
                    {
                        listEntryOld.RemoveAt(index);
                        // Setting the flag makes the next read of UploadedEntryPkList rebuild the
                        // list from the trimmed entries.
                        this.NeedRefreshEntryPkList = true;
                    });
                this.SessionExt().Set(ENTRY_LIST_SESS_ID, listEntryOld);
            }
        }

        /// <summary>
        /// 导入进去的条目数据（条目中的Item的pk列表）
        /// </summary>
        /// <value>The uploaded entry pk list.</value>
        public List<string> UploadedEntryPkList
        {
            get
            {
                // The flag is cleared before the rebuild; otherwise the cache, held per controller
                // instance, is reused.
                if (uploadedEntryPkList == null || NeedRefreshEntryPkList)
                {
                    NeedRefreshEntryPkList = false;
                    uploadedEntryPkList = new List<string>();
                    this.SessionExt().Get<List<string>>(ENTRY_LIST_SESS_ID).ForEach(t =>
                    {
                        uploadedEntryPkList.Add(RetrievePkFromEntry(t));
                    });
                }
                return uploadedEntryPkList;
            }
        }

        /// <summary>
        /// 条目种类数据状态
        /// </summary>
        /// <value>The entry kind status dict.</value>
        private Dictionary<int, ItemEntryStatus> EntryStatusDictFromSess
        {
            get
            {
                // A new empty dictionary returned here is not stored, so changes to it last only
                // if it is saved with Set, as MergeEntryList does.
                return this.SessionExt().Get<Dictionary<int, ItemEntryStatus>>(ENTRY_STATUS_SESS_ID) ?? new Dictionary<int, ItemEntryStatus>();
            }
        }



        /// <summary>
        /// 导出错误信息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public string ExportError()
        {
            CommonUtil util = new CommonUtil();
            DataTable dt = this.SessionExt().Get<DataTable>("ErrorItem");
            foreach (DataRow dr in dt.Rows)
            {
                if (dr["Status"].ToString().Trim() == "不存在")
                {
                    break;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 验证文件是否合法
        /// </summary>
        /// <param name="files">The files.</param>
        /// <param name="fileExtension">The file extension.</param>
        /// <returns></returns>
        private string ValidateFile(HttpFileCollection files, ref string fileExtension)
        {
            string[] DocExtNames = { ".xls", ".xlsx", ".txt" };
            if (files.Count == 0)
            {
                return "请选择需要导入的文件。";
            }
            //文件扩展名
            fileExtension = Path.GetExtension(files[0].FileName).ToLower();
            if (!DocExtNames.Contains(fileExtension))
            {
                return "请确认选择的文件类型为'.xls 或 .xlsx 或 .txt'。";
            }
            if (fileExtension.Equals(".xls") || fileExtension.Equals(".xlsx"))
            {
                // Only spreadsheet names are checked for the "_异常" marker; .txt files are not.
                if (files[0].FileName.Contains("_异常"))
                {
                    return "不能将异常文件导入。";
                }
            }
            // An empty string means the file passed, and any other return is the message to show.
            return "";
        }
    }
}
