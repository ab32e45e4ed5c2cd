/*
 * A web controller for stock limit sheets, where each detail row holds a minimum and maximum
 * quantity for one item, built on the generic sheet page controller. The list query is filtered by
 * the operator's branch grants and by the JSON fields the page sends. Sheets are stamped when
 * created, validated and trimmed before saving, and approved through StockLimitMBiz. Branch lists
 * are semicolon-separated while the page edits them (OnLoadEntity) and comma-separated with a
 * trailing comma when saved (OnSaveEntity). Item lookups and imports fill rows of the table from
 * GetTable, and pre-fill limits and DMS only when exactly one branch is chosen.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Http;
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.StockManage;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web.Global;
using PelmeRa.Web.Models;
using Newtonsoft.Json.Linq;

namespace PelmeRa.Web.Controllers.Stock
{
    /// <summary>
    /// 安全库存单
    /// </summary>
    public class StockLimitController : Page.SheetPageController<StockLimitM>
    {
        protected override string GetFuncId()
        {
            return "0856";
        }

        protected override object OnLoadListPage()
        {
            // The list page opens with the user's own default query day range.
            var start = user.SheetQueryDaysBegin;
            var end = user.SheetQueryDaysEnd;
            return new { start,end};
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            string sqlfilter = " 1=1 ";
            // Sheets with BranchFlag '0' are always listed. Sheets with flag '1' are listed only
            // when OperatorBranchGrant has at least one row for this operator whose trimmed
            // BranchId occurs inside the sheet's BranchId text (charindex > 0).
            sqlfilter += "  and (a.BranchFlag ='0' or (a.BranchFlag ='1' and (select count(1) from OperatorBranchGrant {where}";
            // Single quotes in the user id are doubled so the id stays one quoted SQL literal.
            sqlfilter += " OperId ='" + Sess.User.ID.VarToStr().Replace("'", "''") + "' and charindex(rtrim(ltrim(BranchId)), a.BranchId) > 0) > 0  )) ";
            if (obj != null)
            {
                string opBDate="",opEDate="";
                // The two date keys are only collected here and applied after the loop. OperId and
                // ApproveFlag add exact matches. Any other key made only of word characters adds a
                // double-like match on column a.<key>. Keys with other characters are skipped.
                foreach(KeyValuePair<string, JToken> jItem in (JObject)obj){
                    if (jItem.Key == "OperDateFrom")
                    {
                        opBDate = jItem.Value.ToString();
                    }
                    else if (jItem.Key == "OperDateTo")
                    {
                        opEDate = jItem.Value.ToString();
                    }
                    else if (jItem.Key == "OperId")
                    {
                        SqlUtil.AndQSame(ref sqlfilter, "a.OperId", jItem.Value.VarToStr());
                    }
                    else if (jItem.Key == "ApproveFlag")
                    {
                        SqlUtil.AndQSame(ref sqlfilter, "a.ApproveFlag", jItem.Value.VarToStr());
                    }
                    else if (Regex.IsMatch(jItem.Key, @"^\w+$"))
                    {
                        SqlUtil.AndQDoubleLike(ref sqlfilter, "a." + jItem.Key, jItem.Value.VarToStr());
                    }
                }
                // A missing start falls back to 2000-01-01 and a missing end to ten years after
                // today. For example, sending only OperDateTo bounds the range from 2000-01-01 up
                // to that date.
                DateTime sdate = string.IsNullOrEmpty(opBDate) ? "2000-01-01".VarToDate() : opBDate.VarToDate();
                DateTime edate = string.IsNullOrEmpty(opEDate) ? DateTime.Today.AddYears(10) : opEDate.VarToDate();
                SqlUtil.AndQSmallDate(ref sqlfilter, "a.operDate", sdate.ToString("yyyy-MM-dd"), edate.ToString("yyyy-MM-dd"));
            }
            // The multi-stage approval condition for this entity type and operator is appended
            // last, after all field filters.
            sqlfilter += EntityBiz<MultiStageApproveSetupBiz, MultiStageApproveSetup>.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID, new string[0]);
            return sqlfilter;
        }
        
        #region 抽象方法实现

        protected override object OnLoadPage(StockLimitM entity)
        {
            // Only the branch flag entry with Id "1" is offered to the page.
            var branchList = DataBiz<DictBiz>.Proxy.ListBranchFlag().Where(x => x.Id == "1").ToList();
            // Each semicolon-separated branch id is resolved to a name and the names are joined
            // with ";". A trailing ";" yields an empty id, which is also passed to GetBranchName.
            var branchName = string.IsNullOrWhiteSpace(entity.BranchId) ? ""
                : string.Join(";", (entity.BranchId ?? "").Split(';').Select(p => EntityBiz<BranchBiz, Branch>.Proxy.GetBranchName(p)));
            return new { branchList, branchName };
        }
        
        protected override void OnNewEntity(StockLimitM entity)
        {
            entity.OperDate = DateTime.Now;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperBranchId = Sess.User.OperBranchId;
            // New sheets start in branch-list mode, so OnValidate will require at least one branch
            // id.
            entity.BranchFlag = "1";//默认机构列表

        }

        protected override void OnLoadEntity(StockLimitM entity)
        {
            // Stored sheets hold commas; they are turned into the semicolons the page edits, so
            // "01,02," becomes "01;02;". A null becomes "" so later string calls on BranchId do
            // not fail.
            if (!entity.IsNewEntity)
            {
                if (entity.BranchId == null)
                {
                    entity.BranchId = "";
                }
                else
                {
                    entity.BranchId = entity.BranchId.Replace(",", ";");//修补旧数据问题
                }
            }
        }

        /// <summary>
        /// The checks run in a fixed order and the first failure returns Status 0 with its message.
        /// Status becomes 1 only if every check passes.
        /// </summary>
        protected override ObjResult OnValidate(StockLimitM entity)
        {
            ObjResult result = new ObjResult()
            {
                Status = 0,
                Msg = ""
            };

            if (entity.BranchFlag == "1" && string.IsNullOrEmpty(entity.BranchId))
            {
                result.Msg = "机构列表不能为空！";
                return result;
            }
            // The memo is limited to 100 as measured by WebUI.LenValidate.
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return result;
            }
            // Rows where both MinQty and MaxQty are negative are dropped from the entity itself
            // before counting. For example, min -1 and max -1 is removed. Min 10 and max -1 is
            // kept and then fails the max-versus-min check below.
            entity.Details = entity.Details.Where(t => t.MinQty >= 0 || t.MaxQty >= 0).ToList();
            if (entity.Details.Count <= 0)
            {
                result.Msg = "单据明细不能为空。";
                return result;
            }
            // Every remaining row must have MaxQty >= MinQty. The first row that breaks this stops
            // validation.
            foreach (var detai in entity.Details)
            {
                if (detai.MaxQty < detai.MinQty)
                {
                    result.Msg = "最大库存不能小于最小库存。";
                    return result;
                }
            }
            result.Status = 1;
            return result;
        }

        protected override void OnSaveEntity(StockLimitM entity)
        {
            // The same negative-row filter runs again, so the saved details follow the same rule
            // as the validated ones.
            entity.Details = entity.Details.Where(t => t.MinQty >= 0 || t.MaxQty >= 0).ToList();
            if (entity.IsNewEntity)
            {
                // A sheet number with prefix "ST" is issued only for new sheets, from the
                // operator's branch. Existing sheets keep their Id.
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("ST", Sess.User.OperBranchId);
            }
            // Type is set before the branch handling because the empty-branch path returns early.
            entity.Type = "ST";
            // An empty branch list is stored as null, and the comma formatting below is skipped.
            if (string.IsNullOrEmpty(entity.BranchId))
            {
                entity.BranchId = null;
                return;
            }
            else
            {
                // Semicolons become commas and a trailing comma is ensured. "01;02" becomes
                // "01,02,", and "01;02;" becomes "01,02," without a second comma added.
                entity.BranchId = entity.BranchId.Replace(";", ",");
            }

            if (entity.BranchId.Length > 0)
            {
                if (!entity.BranchId.EndsWith(","))
                {
                    entity.BranchId += ",";
                }
            }
        }

        protected override ObjResult OnApprove(string id)
        {
            ObjResult ret = new ObjResult();
            #region 审核操作
            // Approval is delegated with a true flag and the current user. Status is set to 1 once
            // this call returns.
            EntityBiz<StockLimitMBiz, StockLimitM>.Proxy.Approve(id, true, Sess.User.ID);
            #endregion
            ret.Status = 1;
            return ret;
        }
        #endregion


        protected override void OnCopyBefore(ref StockLimitM entity)
        {
            // The ref parameter is replaced, so the caller continues with the new copy rather than
            // the original sheet.
            entity = CopyEntity(entity);
        }

        protected StockLimitM CopyEntity(StockLimitM old)
        {
            // The source sheet is reloaded by Id, so the copy reflects the stored sheet and not
            // the fields of the passed object.
            StockLimitM oldsheet = EntityBiz<StockLimitMBiz, StockLimitM>.Proxy.Load(old.Id);
            // The copy's number is issued from the user's OrganNo with prefix "ST".
            var sheetId = DataBiz<MiscBiz>.Proxy.GetSheetNo("ST", Sess.User.OrganNo);//单据编号
            StockLimitM entity = new StockLimitM();
            entity.Id = sheetId;
            entity.BranchFlag = oldsheet.BranchFlag;
            entity.BranchId = oldsheet.BranchId;
            // Branch settings, memo and details are carried over. The operator, date and approval
            // flag are reset so the copy starts unapproved under the current user.
            entity.OperId = Sess.User.ID;
            entity.OperDate = DateTime.Now;
            entity.ApproveFlag = false;
            entity.Memo = oldsheet.Memo;
            // Each detail is rebuilt field by field and linked to the new sheet number.
            foreach (var item in oldsheet.Details)
            {
                StockLimitEntry pInfo = new StockLimitEntry();
                pInfo.SheetId = sheetId;
                pInfo.Size = item.Size;
                pInfo.UnitId = item.UnitId;
                pInfo.ItemName = item.ItemName;
                pInfo.ItemId = item.ItemId;
                pInfo.Barcode = item.Barcode;
                pInfo.MaxQty = item.MaxQty;
                pInfo.MinQty = item.MinQty;
                entity.Details.Add(pInfo);
            }
            return entity;
        }

        protected override dynamic OnGetDataById(dynamic queryParam, dynamic param)
        {
            // queryParam.Id carries a semicolon list of item entries, not a sheet number.
            // param.IsImport chooses the import path.
            string sheetNo = queryParam.Id;
            string sheetType = param.SheetType;
            DataTable dtInfo = GetTable();
            if (param.IsImport == true)
            {
                return this.GetItemBySheetTypeImport(dtInfo, sheetType, sheetNo, param);
            }
            else
            {
                return this.GetItemBySheetType(dtInfo, sheetType, sheetNo, param);
            }
        }

        /// <summary>
        /// 根据商品编号取单据明细
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dtInfo, string sheetType, string ItemId, dynamic param)
        {
            string message = "";
            // Each entry may carry extra data after '#'; only the part before it is the item id.
            // For example, "1001#3;1002" gives "1001" and "1002". A '#' at position 0 is not
            // treated as a separator, and the whole entry is kept.
            string[] arrItemId = ItemId.Split(';');
            List<string> ss = new List<string>();
            foreach (string item in arrItemId)
            {
                var itemId = "";
                if (item.IndexOf('#') > 0)
                {
                    itemId = item.Split('#')[0];
                }
                else
                {
                    itemId = item;
                }
                ss.Add(itemId);
            }
            var arrid = ss.ToArray();
            if (arrid.Length > 0)
            {
                EntityParams tmpParams = new EntityParams();
                // Only the listed ids are selected, with quotes doubled. Excluded are parents of
                // combines with CombineSplitFlag '0', components of combines with any other flag,
                // items without stock flag '1', service items, and items that have a ParentId.
                tmpParams.SqlFilter = string.Format(@" a.id in ('{0}') 
                and a.Id not in (select ParentItemId from ItemCombine where CombineSplitFlag='0') 
                and a.Id not in (select ItemCombineEntry.ItemId from ItemCombineEntry left join ItemCombine on(ItemCombine.Id=ItemCombineEntry.CombineID) where CombineSplitFlag!='0') 
                and a.StockFlag='1'
                and a.ServesItemFlag='0' and isnull(a.ParentId,'')='' ", string.Join("','", arrid.Select(x => x.Replace("'", "''"))));
                List<Item> lists = EntityBiz<ItemBiz, PelmeRa.Model.Item>.Proxy.ListByParams(tmpParams);

                foreach (PelmeRa.Model.Item pItem in lists)
                {
                    DataRow newItem = dtInfo.NewRow();
                    newItem["ItemId"] = pItem.Id;
                    newItem["Barcode"] = pItem.Barcode;
                    newItem["ItemName"] = pItem.Name;
                    newItem["UnitId"] = pItem.UnitId;
                    newItem["UnitName"] = pItem.UnitName;
                    newItem["Size"] = pItem.Size;
                    newItem["PurchaseUnitFactor"] = pItem.PurchaseUnitFactor;
                    newItem["PurchaseUnitName"] = pItem.PurchaseUnitName;
                    //安全库存
                    var branch = param.BranchId;
                    var branchflag = param.BranchFlag;
                    // Limits and DMS are filled only when BranchFlag is "1" and exactly one branch
                    // remains after trimming outer semicolons. "01;" counts as one branch, "01;02"
                    // counts as several and leaves these columns empty.
                    if (branchflag == "1" && !branch.TrimStart(';').TrimEnd(';').Contains(";"))
                    {
                        // Removing every ";" gives the single branch id. If that branch has a
                        // stock target for the item, its min and max pre-fill the row.
                        var stockTarget = EntityBiz<StockTargetBiz, StockTarget>.Proxy.LoadStockTargetByBranchIdAndItemId(branch.Replace(";", ""), pItem.Id);
                        if (stockTarget != null)
                        {
                            newItem["MinQty"] = stockTarget.MinQty;
                            newItem["MaxQty"] = stockTarget.MaxQty;
                        }
                        // DMS is looked up for the same branch and item even when no stock target
                        // exists.
                        newItem["DMS"] = EntityBiz<StockLimitMBiz, StockLimitM>.Proxy.StockLimitDMS(branch.Replace(";", ""), pItem.Id);


                    }
                    dtInfo.Rows.Add(newItem);
                }
            }
            return new ObjResult()
            {
                Msg = message,
                Data = dtInfo
            };
        }
        protected ObjResult GetItemBySheetTypeImport(DataTable dtInfo, string sheetType, string ItemId, dynamic param)
        {
            string message = "";
            string[] arrInfo = new string[0];
            // The parsed ids are used only for the length check. The whole original string is what
            // GetImportItemList receives.
            string[] arrItemId = ItemId.Split(';');
            List<string> ss = new List<string>();
            foreach (string item in arrItemId)
            {
                arrInfo = item.Split('#');
                ss.Add(arrInfo[0]);
            }
            var arrid = ss.ToArray();
            if (arrid.Length > 0)
            {
                var ItemData = EntityBiz<ItemBiz, Item>.Proxy.GetImportItemList("ST", Sess.User.ID, "", "", null, null, null, null, 0, ItemId, "");

                for (int i = 0; i < ItemData.Rows.Count; i++)
                {
                    DataRow newItem = dtInfo.NewRow();
                    newItem["ItemId"] = ItemData.Rows[i]["Id"].VarToStr();
                    newItem["Barcode"] = ItemData.Rows[i]["Barcode"].VarToStr();
                    newItem["ItemName"] = ItemData.Rows[i]["Name"].VarToStr();
                    newItem["UnitId"] = ItemData.Rows[i]["UnitId"].VarToStr();
                    newItem["UnitName"] = ItemData.Rows[i]["UnitName"].VarToStr();
                    newItem["Size"] = ItemData.Rows[i]["Size"].VarToStr();
                    newItem["PurchaseUnitFactor"] = ItemData.Rows[i]["PurchaseUnitFactor"].VarToStr();
                    newItem["PurchaseUnitName"] = ItemData.Rows[i]["PurchaseUnitName"].VarToStr();
                    var branch = param.BranchId;
                    var branchflag = param.BranchFlag;
                    if (branchflag == "1" && !branch.TrimStart(';').TrimEnd(';').Contains(";"))
                    {
                        // Session entries have the form "itemId#...,min,max". Every entry whose id
                        // matches the row is applied, so a later match overwrites an earlier one.
                        var sessionEntries = this.SessionExt().Get<List<string>>(ENTRY_LIST_SESS_ID);
                        if (sessionEntries != null && sessionEntries.Count > 0)
                        {
                            foreach (var entry in sessionEntries)
                            {
                                var allItemStr = entry.Split(',');//所有商品str
                                if (allItemStr == null) break;
                                if (allItemStr.Length == 0) break;
                                var itemStr = allItemStr[0].Split('#')[0];//商品str
                                if (newItem["ItemId"].VarToStr().Trim() == itemStr.VarToStr().Trim())
                                {
                                    // A missing max becomes 0, and an entry with only an id gives
                                    // 0 and 0. For example, "1001#x,5,20" gives min 5 and max 20,
                                    // while "1001,5" gives min 5 and max 0.
                                    if (allItemStr.Length > 2)
                                    {
                                        newItem["MinQty"] = allItemStr[1].VarToFloat();
                                        newItem["MaxQty"] = allItemStr[2].VarToFloat();
                                    }
                                    else if (allItemStr.Length > 1)
                                    {
                                        newItem["MinQty"] = allItemStr[1].VarToFloat();
                                        newItem["MaxQty"] = 0;
                                    }
                                    else
                                    {
                                        newItem["MinQty"] = 0;
                                        newItem["MaxQty"] = 0;
                                    }
                                }
                            }
                        }

                        // DMS is filled for the single branch whether or not a session entry
                        // matched.
                        newItem["DMS"] = EntityBiz<StockLimitMBiz, StockLimitM>.Proxy.StockLimitDMS(branch.Replace(";", ""), ItemData.Rows[i]["Id"].VarToStr());
                    }
                    dtInfo.Rows.Add(newItem);
                }
            }
            return new ObjResult()
            {
                Msg = message,
                Data = dtInfo
            };
        }

        /// <summary>
        /// Backs the item combo box. The branch comes from the page as an encoded key and is
        /// decoded before use.
        /// </summary>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            DataTable dt = null;
            string ownerId = obj.Param.BranchId;
            ownerId = ownerId.DecodeKeyAsStr();

            // An empty SelectItemParams is decoded from XML and then filled in, with only the
            // first page of size 1 requested.
            string xmlParams = @"<?xml version='1.0' encoding='utf-16'?> 
                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams tmpParams = new EntityParams();
            tmpParams.PagerInfo = new PagerInfo()
            {
                ActiveIndex = 0,
                PageSize = 1
            };
            tmpParams.SqlFilter = xmlParams;
            SelectItemParams pItemFilter = StrUtil.DecodeParams(tmpParams.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            pItemFilter.SheetType = "ST";
            pItemFilter.OperId = Sess.User.ID;
            pItemFilter.OperBranchId = Sess.User.OperBranchId;
            pItemFilter.BranchId = ownerId;
            string condition = obj.QueryParam.FieldValue;
            DataTable dtItem = EntityBiz<ItemBiz, Item>.Proxy.GetItemIdBarcode(condition, false, "", "");
            // If the typed text resolves to exactly one item by id or barcode, the search is
            // pinned to that barcode. Otherwise the text is turned into a general "cb" condition.
            if (dtItem.Rows.Count == 1)
            {
                pItemFilter.SQL = string.Format(" and Item.Barcode = '{0}'", dtItem.Rows[0]["Barcode"].VarToStr().Replace("'", "''"));
            }
            else
            {
                pItemFilter.SQL = Share.GetValueToSql(condition, "cb");
            }
            dt = EntityBiz<ItemBiz, Item>.Proxy.ListItemByProc(tmpParams.PagerInfo, pItemFilter);
            return dt;
        }


        /// <summary>
        /// Columns added by name alone are string-typed, so the numeric MinQty, MaxQty and DMS
        /// values written by the lookup methods are stored as text. Every column name those methods
        /// assign must exist here.
        /// </summary>
        protected DataTable GetTable()
        {
            DataTable table = new DataTable();
            table.Columns.Add("FlowId");
            table.Columns.Add("ItemId");
            table.Columns.Add("Barcode");
            table.Columns.Add("ItemName");
            table.Columns.Add("UnitId");
            table.Columns.Add("UnitName");
            table.Columns.Add("Size");
            table.Columns.Add("PurchaseUnitFactor");
            table.Columns.Add("PurchaseUnitName");
            table.Columns.Add("DMS");
            table.Columns.Add("MinQty");
            table.Columns.Add("MaxQty");
            return table;
        }
    }
}
