/*
 * Runs the member class change sheet page: list filtering, new-entry defaults, validation,
 * numbering and approval are supplied as overrides of SheetPageController hooks. It also runs a
 * two-step batch import of members. DoBatchVipImport first reads an uploaded Excel or text file
 * into comma-joined entries and renders an HTML preview. While doing so it records a per-row
 * ItemEntryStatus and keeps the entries, statuses and error table in session. VipImport must come
 * after it: it reads those session values back, applies the rows the client confirmed, drops the
 * skipped rows and returns the remaining keys. Class choices offered on the page and matched in
 * SetCellValue use the same grant-based filter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using PelmeRa.Bll;
using PelmeRa.Bll.Vip;
using PelmeRa.Model;
using PelmeRa.Model.Vip;
using GalvaVio.Web;
using ZalvoRa.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using System.Data;
using System.Web;
using System.Text.RegularExpressions;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
namespace PelmeRa.Web.Controllers.Vip
{
    public class VipClsChangeController : SheetPageController<VipClsChange>
    {
        /// <summary>
        /// Field separator inside every entry string; entries are split and rejoined on it
        /// throughout the import code.
        /// </summary>
        public const char PROPERTY_SPLIT_CHAR = ',';
        /// <summary>
        /// RetrievePkFromEntry turns this character back into PROPERTY_SPLIT_CHAR in the key field
        /// before stripping punctuation.
        /// </summary>
        public const char PROPERTY_SPLIT_CHAR_SUBSTITUTE = '`';
        /// <summary>
        /// The session code below uses the literal strings with the same values as these three
        /// keys.
        /// </summary>
        public const string ENTRY_LIST_SESS_ID = "BatchImportEntryList";
        public const string ENTRY_PK_LIST_SESS_ID = "BatchImportEntryPkList";
        public const string ENTRY_STATUS_SESS_ID = "BatchImportItemStatus";

        protected override string GetFuncId()
        {
            return "0694";
        }


        #region 页面初始化
        // 取查询结果（可后台获取，如客户端已传入，注：传入的可能是其他账户的SQL条件）
        protected override string OnSqlFilter(dynamic obj) //com.vip_cls_change.aspx evt_sqlSearch_onQuery
        {
            // Starts from an always-true condition so every filter can be appended with a leading
            // "and". When obj is null, the string is returned as is, with no date bound.
            string strSql = " 1 = 1 ";

            // 若查询框有查询结果，则中转
            if (obj != null)
            {                
                string OperDateFrom="";
                string OperDateTo="";

                // Date keys are only collected here and applied after the loop, so their position
                // in the JSON does not matter.
                foreach(var data in ((Newtonsoft.Json.Linq.JObject)obj)) 
                {
                    if (data.Key == "OperDateFrom")
                    {
                        OperDateFrom = data.Value.ToString();
                    }
                    else if (data.Key == "OperDateTo")
                    {
                        OperDateTo = data.Value.ToString();
                    }
                    else if (data.Key == "Id")
                    {
                        SqlUtil.AndQDoubleLike(ref strSql, "a.Id", BaseUtil.VarToStr(data.Value));
                    }
                    else if (data.Key == "OperId")
                    {
                        SqlUtil.AndQSame(ref strSql, "a.OperId", BaseUtil.VarToStr(data.Value));
                    }

                    else if (data.Key == "ApproveFlag")
                    {
                        SqlUtil.AndQSame(ref strSql, "a.ApproveFlag", BaseUtil.VarToStr(data.Value));
                    }
                    else if (Regex.IsMatch(data.Key, "^[A-Za-z0-9_]+$"))
                        SqlUtil.AndQDoubleLike(ref strSql, "a." + data.Key, BaseUtil.VarToStr(data.Value));
                }

                // A missing start defaults to 2000-01-01 and a missing end to ten years after
                // today, so the date condition is always added once obj is present.
                DateTime dtStart = string.IsNullOrEmpty(OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom);
                DateTime dtEnd = string.IsNullOrEmpty(OperDateTo) ? System.DateTime.Today.AddYears(10) : BaseUtil.VarToDate(OperDateTo);
                SqlUtil.AndQSmallDate(ref strSql, "a.operDate", dtStart.ToString("yyyy-MM-dd"), dtEnd.ToString("yyyy-MM-dd"));
            }
            return strSql;
        }

        
        // 加载自定义参数（如页面的处理日期范围设置,职员等级专柜折扣单查询页面后就有这个）
        protected override object OnLoadListPage()
        {
            //加进权限控制欲返回的日期结束日期开始日期值
            string strOperDateFrom = user.SheetQueryDaysBegin;
            // These come from the user's sheet query settings and prefill the list page's date
            // range.
            string strOperDateTo = user.SheetQueryDaysEnd;
            return new
            {                
                OperDateFrom = strOperDateFrom,
                OperDateTo = strOperDateTo
            };
        }

        // com.vip_cls_change.aspx evt_newForm_onLoadData:
        // 加载可选初始参数，一般写在特别页面装载时所需的参数，比如进销存中的往来单位影响会计科目，
        // 自负盈亏还是管代销售，这个可能每次打开，或每次都主从表切换时的重新设置等，这是部分意义
        protected override object OnLoadPage(VipClsChange entity)
        {
            // 判断“超市级会员类别变更设置”中的限制权限用户是否进行此次单据的审核操作 
            String strVipClsFlag = " 1=1 and a.PaidFlag = '0' ";

            // Rows returned for the current user list the class ids granted to them. Classes
            // flagged SuperBranchGrantFlag='0' are offered to everyone.
            DataTable dtFlag = EntityBiz<VipClsBranchGrantBiz, VipClsBranchGrant>.Proxy.GetDT(Sess.User.ID);
            string strTempWhere = "";
            if (dtFlag.Rows.Count > 0)
            {
                for (int x = 0; x < dtFlag.Rows.Count; x++)
                {
                    strTempWhere += "'" + dtFlag.Rows[x]["VipClsId"].ToString() + "',";
                }
                strTempWhere = strTempWhere.TrimEnd(',');
                // With grants C1 and C2 this appends "and (a.SuperBranchGrantFlag='0' or a.Id in
                // ('C1','C2'))".
                strVipClsFlag = strVipClsFlag + " and (a.SuperBranchGrantFlag='0' or a.Id in (" + strTempWhere + ") ) ";
            }
            else
            {
                // With no grants, only classes not restricted by SuperBranchGrantFlag are offered.
                strVipClsFlag += " and a.SuperBranchGrantFlag='0' ";
            }

           

            // 会员类别Dict
            EntityParams ep = new EntityParams();
            // Appended with += so any filter already set on the new EntityParams is kept.
            ep.SqlFilter += strVipClsFlag;

            //evt_newForm_onLoadData
            return new
            {
                vipClsList = EntityBiz<VipClsBiz, VipCls>.Proxy.ListByParams(ep)
            };
        }

       
        #endregion 页面初始化

        #region 相关(如主键Id选择)
        // 主键Id选择器(支持多个选择器)(注意param:1, 2分别代入到查询与返回的DataTable中)
        protected override object GetPickData(dynamic obj)
        {
            // Key picking is delegated to the member pick controller, so both pages share one
            // search.
            PagedList pagedList = new Pick.VipPickController().GetListData(obj);
            return pagedList;
        }
        #endregion 相关(如主键Id选择)

        #region 数据赋值
        // NewClick时加载实体刚创建的值（如默认操作员，时间等）
        protected override void OnNewEntity(VipClsChange entity)
        {
            // Sets the operator fields from the session user only on a new sheet; loaded sheets
            // keep their stored values.
            entity.OperDate = DateTime.Now;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperBranchId = Sess.User.OrganNo;
        }

        // 加载实体后，更新页面显示的实体变化(一般是主从对象中的从对象)(也可用于对)
        protected override void OnLoadEntity(VipClsChange entity)
        {
            // Fills in the class name for detail rows saved without one, by loading the class
            // through NewVipClsId.
            foreach (VipClsChangeEntry item in entity.Details)
            {
                if (BaseUtil.IsEmpty(item.NewVipClsName))
                    item.NewVipClsName = EntityBiz<VipClsBiz, VipCls>.Proxy.Load(item.NewVipClsId).Name;
            }
        }
        #endregion 数据赋值

        #region 保存、验证
        // 保存前的验证
        protected override ObjResult OnValidate(VipClsChange entity)
        {
            // Status 0 means the save is refused with Msg; it becomes 1 only after every check
            // passes.
            ObjResult objResult = new ObjResult { Status = 0, Msg = "" };

            // 限制Memo字符串长度 设置此参数
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                objResult.Msg = "备注长度不能超过100位字符（50个汉字）！";
                return objResult;
            }

            objResult.Status = 1;
            return objResult;
        }

        // 保存
        protected override void OnSaveEntity(VipClsChange entity)
        {
            // 添加新的数据时,生成编号
            if (entity.IsNewEntity)
            {
                // Only new sheets get a number, drawn from the "VC" series for the user's branch;
                // existing sheets keep their Id.
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("VC", Sess.User.OrganNo);
                entity.Type=  "VC";
            }
        }
        #endregion 保存、验证

        #region 审核反审核
        // 审核
        protected override ObjResult OnApprove(string id)
        {
            var result = new ObjResult();
            // Status is set to 1 once Approve returns; an exception from Approve propagates
            // instead of producing a failed result.
            EntityBiz<VipClsChangeBiz, VipClsChange>.Proxy.Approve(id, true, Sess.User.ID);
            result.Status = 1;
            return result;
        }

        #endregion 审核反审核

         #region Import Vip

        protected override dynamic OnGetDataById(dynamic queryParam, dynamic param)
        {
            // Builds a grid fragment with one row per member whose Id matches queryParam.Id.
            string id = queryParam.Id;
            string sheetType = param.SheetType;
            DataTable dt = GetTable();
            dt = GetItemBySheetType(dt, sheetType, id, param);
            return dt;
        }

        protected DataTable GetItemBySheetType(DataTable dt, string sheetType, String id, dynamic param)
        {
            EntityParams ep = new EntityParams();
            // Single quotes are doubled before the id is placed inside the quoted SQL literal.
            ep.SqlFilter = "a.Id= '" + (id ?? "").Replace("'", "''") + "'";
            List<VipM> VipMs = EntityBiz<VipMBiz, VipM>.Proxy.ListByParams(ep);
            foreach (VipM vip in VipMs)
            {
                // The new class columns are left empty here and are filled later by SetCellValue
                // when a class name is entered.
                DataRow dr = dt.NewRow();
                dr["VipId"] = vip.Id;
                dr["VipName"] = vip.Name;
                dr["OldVipClsId"] = vip.VipClsId;
                dr["OldVipClsName"] = vip.VipClsName;
                dt.Rows.Add(dr);
            }

            return dt;
        }

        protected override System.Data.DataTable cb_InitializeDataSource(dynamic obj)
        {
            // An empty parameter document is decoded so QueryVipParams starts from default values
            // before the fields below are set.
            string rXML = @"<?xml version='1.0' encoding='utf-16'?> 
                                                        <QueryVipParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                        xmlns:xsd='http://www.w3.org/2001/XMLSchema'></QueryVipParams>";
            EntityParams ep = new EntityParams();
            // Only the first page of 50 matches is requested.
            ep.PagerInfo = new PagerInfo()
            {
                ActiveIndex = 0,
                PageSize = 50
            };
            ep.SqlFilter = rXML;
            QueryVipParams queryVipParams = StrUtil.DecodeParams(ep.SqlFilter, typeof(QueryVipParams)) as QueryVipParams;
            queryVipParams.RptId = "GetAllVips";
            queryVipParams.OperId = Sess.User.ID;
            queryVipParams.OperBranchId = Sess.User.OperBranchId;

            String pickKey = obj.FieldValue.QueryParam.Id;
            // Restricts the search to members whose Status is '2' and whose Id, OriginalId or Name
            // contains the typed key; quotes in the key are doubled.
            queryVipParams.SQL = String.Format(@"and Vip.Status in('2') and ( Vip.Id like '%{0}%' or Vip.OriginalId like '%{0}%' OR Vip.Name LIKE '%{0}%')", (pickKey ?? "").Replace("'", "''"));

            return DataBiz<ReportBiz>.Proxy.GetQueryVIP(ep.PagerInfo, queryVipParams);
        }

        private DataTable GetTable()
        {
            // Column names must match those written by GetItemBySheetType and SetCellValue.
            DataTable dt = new DataTable() { Columns = { "VipId","VipName","OldVipClsId","OldVipClsName","NewVipClsName","NewVipClsId"  } };

            return dt;
        }

        [HttpPost]
        public dynamic DoBatchVipImport()
        {
            // The editable column list sets both the preview header and the field count that
            // AddLength normalises every entry to. It is kept in session under "EditColList".
            string editCols = HttpContext.Current.Request["editCols"];
            this.EditColList = JsonConvert.DeserializeObject<List<EditCols>>(editCols);
            this.SessionExt().Set("EditColList", EditColList);

            ImportParam = HttpContext.Current.Request["importParam"];
            PageTitle = HttpContext.Current.Request["PageTitle"];
            HttpContext.Current.Server.MapPath("~");
            HttpFileCollection files = HttpContext.Current.Request.Files;
            string fileExtension = string.Empty;
            // ValidateFile returns an empty string when the file is acceptable; any other text is
            // sent back to the client as the response.
            string validationRes = ValidateFile(files, ref fileExtension);
            if (validationRes != "")
                return validationRes;
            List<string> entryList = null;
            if (fileExtension.Equals(".xls") || fileExtension.Equals(".xlsx"))
            {
                // Both separator characters are passed to the Excel reader, and
                // RetrievePkFromEntry maps the substitute back when reading the key field.
                entryList = ExcelHelper.ReadExcelFileAsStringList(files[0].InputStream, PROPERTY_SPLIT_CHAR, PROPERTY_SPLIT_CHAR_SUBSTITUTE);
            }
            else if (fileExtension.Equals(".txt"))
            {
                entryList = TxtUtil.ReadTxtFileAsStringList(files[0].InputStream);
                for (int i = 0; i < entryList.Count(); i++)
                {
                    // Tabs are turned into commas so tab-separated text files follow the same
                    // entry format as Excel rows.
                    if (entryList[i].Contains("\t"))
                    {
                        entryList[i] = entryList[i].Replace("\t", ",");
                    }
                }
            }
            else
            {
                throw new InvalidOperationException(string.Format("不受支持的文件类型：{0}，请上传Excel文件(.xls, .xlsx)或文本文件(.txt)。", fileExtension));
            }

            // An empty file returns a message with EditColLen 0 and skips the preview, so no
            // session state is written.
            if (entryList.Count == 0) {
                return new
                {
                    html = "此文件内容为空。",
                    EditColLen = 0
                };
            }
            // Counts the fields of the first raw entry, before AddLength pads or trims it, so the
            // value reflects the file as uploaded.
            int EditColLen = entryList[0].Split(',').Length;           

            String entryErrorsHtml = "";
            return new
            {
                html = PreviewUploadedFile(entryList, PageTitle, out entryErrorsHtml),
                ErrorHtml = entryErrorsHtml,
                EditColLen = EditColLen
            };
        }

        [HttpPost]
        public string VipImport(dynamic obj)
        {
            string data = "";
            // Both values arrive as JSON tokens; .Value takes the underlying string.
            if (obj.data != null)
            {
                data = obj.data.Value;
            }          

            if (obj.ImportParam != null) {
                ImportParam = obj.ImportParam.Value;
            }           

            PageTitle = "会员导入";

            //更改数据
            MergeEntryList(data, ImportParam, PageTitle);

            // MergeEntryList runs first and may set NeedRefreshEntryPkList, so the key list read
            // here is built from the merged entries.
            this.SessionExt().Set("BatchImportEntryPkList", UploadedEntryPkList);
            StringBuilder sbData = new StringBuilder();
            // Keys are joined with ';' and the trailing separator is removed: ["V1","","V2"]
            // yields "V1;;V2". An empty list yields "".
            foreach (string item in UploadedEntryPkList)
            {
                sbData.Append(item + ";");
            }
            if (sbData.ToString() != "")
            {
                return sbData.ToString().Substring(0, sbData.ToString().Length - 1);
            }
            else
            {
                return "";
            }

        }

        private void MergeEntryList(string data, string ImportParam, string PageTitle)
        {
            List<int> toRemovedEntryIndexList = new List<int>();
            // data holds "rowIndex:memberId" pairs separated by ';', for example "0:V001;2:V009";
            // empty pairs are skipped.
            string[] cellvalues = BaseUtil.VarToStr(data).Split(';');
            Dictionary<int, ItemEntryStatus> itemStatus = EntryStatusDictFromSess;
            foreach (string cellvalue in cellvalues)
            {
                if (string.IsNullOrEmpty(cellvalue))
                {
                    continue;
                }
                else
                {
                    // The row index is the part before the first ':' and the member id the part
                    // after it.
                    int cIndex = BaseUtil.VarToInt(cellvalue.Split(':')[0]);
                    string cValue = BaseUtil.VarToStr(cellvalue.Split(':')[1]);
                    if (IsImportItem(cValue))
                    {
                        // The chosen id is stored only if the member can be loaded. The status is
                        // found by its RowIndex, not by dictionary key.
                        itemStatus.FirstOrDefault<KeyValuePair<int, ItemEntryStatus>>(t => t.Value.RowIndex == cIndex).Value.FinalItemIdValue = cValue;
                    }

                }

            }
            // The updated statuses are written back before the removal pass below reads the
            // session again.
            this.SessionExt().Set("BatchImportItemStatus", itemStatus);

            // Indices of every skipped row are collected now and removed only after the entries
            // are rewritten, so positions stay aligned with the status keys during the rewrite.
            EntryStatusDictFromSess.Where<KeyValuePair<int, ItemEntryStatus>>(t => t.Value.Status == EntryStatus.NotExisted).ToList().ForEach(t => toRemovedEntryIndexList.Add(t.Value.RowIndex));


            List<string> entryList =
                this.SessionExt().Get<List<string>>("BatchImportEntryList");
            if (entryList.Count == 0)
            {
                throw new Exception("导入的数据有误,请检查数据正确性.");
            }

            for (int i = 0; i < entryList.Count; i++)
            {
                string entry = entryList[i];
                string pk = RetrievePkFromEntry(entry);
                if (!string.IsNullOrEmpty(pk))
                {
                    // The status dictionary is indexed by the entry's position in the session
                    // list, which PreviewUploadedFile built with the same indices.
                    ItemEntryStatus status = EntryStatusDictFromSess[i];
                    //字段属性名称 begin   
                    int field = entry.IndexOf(PROPERTY_SPLIT_CHAR);

                    string fileds = "";
                    // fileds keeps everything from the first comma on, so the edited columns
                    // follow the rewritten key part.
                    if (field > 0)
                    {
                        fileds = entry.Substring(field);
                    }
                    //字段属性名称 end                
                    int isBarcode = 0;
                    // isBarcode is 1 when the original key equals the stored barcode value;
                    // RetrievePkFromEntry later uses this trailing digit to pick which '#' part is
                    // the key.
                    if (pk == status.FinalItemBarcodeValue)
                    {
                        isBarcode = 1;
                    }
                    // For id V001, barcode B01 and fields ",x" this gives "V001#B01,x,1" if the
                    // key was B01, or "V001#B01,x,0" otherwise.
                    string newValue = status.FinalItemIdValue + "#" + status.FinalItemBarcodeValue + fileds + "," + isBarcode;

                    entryList[i] = newValue;

                }
                else
                {
                    // Entries without a key become "#,0", which RetrievePkFromEntry resolves to an
                    // empty key.
                    entryList[i] = "#,0";
                }
            }

            // Removal runs from the highest index down so earlier removals do not shift the
            // positions still to be removed. Each removal forces the key list to be rebuilt.
            foreach (int errRowIndex in toRemovedEntryIndexList.OrderByDescending(index => index))
            {
                entryList.RemoveAt(errRowIndex);
                NeedRefreshEntryPkList = true;
            }

            this.SessionExt().Set("BatchImportEntryList", entryList);
        }

        private string RetrievePkFromEntry(string entry)
        {
            // The key is taken from the first field, and the last field can select which '#' part
            // to return.
            string[] arr = entry.Split(PROPERTY_SPLIT_CHAR);
            if (arr.Length == 0) {
                return "";
            }
            // Dots, commas, apostrophes, spaces and double quotes are stripped from the key field
            // before it is split on '#'.
            string[] entrys = REG_ILLEGAL_REPLACEMENT.Replace(arr[0].Replace(PROPERTY_SPLIT_CHAR_SUBSTITUTE, PROPERTY_SPLIT_CHAR), "").Split('#');
            // A plain key with no '#' is returned unchanged, so "V001,a,b" gives "V001".
            if (entrys.Length == 1)
            {
                return entrys[0];
            }          
            else
            {
                if (arr[arr.Length - 1].ToString() != "")
                {
                    // A numeric last field indexes the '#' parts: "V001#B01,x,1" gives "B01" and
                    // "#,0" gives "". A non-numeric last field returns the fixed text "VipId".
                    if (System.Text.RegularExpressions.Regex.IsMatch(arr[arr.Length - 1], "^[0-9]+$"))
                        return entrys[int.Parse(arr[arr.Length - 1])];
                    else
                        return "VipId";
                }
                else
                {
                    return "";
                }
            }
            
        }

        public List<string> UploadedEntryPkList
        {
            get
            {
                // The key list is rebuilt from the session entries on first use in this instance,
                // or after MergeEntryList removed rows.
                if (uploadedEntryPkList == null || NeedRefreshEntryPkList)
                {
                    NeedRefreshEntryPkList = false;
                    uploadedEntryPkList = new List<string>();
                    this.SessionExt().Get<List<string>>("BatchImportEntryList").ForEach(t => uploadedEntryPkList.Add(RetrievePkFromEntry(t)));
                }

                return uploadedEntryPkList;
            }

        }


        public List<EditCols> EditColList { get; set; } = new List<EditCols>();

        private Dictionary<int, ItemEntryStatus> EntryStatusDictFromSess
        {
            get
            {
                // Missing session data yields a new empty dictionary that is not stored, so
                // changes to it are lost unless written back.
                return this.SessionExt().Get<Dictionary<int, ItemEntryStatus>>("BatchImportItemStatus")
                ?? new Dictionary<int, ItemEntryStatus>();
            }
        }

        private string ValidateFile(HttpFileCollection files, ref string fileExtension)
        {
            string[] SUPPORTED_FILE_EXTENSIONS = new string[] { ".xls", ".xlsx", ".txt" };
            if (files.Count == 0)
            {
                return "请选择需要导入的文件。";
            }

            // The extension is lower-cased so ".XLSX" is accepted the same as ".xlsx". Only the
            // first uploaded file is examined.
            fileExtension = Path.GetExtension(files[0].FileName).ToLower();
            if (!SUPPORTED_FILE_EXTENSIONS.Contains(fileExtension))
            {
                return "请确认选择的文件类型为'.xls 或 .xlsx 或 .txt'。";
            }
            if (fileExtension.Equals(".xls") || fileExtension.Equals(".xlsx"))
            {
                // Excel files whose name contains "_异常" are rejected.
                if (files[0].FileName.Contains("_异常"))
                {
                    return "不能将异常文件导入。";
                }
            }
            return "";
        }

        private string PreviewUploadedFile(List<string> entryList, string pageTitle, out string errorDataHtml)
        {
            // ErrorVip belongs to this controller instance; the session keeps the table built here.
            ErrorVip = new System.Data.DataTable();
            ErrorVip.Columns.Add("Status");
            ErrorVip.Columns.Add("VipId");  
            StringBuilder builder = new StringBuilder();
            StringBuilder validBuilder = new StringBuilder();
            StringBuilder invalidBuilder = new StringBuilder();
            builder.Append("<table id='grid' cellpadding='0' cellspacing='0' border='0' class='importingTable'>");
            // The same header is used for the full preview and the skipped-rows table so their
            // columns line up.
            builder.AppendFormat("<tr>{0}</tr>", RetrieveTitleRow());
            invalidBuilder.AppendFormat("<tr>{0}</tr>", RetrieveTitleRow());
            // Entries are padded or trimmed to the editable column count before rendering. The
            // same normalised list is stored in session for VipImport.
            List<string> uploadedEntrys = GetUploadedEntryList(entryList);

            //会员余额是否允许为IC卡充值
            VipICBalanceFlag =   EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Vip_ICBalance_Flag").Value == "0" ? true : false;

            // VipICBalanceFlag is set just before this loop because RetrieveRowIndicator reads it
            // for every row. The setting value "0" makes it true, and being static it is shared by
            // all instances.
            for (int i = 0; i < uploadedEntrys.Count; i++)
            {
                String entry = uploadedEntrys[i];
                builder.Append(DecorateEntryForPreview(entry, i));
                // Each entry is rendered a second time into validBuilder so its rows can be split
                // apart and filtered below.
                validBuilder.Append(DecorateEntryForPreview(entry, i));
            }

            this.SessionExt().Set<List<string>>("BatchImportEntryList", uploadedEntrys);
            this.SessionExt().Set<DataTable>("ErrorVip", ErrorVip);

            this.SessionExt().Set<Dictionary<int, ItemEntryStatus>>("BatchImportItemStatus",
                EntryStatusDict);

            // The rows are split on "</tr>", so each piece is one preview row without its closing
            // tag.
            string[] validEntryStr = validBuilder.ToString().Split(new string[] { "</tr>" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in validEntryStr)
            {
                string sss = s;
                if (sss.Contains("data-status='skip'"))
                {
                    // For skipped rows the icon markup is removed, leaving its tooltip text as
                    // visible cell content in the error table.
                    sss = sss.Replace("<i class='imdeleteIco' title='", "");
                    sss = sss.Replace("'></i>", "");
                    invalidBuilder.AppendFormat("{0}</tr>", sss);
                }

            }

            builder.Append("</table>");
            // The error output is the header row plus the skipped rows, with no enclosing table
            // tag.
            errorDataHtml = invalidBuilder.ToString();
            return builder.ToString();

        }


        private string RetrieveTitleRow()
        {
            // Four fixed columns: row number, status, member id and member name. Each editable
            // column then adds one HTML-encoded header cell.
            StringBuilder builder = new StringBuilder(@"
    	<th width='40px'>序号</th>
        <th width='40px'>状态</th>
        <th width='100px'>会员ID</th>
        <th width='100px'>会员名称</th>");

            foreach (var item in this.EditColList)
            {
                builder.AppendFormat("<th width='auto'>{0}</th>", HttpUtility.HtmlEncode(item.title));
            }

            return builder.ToString();
        }

        private string RetrieveEmptyCols(string entry)
        {
            StringBuilder builder = new StringBuilder();
            // The first field is the key, shown elsewhere in the row, so only the later fields get
            // cells here.
            string[] props = entry.Split(',');
            foreach (string prop in props.Skip(1))
            {
                builder.Append(DecorateProp(prop));
            }
            // Pads up to EditColList.Count cells. After AddLength an entry has EditColList.Count+1
            // fields, for example 3 columns and "V1,a,b,c", so this loop runs zero times.
            for (int i = 0; i <= EditColList.Count - props.Length; i++)
            {
                builder.Append(DecorateProp(""));
            }
            return builder.ToString();
        }



        private string DecorateProp(string prop)
        {
            // Null renders no cell, and empty renders &nbsp; so the cell is still drawn.
            if (prop == null) { return ""; }
            return string.Format("<td>{0}</td>", string.IsNullOrEmpty(prop) ? "&nbsp;" : HttpUtility.HtmlEncode(prop));
        }

        /// <summary>
        /// An empty entry renders nothing and leaves no status for that row index.
        /// </summary>
        private StringBuilder DecorateEntryForPreview(string entry, int rowIndex)
        {
            if (string.IsNullOrEmpty(entry))
            {
                return new StringBuilder();
            }

            return RetrieveRowIndicator(entry, rowIndex);
        }

        private StringBuilder RetrieveRowIndicator(string entry, int rowIndex)
        {
            // An empty key skips the lookup, so the empty table falls through to the "not found"
            // branch.
            string pk = RetrievePkFromEntry(entry);

            DataTable dt = new DataTable();
                if (pk != "")
                {
                    dt = EntityBiz<VipMBiz, VipM>.Proxy.GetVipByKey(pk);
                }

            // Placeholders: {0} rowspan, {1} 1-based row number, {2} icon class, {3} tooltip text.
            string template = @"
    	            <td rowspan='{0}'><em>{1}</em></td>
                    <td rowspan='{0}'><i class='{2}' title='{3}'></i></td> ";

            string templateForCodeAndName = "<td><p class='importingTdTit'>{0}<label for='{3}'>{1}</label></p></td><td>{2}</td>";

            StringBuilder rowIndicatorBuilder = new StringBuilder();

                if (dt.Rows.Count > 0)
                {

                    DataRow dr = dt.Rows[0];
                    string strId = BaseUtil.VarToStr(dr["Id"]);
                    string strName = BaseUtil.VarToStr(dr["Name"]);

                    string strStatus = BaseUtil.VarToStr(dr["Status"]);
                    string strCardFlag = BaseUtil.VarToStr(dr["CardFlag"]);
                    string strSavingFlag = BaseUtil.VarToStr(dr["savingFlag"]);

                    // Checks run in order: card status other than '2', then an IC card while
                    // VipICBalanceFlag is set, then a class without saving. The first that matches
                    // marks the row as skipped.
                    if (strStatus != "2")
                    {                        
                        // Skipped rows store NotExisted with empty id and name, so MergeEntryList
                        // removes them and they never reach the returned key list.
                        EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                        rowIndicatorBuilder.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                        rowIndicatorBuilder.AppendFormat(template, 1, rowIndex + 1, "imdeleteIco", "卡状态为[" + GetStatusName(strStatus) + "]，系统自动跳过。");
                        rowIndicatorBuilder.AppendFormat(templateForCodeAndName, HttpUtility.HtmlEncode(pk), "", HttpUtility.HtmlEncode(strName), "");

                        rowIndicatorBuilder.Append(RetrieveEmptyCols(entry));
                        rowIndicatorBuilder.Append("</tr>");
                    

                        System.Data.DataRow newrow = ErrorVip.NewRow();
                        newrow["Status"] = "不存在";
                        // Every row, skipped or accepted, is logged to ErrorVip with its key
                        // prefixed by an apostrophe.
                        newrow["VipId"] = "'" + pk;
                        ErrorVip.Rows.Add(newrow);

                    }
                    else if (strCardFlag == "2" && VipICBalanceFlag )
                    {
                        EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                        rowIndicatorBuilder.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                        rowIndicatorBuilder.AppendFormat(template, 1, rowIndex + 1, "imdeleteIco", "卡余额为准时，IC卡不允许充值，系统自动跳过。");
                        rowIndicatorBuilder.AppendFormat(templateForCodeAndName, HttpUtility.HtmlEncode(pk), "", HttpUtility.HtmlEncode(strName), "");

                        rowIndicatorBuilder.Append(RetrieveEmptyCols(entry));
                        rowIndicatorBuilder.Append("</tr>");

                        System.Data.DataRow newrow = ErrorVip.NewRow();
                        newrow["Status"] = "不存在";
                        newrow["VipId"] = "'" + pk;
                        ErrorVip.Rows.Add(newrow);
                    }
                    else if (strSavingFlag == "0")
                    {
                        EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                        rowIndicatorBuilder.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                        rowIndicatorBuilder.AppendFormat(template, 1, rowIndex + 1, "imdeleteIco", "会员卡类别不具备储值功能，系统自动跳过。");
                        rowIndicatorBuilder.AppendFormat(templateForCodeAndName, HttpUtility.HtmlEncode(pk), "", HttpUtility.HtmlEncode(strName), "");

                        rowIndicatorBuilder.Append(RetrieveEmptyCols(entry));
                        rowIndicatorBuilder.Append("</tr>");

                        System.Data.DataRow newrow = ErrorVip.NewRow();
                        newrow["Status"] = "不存在";
                        newrow["VipId"] = "'" + pk;
                        ErrorVip.Rows.Add(newrow);
                    }
                    else
                    {
                        // Only this branch marks the row Confirmed and puts the member Id in
                        // data-value for the client to send back.
                        rowIndicatorBuilder.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, HttpUtility.HtmlEncode(strId)));
                        rowIndicatorBuilder.AppendFormat(template, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");
                        rowIndicatorBuilder.AppendFormat(templateForCodeAndName, string.Format("", rowIndex), HttpUtility.HtmlEncode(strId), HttpUtility.HtmlEncode(strName), "");
                        EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, strId, strName);

                        rowIndicatorBuilder.Append(RetrieveEmptyCols(entry));
                        rowIndicatorBuilder.Append("</tr>");

                        System.Data.DataRow newrow = ErrorVip.NewRow();
                        newrow["Status"] = " ";
                        newrow["VipId"] = "'" + pk;
                        ErrorVip.Rows.Add(newrow);

                    }
                }
                else
                {
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");
                    rowIndicatorBuilder.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    rowIndicatorBuilder.AppendFormat(template, 1, rowIndex + 1, "imdeleteIco", "会员不存在，系统自动跳过。");
                    rowIndicatorBuilder.AppendFormat(templateForCodeAndName, HttpUtility.HtmlEncode(pk), "", "", "");

                    rowIndicatorBuilder.Append(RetrieveEmptyCols(entry));
                    rowIndicatorBuilder.Append("</tr>");

                    System.Data.DataRow newrow = ErrorVip.NewRow();
                    newrow["Status"] = "不存在";
                    newrow["VipId"] = "'" + pk;
                    ErrorVip.Rows.Add(newrow);
                }
            return rowIndicatorBuilder;
        }

        

        private bool IsImportItem(string VipId)
        {
            bool blResult = false;
            // True when the member can be loaded by this id; MergeEntryList ignores ids for which
            // this returns false.
            VipM VipMObj = EntityBiz<VipMBiz, VipM>.Proxy.Load(VipId);
            if (VipMObj != null)
            {
                blResult = true;
            }
            return blResult;
        }

        private Dictionary<int, ItemEntryStatus> EntryStatusDict
        {
            get
            {
                // Created lazily once per controller instance; RetrieveRowIndicator fills it and
                // PreviewUploadedFile saves it to session.
                if (_entryStatusDict == null)
                {
                    _entryStatusDict = new Dictionary<int, ItemEntryStatus>();
                }
                return _entryStatusDict;
            }
        }

        public string PageTitle { get; set; }

        public string ImportParam { get; set; }

        private string GetStatusName(string statusId)
        {
            // Codes outside "0" to "5" map to an empty name.
            string strName = "";
            switch (statusId)
            {
                case "0":
                    strName = "未制卡";
                    break;
                case "1":
                    strName = "未发卡";
                    break;
                case "2":
                    strName = "正常";
                    break;
                case "3":
                    strName = "无效";
                    break;
                case "4":
                    strName = "挂失";
                    break;
                case "5":
                    strName = "回收";
                    break;
            }
            return strName;
        }

        //对导入的项目数据进行标准化，少于设定的列数就需要补足列数
        private string AddLength(string entry)
        {
            // splitCount counts commas, so an entry has splitCount+1 fields and the target is
            // EditColCount commas.
            string result = "";
            int EditColCount = this.EditColList.Count;
            int splitCount = System.Text.RegularExpressions.Regex.Matches(entry, @",").Count;
            // With 3 editable columns, "V1,a" has 1 comma and becomes "V1,a,,," with 3 commas.
            if (EditColCount > splitCount)
            {
                result = entry;
                for (int i = 0; i < EditColCount - splitCount; i++)
                {
                    result += ",";
                }
            }
            else if (EditColCount == splitCount)
            {
                result = entry;
            }
            else {
                //遍历导入的列表，删除对于导入的商品表格设置不对应的多余字段，这样可以避免导入excel表格中字段比设置的字段多的问题
                //会有以下现象，导入的文件是excel表，而且有5列，但是只设置了导入3列，程序会导入5列，而对应的4\5列字段属性=null,导致导入数据有问题
                List<string> strList = entry.Split(',').ToList();
                // Removes fields from the end down to index EditColCount+1: with 2 columns,
                // "a,b,c,d" loses "d" and becomes "a,b,c".
                for (int i = splitCount; i > EditColCount; i--)
                {
                    strList.RemoveAt(i);

                }
                result = string.Join(",", strList.ToArray());
            }
            return result;
        }

        public List<string> GetUploadedEntryList(List<string> uploadedEntrys)
        {
            //当没有值的时候，就存储，如果列表中有值了，就直接取值
            if (uploadedEntryList.Count == 0)
            {
                // The list is filled only once per instance; after that the argument is ignored,
                // and null is rejected only while the list is empty.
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

        public bool NeedRefreshEntryPkList {
            get
            {
                // Set true by MergeEntryList after removing rows, and cleared again by
                // UploadedEntryPkList when it rebuilds.
                return this.needRefreshEntryPkList;
            }
            private set
            {
                this.needRefreshEntryPkList = value;
            }

        }

        /// <summary>
        /// In a character class, the escaped comma is just a comma, so the set is dot, comma,
        /// apostrophe, space and double quote.
        /// </summary>
        static readonly Regex REG_ILLEGAL_REPLACEMENT = new Regex("[.\\,' \"]");

        private List<string> uploadedEntryPkList;

        private List<string> uploadedEntryList = new List<string>();

        private bool needRefreshEntryPkList;

        private Dictionary<int, ItemEntryStatus> _entryStatusDict;

        /// <summary>
        /// Rebuilt by every PreviewUploadedFile call and stored in session under "ErrorVip".
        /// </summary>
        private System.Data.DataTable ErrorVip;

        //true：会员余额设置为真实余额的为IC卡充值不允许，false：会员余额设置为业务余额时为IC卡充值允许
        private static Boolean VipICBalanceFlag = false;
        #endregion

        protected override void SetCellValue(DataRow dr)
        {
            // Resolves the typed class text against both class Id and Name, quoting it as a SQL
            // literal with apostrophes doubled.
            string newCategoryName = dr["NewVipClsName"].ToString();         
            if (!string.IsNullOrEmpty(newCategoryName))
            {
                string safeName = newCategoryName.Replace("'", "''");
                String strVipClsFlag = " 1=1 and a.PaidFlag = '0' and (a.Id='" + safeName + "' or a.Name='"+ safeName + "') ";

                // The same grant filter as OnLoadPage, so a row can only receive a class the user
                // could pick from the list.
                DataTable dtFlag = EntityBiz<VipClsBranchGrantBiz, VipClsBranchGrant>.Proxy.GetDT(Sess.User.ID);
                string strTempWhere = "";
                if (dtFlag.Rows.Count > 0)
                {
                    for (int x = 0; x < dtFlag.Rows.Count; x++)
                    {
                        strTempWhere += "'" + dtFlag.Rows[x]["VipClsId"].ToString() + "',";
                    }
                    strTempWhere = strTempWhere.TrimEnd(',');
                    strVipClsFlag = strVipClsFlag + " and (a.SuperBranchGrantFlag='0' or a.Id in (" + strTempWhere + ") ) ";
                }
                else
                {
                    strVipClsFlag += " and a.SuperBranchGrantFlag='0' ";
                }
                
                EntityParams ep = new EntityParams();

                ep.SqlFilter += strVipClsFlag;
                List<VipCls> vipClss = EntityBiz<VipClsBiz, VipCls>.Proxy.ListByParams(ep);

                // The first matching class sets both Id and canonical Name. No match clears both,
                // so unknown text is not kept.
                if (vipClss != null && vipClss.Count > 0)
                {

                    dr["NewVipClsId"] = vipClss[0].Id;
                    dr["NewVipClsName"] = vipClss[0].Name;
                }
                else
                {
                    dr["NewVipClsId"] = "";
                    dr["NewVipClsName"] = "";
                }
            }
        }
    }
}
