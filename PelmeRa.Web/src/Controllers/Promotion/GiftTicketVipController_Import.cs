/*
 * Imports a member list for the gift-ticket page in two requests that share state only through
 * session keys. DoBatchVipImport reads an uploaded Excel or text file into comma-separated entries
 * and pads or cuts each entry to the edit column count. It looks up each member and returns an
 * HTML preview plus the skipped rows, storing the entries, per-row statuses and a status table in
 * session. VipImport takes the client's row-to-member pairs, and MergeEntryList rewrites the
 * stored entries and drops skipped rows. VipImport then returns id and name for members matched by
 * the remaining keys. Instance fields only cache values within one request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using Newtonsoft.Json;
using System.Web.Http;
using System.IO;
using PelmeRa.Web.Global;

namespace PelmeRa.Web.Controllers.Promotion
{
    public partial class GiftTicketVipController
    {
        #region Constant

        /// <summary>
        /// Removes dot, comma, single quote, space and double quote from the key column before it
        /// is used as a member id.
        /// </summary>
        private readonly static Regex REG_ILLEGAL_REPLACEMENT    = new Regex("[.\\,\' \"]");

        /// <summary>
        /// Columns are split on ','. The Excel reader is given '`' as the substitute, and
        /// RetrievePkFromEntry turns it back into ',' in the key column only.
        /// </summary>
        public const char PROPERTY_SPLIT_CHAR                     = ',';
        public const char PROPERTY_SPLIT_CHAR_SUBSTITUTE          = '`';

        /// <summary>
        /// The methods use these same literal strings directly rather than the constants, so
        /// editing a constant alone does not change the session keys.
        /// </summary>
        public const string ENTRY_LIST_SESS_ID = "BatchImportEntryList";
        public const string ENTRY_PK_LIST_SESS_ID = "BatchImportEntryPkList";
        public const string ENTRY_STATUS_SESS_ID = "BatchImportItemStatus";

        #endregion Constant

        #region Private member fields 
        /// <summary>
        /// These belong to one controller instance. It is set in PreviewUploadedFile and
        /// read in RetrieveRowIndicator.
        /// </summary>
        private Boolean VipICBalanceFlag = false;
        /// <summary>
        /// One row per previewed entry with a Status and a VipId column, stored in session as
        /// "ErrorVip".
        /// </summary>
        private DataTable ErrorVip;
        /// <summary>
        /// Cache of keys derived from the session entry list, rebuilt by UploadedEntryPkList.
        /// </summary>
        private List<string> uploadedEntryPkList;
        /// <summary>
        /// Row statuses for this request, keyed by row position, filled during preview and then
        /// saved to session.
        /// </summary>
        private Dictionary<int, ItemEntryStatus> _entryStatusDict;
        /// <summary>
        /// Set when MergeEntryList removes rows, so that the key cache is rebuilt from the shorter
        /// list.
        /// </summary>
        private bool needRefreshEntryPkList;
        #endregion Private member fields

        #region Page Actions
        [HttpPost]
        public Object DoBatchVipImport()
        {
            // EditColList must be set before PreviewUploadedFile, because AddLength pads entries
            // to its count. It is also kept in session.
            var editColsString = HttpContext.Current.Request["editCols"];
            EditColList = JsonConvert.DeserializeObject<List<EditCols>>(editColsString);
            this.SessionExt().Set("EditColList", EditColList);

            ImportParam = HttpContext.Current.Request["importParam"];
            PageTitle = HttpContext.Current.Request["PageTitle"];

            var serverUploadPath = HttpContext.Current.Server.MapPath("~");
            var files = HttpContext.Current.Request.Files;

            var fileExtension = string.Empty;
            // On a validation failure the message string itself is returned, not the object with
            // Result and ColCount.
            var result = ValidateFile(files, ref fileExtension);
            if (result != "")
            {
                return result;
            }

            List<String> entryList = null;
            int colCount = 0;
            string errorDataHtml;
            if (fileExtension.Equals(".xls") || fileExtension.Equals(".xlsx"))
            {
                entryList = ExcelHelper.ReadExcelFileAsStringList(files[0].InputStream, PROPERTY_SPLIT_CHAR, PROPERTY_SPLIT_CHAR_SUBSTITUTE);
            }
            else if (fileExtension.Equals(".txt"))
            {
                // Tabs in text rows become commas, so tab-separated files go through the same
                // column split as Excel rows.
                entryList = TxtUtil.ReadTxtFileAsStringList(files[0].InputStream);
                for (int j = 0; j < entryList.Count(); j++)
                {
                    if (entryList[j].Contains("\t"))
                    {
                        entryList[j] = entryList[j].Replace("\t", PROPERTY_SPLIT_CHAR.ToString());
                    }
                }
            }
            else
            {
                throw new InvalidOperationException(string.Format("不受支持的文件类型：{0}，请上传Excel文件(.xls, .xlsx)或文本文件(.txt)。", fileExtension));
            }

            // An empty file returns a message with ColCount 0 and stores nothing in session.
            if (entryList.Count == 0)
            {
                return new { Result = "此文件内容为空。", ColCount = 0 };
            }
            // ColCount is taken from the first raw entry, before AddLength pads or cuts it.
            colCount = entryList[0].Split(new char[] { PROPERTY_SPLIT_CHAR }).Length;
            return new { Result = PreviewUploadedFile(entryList, PageTitle, out errorDataHtml), ErrorDataHtml = errorDataHtml, ColCount = colCount };
        }



        [HttpPost]
        public String VipImport(dynamic obj)
        {
            // obj.data holds ';'-separated "rowIndex:vipId" pairs, for example "0:1001;2:1003".
            String errVipId = "";
            if (obj.data != null)
            {
                errVipId = obj.data.Value;
            }
            if (obj.ImportParam != null)
            {
                ImportParam = obj.ImportParam.Value;
            }

            PageTitle = "会员导入";

            // MergeEntryList must run first. It rewrites the session entry list and may set the
            // refresh flag, so UploadedEntryPkList is rebuilt from the merged entries.
            MergeEntryList(errVipId, ImportParam, PageTitle);

            this.SessionExt().Set("BatchImportEntryPkList", UploadedEntryPkList);

            List<string> entryPkList =UploadedEntryPkList;
           
            EntityParams ep = new ZalvoRa.Core.EntityParams();
            
            // Quotes in the keys are doubled. The result is the Id/Name pairs of matched members
            // serialized to JSON, or "" when the list is null.
            ep.SqlFilter = " a.id  in  ('" + String.Join("','", entryPkList.Select(p => p.Replace("'", "''"))) + "')";

            List<VipM> vips = EntityBiz<VipMBiz, VipM>.Proxy.ListByParams(ep);

            if (vips != null)
            {
                return JsonConvert.SerializeObject(vips.Select(x => new { Id = x.Id, Name =  x.Name}));
            }
            else 
            {
                return ""; 
            }
        }
        private void MergeEntryList(string data, string ImportParam, string PageTitle)
        {
            var toRemovedEntryIndexList = new List<int>();
            var dataPairArray = ZalvoRa.Core.BaseUtil.VarToStr(data).Split(';');
            var entryStatusDict = EntryStatusDictFromSess;

            foreach (var row in dataPairArray)
            {
                if (!string.IsNullOrEmpty(row))
                {
                    // Each non-empty pair needs a ':'. A rowIndex missing from the status
                    // dictionary is skipped.
                    var rowIndex = BaseUtil.VarToInt(row.Split(':')[0]);
                    var vipid = ZalvoRa.Core.BaseUtil.VarToStr(row.Split(':')[1]);
                   
                    // Only pairs whose vipId loads a member update a status. The status is found
                    // by its RowIndex field, not by the dictionary key.
                    if (IsImportItem(vipid) ) {
                        ItemEntryStatus matchedStatus = entryStatusDict.FirstOrDefault(t => t.Value.RowIndex == rowIndex).Value;
                        if (matchedStatus != null)
                        {
                            matchedStatus.FinalItemIdValue = vipid;
                        }
                    }
                }
            }
            // Saved before the next line, because EntryStatusDictFromSess reads the session again
            // on every access.
            this.SessionExt().Set("BatchImportItemStatus", entryStatusDict);

            // Rows marked NotExisted during preview are collected here for removal after the
            // rewrite.
            EntryStatusDictFromSess.Where(t => t.Value.Status == EntryStatus.NotExisted).ToList().ForEach(t => { toRemovedEntryIndexList.Add(t.Value.RowIndex); });
            var entryList = this.SessionExt().Get<List<string>>("BatchImportEntryList");
            if (entryList.Count == 0)
            {
                throw new Exception("导入的数据有误,请检查数据正确性.");
            }
            for (int loop_index = 0; loop_index < entryList.Count; loop_index++)
            {
                var entry = entryList[loop_index];
                var itemPk = RetrievePkFromEntry(entry);
                if (!string.IsNullOrEmpty(itemPk))
                {
                    // Every entry with a non-empty key needs a status under its position, or the
                    // dictionary indexer throws KeyNotFoundException. This holds when the entry
                    // list and statuses come from the same preview.
                    var itemStatus = EntryStatusDictFromSess[loop_index];
                    // extraCols keeps everything from the first comma on, comma included. An entry
                    // made only of the key leaves it empty.
                    var propIndex = entry.IndexOf(PROPERTY_SPLIT_CHAR);
                    String extraCols = "";
                    if (propIndex > 0)
                    {
                        extraCols = entry.Substring(propIndex);
                    }
                    int idChoose = 0;
                    if (itemPk == itemStatus.FinalItemBarcodeValue)
                    {
                        idChoose = 1;
                    }

                    // Example: entry "1001,abc" with FinalItemIdValue "1001" and
                    // FinalItemBarcodeValue "B7" gives idChoose 0, because "1001" is not "B7", so
                    // the entry becomes "1001#B7,abc,0". The trailing index later tells
                    // RetrievePkFromEntry which '#' part is the key.
                    var newEntry = itemStatus.FinalItemIdValue + "#" + itemStatus.FinalItemBarcodeValue + extraCols + "," + idChoose;
                    entryList[loop_index] = newEntry;
                }
                else
                {
                    // "#,0" reads back as an empty key: "#" splits into two empty parts and index
                    // 0 selects "".
                    entryList[loop_index] = "#,0";
                }
            }

            // Removing in descending order keeps the lower indices pointing at the same entries.
            // The row indexes are positions in the preview list.
            foreach (int idx in toRemovedEntryIndexList.OrderByDescending(index => index))
            {
                entryList.RemoveAt(idx);
                NeedRefreshEntryPkList = true;
            }
            this.SessionExt().Set("BatchImportEntryList", entryList);
        }
        private string RetrievePkFromEntry(string entry)
        {
            var colArr = entry.Split(PROPERTY_SPLIT_CHAR);
            if (colArr.Length == 0) { return ""; }

            //使用#号来取前两个值
            var cols = REG_ILLEGAL_REPLACEMENT.Replace(colArr[0].Replace(PROPERTY_SPLIT_CHAR_SUBSTITUTE, PROPERTY_SPLIT_CHAR), "").Split('#');
            if (cols.Length == 1) return cols[0];
            // For merged entries a numeric last column selects the '#' part: "1001#B7,abc,1" gives
            // "B7". A non-numeric last column returns the literal "VipId", and an empty one
            // returns "".
            if (colArr[colArr.Length - 1].ToString() != "")
            {
                if (Regex.IsMatch(colArr[colArr.Length - 1], "^[0-9]+$"))
                {
                   return cols[int.Parse(colArr[colArr.Length - 1])];
                }
                else {
                    return "VipId";
                }
            }
            return "";
        }

        public List<string> UploadedEntryPkList
        {
            get
            {
                // The cache is rebuilt from the session entry list when it is null or flagged
                // stale, so that list must already be in session.
                if (uploadedEntryPkList == null || NeedRefreshEntryPkList)
                {
                    NeedRefreshEntryPkList = false;
                    uploadedEntryPkList = new List<string>();
                    this.SessionExt().Get<List<string>>("BatchImportEntryList").ForEach(t => uploadedEntryPkList.Add(RetrievePkFromEntry(t)));
                }
                return uploadedEntryPkList;
            }
        }
        private Dictionary<int, ItemEntryStatus> EntryStatusDictFromSess
        {
            get
            {
                // When the key is absent a fresh empty dictionary is returned, and it is not
                // stored back in session.
                return this.SessionExt().Get<Dictionary<int, ItemEntryStatus>>("BatchImportItemStatus") ?? new Dictionary<int, ItemEntryStatus>();
            }
        }
        private String ValidateFile(HttpFileCollection files, ref string fileExtension)
        {
            var allowedFileExtensions = new String[] { ".xls", ".xlsx", ".txt" };

            if (files.Count == 0)
            {
                return "请选择需要导入的文件。";
            }
            // Only the first uploaded file is examined. Lowercasing lets ".XLSX" pass.
            fileExtension = Path.GetExtension(files[0].FileName).ToLower();
            if (!allowedFileExtensions.Contains(fileExtension))
            {
                return "请确认选择的文件类型为'.xls 或 .xlsx 或 .txt'。";
            }
            if (fileExtension.Equals(".xls") || fileExtension.Equals(".xlsx"))
            {
                // Excel files whose name contains "_异常" are refused.
                if (files[0].FileName.Contains("_异常"))
                {
                    return "不能将异常文件导入。";
                }
            }
            // "" means the file is valid, and DoBatchVipImport tests for exactly that value.
            return "";
        }

        private string PreviewUploadedFile(List<string> entryList, string pageTitle, out string errorDataHtml)
        {
            // ErrorVip is rebuilt for each preview. Its columns match the rows
            // RetrieveRowIndicator adds.
            ErrorVip = new DataTable();
            ErrorVip.Columns.Add("Status");
            ErrorVip.Columns.Add("VipId");

            var uploadResult = new StringBuilder();
            var repulicatedEntryDataRow = new StringBuilder();
            var repulicatedError = new StringBuilder();

            uploadResult.Append("<table id='grid' cellpadding='0' cellspacing='0' border='0' class='importingTable'>");
            uploadResult.AppendFormat("<tr>{0}</tr>", RetrieveTitleRow());

            // The skipped-rows HTML starts with the header row only and has no table element
            // around it.
            repulicatedError.AppendFormat("<tr>{0}</tr>", RetrieveTitleRow());
            var newEntryList = GetUploadedEntryList(entryList);
            // The flag is on when the setting is "0". It must be set before the loop, because
            // RetrieveRowIndicator reads it for every row.
            VipICBalanceFlag = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Vip_ICBalance_Flag").Value == "0" ? true : false;
            for (int pos = 0; pos < newEntryList.Count; pos++)
            {
                var entry = newEntryList[pos];
                var rowHtml = DecorateEntryForPreview(entry, pos).ToString();
                uploadResult.Append(rowHtml);

                // The row HTML is also kept separately so the skipped rows can be extracted below
                // without touching the preview table.
                repulicatedEntryDataRow.Append(rowHtml);
            }

            // These are stored after the loop because RetrieveRowIndicator fills ErrorVip and
            // EntryStatusDict. They are what MergeEntryList later reads.
            this.SessionExt().Set("BatchImportEntryList", newEntryList);
            this.SessionExt().Set("ErrorVip", ErrorVip);
            this.SessionExt().Set("BatchImportItemStatus", EntryStatusDict);

            // Splitting on "</tr>" gives one piece per row. Skip rows are kept with the icon
            // markup stripped so the reason text remains, and the closing tag is restored.
            var errorVipCards = repulicatedEntryDataRow.ToString().Split(new string[] { "</tr>" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var errorCardRow in errorVipCards)
            {
                var errerHtml = errorCardRow;
                if (errerHtml.Contains("data-status='skip'"))
                {
                    errerHtml = errerHtml.Replace("<i class='imdeleteIco' title='", "");
                    errerHtml = errerHtml.Replace("'></i>", "");
                    repulicatedError.AppendFormat("{0}</tr>", errerHtml);
                }
            }

            uploadResult.Append("</table>");
            errorDataHtml = repulicatedError.ToString();
            return uploadResult.ToString();
        }

        private string RetrieveTitleRow()
        {
            // Four header cells. Data rows carry the number, icon, id and name, then one cell per
            // extra column from RetrieveEmptyCols.
            var colTitleRow = new StringBuilder(@"
        	    <th width='40px'>序号</th>
                <th width='40px'>状态</th>
                <th width='100px'>会员ID</th>
                <th width='100px'>会员名称</th>");

            return colTitleRow.ToString();
        }

        private string RetrieveEmptyCols(string entry)
        {
            var emptyCols = new StringBuilder();
            // The first column is the key and is already shown. Every remaining column becomes one
            // cell.
            var cols = entry.Split(PROPERTY_SPLIT_CHAR).Skip(1);

            foreach (var col in cols)
            {
                emptyCols.Append(DecorateProp(col));
            }
            return emptyCols.ToString();
        }

        private string DecorateProp(string prop)
        {
            if (prop == null) { return ""; }

            // Values are HTML-encoded, and an empty value becomes &nbsp; so the cell keeps its
            // height.
            return string.Format("<td>{0}</td>", string.IsNullOrEmpty(prop) ? "&nbsp;" : HttpUtility.HtmlEncode(prop));
        }

        private StringBuilder DecorateEntryForPreview(string entry, int rowIndex)
        {
            // An empty entry produces no row and no status entry for that position.
            if (string.IsNullOrEmpty(entry)) { return new StringBuilder(); }

            return RetrieveRowIndicator(entry, rowIndex);
        }
        private StringBuilder RetrieveRowIndicator(string entry, int rowIndex)
        {
            // An empty key skips the lookup, so the empty table leads to the not-found branch.
            var cardPk = RetrievePkFromEntry(entry);

            DataTable cardTable = new DataTable();
            if (cardPk != "")
                cardTable = VipMBiz.Proxy.GetVipByKey(cardPk);

            // {0} is the rowspan (always 1 here), {1} the one-based row number, {2} the icon class
            // and {3} the tooltip.
            var indicatorFormat = @"
    	                    <td rowspan='{0}'><em>{1}</em></td>
                            <td rowspan='{0}'><i class='{2}' title='{3}'></i></td> ";
            var endFormatStr = "<td><p class='importingTdTit'>{0}<label for='{3}'>{1}</label></p></td><td>{2}</td>";





            var errHtml = new StringBuilder();

            // The checks run in order: status not "2", then an IC card (CardFlag "2") while
            // VipICBalanceFlag is on, then savingFlag "0". The first match sets the skip reason;
            // otherwise the row is confirmed. Every branch writes one status entry and one
            // ErrorVip row.
            if (cardTable.Rows.Count > 0)
            {
                DataRow cardRow = cardTable.Rows[0];
                var cardId = cardRow["Id"].VarToStr();
                var cardName = cardRow["Name"].VarToStr();

                var status = cardRow["Status"].VarToStr();
                var cardFlag = cardRow["CardFlag"].VarToStr();
                var savingFlag = cardRow["savingFlag"].VarToStr();

                if (status != "2")
                {
                    // 采用本地Index作为 Key.
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");

                    errHtml.Append(String.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    // GetStatusName turns the status code into the label shown in the tooltip.
                    errHtml.AppendFormat(indicatorFormat, 1, (rowIndex + 1), "imdeleteIco", "卡状态为[" + GetStatusName(status) + "]，系统自动跳过。");
                    errHtml.AppendFormat(endFormatStr, HttpUtility.HtmlEncode(cardPk), "", HttpUtility.HtmlEncode(cardName), "");
                    errHtml.Append(RetrieveEmptyCols(entry));
                    errHtml.Append("</tr>");

                    DataRow newRow;
                    newRow = ErrorVip.NewRow();
                    newRow["Status"] = "不存在";
                    // In every branch VipId is stored with a leading apostrophe before the key.
                    newRow["VipId"] = "'" + cardPk;
                    ErrorVip.Rows.Add(newRow);
                }
                else if (cardFlag == "2" && VipICBalanceFlag)
                {
                    // 采用本地Index作为 Key.
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");

                    errHtml.Append(String.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    errHtml.AppendFormat(indicatorFormat, 1, (rowIndex + 1), "imdeleteIco", "卡余额为准时，IC卡不允许充值，系统自动跳过。");
                    errHtml.AppendFormat(endFormatStr, HttpUtility.HtmlEncode(cardPk), "", HttpUtility.HtmlEncode(cardName), "");
                    errHtml.Append(RetrieveEmptyCols(entry));
                    errHtml.Append("</tr>");

                    DataRow newRow;
                    newRow = ErrorVip.NewRow();
                    newRow["Status"] = "不存在";
                    newRow["VipId"] = "'" + cardPk;
                    ErrorVip.Rows.Add(newRow);
                } 
                else if (savingFlag == "0")
                {
                    // 采用本地Index作为 Key.
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");

                    errHtml.Append(String.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    errHtml.AppendFormat(indicatorFormat, 1, (rowIndex + 1), "imdeleteIco", "会员卡类别不具备储值功能，系统自动跳过。");
                    errHtml.AppendFormat(endFormatStr, HttpUtility.HtmlEncode(cardPk), "", HttpUtility.HtmlEncode(cardName), "");
                    errHtml.Append(RetrieveEmptyCols(entry));
                    errHtml.Append("</tr>");
                    var newRow = ErrorVip.NewRow();
                    newRow["Status"] = "不存在";
                    newRow["VipId"] = "'" + cardPk;
                    ErrorVip.Rows.Add(newRow);
                }
                else
                {
                    // 存在，显示基本信息
                    errHtml.Append(String.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, HttpUtility.HtmlEncode(cardId)));
                    errHtml.AppendFormat(indicatorFormat, 1, (rowIndex + 1), "imPonfirmIco", "状态正常，可以导入。");
                    // String.Format("", rowIndex) yields "", so confirmed rows show the id only
                    // through the label.
                    errHtml.AppendFormat(endFormatStr, String.Format("", rowIndex), HttpUtility.HtmlEncode(cardId), HttpUtility.HtmlEncode(cardName), "");
                    //字典中加入确认信息
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, cardId, cardName);
                    errHtml.Append(RetrieveEmptyCols(entry));
                    errHtml.Append("</tr>");

                    DataRow newRow;
                    newRow = ErrorVip.NewRow();
                    // Confirmed rows get a single space as their status instead of the skip text.
                    newRow["Status"] = " ";
                    newRow["VipId"] = "'" + cardPk;
                    ErrorVip.Rows.Add(newRow);
                }
            }
            else
            {
                // 采用本地Index作为 Key.
                EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");

                errHtml.Append(String.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                // Not-found rows show the key with an empty name cell.
                errHtml.AppendFormat(indicatorFormat, 1, (rowIndex + 1), "imdeleteIco", "会员不存在，系统自动跳过。");
                errHtml.AppendFormat(endFormatStr, HttpUtility.HtmlEncode(cardPk), "", "", "");
                errHtml.Append(RetrieveEmptyCols(entry));
                errHtml.Append("</tr>");
                var newRow = ErrorVip.NewRow();
                newRow["Status"] = "不存在";
                newRow["VipId"] = "'" + cardPk;
                ErrorVip.Rows.Add(newRow);
            }

            return errHtml;
        }

        private bool IsImportItem(string VipId)
        {
            Boolean cardMarker = false;
            // Returns true only when Load gives back a non-null member.
            VipM vipM = VipMBiz.Proxy.Load(VipId);
            if (vipM != null)
            {
                cardMarker = true;
            }

            return cardMarker;
        }
        #endregion Page Actions
        private Dictionary<int, ItemEntryStatus> EntryStatusDict
        {
            get
            {
                // Created lazily for this instance only. MergeEntryList works from the session
                // copy instead.
                if (_entryStatusDict == null) { _entryStatusDict = new Dictionary<int, ItemEntryStatus>(); }
                return _entryStatusDict;
            }
        }

        public string PageTitle { get; set; }
        public string ImportParam { get; set; }
        private string GetStatusName(string statusId)
        {
            string statusNmae = "";
            // Maps codes "0" to "5" to names, and any other code yields "". RetrieveRowIndicator
            // treats only "2" as importable.
            switch (statusId)
            {
                case "0": statusNmae = "未制卡";
                    break;
                case "1": statusNmae = "未发卡";
                    break;
                case "2": statusNmae = "正常";
                    break;
                case "3": statusNmae = "无效";
                    break;
                case "4": statusNmae = "挂失";
                    break;
                case "5": statusNmae = "回收";
                    break;
            }
            return statusNmae;
        }
        private String AddLength(string entry)
        {
            string errorData = "";
            // Targets a comma count equal to EditColList.Count, which is Count+1 fields. With
            // Count 3, "a,b" becomes "a,b,,"; with Count 1, "a,b,c" becomes "a,b".
            int colLength = EditColList.Count;
            int entryLength = Regex.Matches(entry, ",").Count;
            if (colLength > entryLength)
            {
                errorData = entry;
                for (int i = 0; i < colLength - entryLength; i++)
                {
                    errorData = errorData + ",";
                }
            }
            else if (colLength == entryLength)
            {
                errorData = entry;
            }
            else
            {
                List<string> newEntry = entry.Split(',').ToList();
                // Removes fields from the end down to index colLength+1, so the leading fields are
                // kept.
                for (int j = entryLength; j > colLength; j--)
                {
                    newEntry.RemoveAt(j);
                }
                errorData = string.Join(",", newEntry.ToArray());
            }

            return errorData;
        }
        public List<string> GetUploadedEntryList(List<string> uploadedEntrys)
        {
            // The list is filled only while the cached list is empty. Later calls on the same
            // instance return the first result and ignore the argument.
            if (uploadedEntryList.Count == 0)
            {
                if (uploadedEntrys == null)
                {
                    throw new InvalidOperationException("没有读取到上传文档信息");
                }

                foreach (string entry in uploadedEntrys)
                {
                    string newEntry = AddLength(entry);
                    uploadedEntryList.Add(newEntry);
                }
            }
            return uploadedEntryList;
        }

        public bool NeedRefreshEntryPkList
        {
            get { return needRefreshEntryPkList; }
            // Only MergeEntryList sets this flag, and the UploadedEntryPkList getter clears it.
            private set { needRefreshEntryPkList = value; }
        }

        private List<string> uploadedEntryList = new List<string>();
        /// <summary>
        /// With the default empty list, AddLength cuts every entry down to its first column: "a,b"
        /// becomes "a".
        /// </summary>
        public List<EditCols> EditColList { get; set; } = new List<EditCols>();

    }
}
