/*
 * Lists stored-value member cards for batch top-up, applies deposits and balance clears, and
 * imports member lists from Excel or text files in several calls that share state through the
 * session. DoBatchVipImport reads the upload, pads or trims each row to the chosen columns, and
 * renders a preview that checks each member. It saves the rows, per-row statuses, the error table
 * and the column choices under session keys. VipImport then merges the user's picks and rewrites
 * the saved rows. GetDataByIds turns those rows, or plain ids when no rows are cached, into grid
 * rows and clears every key, so each import serves one load. Deposit and DepositClear post the
 * final amounts.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Http;
using ZalvoRa.Core;
using ElleRio;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using Newtonsoft.Json;
using F = PelmeRa.Web.Controllers.Page.ListPageController<PelmeRa.Model.VipM>;

#endregion

namespace PelmeRa.Web.Controllers.Vip
{
    public class VipCardDepositListController : F
    {
        /// <summary>
        /// Cached primary keys taken from the session entry list; the UploadedEntryPkList getter
        /// rebuilds it when null or when NeedRefreshEntryPkList is set.
        /// </summary>
        private List<string> uploadedEntryPkList;
        /// <summary>
        /// Matches '.', ',', single quote, space and double quote; RetrievePkFromEntry deletes all
        /// of them from the first field before reading the key.
        /// </summary>
        private static readonly Regex REG_ILLEGAL_REPLACEMENT = new Regex("[.\\,' \"]");

        /// <summary>
        /// Fields in each imported entry are joined with this character, and all later parsing
        /// splits on it.
        /// </summary>
        public const char PROPERTY_SPLIT_CHAR = ',';
        /// <summary>
        /// Passed to ExcelHelper as the substitute character; RetrievePkFromEntry turns it back
        /// into a comma before cleaning the key field.
        /// </summary>
        public const char PROPERTY_SPLIT_CHAR_SUBSTITUTE = '`';


        /// <summary>
        /// Session keys shared by the import calls; ClearSession removes all three, plus
        /// "EditColList" and "ErrorVip".
        /// </summary>
        public const string ENTRY_LIST_SESS_ID = "BatchImportEntryList";
        public const string ENTRY_PK_LIST_SESS_ID = "BatchImportEntryPkList";
        public const string ENTRY_STATUS_SESS_ID = "BatchImportItemStatus";
        //余额反冲错误信息
        DataTable ErrorVip;
        /// <summary>
        /// Filled once per controller instance by GetUploadedEntryList; later calls return it
        /// unchanged.
        /// </summary>
        List<string> uploadedEntryList = new List<string>();

        /// <summary>
        /// Per-row import status keyed by row index, filled while the preview renders and then
        /// saved to the session.
        /// </summary>
        private Dictionary<int, ItemEntryStatus> _entryStatusDict;
        protected override string GetFuncId()
        {
           
            return "0618";
        }

        protected override PowerItem GetLoadPower()
        {
            PowerItem power = base.GetLoadPower();
            // Export and column settings are switched off for this page, on top of whatever the
            // base permissions allow.
            power.CanExport = false;
            power.CanSettingCol = false;
            return power;
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            // Both ids come from the page. When either is empty the filter " 1 = 2 " matches
            // nothing, so the list stays empty until a range is entered.
            string start_EmpId = obj.StartId;
            string end_EmpId = obj.EndId;
            //需要在页面上输入开始编号和结束编号
            if (string.IsNullOrEmpty(start_EmpId) || string.IsNullOrEmpty(end_EmpId))
            {
                return " 1 = 2 ";
            }
            // Keeps rows where b.SavingFlag is '1', a.Status is '2', and a.EndDate is empty or not
            // before today. CONVERT style 120 cut to varchar(10) gives today's date as yyyy-mm-dd.
            string sql_filter = " b.SavingFlag='1' and a.Status = '2'  and (a.EndDate >= CONVERT(varchar(10),GETDATE(),120) or a.EndDate is null)";
            // When the Vip_ICBalance_Flag setting is "0", rows with CardFlag '2' are excluded. The
            // preview applies the same rule through VipICBalanceFlag.
            if (EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Vip_ICBalance_Flag").Value == "0")//判断余额来源为IC卡时,会员IC卡账号类型IC卡账户的IC卡会员不能充值
            {
                sql_filter += "  and a.CardFlag <> '2'  ";
            }
            if (!string.IsNullOrEmpty(start_EmpId))
            {
                start_EmpId = start_EmpId.Trim();
                // Ids compare as strings, so a length bound is added to both ends. With start
                // "100" and end "250", "120" passes, "99" fails the length check (2 < 3) although
                // it sorts after "100", and "1000" fails the upper length check (4 > 3).
                sql_filter += " and a.Id >= '" + start_EmpId.Replace("'", "''") + "' and LEN(a.Id) >= '" + start_EmpId.Length + "' ";
            }
            if (!string.IsNullOrEmpty(end_EmpId))
            {
                end_EmpId = end_EmpId.Trim();
                sql_filter += " and a.Id <= '" + end_EmpId.Replace("'", "''") + "' and LEN(a.Id) <= '" + end_EmpId.Length + "' ";
            }
            // Branch scope. It stays " 1=1", no limit, unless the organisation's
            // Vip_VipManageMode_Type setting is "1" or "2".
            string sqlwhere = " 1=1";

            SysSetting vipMode = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("Vip_VipManageMode_Type", user.OrganNo);
            if (vipMode.Value == "1")
            {
                // Mode "1" limits rows to the operator's own branch.
                sqlwhere = " 1=2 or a.BranchId ='" + Sess.User.OperBranchId + "'";
            }
            if (vipMode.Value == "2")
            {
                sqlwhere = " 1=2 or a.BranchId ='" + Sess.User.OperBranchId + "'";
                // With operator property "8", rows of the parent branch and its children are added
                // only when the parent's property is "6". Property "6" adds its own child
                // branches. Any other property adds every row whose c.Property is neither '6' nor
                // '8'.
                if (Sess.User.OperBranchProperty == "8")
                {
                    string bran_prox = "6";
                    Branch branM = new Branch();
                    branM = EntityBiz<BranchBiz, Branch>.Proxy.Load(Sess.User.OperBranchParentId);
                    if (branM.Property == bran_prox)
                    {
                        sqlwhere = sqlwhere + " or c.ParentId='" + Sess.User.OperBranchParentId + "' or a.BranchId='" + Sess.User.OperBranchParentId + "'";
                    }
                }
                else if (Sess.User.OperBranchProperty == "6")
                {
                    sqlwhere = sqlwhere + " or c.ParentId = '" + Sess.User.OperBranchId + "'";
                }
                else
                {
                    sqlwhere = sqlwhere + " or (c.Property !='6' and c.Property !='8')";
                }
            }
            // The scope goes in brackets so its ORs cannot widen the AND conditions before it.
            sql_filter = sql_filter + "and (" + sqlwhere + ")";

            return sql_filter;
        }

        /// <summary>
        /// 会员充值入库
        /// </summary>
        /// <param name="vList"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult Deposit(List<DepositModel> vList)
        {
            // Status 0 marks failure or nothing done, and 1 marks success. A null or empty list
            // gets the same prompt message.
            ObjResult ret = new ObjResult() { Status = 0, Msg = "" };
            if (vList != null)
            {
                if (vList.Count > 0)
                {
                    // A single list is passed to every Deposit_VipCard_ListNew call in the loop.
                    // After each successful call, every id it holds at that moment is logged.
                    List<string> thisids = new List<string>();
                    bool isSucc = true;
                    string msg1 = "";
                    string msg2 = "";
                    foreach (var item in vList)
                    {
                        double iDepositAmt = 0;//本次充值金额
                        double iPresentAmt = 0;//本次赠送金额
                        string iVipId = item.VipId;
                        //判断状态是否正常
                        VipM vipM = EntityBiz<VipMBiz, VipM>.Proxy.Load(iVipId);
                        // Members whose current status is not "2" are skipped with no entry in
                        // either message.
                        if (vipM.Status == "2")//状态是正常才可以卡充值
                        {
                            iDepositAmt = BaseUtil.VarToFloat(item.DepositAmt, 2);
                            iPresentAmt = BaseUtil.VarToFloat(item.PresentAmt, 2); ;
                            // When the typed deposit or gift amount is judged zero by
                            // BaseUtil.Dequal, the value calculated on the page (pageActualAmt or
                            // pagePresentAmt) is used instead.
                            if (BaseUtil.Dequal(iDepositAmt, 0))
                            {
                                iDepositAmt = BaseUtil.VarToFloat(item.pageActualAmt, 2);
                            }
                            if (BaseUtil.Dequal(iPresentAmt, 0))
                            {
                                iPresentAmt = BaseUtil.VarToFloat(item.pagePresentAmt, 2);
                            }
                            //每次充值金额都传至后台，进行重新计算
                            double iBalanceAfter = iPresentAmt + iDepositAmt;
                            // A member whose deposit plus gift totals zero is not charged and is
                            // listed in msg1.
                            if (BaseUtil.Dequal(iBalanceAfter, 0))
                            {
                                msg1 += iVipId.Trim() + ",";
                            }
                            else if (iDepositAmt <0 && vipM.Balance - vipM.PresentBalance + iDepositAmt< 0)
                            {
                                msg2 += iVipId.Trim() + ",";
                            }
                            else
                            {
                                if (EntityBiz<VipMBiz, VipM>.Proxy.Deposit_VipCard_ListNew(iVipId, iDepositAmt, iBalanceAfter, iPresentAmt, Sess.User.ID, Sess.User.OperBranchId, false, thisids, vipM.Balance))
                                {
                                    thisids.ForEach(h =>
                                    {
                                        Share.LogAction("后台会员批量充值", h);
                                    });
                                }
                                else
                                {
                                    // One failed call sets the whole response to failure, even
                                    // when deposits for earlier members in the list went through.
                                    isSucc = false;
                                }
                            }
                        }
                    }

                    if (!isSucc)
                    {
                        ret.Msg = "充值失败！";
                        ret.Status = 0;
                        return ret;
                    }
                    else
                    {
                        ret.Msg = "充值成功";
                        // Members skipped for a zero amount or an oversized reversal still return
                        // Status 1. The message names them and says the others were topped up.
                        if (msg1.Trim() != "")
                        {
                            msg1 = "会员:" + msg1 + "因没填入充值金额，未充值！其它会员已正常充值";
                            ret.Msg = msg1;
                        }
                        if (msg2.Trim() != "")
                        {
                            msg2 = "会员:" + msg2 + "反冲金额不能大于卡内余额（不包括赠送金额），未充值！其它会员已正常充值";
                            ret.Msg = msg1 + msg2;
                        }
                        ret.Status = 1;
                        return ret;
                    }
                }
                else
                {
                    ret.Msg = "请选择充值会员。";
                    ret.Status = 0;
                    return ret;
                }
            }
            else
            {
                ret.Msg = "请选择充值会员。";
                ret.Status = 0;
                return ret;
            }
        }

        /// <summary>
        /// 批量清除会员余额
        /// </summary>
        /// <param name="vList"></param>
        /// <returns></returns>
        [HttpPost]
        public ObjResult DepositClear(List<DepositModel> vList)
        {
            ObjResult ret = new ObjResult() { Status = 0, Msg = "" };
            if (vList != null)
            {
                if (vList.Count > 0)
                {
                    // All ids go to VipDepositClear in one call, whose boolean result sets the
                    // response. A null or empty list returns Status 0 with an empty message.
                    List<string> thisids = new List<string>();
                    foreach (var item in vList)
                    {
                        thisids.Add(BaseUtil.VarToStr(item.VipId));
                    }
                    if (EntityBiz<VipMBiz, VipM>.Proxy.VipDepositClear(thisids, Sess.User.ID, Sess.User.OperBranchId))
                    {
                        ret.Status = 1;
                        ret.Msg = "批量清除会员余额成功。";
                    }
                    else
                    {
                        ret.Msg = "批量清除会员余额失败。";
                    }
                }
            }

            return ret;
        }

        [AcceptVerbs("Post")]
        public object GetDataByIds(dynamic obj)
        {
            // The session is cleared after the rows are built, so the imported entries serve one
            // grid load. Loading again falls back to the ids in Param.Ids.
            object ret = OnGetDataByIds(obj);
            ClearSession();
            return ret;
        }

        public virtual object OnGetDataByIds(dynamic obj)
        {
            // Plain ids come from Param.Ids separated by ';' and are used only when no imported
            // entries are cached.
            var ids = ((string)obj.Param.Ids).Split(';');
            Type returnType = null;
            DataTable returnValue = new DataTable();
            List<VipM> mList = new List<VipM>();

            string editCols = obj.type == (object)null ? "0" : obj.type;

            //查缓存是否有值，存在则不需要初始化
            List<string> _cachList = ExtSessions.SessionExt(this).Get<List<string>>(ENTRY_LIST_SESS_ID);
            List<EditCols> cachEditCols = ExtSessions.SessionExt(this).Get<List<EditCols>>("EditColList");
            bool isImport = false;
            // Imported entries have the form "id#key,deposit,gift,...". For example
            // "1001#B,50,10,1" yields id "1001", deposit "50" and gift "10". Entries reduced to
            // "#,0" and blank first fields are skipped.
            if (_cachList.Count > 0)
            {
                isImport = true;
                for (int i = 0; i < _cachList.Count; i++)
                {
                    string[] itemIdArray = _cachList[i].Split(',');
                    //循环 输入通过编码 查询出 对应列的信息
                    if (itemIdArray.Length == 0) { continue; }
                    if (itemIdArray[0] == "#") { continue; }
                    if (itemIdArray[0] == "") { continue; }
                    //DataTable检查是否有重复代码(影响性能估计，大量数据会降低导入速度)-->
                    if (returnValue.AsEnumerable().Where(x => x["Id"].ToString().Trim() == itemIdArray[0].Split('#')[0].Trim()).Count() < 1)
                    {
                        string ItemId = (itemIdArray[0].Split('#'))[0];
                        obj.QueryParam.Id = ItemId;
                        object returnValueM = null;
                        string DepositAmt = BaseUtil.VarToStr(itemIdArray[1]);
                        string PresentAmt = BaseUtil.VarToStr(itemIdArray[2]);
                        returnValueM = OnGetDataById(obj.QueryParam, obj.Param, isImport, DepositAmt, PresentAmt);
                        // The first entry's result sets the return shape. OnGetDataById in this
                        // class always returns a DataTable, so the first table becomes the result,
                        // and only the first row of each later table is copied into it.
                        if (i == 0)
                        {
                            returnType = returnValueM.GetType();
                            if (returnType.Name == "DataTable")
                            {
                                returnValue = (DataTable)returnValueM;
                            }
                            else
                            {
                                mList.Add((VipM)returnValueM);
                            }
                        }
                        else
                        {
                            if (returnType != null && returnType.Name == "DataTable")
                            {
                                DataTable tempTable = (DataTable)returnValueM;
                                if (tempTable != null && tempTable.Rows.Count > 0)
                                {
                                    DataRow eachRow = tempTable.Rows[0];
                                    returnValue.Rows.Add(eachRow.ItemArray);

                                }
                            }
                            else
                            {
                                mList.Add((VipM)returnValueM);
                            }
                        }
                    }
                }
            }
            else
            {
                isImport = false;
                // Without cached entries each id is looked up with empty deposit and gift amounts,
                // and the results merge as in the import branch.
                for (int i = 0; i < ids.Count(); i++)
                {
                    obj.QueryParam.Id = ids[i];
                    object returnValueM = OnGetDataById(obj.QueryParam, obj.Param, isImport);
                    if (i == 0)
                    {
                        returnType = returnValueM.GetType();
                        if (returnType.Name == "DataTable")
                        {
                            returnValue = (DataTable)returnValueM;
                        }
                        else
                        {
                            mList.Add((VipM)returnValueM);
                        }
                    }
                    else
                    {
                        if (returnType != null && returnType.Name == "DataTable")
                        {
                            DataTable tempTable = (DataTable)returnValueM;
                            if (tempTable != null && tempTable.Rows.Count > 0)
                            {
                                DataRow eachRow = tempTable.Rows[0];
                                returnValue.Rows.Add(eachRow.ItemArray);
                            }
                        }
                        else
                        {
                            mList.Add((VipM)returnValueM);
                        }
                    }
                }
            }
            if (returnType != null && returnType.Name == "DataTable")
            {
                return returnValue;
            }
            else
            {
                return mList;
            }
        }

        protected object OnGetDataById(dynamic queryParam, dynamic param, bool isImport, string DepositAmt = "", string PresentAmt = "")
        {
            string id = queryParam.Id;
            string sheetType = param.SheetType;

            // Each call builds a fresh table with the grid's columns, which may hold zero rows
            // when the id matches no member.
            DataTable dt = GetTable();
            dt = GetItemBySheetType(dt, sheetType, id, param, isImport, DepositAmt, PresentAmt);
            return dt;
        }


        protected DataTable GetItemBySheetType(DataTable dt, string sheetType, string id, dynamic param, bool isImport, string DepositAmt, string PresentAmt)
        {
            EntityParams paramsH = new EntityParams();
            // Single quotes in the id are doubled before it is placed in the filter.
            paramsH.SqlFilter = "a.Id= '" + (id == null ? null : id.Replace("'", "''")) + "'";

            var listsH = EntityBiz<VipMBiz, VipM>.Proxy.ListByParams(paramsH);
            foreach (var m in listsH)
            {
                DataRow dr = dt.NewRow();
                dr["Id"] = m.Id;
                dr["VipClsName"] = m.VipClsName;
                dr["StatusName"] = m.StatusName;
                dr["Balance"] = m.Balance;
                // Deposit and gift cells take the strings from the import file, or "" when the
                // call is not an import.
                dr["DepositAmt"] = DepositAmt;
                dr["PresentAmt"] = PresentAmt;
                dr["BalanceAfter"] = m.BalanceAfter;
                dr["DepositStatus"] = m.DepositStatus;
                dr["TotalConsAmt"] = m.TotalConsAmt;
                dr["TotalIntegral"] = m.TotalIntegral;
                dr["Integral"] = m.Integral;
                dr["BeginDate"] = m.BeginDate;
                // Dates before 1900-01-01, such as an unset DateTime, show as an empty string.
                // Other dates are formatted yyyy-MM-dd.
                dr["EndDate"] = m.EndDate < Convert.ToDateTime("1900-1-1 ") ? "" : m.EndDate.ToString("yyyy-MM-dd");
                dt.Rows.Add(dr);
            }
            return dt;
        }
        #region Private Helpers
        private DataTable GetTable()
        {
            var returnVlaue = new DataTable()
            {
                Columns = 
                {
                    "Id",
                    "VipClsName",
                    "StatusName",
                    "Balance",
                    "DepositAmt",
                    "PresentAmt",
                    "BalanceAfter",
                    "DepositStatus",
                    "TotalConsAmt",
                    "TotalIntegral",
                    "Integral",
                    "BeginDate",
                    "EndDate"
                }
            };
            return returnVlaue;
        }
        #endregion
        #region 导入数据处理代码
        [HttpPost]
        public object DoBatchVipImport()
        {
            //保存用户自定义的列和合并选项到缓存
            string editCols = HttpContext.Current.Request["editCols"];
            // The columns the user picked decide the width of each entry (AddLength) and the
            // preview headers. They are kept in the session for the later calls.
            this.EditColList = JsonConvert.DeserializeObject<List<EditCols>>(editCols);
            //保存用户自定义列信息到缓存中
            ExtSessions.SessionExt(this).Set<List<EditCols>>("EditColList", this.EditColList);
            this.ImportParam = HttpContext.Current.Request["importParam"];
            this.PageTitle = HttpContext.Current.Request["PageTitle"];
            //获取上传的文件
            string _localPath = HttpContext.Current.Server.MapPath("~");
            HttpFileCollection files = HttpContext.Current.Request.Files;
            string fileExtension = string.Empty;
            //检查上传文件的有效性
            string errorMsg = ValidateFile(files, ref fileExtension);
            if (errorMsg != "")
            {
                return errorMsg;
            }
            //支持Excel,和文本格式的数据导入
            List<string> entryList = null;
            if (fileExtension.Equals(".xls") || fileExtension.Equals(".xlsx"))
            {
                // Excel cells are joined with ',' into one string per row, and the substitute
                // character is handed to the reader.
                entryList = ExcelHelper.ReadExcelFileAsStringList(files[0].InputStream, PROPERTY_SPLIT_CHAR, PROPERTY_SPLIT_CHAR_SUBSTITUTE);
            }
            else if (fileExtension.Equals(".txt"))
            {
                entryList = TxtUtil.ReadTxtFileAsStringList(files[0].InputStream);
                for (int i=0;i < entryList.Count;i++)
                {
                    // Tabs in text files become commas, so tab- and comma-separated lines parse
                    // the same way.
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

            if (entryList.Count == 0)
            {
                return new { retHtml = "此文件内容为空。", entryLength = 0 };
            }
            // The field count of the first entry, which the page receives as entryLength.
            int entryLength = entryList[0].Split(',').Length;
            string errorDataHtml;
            //可以读取数据
            string retHtml = PreviewUploadedFile(entryList, this.PageTitle, out errorDataHtml);

            return new { retHtml, errorDataHtml, entryLength };
        }

        [HttpPost]
        public string VipImport(dynamic obj)
        {
            // data holds "rowIndex:memberId" pairs separated by ';', taken from the page's choices
            // in the preview.
            string data = obj.data != (object)null ? obj.data.Value : "";
            if (obj.ImportParam != (object)null)
            {
                ImportParam = obj.ImportParam.Value;
            }
            PageTitle = "会员导入";
            MergeEntryList(data, ImportParam, PageTitle);
            // After the merge the key list is rebuilt from the rewritten entries, stored in the
            // session, and returned joined by ';' with the trailing separator removed.
            ExtSessions.SessionExt(this).Set<List<string>>(ENTRY_PK_LIST_SESS_ID, UploadedEntryPkList);
            StringBuilder entrys = new StringBuilder();
            foreach (string entry in UploadedEntryPkList)
            {
                entrys.Append(entry + ";");
            }
            if (entrys.ToString() != "")
            {
                return entrys.ToString().Substring(0, entrys.ToString().Length - 1);
            }
            return "";

        }

        private void MergeEntryList(string data, string ImportParam, string PageTitle)
        {
            List<int> toRemovedEntryIndexList = new List<int>();
            string[] dataStrList = BaseUtil.VarToStr(data).Split(';');
            Dictionary<int, ItemEntryStatus> itemEntryStatusList = this.EntryStatusDictFromSess;
            foreach (var dataStr in dataStrList)
            {
                if (!string.IsNullOrEmpty(dataStr))
                {
                    // Each pair is split on ':'. The member id replaces FinalItemIdValue of the
                    // status with that row index, but only when the member can be loaded.
                    int cIndex = BaseUtil.VarToInt(dataStr.Split(':')[0]);
                    string data1 = BaseUtil.VarToStr(dataStr.Split(':')[1]);
                    string itemId = data1;
                    if (IsImportItem(itemId))
                    {
                        itemEntryStatusList.FirstOrDefault(t => t.Value.RowIndex == cIndex).Value.FinalItemIdValue = itemId;
                    }
                }
            }
            ExtSessions.SessionExt(this).Set<Dictionary<int, ItemEntryStatus>>(ENTRY_STATUS_SESS_ID, itemEntryStatusList);
            // Rows marked NotExisted during the preview are collected here so their entries can be
            // dropped after the rewrite.
            this.EntryStatusDictFromSess.Where(t => t.Value.Status == EntryStatus.NotExisted)
                .ToList().ForEach(t => toRemovedEntryIndexList.Add(t.Value.RowIndex));
            List<string> entryList = ExtSessions.SessionExt(this).Get<List<string>>(ENTRY_LIST_SESS_ID);
            // An empty list means no file was previewed in this session, so the merge stops with
            // an error.
            if (entryList.Count == 0)//entry.Count > 0 说明已经上传过文件 
            {
                throw new Exception("导入的数据有误,请检查数据正确性.");
            }
            for (int i = 0; i < entryList.Count; i++)
            {
                string eachEntry = entryList[i];
                string eachPk = RetrievePkFromEntry(eachEntry);
                if (!string.IsNullOrEmpty(eachPk))
                {
                    ItemEntryStatus entryStatus = EntryStatusDictFromSess[i];
                    // Each recognised entry becomes "FinalItemId#FinalItemBarcode" plus everything
                    // from its first comma, plus a match flag. The flag is 1 when the entry's key
                    // equals FinalItemBarcodeValue and 0 otherwise. "1001,50,10" with values
                    // "1001" and "B" becomes "1001#B,50,10,0" unless the key equals "B".
                    int iCommaIndex = eachEntry.IndexOf(',');
                    string followingChars = "";
                    if (iCommaIndex > 0)
                    {
                        followingChars = eachEntry.Substring(iCommaIndex);
                    }
                    int idBarcodeMatched = 0;
                    //判断前台输入的Item_Id是否与数据库获取的Item_Id一致
                    if (eachPk == entryStatus.FinalItemBarcodeValue)
                    {
                        idBarcodeMatched = 1;
                    }
                    string newEntry = entryStatus.FinalItemIdValue + '#' + entryStatus.FinalItemBarcodeValue + followingChars + "," + idBarcodeMatched;
                    entryList[i] = newEntry;
                }
                else //如果是不能识别的代码，则置为#
                {
                    // An entry with no key becomes "#,0", which OnGetDataByIds skips.
                    entryList[i] = "#,0";
                }
            }
            // Indexes are removed from highest to lowest so each removal leaves the lower indexes
            // still pointing at the right entries. Each removal flags the cached key list for a
            // rebuild.
            foreach (int eachRemoveIndex in toRemovedEntryIndexList.OrderByDescending(index => index))
            {
                entryList.RemoveAt(eachRemoveIndex);
                NeedRefreshEntryPkList = true;
            }
            ExtSessions.SessionExt(this).Set<List<string>>(ENTRY_LIST_SESS_ID, entryList);
        }

        private string RetrievePkFromEntry(string entry)
        {
            string[] items = entry.Split(',');
            if (items.Length == 0)
            {
                return "";
            }
            //占位符替换
            string[] retEntry = REG_ILLEGAL_REPLACEMENT.Replace(items[0].Replace(PROPERTY_SPLIT_CHAR_SUBSTITUTE, ','), "").Split('#');
            // Without '#', the cleaned first field is the key, as for raw uploaded rows.
            if (retEntry.Length == 1)
            {
                return retEntry[0]; //默认匹配
            }
            if (items[items.Length - 1].ToString() != "")
            {
                // For merged entries the last field picks the part to return. "1001#B,50,10,0"
                // returns "1001" and a final 1 returns "B". A non-numeric last field returns the
                // literal "VipId", and an empty one returns "".
                if (Regex.IsMatch(items[items.Length - 1], "^[0-9]+$"))  //非匹配列规则
                {
                    return retEntry[int.Parse(items[items.Length - 1])];
                }
                else
                {
                    return "VipId";   //匹配列规则
                }
            }
            return "";
        }

        public List<string> UploadedEntryPkList
        {
            get
            {
                if (uploadedEntryPkList == null || NeedRefreshEntryPkList)
                {
                    NeedRefreshEntryPkList = false;
                    uploadedEntryPkList = new List<string>();

                    // Rebuilt from the session entry list, with one key per entry in the same
                    // order, so keys stay aligned with row indexes.
                    ExtSessions.SessionExt(this).Get<List<string>>(ENTRY_LIST_SESS_ID).ForEach(t => uploadedEntryPkList.Add(RetrievePkFromEntry(t)));
                }
                return uploadedEntryPkList;
            }
        }

        private Dictionary<int, ItemEntryStatus> EntryStatusDictFromSess
        {
            get
            {
                // A missing session value yields a new empty dictionary each time, and that
                // dictionary is not stored.
                return ExtSessions.SessionExt(this).Get<Dictionary<int, ItemEntryStatus>>(ENTRY_STATUS_SESS_ID) ?? new Dictionary<int, ItemEntryStatus>();
            }
        }

        /// <summary>
        /// 检查上传文件的有效性(文件格式等)
        /// </summary>
        /// <param name="files"></param>
        /// <param name="fileExtension"></param>
        /// <returns></returns>
        private string ValidateFile(HttpFileCollection files, ref string fileExtension)
        {
            string[] availableExtensions = new string[] { ".xls", ".xlsx", ".txt" };
            // Only the first uploaded file is checked and read. The extension is lowercased, so
            // ".XLS" is accepted.
            if (files.Count == 0)
            {
                return "请选择需要导入的文件。";
            }
            fileExtension = Path.GetExtension(files[0].FileName).ToLower(); // 获取的文件后缀名，并进行后缀的大小写统一化处理
            if (!availableExtensions.Contains(fileExtension))
            {
                return "请确认选择的文件类型为'.xls 或 .xlsx 或 .txt'。";
            }
            //拒绝上传异常导入的文件
            if (fileExtension.Equals(".xls") || fileExtension.Equals(".xlsx"))
            {
                // Excel files whose name contains "_异常" are refused.
                if (files[0].FileName.Contains("_异常"))//判断是否含有异常文件的关键字，如果符合则返回。
                {
                    return "不能将异常文件导入。";
                }
            }
            return "";
        }

        /// <summary>
        /// 显示导入文件内容供预览
        /// </summary>
        /// <param name="entryList"></param>
        /// <param name="pageTitle"></param>
        /// <param name="errorDataHtml"></param>
        /// <returns></returns>
        private string PreviewUploadedFile(List<string> entryList, string pageTitle, out string errorDataHtml)
        {
            // Two HTML builds are produced: the full preview table, and an error table that holds
            // only the skipped rows.
            ErrorVip = new DataTable();
            ErrorVip.Columns.Add("Status");
            ErrorVip.Columns.Add("VipId");

            StringBuilder retHtml = new StringBuilder();
            StringBuilder entryHtmlContent = new StringBuilder();
            StringBuilder errorHtmlContent = new StringBuilder();

            retHtml.Append("<table id='grid' cellpadding='0' cellspacing='0' border='0' class='importingTable'>");
            retHtml.AppendFormat("<tr>{0}</tr>", RetrieveTitleRow());

            errorHtmlContent.AppendFormat("<tr>{0}</tr>", RetrieveTitleRow());

            //判断是否是IC卡账户充值
            bool Vip_ICBalance_FlagIsZero = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Vip_ICBalance_Flag").Value == "0";
            // Stored in the static flag that RetrieveRowIndicator reads when deciding whether a
            // card with CardFlag "2" must be skipped.
            VipICBalanceFlag = Vip_ICBalance_FlagIsZero ? true : false;

            // Entries are padded or trimmed to the chosen column count before rendering. The
            // stored list and the row indexes in the statuses both refer to this normalized list.
            List<string> uploadedEntrys = GetUploadedEntryList(entryList);
            for (int i = 0; i < uploadedEntrys.Count; i++)
            {
                string eachRow = uploadedEntrys[i];

                retHtml.Append(DecorateEntryForPreview(eachRow, i));
                entryHtmlContent.Append(DecorateEntryForPreview(eachRow, i));

            }

            // Stores the normalized entries, the error table and the per-row statuses that
            // VipImport and GetDataByIds read later.
            ExtSessions.SessionExt(this).Set<List<string>>(ENTRY_LIST_SESS_ID, uploadedEntrys);
            ExtSessions.SessionExt(this).Set<DataTable>("ErrorVip", ErrorVip);//存储当前DataTable
            ExtSessions.SessionExt(this).Set<Dictionary<int, ItemEntryStatus>>(ENTRY_STATUS_SESS_ID, this.EntryStatusDict);

            // Each rendered row marked data-status='skip' is copied to the error table, with its
            // icon markup removed so the reason shows as plain text. "<i class='imdeleteIco'
            // title='会员不存在，系统自动跳过。'></i>" becomes "会员不存在，系统自动跳过。".
            foreach (string row in entryHtmlContent.ToString().Split(new string[1] { "</tr>" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string _row = row;
                if (_row.Contains("data-status='skip'"))
                {
                    _row = _row.Replace("<i class='imdeleteIco' title='", "");
                    _row = _row.Replace("'></i>", "");
                    errorHtmlContent.AppendFormat("{0}</tr>", _row);

                }

            }
            retHtml.Append("</table>");
            errorDataHtml = errorHtmlContent.ToString();
            return retHtml.ToString();
        }

        private string RetrieveTitleRow()
        {
            // Four fixed headers (number, status, member id, member name), then one HTML-encoded
            // header per chosen column.
            StringBuilder entryRowHtml = new StringBuilder(@"
    	<th width='40px'>序号</th>
        <th width='40px'>状态</th>
        <th width='100px'>会员ID</th>
        <th width='100px'>会员名称</th>");

            foreach (var item in this.EditColList)
            {
                entryRowHtml.AppendFormat("<th width='auto'>{0}</th>", HttpUtility.HtmlEncode(item.title));
            }

            return entryRowHtml.ToString();
        }

        private string RetrieveEmptyCols(string entry)
        {
            StringBuilder emptyCols = new StringBuilder();
            // Every field after the first gets a cell, then blank cells pad the row to the column
            // count. With 3 columns and "1001,50", that is one cell for "50" and two blanks, three
            // in all.
            var items = entry.Split(',');
            foreach (var item in items.Skip(1))
            {
                emptyCols.Append(DecorateProp(item));
            }
            for (int i = 0; i <= this.EditColList.Count - items.Length; i++)
            {
                emptyCols.Append(DecorateProp(""));
            }
            return emptyCols.ToString();

        }

        private string DecorateProp(string prop)
        {
            if (prop == null)
            {
                return "";
            }
            // An empty value renders as &nbsp; so the cell keeps its height. A null value emits no
            // cell at all.
            return string.Format("<td>{0}</td>", string.IsNullOrEmpty(prop) ? "&nbsp;" : HttpUtility.HtmlEncode(prop));
        }

        private StringBuilder DecorateEntryForPreview(string entry, int rowIndex)
        {
            if (string.IsNullOrEmpty(entry))
            {
                return new StringBuilder();
            }
            return RetrieveRowIndicator(entry, rowIndex);
        }

        /// <summary>
        /// 客户化导入逻辑
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="rowIndex"></param>
        /// <returns></returns>
        private StringBuilder RetrieveRowIndicator(string entry, int rowIndex)
        {
            // Looks up the entry's key and renders one preview row. Each outcome records a status
            // for the row index and adds a row to the error table.
            string itemBarcode = PageTitle;
            string Id = RetrievePkFromEntry(entry);
            DataTable dtItemInfo = new DataTable();
            if (Id != "")
            {
                dtItemInfo = EntityBiz<VipMBiz, VipM>.Proxy.GetVipByKey(Id);
            }
            // Row template slots: {0} rowspan, {1} one-based row number, {2} icon class, {3}
            // tooltip text.
            string itemRowTpl = @"
    	            <td rowspan='{0}'><em>{1}</em></td>
                    <td rowspan='{0}'><i class='{2}' title='{3}'></i></td> ";
            // Column template slots: {0} text before the label, {1} label text, {2} member name
            // cell, {3} the label's for attribute.
            string itemColTpl = @"<td><p class='importingTdTit'>{0}<label for='{3}'>{1}</label></p></td><td>{2}</td>";
            StringBuilder retHtml = new StringBuilder();

            //新会员存在会员档案但会员未激活默认表示不存在
            if (dtItemInfo.Rows.Count > 0)
            {

                DataRow m = dtItemInfo.Rows[0];
                string VipId = BaseUtil.VarToStr(m["Id"]);
                string VipName = BaseUtil.VarToStr(m["Name"]);
                string Status = BaseUtil.VarToStr(m["Status"]);
                string CardFlag = BaseUtil.VarToStr(m["CardFlag"]);
                string savingFlag = BaseUtil.VarToStr(m["savingFlag"]);
                // Cards not in status "2" are skipped, and the tooltip names their status through
                // GetStatusName.
                if (Status != "2")
                {
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");

                    retHtml.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    retHtml.AppendFormat(itemRowTpl, 1, rowIndex + 1, "imdeleteIco", "卡状态为[" + GetStatusName(Status) + "]，系统自动跳过。");
                    retHtml.AppendFormat(itemColTpl, HttpUtility.HtmlEncode(Id), "", HttpUtility.HtmlEncode(VipName), "");
                    retHtml.Append(RetrieveEmptyCols(entry));
                    retHtml.Append("</tr>");

                    DataRow dr = ErrorVip.NewRow();
                    dr["Status"] = "不存在";
                    // The id is written with a leading apostrophe, and so is every error-table id
                    // below.
                    dr["VipId"] = "'" + Id;
                    ErrorVip.Rows.Add(dr);
                }
                else if (CardFlag == "2" && VipICBalanceFlag)//判断如果是IC卡账户会员而且余额来源是IC卡账户时，不允许充值
                {
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");

                    retHtml.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    retHtml.AppendFormat(itemRowTpl, 1, rowIndex + 1, "imdeleteIco", "卡余额为准时，IC卡不允许充值，系统自动跳过。");
                    retHtml.AppendFormat(itemColTpl, HttpUtility.HtmlEncode(Id), "", HttpUtility.HtmlEncode(VipName), "");
                    retHtml.Append(RetrieveEmptyCols(entry));
                    retHtml.Append("</tr>");

                    DataRow dr = ErrorVip.NewRow();
                    dr["Status"] = "不存在";
                    dr["VipId"] = "'" + Id;
                    ErrorVip.Rows.Add(dr);
                }
                else if (savingFlag == "0")
                {
                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");

                    retHtml.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                    retHtml.AppendFormat(itemRowTpl, 1, rowIndex + 1, "imdeleteIco", "会员卡类别不具备储值功能，系统自动跳过。");
                    retHtml.AppendFormat(itemColTpl, HttpUtility.HtmlEncode(Id), "", HttpUtility.HtmlEncode(VipName), "");
                    retHtml.Append(RetrieveEmptyCols(entry));
                    retHtml.Append("</tr>");

                    DataRow dr = ErrorVip.NewRow();
                    dr["Status"] = "不存在";
                    dr["VipId"] = "'" + Id;
                    ErrorVip.Rows.Add(dr);
                }
                else
                {
                    // Only this branch marks the row confirmed and records the member's id and
                    // name. Its error-table row gets a blank status.
                    retHtml.Append(string.Format("<tr data-row-index='{0}' data-status='confirm' data-value='{1}'>", rowIndex, HttpUtility.HtmlAttributeEncode(VipId)));

                    retHtml.AppendFormat(itemRowTpl, 1, rowIndex + 1, "imPonfirmIco", "状态正常，可以导入。");

                    // The first slot formats to an empty string, so the member id appears only as
                    // the label text.
                    retHtml.AppendFormat(itemColTpl, string.Format("", rowIndex), HttpUtility.HtmlEncode(VipId), HttpUtility.HtmlEncode(VipName), "");

                    EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.Confirmed, VipId, VipName);

                    retHtml.Append(RetrieveEmptyCols(entry));
                    retHtml.Append("</tr>");

                    DataRow dr = ErrorVip.NewRow();
                    dr["Status"] = " ";
                    dr["VipId"] = "'" + Id;
                    ErrorVip.Rows.Add(dr);
                }
            }
            else
            {
                EntryStatusDict[rowIndex] = new ItemEntryStatus(rowIndex, EntryStatus.NotExisted, "", "");

                retHtml.Append(string.Format("<tr data-row-index='{0}' data-status='skip' data-value=''>", rowIndex));
                retHtml.AppendFormat(itemRowTpl, 1, rowIndex + 1, "imdeleteIco", "会员不存在，系统自动跳过。");
                retHtml.AppendFormat(itemColTpl, HttpUtility.HtmlEncode(Id), "", "", "");
                retHtml.Append(RetrieveEmptyCols(entry));
                retHtml.Append("</tr>");

                DataRow dr = ErrorVip.NewRow();
                dr["Status"] = "不存在";
                dr["VipId"] = "'" + Id;
                ErrorVip.Rows.Add(dr);
            }
            return retHtml;
        }


        /// <summary>
        /// 检查是否为导入的，用来控制预览的显示样式
        /// </summary>
        /// <param name="VipId"></param>
        /// <returns></returns>
        private bool IsImportItem(string VipId)
        {
            bool importID = false;
            // An item counts as importable when loading the member by that id returns an object.
            if (EntityBiz<VipMBiz, VipM>.Proxy.Load(VipId) != null)
            {
                importID = true;
            }
            return importID;
        }

        private Dictionary<int, ItemEntryStatus> EntryStatusDict
        {
            get
            {
                // Created on first use per controller instance. The preview fills it and saves it
                // to the session, and later requests read the session copy.
                if (_entryStatusDict == null)
                {
                    _entryStatusDict = new Dictionary<int, ItemEntryStatus>();
                }
                return _entryStatusDict;
            }
        }
        public string PageTitle { get; set; }


        public List<EditCols> EditColList { get; set; }

        public string ImportParam { get; set; }


        private string GetStatusName(string statusId)
        {
            string gsName = "";
            // Status codes "0" to "5" map to display names, and any other code gives "".
            switch (statusId)
            {
                case "0":
                    gsName = "未制卡"; break;
                case "1":
                    gsName = "未发卡"; break;
                case "2":
                    gsName = "正常"; break;
                case "3":
                    gsName = "无效"; break;
                case "4":
                    gsName = "挂失"; break;
                case "5":
                    gsName = "回收"; break;
            }
            return gsName;
        }

        /// <summary>
        /// 导入时供用户填写条码和编码不存在时,加逗号位
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        private string AddLength(string entry)
        {
            string newEntry = "";
            // An entry should hold exactly one comma per chosen column, meaning the key plus one
            // field per column. With 3 columns, "1001,50" gains two commas to become "1001,50,,,"
            // and "1,2,3,4,5,6" loses its last two fields to become "1,2,3,4".
            int iDGTHColumn = this.EditColList.Count;
            int iEntry = Regex.Matches(entry, ",").Count;//用户输入条码
            if (iDGTHColumn > iEntry)
            {
                newEntry = entry;
                for (int i = 0; i < iDGTHColumn - iEntry; i++)
                {
                    newEntry += ",";
                }
            }
            else if (iDGTHColumn == iEntry)
            {
                newEntry = entry;
            }
            else
            {
                List<string> listeEntry = entry.Split(',').ToList();
                for (int i = iEntry; i > iDGTHColumn; i--)
                {
                    listeEntry.RemoveAt(i);
                }
                newEntry = string.Join(",", listeEntry.ToArray());
            }
            return newEntry;
        }


        /// <summary>
        /// 获取导入的数据进行初始化时,如果第一列的条码和编码不一致,运用其它列的合并列不做处理
        /// </summary>
        /// <param name="uploadedEntrys"></param>
        /// <returns></returns>
        public List<string> GetUploadedEntryList(List<string> uploadedEntrys)
        {
            // The entries are normalized only while the instance list is empty. Later calls on the
            // same instance return the first result and ignore their argument.
            if (uploadedEntryList.Count == 0)
            {
                if (uploadedEntrys == null)
                {
                    throw new InvalidOperationException("没有读取到上传文档信息");
                }
                foreach (string entry in uploadedEntrys)
                {
                    //进入 调整合成 数据  0:#,50,3,4
                    string newEntry = AddLength(entry);
                    uploadedEntryList.Add(newEntry);
                }
            }
            return uploadedEntryList;
        }
        /// <summary>
        /// Set when MergeEntryList drops entries. The UploadedEntryPkList getter clears it when it
        /// rebuilds the keys.
        /// </summary>
        public bool NeedRefreshEntryPkList { get; private set; }

        [HttpGet]
        public bool ClearSession()
        {
            // Removes every import key. Only the result of the last removal is returned.
            ExtSessions.SessionExt(this).RemoveSession(ENTRY_LIST_SESS_ID);
            ExtSessions.SessionExt(this).RemoveSession(ENTRY_PK_LIST_SESS_ID);
            ExtSessions.SessionExt(this).RemoveSession(ENTRY_STATUS_SESS_ID);
            ExtSessions.SessionExt(this).RemoveSession("EditColList");
            return ExtSessions.SessionExt(this).RemoveSession("ErrorVip");
        }
        //判断余额来源是IC卡账户的流程控制
        static bool VipICBalanceFlag = false;
        #endregion
    }
}
