/*
 * Serves the sheet pages for automatic price adjustment documents by overriding hooks that
 * SheetPageController calls for listing, loading, creating, validating, saving, approving and
 * stopping. OnSqlFilter builds the list's SQL WHERE text from the user's branch grants and the
 * posted filter fields. A sheet's branch list is held as semicolon-terminated IDs, which
 * LoadEntity, OnSaveEntity and OnValidate each reshape or check. OnApprove reruns OnValidate on
 * the stored sheet before approving it. Barcode lookup and combo search fill detail rows in the
 * shape that GetTable defines.
 */
using PelmeRa.Bll.BaseInfo;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using LanteTec.Model;
using ZalvoRa.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;

namespace PelmeRa.Web.Controllers.Base
{
    public class AutoPriceAdjustController : SheetPageController<Model.BaseInfo.AutoPriceAdjust>
    {
        protected override string GetFuncId()
        {
            // Fixed function id handed to the base controller.
            return "0145";
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            // Starts from an always-true clause so that every later condition can be appended with
            // a leading AND.
            string sqlWhere = " 1=1 ";
            //加业务单位
            Branch operBranchObj = BranchBiz.Proxy.Load(Sess.User.OperBranchId);
            //直营和配送中心
            if (operBranchObj.Property != "8" && operBranchObj.Property != "6")
            {
                // For operator branches whose Property is neither "8" nor "6", only sheets whose
                // OperBranchId is among the user's rows in OperatorBranchGrant are listed.
                sqlWhere += string.Format(" AND a.OperBranchId IN (SELECT BranchId FROM OperatorBranchGrant WHERE OperId = '{0}')", Sess.User.ID);
            }
            else
            {
                //可见自己建的 和所有平级和下属的
                sqlWhere += string.Format(" AND (a.OperBranchId IN (SELECT BranchId FROM OperatorBranchGrant WHERE OperId = '{0}') OR (a.SuperBranchGrantFlag = '1' AND (a.BranchId LIKE '%;{1};%' OR a.BranchId LIKE '{1};%' )) OR a.SuperBranchGrantFlag = '0')", Sess.User.ID, Sess.User.OperBranchId);
            }
            //单据筛选条件
            if (obj != null)
            {
                // Date range and branch are collected during the loop and applied after it,
                // instead of becoming generic LIKE matches.
                string operDateFrom = "";
                string operDateTo = "";
                string branchId = "";

                foreach (KeyValuePair<string, JToken> filterEntry in (JObject)obj)
                {
                    if (filterEntry.Key == "OperDateFrom")
                    {
                        operDateFrom = filterEntry.Value.ToString();
                        continue;
                    }
                    else if (filterEntry.Key == "OperDateTo")
                    {
                        operDateTo = filterEntry.Value.ToString();
                        continue;
                    }
                    else if (filterEntry.Key == "BranchId")
                    {
                        branchId = filterEntry.Value.ToString();
                        continue;
                    }
                    else if (IsColumnName(filterEntry.Key))
                    {
                        // Any other key that passes IsColumnName becomes a LIKE condition on the
                        // same-named column of alias a; keys with other characters are ignored.
                        SqlUtil.AndQDoubleLike(ref sqlWhere, "a." + filterEntry.Key, BaseUtil.VarToStr(filterEntry.Value));
                    }
                }

                // Empty bounds get defaults: the start becomes 2000-01-01 and the end becomes
                // today plus ten years, so passing only OperDateTo still gives a closed range.
                DateTime operDateFromVal = string.IsNullOrEmpty(operDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(operDateFrom);
                DateTime operDateToVal = string.IsNullOrEmpty(operDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(operDateTo);
                SqlUtil.AndQSmallDate(ref sqlWhere, "a.operDate", operDateFromVal.ToString("yyyy-MM-dd"), operDateToVal.ToString("yyyy-MM-dd"));
                if (!BaseUtil.IsEmpty(branchId))
                {
                    // Keeps unrestricted sheets (flag '0') and restricted sheets whose list
                    // contains the id; prefixing ';' lets the first entry match too, e.g.
                    // "001;002;" becomes ";001;002;", which contains ";001;". Single quotes in the
                    // id are doubled.
                    sqlWhere += string.Format("and (a.SuperBranchGrantFlag = '0' or (a.SuperBranchGrantFlag = '1' and (charindex(';'+rtrim(ltrim('{0}'))+';',';'+a.BranchId) > 0)))", branchId.Replace("'", "''"));
                }

            }
            return sqlWhere;
        }

        private static bool IsColumnName(string name)
        {
            // Accepts only non-empty names that do not start with a digit and hold only letters,
            // digits or underscores, since the key is spliced in as "a." plus the key.
            return !string.IsNullOrEmpty(name)
                && !char.IsDigit(name[0])
                && name.All(c => char.IsLetterOrDigit(c) || c == '_');
        }

        protected override object OnLoadListPage()
        {
            // The list page receives the user's default query range values.
            string from = user.SheetQueryDaysBegin;
            string to = user.SheetQueryDaysEnd;
            return new
            {
                from = from,
                to = to
            };
        }

        protected override Model.BaseInfo.AutoPriceAdjust LoadEntity(string id)
        {
            var entity = base.LoadEntity(id);
            //机构id转换机构名称
            if (!string.IsNullOrEmpty(entity.BranchId))
            {
                // A stored list such as "001;002;" becomes ["001","002"] once ';' is swapped for
                // ',' and the edge commas are trimmed, and is then resolved to branch names.
                entity.BranchName = DataBiz<CommonBiz>.Proxy.GetPickNamesByIds3("Branch", "Name", entity.BranchId.Replace(";", ",").Trim(new char[] { ',' }).Split(','));
                //给前端传；符号分割的
                entity.BranchId = entity.BranchId.Replace(",", ";");

            }
            //加盟店自己操作 就默认自己门店
            Branch operBranchObj = BranchBiz.Proxy.Load(Sess.User.OperBranchId);
            // For operators whose branch Property is "8" or "6", the branch list is replaced by
            // their own branch.
            if (operBranchObj.Property == "8" || operBranchObj.Property == "6")
            {
                entity.BranchId = Sess.User.OperBranchId;
            }

            // Runs last, so unrestricted sheets (flag "0") always send an empty branch list, even
            // after the step above.
            if (entity.SuperBranchGrantFlag == "0")
            {
                entity.BranchId = string.Empty;
            }
            return entity;
        }

        protected override void OnNewEntity(Model.BaseInfo.AutoPriceAdjust entity)
        {
            entity.OperDate = DateTime.Now;
            // OperBranchId is taken from OrganNo, not from the user's OperBranchId.
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.StartDate = entity.OperDate;
            // Validity defaults to one month, e.g. a sheet created on the 15th ends on the 15th of
            // the next month.
            entity.EndDate = entity.OperDate.AddMonths(1);
            entity.SuperBranchGrantFlag = "0";
            // The flag becomes "1" (branch-restricted) when the operator branch property is not
            // "0" and the user's SuperGrantFlag is not "1"; otherwise it is "0".
            entity.SuperBranchGrantFlag = Sess.User.OperBranchProperty != "0" && Sess.User.SuperGrantFlag != "1" ? "1" : "0";
        }

        protected override dynamic OnLoadPage(Model.BaseInfo.AutoPriceAdjust entity)
        {
            // Hands the user's SuperGrantFlag to the edit page.
            return new
            {
                SuperGrantFlag = Sess.User.SuperGrantFlag
            };
        }

        protected override void OnSaveEntity(Model.BaseInfo.AutoPriceAdjust entity)
        {
            if (entity.IsNewEntity)
            {
                // New sheets take a number from GetSheetNo using prefix "IU" and the organ number,
                // and a null branch list becomes empty.
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("IU", Sess.User.OrganNo);
                entity.Type = "IU";
                entity.BranchId = entity.BranchId ?? string.Empty;
            }
            if (!string.IsNullOrEmpty(entity.BranchId))
            {
                // Normalises to semicolon separators with exactly one trailing semicolon:
                // "001,002" gives "001;002;" and "001;;" gives "001;".
                entity.BranchId = entity.BranchId.Replace(",", ";").TrimEnd(';') + ";";
            }
        }

        protected override PelmeRa.Web.Models.ObjResult OnValidate(Model.BaseInfo.AutoPriceAdjust entity)
        {
            // Status 0 means rejection; each check returns early with its message, and only
            // passing all of them sets Status 1.
            PelmeRa.Web.Models.ObjResult objResult = new PelmeRa.Web.Models.ObjResult() { Status = 0, Msg = "" };
            //判断明细
            if (entity.Details.Count <= 0)
            {
                objResult.Msg = "单据没有明细，不能保存。";
                return objResult;
            }

            // Both dates go through "yyyy-MM-dd" to drop the time of day, so a start of today at
            // any hour passes the not-before-today check.
            DateTime startDate = BaseUtil.VarToDate(entity.StartDate.ToString("yyyy-MM-dd"));
            DateTime endDate = BaseUtil.VarToDate(entity.EndDate.ToString("yyyy-MM-dd"));

            //判断起始结束时间
            if (DateTime.Compare(startDate, BaseUtil.VarToDate(DateTime.Now.ToString("yyyy-MM-dd"))) < 0)
            {
                objResult.Msg = "起始日期不能小于今天。";
                return objResult;
            }
            if (DateTime.Compare(endDate, startDate) < 0)
            {
                objResult.Msg = "结束日期不能小于起始日期。";
                return objResult;
            }

            //判断机构列表长度
            if (!string.IsNullOrEmpty(entity.BranchId) && !GalvaVio.Web.WebUI.LenValidate(entity.BranchId, 4000))
            {
                objResult.Msg = "机构列表长度不能超过4000位字符。";
                return objResult;
            }

            Branch branchObj = BranchBiz.Proxy.Load(Sess.User.OperBranchId);
            if (branchObj.Property == "8" || branchObj.Property == "6")
            {
                if (!string.IsNullOrEmpty(entity.BranchId))
                {
                    // The list must hold only the operator's own branch: "S01;" splits to
                    // ["S01",""], count 2, and passes; "S01;S02;" gives 3 parts and is rejected.
                    List<string> branchList = entity.BranchId.Split(';').ToList<string>();
                    if (branchList.Count > 2 || branchList.ElementAt(0) != Sess.User.OperBranchId.Trim())
                    {
                        objResult.Msg = "加盟店用户只能调自己门店的商品价格。";
                        return objResult;
                    }
                }
            }

            objResult.Status = 1;
            return objResult;
        }

        protected override Models.ObjResult OnApprove(string id)
        {
            Models.ObjResult objResult = new Models.ObjResult();
            // Loads through base.LoadEntity, skipping this class's LoadEntity override, so the
            // branch list is validated as stored.
            var entity = base.LoadEntity(id);
            objResult = OnValidate(entity);
            if (objResult.Status == 0)
            {
                // On approval a validation failure is raised as an exception rather than returned
                // as a Status 0 result.
                throw new Exception(objResult.Msg);
            }

            Bll.EntityBiz<AutoPriceAdjustBiz, AutoPriceAdjust>.Proxy.Approve(id, true, Sess.User.ID);
            objResult.Status = 1;
            return objResult;
        }

        protected override Models.ObjResult OnStop(string id, string cancelReason)
        {
            Models.ObjResult objResult = new Models.ObjResult() { Status = 0, Msg = "" };
            string err = "";
            // OrderStop reports failure through err; an empty err counts as success.
            Bll.EntityBiz<AutoPriceAdjustBiz, AutoPriceAdjust>.Proxy.OrderStop(id, Sess.User.ID, cancelReason, ref err);
            if (string.IsNullOrEmpty(err))
            {
                objResult.Status = 1;//调用成功
            }
            else
            {
                objResult.Msg = err;
            }
            return objResult;
        }

        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string id = queryParam.Id;
            string sheetType = param.SheetType;
            DataTable dt = this.GetTable();
            // Ids of two characters or fewer are refused with a message instead of being looked
            // up.
            if (id.Length > 2)
            {
                return GetItemBySheetType(dt, sheetType, id, param);
            }
            else
            {
                return new Models.ObjResult
                {
                    Msg = "非条码查询框!"
                };
            }
        }

        protected PelmeRa.Web.Models.ObjResult GetItemBySheetType(DataTable dt, string sheetType, string id, dynamic param)
        {
            string branchId = param.BranchId;
            // The id may hold several barcodes separated by ';', each looked up on its own; a
            // failed lookup appends its error text and adds no row.
            var ids = id.Split(';');
            StringBuilder strErr = new StringBuilder();
            foreach (var barcode in ids)
            {
                var errorMsg = "";
                var item = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc("PA", Sess.User.ID, Sess.User.OperBranchId, branchId,
                    "", "", "", barcode, null, 0, out errorMsg);
                if (!string.IsNullOrEmpty(errorMsg) && errorMsg != "")
                {
                    strErr.Append(errorMsg);
                    continue;
                }
                // Successful lookups add a row with fixed default text for price base and
                // rounding; the other columns stay unset.
                var row = dt.NewRow();
                row["ItemId"] = item.Id;
                row["Barcode"] = item.Barcode;
                row["ItemName"] = item.Name;
                row["PriceBase"] = "最新进价";
                row["Rounding"] = "1";
                row["RoundingName"] = "四舍五入";
                dt.Rows.Add(row);
            }
            return new Models.ObjResult
            {
                Msg = strErr.ToString(),
                Data = dt
            };
        }

        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            string branchId = obj.Param.BranchId;
            var searchStr = @"<?xml version='1.0' encoding='utf-16'?> 
                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams ep = new EntityParams();
            // Paging for the item procedure is fixed at index 0 with page size 1.
            ep.PagerInfo = new PagerInfo
            {
                ActiveIndex = 0,
                PageSize = 1
            };
            ep.SqlFilter = searchStr;
            // Parameters start from an empty SelectItemParams decoded from the XML above, then are
            // filled in field by field.
            SelectItemParams param1 = StrUtil.DecodeParams(ep.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            param1.SheetType = "IU";
            param1.OperId = Sess.User.ID;
            param1.OperBranchId = Sess.User.OperBranchId;
            // When the passed branch list splits into exactly two parts (one branch plus its
            // trailing ';'), the operator's own branch is used as BranchId.
            if (!string.IsNullOrEmpty(branchId) && branchId.Split(';').ToList().Count == 2)
                param1.BranchId = Sess.User.OperBranchId;
            string query = obj.QueryParam.FieldValue;
            DataTable dt = EntityBiz<ItemBiz, Item>.Proxy.GetItemIdBarcode(query, false);
            // Exactly one match from GetItemIdBarcode narrows the search to that barcode;
            // otherwise the condition comes from Share.GetValueToSql on the typed text.
            if (dt.Rows.Count == 1)
            {
                param1.SQL = string.Format(" and Item.Barcode = '{0}'", dt.Rows[0]["Barcode"]);
            }
            else
            {
                param1.SQL = Share.GetValueToSql(query, "cb");
            }
            if (dt.Rows.Count > 0)
            {
                // A matched row whose flag is "1" overrides both conditions above, pinning the
                // search to its id and barcode.
                var rows = dt.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                if (rows.Count > 0)
                {
                    param1.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", rows[0]["Id"], rows[0]["Barcode"]);
                }
            }
            return EntityBiz<ItemBiz, Item>.Proxy.ListItemByProc(ep.PagerInfo, param1);
        }

        protected DataTable GetTable()
        {
            // Defines the detail columns sent to the page; GetItemBySheetType fills only some of
            // them.
            return new DataTable()
            {
                Columns = 
                {
                    "ItemId",
                    "Barcode",
                    "ItemName",
                    "PriceOptionsName",
                    "PriceBase",
                    "CalSymbolName",
                    "NumberValue",
                    "Rounding",
                    "RoundingName",
                    "DecimalPlaceName"
                }
            };
        }
    }
}
