/*
 * Backs the points-exchange sheet page by overriding hooks of
 * SheetPageController<IntegralExChange>. It builds the list query filter, fills defaults on new
 * sheets, and on save assigns the sheet number, tax rates and total points. Before saving it
 * checks the member's points balance, per-item exchange limits and live stock. The picker and
 * import helpers build detail rows in a DataTable. Rows come either from per-item lookups
 * (PlanFlag "0") or from exchange plan rows (PlanFlag "1"), and duplicates are skipped. Two HTTP
 * GET actions return item stock and a branch flag for the page script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ZalvoRa.Core;
using System.Web.Mvc;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Web.Models;
using LanteTec.Model;
using System.Web.Http;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalvaVio.Web;
using PelmeRa.Web.Controllers;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Bll.Vip;
using PelmeRa.Model.Vip;
using LanteTec.Bll;

namespace PelmeRa.Web.Controllers.Vip
{
    using Stock = PelmeRa.Model.Stock;
    public class IntegralExChangeController : SheetPageController<IntegralExChange>
    {
        protected override string GetFuncId() { return "0687"; }
        /// <summary>
        /// Turns the list page's JSON query object into a SQL condition on alias "a". It starts as
        /// an always-true " 1 = 1 ", so the result stays valid when obj is null or has no
        /// recognised keys.
        /// </summary>
        protected override string OnSqlFilter(object obj)
        {
            string sqlFilter = " 1 = 1 ";
            if (obj != null)
            {
                string operDateFrom = "";
                string operDateTo = "";
                // The two date keys are only collected here and applied once after the loop. Id,
                // OperId and ApproveFlag get their own match types. Any other key is used as a
                // column name.
                foreach (var pair in (JObject)obj)
                {
                    if (pair.Key == "OperDateFrom")
                    {
                        operDateFrom = pair.Value.ToString();
                    }
                    else if (pair.Key == "OperDateTo")
                    {
                        operDateTo = pair.Value.ToString();
                    }
                    else if (pair.Key == "Id")
                    {
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a.Id", BaseUtil.VarToStr(pair.Value));
                    }
                    else if (pair.Key == "OperId")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.OperId", BaseUtil.VarToStr(pair.Value));
                    }
                    else if (pair.Key == "ApproveFlag")
                    {
                        SqlUtil.AndQSame(ref sqlFilter, "a.ApproveFlag", BaseUtil.VarToStr(pair.Value));
                    }
                    else if (Regex.IsMatch(pair.Key, "^[A-Za-z0-9_]+$"))
                    {
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + pair.Key, BaseUtil.VarToStr(pair.Value));
                    }
                }
                // A missing bound falls back to a fixed early start date or to ten years after
                // today. With neither key given, the range still covers every sheet dated between
                // those two bounds.
                DateTime operDateFromDate = string.IsNullOrEmpty(operDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(operDateFrom);
                DateTime operDateToDate = string.IsNullOrEmpty(operDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(operDateTo);
                // Applied whenever obj is non-null, even if no date key was sent, so the defaults
                // above always restrict the result.
                SqlUtil.AndQSmallDate(ref sqlFilter, "a.operDate", operDateFromDate.ToString("yyyy-MM-dd"), operDateToDate.ToString("yyyy-MM-dd"));
            }
            return sqlFilter;
        }
        /// <summary>
        /// Hands the user's default sheet query day range to the list page script.
        /// </summary>
        protected override object OnLoadListPage()
        {
            string days_begin = user.SheetQueryDaysBegin;
            string days_end = user.SheetQueryDaysEnd;
            return new { days_begin, days_end };
        }
        protected override object OnLoadPage(IntegralExChange entity)
        {
            // The page receives the negative-stock alert setting value as "other".
            // displayCostPrice is true only when the cost calculation mode system value is "0",
            // with "0" passed as the fallback.
            SysSetting negativeAlert = EntityBiz<SysSettingBiz, SysSetting>.Proxy.LoadByKey("System_Stock_NegativeAlert", Sess.User.OrganNo);
            bool displayCostPrice = DataBiz<MiscBiz>.Proxy.GetSystemValue("System_Cost_Calculation_Mode", "0") == "0";
            return new { other = negativeAlert.Value, displayCostPrice = displayCostPrice };
        }

        /// <summary>
        /// A new sheet is stamped with the session user as operator and branch, and with the
        /// current time. PlanFlag "0" marks item-based details, the same value the item lookup rows
        /// carry.
        /// </summary>
        protected override void OnNewEntity(IntegralExChange entity)
        {
            entity.OperDate = DateTime.Now;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.PlanFlag = "0";
        }
        protected override void OnLoadEntity(IntegralExChange entity)
        {
            base.OnLoadEntity(entity);
        }
        protected override void OnSaveEntity(IntegralExChange entity)
        {
            // Only a new sheet draws a sheet number with the "VD" prefix for the user's
            // organisation. A resaved sheet keeps its existing Id and Type.
            if (entity.IsNewEntity)
            {
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("VD", Sess.User.OrganNo);
                entity.Type = "VD";
            }
            // Sales and input tax rates are refreshed per detail line from the item master only
            // for item-based sheets. Each ForEach does one lookup per line.
            if (entity.PlanFlag == "0")
            {
                entity.Details.ForEach(t => t.TaxRate = EntityBiz<ItemBiz, Item>.Proxy.GetSalesTaxRateByItemId(t.ItemId));
                entity.Details.ForEach(t => t.InTaxRate = EntityBiz<ItemBiz, Item>.Proxy.GetTaxRateByItemId(t.ItemId));
            }
            // Sheet total is the sum of the line TotalIntegral values. Empty details are rejected
            // by OnValidate.
            entity.TotalIntegral = entity.Details.Select(i => i.TotalIntegral).Sum();
        }
        /// <summary>
        /// Returns Status 0 with the first failing message. The exceptions are the stock checks,
        /// whose messages accumulate over all lines. Status 1 is set only when no message was
        /// produced.
        /// </summary>
        protected override ObjResult OnValidate(IntegralExChange entity)
        {
            ObjResult o = new ObjResult() { Status = 0, Msg = "" };
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                o.Msg = "备注长度不能超过100位字符（50个汉字）！";
                return o;
            }
            if (entity.Details.Count == 0)
            {
                o.Msg = "单据明细不能为空！";
                return o;
            }
            VipM vipInfo = EntityBiz<VipMBiz, VipM>.Proxy.Load(entity.VipId);
            if (vipInfo == null)
            {
                o.Msg = "会员不存在。";
                return o;
            }
            // Required points are Integral × ItemQty per line, not the stored TotalIntegral. For
            // example, 2 × 50 plus 1 × 30 gives 130, which is rejected only if it exceeds the
            // member's current balance. An equal balance passes.
            if (entity.Details.Sum(i => Convert.ToDouble(i.Integral * i.ItemQty)) > vipInfo.Integral)
            {
                o.Msg = "当前会员积分[" + vipInfo.Integral + "]不足，不能兑换。";
                return o;
            }

            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                o.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return o;
            }

            string branchId = entity.BranchId;
            var branch = EntityBiz<BranchBiz, Branch>.Proxy.Load(branchId);

            foreach (var t in entity.Details)
            {
                if (entity.PlanFlag == "0")
                {
                    // A per-item limit applies only when LimitQty is non-zero, compared by
                    // BaseUtil.Dequal at precision 4. Plan rows built below carry LimitQty 0.
                    if (!BaseUtil.Dequal(t.LimitQty, 0,4))
                    {
                        var table = EntityBiz<GiftExChangePlanManageBiz, GiftExChangePlanManage>.Proxy.GetVipOnGiftNumberHasExchange(entity.BranchId, entity.VipId, t.ItemId, t.Barcode);
                        if (table != null && table.Rows.Count > 0)
                        {
                            // Only the first row's ItemQty is taken as the quantity already
                            // exchanged. Example: limit 5 and 3 already exchanged; a line of 3
                            // gives 6 > 5 and is rejected, while a line of 2 passes.
                            double itemQty = BaseUtil.VarToFloat(table.Rows[0]["ItemQty"], 3);
                            if (t.ItemQty + itemQty > t.LimitQty)
                            {
                                o.Msg = "该会员兑换此商品" + t.ItemName + "的数量不得超过兑换上限数量";
                                return o;
                            }
                        }
                    }
                }
                // Stock is checked for every PlanFlag other than "1", which includes "0".
                if (entity.PlanFlag != "1")
                {
                    var item = EntityBiz<ItemBiz, Item>.Proxy.Load(t.ItemId);
                    if (item.StockFlag)
                    {
                        // A live stock query runs only for stock-managed items whose
                        // negative-stock mode for this branch returns "2".
                        if (DataBiz<MiscBiz>.Proxy.GetStockNegative("", branchId, t.ItemId) == "2")
                        {
                            // 实时检查库存
                            List<ItemIdAndQty> itemQtys = new List<ItemIdAndQty>();
                            // The list holds every detail line of the sheet, not just the current
                            // one. It is rebuilt and encoded with root "IList" for each qualifying
                            // line.
                            foreach (var entry in entity.Details)
                            {
                                ItemIdAndQty tmp = new ItemIdAndQty();
                                tmp.ItemId =BaseUtil.VarToStr(entry.ItemId);
                                tmp.ActualQty = BaseUtil.VarToFloat(entry.ItemQty);
                                itemQtys.Add(tmp);
                            }
                            string para = StrUtil.EncodeParamsAddRoot(itemQtys, "IList");
                            int nothaveqty = 0;
                            string message = "";
                            if (DataBiz<MiscBiz>.Proxy.GetNoStockFlag(entity.BranchId, item.Id, para, ref nothaveqty, ref message))
                            {
                                // Messages are appended, so several short-stock lines produce one
                                // combined message.
                                o.Msg += message;
                            }
                        }
                    }
                }
            }
            // Any message gathered in the loop fails validation with Status 0.
            if (!String.IsNullOrEmpty(o.Msg)) return o;
            o.Status = 1;
            return o;
        }
        protected override ObjResult OnApprove(string id)
        {           
            ObjResult o = new ObjResult();
            // The approval is recorded under the session user. Status 1 is set once the call
            // returns without throwing.
            EntityBiz<IntegralExChangeBiz, IntegralExChange>.Proxy.Approve(id, true, Sess.User.ID);
            o.Status = 1;
            return o;
        }
        /// <summary>
        /// Id comes from the query part. SheetType, BranchId and IsEnable come from param, and
        /// IsEnable acts as the gift type: "1" selects plan rows. A fresh empty table is used, so
        /// duplicates are only filtered within this one request.
        /// </summary>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string id = queryParam.Id;
            string sheetType = param.SheetType;
            string giftType = param.IsEnable;
            string branchId = param.BranchId;
            DataTable dt = GetTable();
            return GetItemBySheetType(dt, sheetType, id, param, giftType, branchId);
        }
        #region B/S导入赠品界面
        /// <summary>
        /// 根据单据类型, 加载商品
        /// </summary>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            // The picker supplies rows only for item-based sheets. For any other PlanFlag it
            // returns null.
            string planFlag = obj.Param.PlanFlag;
            if (planFlag == "0")
            {
                // VipId and BranchId arrive encoded and are decoded before use.
                string VipId = BaseUtil.DecodeKeyAsStr(BaseUtil.VarToStr(obj.Param.VipId));
                string BranchId = BaseUtil.DecodeKeyAsStr(BaseUtil.VarToStr(obj.Param.BranchId));
                // Decoding an empty SelectItemParams document yields a params object with default
                // values, which is then filled in below.
                string xml = @"<?xml version='1.0' encoding='utf-16'?> 
                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
                EntityParams q = new EntityParams();
                // The pager requests page 0 with a page size of 1 from ListItemByProc.
                q.PagerInfo = new PagerInfo() { ActiveIndex = 0, PageSize = 1 };
                q.SqlFilter = xml;
                SelectItemParams p = StrUtil.DecodeParams(q.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;

                p.SheetType = "VD";
                p.OperId = Sess.User.ID;
                p.OperBranchId = Sess.User.OperBranchId;
                p.BranchId = BranchId;
                // Empty when VipId is empty or no member matches.
                p.VipClsId = GetVipClsId(VipId);


                string barcode = obj.QueryParam.FieldValue;
                p.SQL = Share.GetValueToSql(barcode, "");
                DataTable data = EntityBiz<ItemBiz, Item>.Proxy.GetItemIdBarcode(barcode, false, "", "");
                // An exact single match pins the query to that item Id, with single quotes
                // doubled. Otherwise the typed value is turned into a search condition using the
                // "cb" mode.
                if (data.Rows.Count == 1)
                {
                    p.SQL = string.Format(" and Item.Id = '{0}' ", data.Rows[0]["Id"].ToString().Replace("'", "''"));
                    p.ItemId = data.Rows[0]["Id"].ToString();
                    p.Barcode = data.Rows[0]["Barcode"].ToString();
                }
                else
                {
                    p.SQL = Share.GetValueToSql(barcode, "cb");
                }
                // A row whose flag is "1" overrides either branch. The first such row wins, and
                // the supplier restriction is cleared.
                if (data.Rows.Count > 0)
                {
                    List<DataRow> li = data.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                    if (li.Count > 0)
                    {
                        p.SQL = string.Format(" and Item.Id = '{0}' ", li[0]["Id"].ToString().Replace("'", "''"));
                        p.Barcode = li[0]["Barcode"].ToString();
                        p.SupplierId = null;
                    }
                }
                return EntityBiz<ItemBiz, Item>.Proxy.ListItemByProc(q.PagerInfo, p);
            }
            return null;
        }
        /// <summary>
        /// 根据单据类型, 获取商品
        /// </summary>
        protected DataTable GetItemBySheetTypeImport(DataTable dt, string sheetType, string strItem, dynamic param)
        {
            string branchId = BaseUtil.VarToStr(param.BranchId);
            string VipClsId = param.VipClsId;
            //分割商品字符串[strItem]
            foreach (var id in strItem.Split(';'))
            {
                var arr = id.Split('#');
                string itemId = "";
                string barcode = "";
                if (arr.Count() > 1)
                {
                    itemId = arr.ElementAt(0);
                    barcode = arr.ElementAt(1);
                }
                ItemProc ip = new ItemProc();
                string msg = "";
                ip = EntityBiz<ItemBiz, Item>.Proxy.SelectItemByProc("VD", Sess.User.ID, Sess.User.OperBranchId, branchId, null, null, null, itemId, "0", 0, VipClsId, out msg, barcode);
                if (!string.IsNullOrEmpty(msg) && msg != "")
                {
                    // Items the lookup rejects are skipped without reporting the message.
                    continue;
                }
                if (!IsExistProductForItem(dt, ip.Id, ip.Barcode))
                {
                    DataRow dr = dt.NewRow();
                    dr["ItemId"] = ip.Id;
                    dr["Barcode"] = ip.Barcode;  //条码
                    dr["ItemName"] = ip.Name;           //商品名称
                    dr["UnitId"] = ip.UnitId;
                    dr["UnitName"] = ip.UnitName;
                    dr["Size"] = ip.Size;
                    dr["ItemQty"] = ip.ItemQty;
                    dr["LimitQty"] = ip.LimitQty;
                    dr["ItemOnPlanQty"] = ip.ItemQty;
                    dr["Integral"] = ip.Integral;
                    // ItemOnPlanQty equals ItemQty here, so TotalIntegral works out to the
                    // per-unit Integral. For example, 2 × 50 / 2 = 50.
                    dr["TotalIntegral"] =BaseUtil.VarToFloat(dr["ItemQty"])*BaseUtil.VarToFloat(dr["Integral"])/BaseUtil.VarToFloat(dr["ItemOnPlanQty"]);
                    dr["ShelfLife"] = ip.ShelfLife;
                    dr["ProductionDate"] = System.DBNull.Value;
                    dr["ValidDate"] = System.DBNull.Value;
                    dr["PlanFlag"] = "0";
                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }
        /// <summary>
        /// Rows match on both ItemId and Barcode, and rows marked Deleted are ignored. A null or
        /// empty table gives false.
        /// </summary>
        private bool IsExistProductForItem(DataTable dt, string ItemId, string Barcode)
        {
            bool isExist = false;
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr.RowState == DataRowState.Deleted)
                        continue;
                    if (dr["ItemId"].ToString() == ItemId && dr["Barcode"].ToString() == Barcode)
                    {
                        isExist = true;
                        break;
                    }
                }
            }
            return isExist;
        }
        /// <summary>
        /// Matches on ItemId alone, because plan rows are added with an empty barcode.
        /// </summary>
        private bool IsExistProduct(DataTable dt, string ItemId)
        {
            bool isExist = false;
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr.RowState == DataRowState.Deleted)
                        continue;
                    if (dr["ItemId"].ToString() == ItemId)
                    {
                        isExist = true;
                        break;
                    }
                }
            }
            return isExist;
        }
        /// <summary>
        /// 根据单据类型, 获取商品
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string id, dynamic param, string GiftType, string BranchId)
        {
            ObjResult result = new ObjResult();
            string VipId = param.VipId;
            string branchId = param.BranchId;
            string VipClsId = param.VipClsId;
            //分割商品字符串[strItem]
            foreach (var id_item in id.Split(';'))
            {
                if (id_item != null && id_item.Length > 0)
                {
                    if (GiftType != "1")
                    {
                        // The item part is everything before the last '$' when that '$' is past
                        // position 0. The quantity is the text after it, or "0". For example,
                        // "A01#690$3" gives "A01#690" and 3.
                        string item_tem = (id_item.LastIndexOf('$') > 0 ? id_item.Substring(0, id_item.LastIndexOf('$')) : id_item.Trim());
                        double itemQty = BaseUtil.VarToFloat(id_item.LastIndexOf('$') > 0 ? id_item.Substring(id_item.LastIndexOf('$') + 1) : "0");
                        var arr = item_tem.Split('#');
                        string itemId = "";
                        string barcode = "";
                        if (arr.Count() > 1)
                        {
                            itemId = arr.ElementAt(0);
                            barcode = arr.ElementAt(1);
                        }
                        ItemProc ip = new ItemProc();
                        string msg = "";
                        ip = EntityBiz<ItemBiz, Item>.Proxy.SelectItemByProc("VD", Sess.User.ID, Sess.User.OperBranchId, BranchId, null, null, null, itemId, "0", 0, VipClsId, out msg, barcode);
                        if (!string.IsNullOrEmpty(msg) && msg != "")
                        {
                            result.Msg = msg;
                        }
                        else
                        {
                            if (!IsExistProductForItem(dt, ip.Id, ip.Barcode))
                            {
                                DataRow dr = dt.NewRow();
                                dr["ItemId"] = ip.Id;
                                dr["Barcode"] = ip.Barcode;  //条码
                                dr["ItemName"] = ip.Name;           //商品名称
                                dr["UnitId"] = ip.UnitId;
                                dr["UnitName"] = ip.UnitName;
                                dr["Size"] = ip.Size;
                                // A quantity of zero takes the lookup's ItemQty instead.
                                // TotalIntegral then scales by the ratio: a requested 3 against a
                                // lookup qty of 2 at 50 points gives 3 × 50 / 2 = 75.
                                dr["ItemQty"] = BaseUtil.Dequal(itemQty, 0,4) ? ip.ItemQty : itemQty;
                                dr["LimitQty"] = ip.LimitQty;
                                dr["ItemOnPlanQty"] = ip.ItemQty;
                                dr["Integral"] = ip.Integral;
                                dr["TotalIntegral"] = BaseUtil.VarToFloat(dr["ItemQty"]) * BaseUtil.VarToFloat(dr["Integral"]) / BaseUtil.VarToFloat(dr["ItemOnPlanQty"]);
                                dr["ShelfLife"] = ip.ShelfLife;
                                dr["ProductionDate"] = System.DBNull.Value;
                                dr["ValidDate"] = System.DBNull.Value;
                                dr["PlanFlag"] = "0";
                                dt.Rows.Add(dr);
                            }
                        }
                    }
                    else
                    {
                        // Plan mode works on the whole id string, not the current token. Quotes
                        // and parentheses are stripped, tokens are split, and each one is cut
                        // before '#' and '$' into a quoted list. For example, "A#1$2;B#2" becomes
                        // "('A','B')". This repeats once per token, and IsExistProduct keeps the
                        // rows unique.
                        string item_tem = id.Replace(";", "','").Replace("'","").Replace("(","").Replace(")","");
                        string[] itemarray = item_tem.Split(',');
                        string Item = "";
                        foreach (var temp in itemarray)
                        {
                            Item += "'" + temp.Split('#')[0].Split('$')[0] + "'" + ",";
                        }
                        item_tem = "(" + Item.TrimEnd(',') + ")";
                        DataTable tempTable = EntityBiz<GiftExChangePlanManageBiz, GiftExChangePlanManage>.Proxy.GetGiftExChangePlanManageItem(BranchId, item_tem, VipClsId, "1");
                        for (int i = 0; i < tempTable.Rows.Count; i++)
                        {
                            DataRow rows = tempTable.Rows[i];
                            if (!IsExistProduct(dt, rows["ItemId"].ToString()))
                            {
                                DataRow dr = dt.NewRow();
                                dr["ItemId"] = rows["ItemId"].ToString();
                                dr["Barcode"] = "";  //条码
                                dr["ItemName"] = rows["Name"].ToString();           //商品名称
                                dr["UnitId"] = "";
                                dr["UnitName"] = rows["OptionName"].ToString();
                                dr["Size"] = "";
                                dr["Integral"] = rows["Integral"].ToString();
                                // Plan rows always have quantity 1, plan quantity 1 and limit 0,
                                // so TotalIntegral equals Integral. The plan's begin and end dates
                                // fill ProductionDate and ValidDate as yyyy-MM-dd text.
                                dr["ItemQty"] = 1; 
                                dr["ItemOnPlanQty"] = 1; 
                                dr["LimitQty"] = 0; 
                                dr["TotalIntegral"] = BaseUtil.VarToFloat(dr["ItemQty"]) * BaseUtil.VarToFloat(dr["Integral"]) / 1;
                                dr["ShelfLife"] = 0;
                                dr["ProductionDate"] = BaseUtil.VarToDate(rows["BeginDate"]).ToString("yyyy-MM-dd");
                                dr["ValidDate"] = BaseUtil.VarToDate(rows["EndDate"]).ToString("yyyy-MM-dd");
                                dr["PlanFlag"] = "1";
                                dt.Rows.Add(dr);
                            }
                        }
                    }
                }
            }
            result.Data = dt;
            return result;
        }


        /// <summary>
        /// Returns the member's class id for the trimmed id, or an empty string when id is empty or
        /// no member is found.
        /// </summary>
        public static string GetVipClsId(string id)
        {
            string vipClsId = "";
            if (id != "")
            {
                VipM vip = EntityBiz<VipMBiz, VipM>.Proxy.Load(id.Trim());
                if (vip != null)
                    vipClsId = vip.VipClsId;
            }
            return vipClsId;
        }
        /// <summary>
        /// Columns are added by name only, so each one is a string column. Rows written as
        /// "Barcode" resolve to the "barcode" column through DataTable's case-insensitive fallback
        /// lookup.
        /// </summary>
        private DataTable GetTable()
        {
            return new DataTable
            {
                Columns ={
                            "ItemId","barcode","ItemName","UnitId","UnitName","Size","ItemQty","ItemOnPlanQty","Integral","TotalIntegral","ShelfLife","ProductionDate","ValidDate","UnitFactor","PlanFlag","LimitQty"
                        }
            };
        }
        #endregion

        /// <summary>
        /// Reports whether the item is stock-managed and its stock at the branch, with 0 when no
        /// stock record exists.
        /// </summary>
        [System.Web.Http.HttpGet]
        public object GetBranchItemStock(string branchId, string itemId)
        {
            var item = EntityBiz<ItemBiz, Item>.Proxy.Load(itemId);
            var stock = EntityBiz<StockBiz, Stock>.Proxy.LoadByItemBranch(itemId, branchId);
            return new { StockFlag = item.StockFlag, ItemStock = stock == null ? 0 : stock.StockQty };
        }
        [System.Web.Http.HttpGet]
        public string GetBranchOtherFlag(string branchId)
        {
            return DataBiz<MiscBiz>.Proxy.GetOther(branchId);
        }
    }
}
