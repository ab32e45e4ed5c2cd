/*
 * Serves the web sheet for the "CQ" clearance stocktaking document: list filtering, new-sheet
 * defaults, numbering on save, validation, approval, and building detail rows. OnSqlFilter turns a
 * JSON query object into a SQL WHERE fragment and then adds the user's multi-stage approval
 * restriction. OnGetDataById and AddNeglectDetail both start from the empty table built by
 * GetTable. They fill one row per item with quantities, stock-based balances and amounts. Per-item
 * warnings from ItemByProc are gathered into the result message rather than stopping the batch.
 * cb_InitializeDataSource feeds the item lookup box, narrowing to one barcode when the typed text
 * matches exactly one item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Http;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;
using GalvaVio;
using PelmeRa.Web.Controllers.Stock;
using ZalvoRa.Core;
using GalvaVio.Web;

namespace PelmeRa.Web.Controllers.Stock
{
    /// <summary>
    /// 商品清仓快速盘点 控制器
    /// </summary>
    public partial class ClearOutStocktakingController : SheetPageController<Model.ClearOutStocktaking>
    {
        /// <summary>
        /// 返回 本功能模块所用的功能ID，用来和权限管理交互
        /// </summary>
        /// <returns></returns>
        protected override string GetFuncId()
        {
            return "0816";
        }

        /// <summary>
        /// 第二个重载
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override string OnSqlFilter(dynamic obj)
        {
            // Starts as an always-true condition, so the helpers, which append to it by reference,
            // always have a valid base.
            string SqlFilter = " 1=1 ";
            if (obj != null)
            {
                // The date bounds are only collected inside the loop and applied once afterwards,
                // so a range is added even when only one bound, or neither, was sent.
                string OperDateFrom = "", OperDateTo = "";
                // Keys are compared case-sensitively, so "operDateFrom" would fall through to the
                // column-name branch. A non-JObject argument throws InvalidCastException at this
                // cast.
                foreach (var it in (Newtonsoft.Json.Linq.JObject)(obj))
                {
                    if (it.Key == "OperDateFrom")
                    {
                        OperDateFrom = it.Value.ToString();
                    }
                    else if (it.Key == "OperDateTo")
                    {
                        OperDateTo = it.Value.ToString();
                    }
                    else if (it.Key == "Id")
                    {
                        // Id uses the like-style helper, while BranchId, OperId and ApproveFlag
                        // below use the exact-match helper.
                        SqlUtil.AndQDoubleLike(ref SqlFilter, "a.Id", BaseUtil.VarToStr(it.Value));
                    }
                    else if (it.Key == "BranchId")
                    {
                        SqlUtil.AndQSame(ref SqlFilter, "a.BranchId", BaseUtil.VarToStr(it.Value));
                    }
                    else if (it.Key == "OperId")
                    {
                        SqlUtil.AndQSame(ref SqlFilter, "a.OperId", BaseUtil.VarToStr(it.Value));
                    }
                    else if (it.Key == "ApproveFlag")
                    { SqlUtil.AndQSame(ref SqlFilter, "a.ApproveFlag", BaseUtil.VarToStr(it.Value)); }
                    else if (IsColumnName(it.Key))
                    {
                        // Any other key becomes a column of alias "a", but only when IsColumnName
                        // accepts it, because the key text is placed into the SQL as is.
                        SqlUtil.AndQDoubleLike(ref SqlFilter, "a." + it.Key, BaseUtil.VarToStr(it.Value));
                    }
                }
                //处理区间字段过滤
                DateTime dateFrom = String.IsNullOrEmpty(OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom);
                // A missing lower bound becomes 2000-01-01 and a missing upper bound becomes today
                // plus ten years. With neither sent, the range on a.operDate runs from 2000-01-01
                // to a date ten years ahead.
                DateTime dateTo = String.IsNullOrEmpty(OperDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(OperDateTo);
                SqlUtil.AndQSmallDate(ref SqlFilter, "a.operDate", dateFrom.ToString("yyyy-MM-dd"), dateTo.ToString("yyyy-MM-dd"));
            }
            // Added even when obj is null, so the approval restriction for this entity type and
            // user applies to every list query.
            string permitSql = EntityBiz<MultiStageApproveSetupBiz, MultiStageApproveSetup>
                .Proxy.GetOrderMultiSQL(this.EntityType, Sess.User.ID);
            SqlFilter += permitSql;
            return SqlFilter;
        }

        /// <summary>
        /// Accepts only a leading letter or underscore followed by letters, digits or underscores.
        /// "Memo" and "_x1" pass; "1abc", "a.Id", "a b" and "" fail.
        /// </summary>
        private static bool IsColumnName(string name)
        {
            if (string.IsNullOrEmpty(name) || !(char.IsLetter(name[0]) || name[0] == '_'))
                return false;
            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c) && c != '_')
                    return false;
            }
            return true;
        }


        /// <summary>
        /// 列表查询初始化方法，这里可以初始化查询条件默认值等，由in接口参数传入的内容通过in["keyid"]方式获取.
        /// </summary>
        /// <returns></returns>
        protected override dynamic OnLoadListPage()
        {
            // The default list date range comes from the current user's sheet query settings.
            var OperDateFrom = user.SheetQueryDaysBegin;
            var OperDateTo = user.SheetQueryDaysEnd;
            return new { OperDateFrom, OperDateTo };
        }

        protected override dynamic OnLoadPage(Model.ClearOutStocktaking entity)
        {
            // Items with ClearoutFlag "1" are handed to the page together with the user's
            // cost-hiding flag.
            var tb = EntityBiz<ItemBiz, Item>.Proxy.GetListItembyParam("ClearoutFlag", "1");

            return new { Cost = Sess.User.HideCostPriceFlag, Items = tb };


        }
        /// <summary>
        /// 在派生类重载本方法，用以定制新建实体时的默认行为
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnNewEntity(Model.ClearOutStocktaking entity)
        {
            // A new sheet is stamped with the current user's ID, name, organ number and the
            // current time.
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperDate = DateTime.Now;
        }
        /// <summary>
        /// 在派生类重载本方法，用以定制 加载实体时的行为
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnLoadEntity(Model.ClearOutStocktaking entity)
        {
        }
        /// <summary>
        /// 在派生类重载本方法，用以定制 保存实体时的行为
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnSaveEntity(Model.ClearOutStocktaking entity)
        {
            if (entity.IsNewEntity)
            {
                // The sheet number is taken from the "CQ" sequence of the user's organ, and only
                // for new entities, so editing keeps the existing Id.
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("CQ", Sess.User.OrganNo);
                entity.Type = "CQ";
            }
        }


        /// <summary>
        /// 在子类重载本方法，用于保存前服务端校验，如果成功，则直接返回成功，否则返回失败
        /// </summary>
        /// <param name="entity"></param>
        protected override ObjResult OnValidate(Model.ClearOutStocktaking entity)
        {
            ObjResult rl = new ObjResult { Status = 0, Msg = "" };
            // The limit passed is 100, while the message speaks of 50 characters.
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                rl.Msg = "备注长度不能超过50位字符（50个汉字）！";
                return rl;
            }
            //仓库 + 是否 已存在未审核的清仓快速盘点单
            StringBuilder sb = new StringBuilder();
            // The pending-sheet lookup runs only when a BranchId is set; otherwise the message
            // stays empty.
            if (!string.IsNullOrEmpty(entity.BranchId))
            {
                EntityParams entityParams = new EntityParams();
                //新增时候
                if (entity.IsNewEntity)
                {
                    // Single quotes in BranchId are doubled before it is placed inside the quoted
                    // literal. Sheets whose ApproveFlag is not 1 count as pending.
                    entityParams.SqlFilter = " a.BranchId = '" + entity.BranchId.Replace("'", "''") + "' and a.ApproveFlag <> 1  ";
                }
                else
                {
                    // When editing, the sheet's own trimmed Id is excluded, so it does not report
                    // itself as pending.
                    entityParams.SqlFilter = " a.BranchId = '" + entity.BranchId.Replace("'", "''") + "' and a.ApproveFlag <> 1 and a.Id !='" + entity.Id.Trim().Replace("'", "''") + "'";
                }
                List<ClearOutStocktaking> det_items = ClearOutStocktakingBiz.Proxy.ListByParams(entityParams);
                if (det_items.Count > 0)
                {
                    sb.AppendLine("机构/仓库" + entity.BranchName + "存在未审核的快速盘点单:");
                    foreach (var d in det_items)
                    {
                        sb.AppendLine(d.Id);
                    }
                }
            }
            // Any pending sheet numbers, one per line under the heading, become the result
            // message.
            if (!string.IsNullOrEmpty(sb.ToString()))
            {
                rl.Msg = sb.ToString();
            }
            // Status is set to 1 whether or not pending sheets were listed.
            rl.Status = 1;
            return rl;
        }
        /// <summary>
        /// 不需管理员解锁
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult rl = new ObjResult();
            // Approval is delegated to the business layer with the flag true and the current
            // user's ID; this method itself always reports Status 1.
            ClearOutStocktakingBiz.Proxy.Approve(id, true, Sess.User.ID);
            rl.Status = 1;
            return rl;
        }

        protected override dynamic OnGetDataById(dynamic queryParam, dynamic param)
        {
            // Id carries the scanned entries, not a sheet number, and param supplies SheetType and
            // BranchId.
            string Id = queryParam.Id;
            string sheetType = param.SheetType;
            var dt = GetTable();
            return GetItemBySheetType(dt, sheetType, Id, param);
        }
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string id, dynamic param)
        {
            string BranchId = param.BranchId;
            StringBuilder sb = new StringBuilder();
            // Entries are separated by ';' and empty entries are skipped, e.g. "6901$3;;6902"
            // gives two entries.
            string[] list_barcode = id.Split(';');
            for (int i = 0; i < list_barcode.Length; i++)
            {
                if (BaseUtil.VarToStr(list_barcode[i]) != "")
                {
                    // Text after the last '$' is the quantity, but only when '$' is not the first
                    // character. "6901$3" gives barcode "6901" and quantity 3; "6902" gives
                    // quantity 0; "$5" is treated as a barcode with quantity 0.
                    string barcode = list_barcode[i].LastIndexOf('$') > 0 ? list_barcode[i].Substring(0, list_barcode[i].LastIndexOf('$')) : list_barcode[i].Trim(); //匹配对应商品
                    double bill_qty = BaseUtil.VarToFloat(list_barcode[i].LastIndexOf('$') > 0 ? list_barcode[i].Substring(list_barcode[i].LastIndexOf('$') + 1) : "0");
                    string statusMessage; //预警信息
                    // A non-empty warning skips the entry, and its text is appended to the message
                    // with no separator.
                    ItemProc row = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc("CQ", Sess.User.ID, Sess.User.OperBranchId,
                         BranchId, null, null, null, barcode, null, 0, out statusMessage, "", "");
                    if (!String.IsNullOrEmpty(statusMessage) && statusMessage != "")
                    {
                        sb.Append(statusMessage);
                        continue;
                    }
                    //匹配库存
                    if (barcode.IndexOf('#') > 0)
                        barcode = barcode.Split('#')[0];
                    // Stock is looked up by the resolved item Id for the requested branch; null
                    // means no stock record.
                    Model.Stock st = EntityBiz<StockBiz, Model.Stock>.Proxy.LoadByItemBranch(row.Id, BranchId);
                    var newRow = dt.NewRow();
                    newRow["ItemId"] = row.Id;
                    newRow["Barcode"] = row.Barcode;
                    newRow["ItemName"] = row.Name;
                    newRow["UnitId"] = row.UnitId;
                    newRow["UnitName"] = row.UnitName;
                    newRow["Size"] = row.Size;
                    // UnitFactor is fixed at 1, so ActualQty always equals the entered
                    // StocktakingQty.
                    newRow["UnitFactor"] = 1;
                    newRow["StocktakingQty"] = bill_qty;//输入数量
                    newRow["ActualQty"] = BaseUtil.VarToFloat(newRow["StocktakingQty"]) * BaseUtil.VarToFloat(newRow["UnitFactor"]);
                    newRow["CostPrice"] = row.CostPrice;
                    newRow["SystemQty"] = st == null ? 0 : st.StockQty;
                    // BalanceQty is counted minus book stock, or the full count when there is no
                    // stock record. Counting 3 against a stock of 10 at cost 2 gives BalanceQty -7
                    // and BalanceAmount -14.
                    newRow["BalanceQty"] = st == null ? BaseUtil.VarToFloat(newRow["ActualQty"]) : BaseUtil.VarToFloat(newRow["ActualQty"]) - st.StockQty;
                    newRow["BalanceAmount"] = Convert.ToDecimal(newRow["BalanceQty"]) * Convert.ToDecimal(newRow["CostPrice"]);
                    newRow["Memo"] = "";
                    newRow["CRetailPrice"] = row.RetailPrice;
                    // Retail and cost amounts use the entered quantity; with quantity 3, retail
                    // price 5 and cost price 2, they are 15 and 6.
                    newRow["CRetailSubAmt"] = Convert.ToDecimal(newRow["StocktakingQty"]) * Convert.ToDecimal(newRow["CRetailPrice"]);
                    newRow["CostAmt"] = Convert.ToDecimal(newRow["StocktakingQty"]) * Convert.ToDecimal(newRow["CostPrice"]);
                    dt.Rows.Add(newRow);
                }
            }
            // Status is 1 even if every entry produced a warning; the warnings travel in Msg next
            // to whatever rows were built.
            ObjResult rl = new ObjResult
            {
                Status = 1,
                Msg = sb.ToString(),
                Data = dt
            };
            return rl;
        }

        /// <summary>
        /// 参照商品数据源
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override System.Data.DataTable cb_InitializeDataSource(dynamic obj)
        {
            // BranchId arrives encoded and is decoded with DecodeKeyAsStr before it is placed on
            // the parameters.
            string BranchId = obj.Param.BranchId;
            // An empty SelectItemParams document, so decoding yields an object with default values
            // that the next lines fill in.
            string xml = "<?xml version='1.0' encoding='utf-16'?> \r\n" +
                                                                            "<SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' \r\n" +
                                                                            "xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams entityParams = new EntityParams();
            // Requests the first page with a page size of 1.
            entityParams.PagerInfo = new PagerInfo { ActiveIndex = 0, PageSize = 1 }; //之前后台设置为1页
            entityParams.SqlFilter = xml;
            SelectItemParams sParam = entityParams.SqlFilter.DecodeParams(typeof(SelectItemParams)) as SelectItemParams;
            sParam.SheetType = "CQ";

            sParam.OperId = Sess.User.ID;
            sParam.OperBranchId = Sess.User.OperBranchId;
            sParam.BranchId = BaseUtil.DecodeKeyAsStr(BranchId);
            //参照时先获取查询值
            string QueryParam = obj.QueryParam.FieldValue;
            //先查询 barocde + name
            DataTable dt = EntityBiz<ItemBiz, Item>.Proxy.GetItemIdBarcode(QueryParam, false, "", "");
            // When the typed text matches exactly one item, the search is narrowed to that
            // barcode, with quotes doubled. Otherwise the text becomes a filter through
            // Share.GetValueToSql.
            if (dt.Rows.Count == 1)
            {
                sParam.SQL = String.Format(" and Item.Barcode = '{0}'", dt.Rows[0]["Barcode"].ToString().Replace("'", "''"));
            }
            else
            {
                sParam.SQL = Share.GetValueToSql(QueryParam, "cb");
            }
            return EntityBiz<ItemBiz, Item>.Proxy.ListItemByProc(entityParams.PagerInfo, sParam);
        }

        #region 表结构

        /// <summary>
        /// 创建数据表结构

        /// </summary>
        /// <returns></returns>
        private DataTable GetTable()
        {
            // Columns added by name are of type String, so numbers written into rows are stored as
            // text. They are read back through VarToFloat or Convert.ToDecimal when later columns
            // are computed from them.
            return new DataTable()
            {
                Columns ={
                    "ItemId",// 商品Id
					"Barcode", //  商品条码
					"ItemName", // 商品名称
					"UnitId", // 单位
					"UnitName", // 单位名称
					"Size",//商品规格
					"StocktakingQty",   ////盘点数量（盘点类型）
					"UnitFactor", //包装比例           
					"ActualQty", //实际数量
					"SystemQty", //账存数量
					"BalanceQty", //盈亏数量
                    "CostPrice", //成本单价
                    "CostAmt",//成本金额
					"BalanceAmount", //盈亏成本额
                    "CRetailPrice",//零售单价
                    "CRetailSubAmt",//零售金额
					"Memo", //备注
                    "SellWay",//计价方式
                    "UnitBarcodeFlag",//是否有 组合条码
                    "NeglectFlag",//是否是忽略商品
                }
            };
        }

        
        #endregion //表结构

        /// <summary>
        /// 加载清仓快速盘点单忽略品（清仓商品）
        /// </summary>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [HttpGet]
        public ObjResult AddNeglectDetail(string branchId)
        {

            string targetBranchId = branchId;
            StringBuilder sb = new StringBuilder();
            // Rows are added to a fresh table from GetTable.
            DataTable dt = GetTable();
            string ignoreids = "";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                if (SqlUtil.GetSQLValue(dt.Rows[i]["ItemId"]) != "")
                {
                    ignoreids += SqlUtil.GetSQLValue(dt.Rows[i]["ItemId"]) + ",";
                }
            }
            if (ignoreids.Length > 1)
            {
                ignoreids = ignoreids.Substring(0, ignoreids.Length - 1);
            }
            // Only items whose ClearoutFlag is '1' are selected, searched through SearchByOperId
            // for the current user.
            string sqlFilter = String.Format("  AND a.ClearoutFlag = '1' {0}", ignoreids == "" ? "" : " and a.Id not IN (" + ignoreids + ")");

            var ItemsArr = EntityBiz<ItemBiz, Item>.Proxy.SearchByOperId(Sess.User.ID, sqlFilter);
            // Each returned item Id is resolved for the target branch, and entries with a warning
            // are skipped as in GetItemBySheetType.
            foreach (string ItemId in ItemsArr)
            {
                if (BaseUtil.VarToStr(ItemId) != "")
                {
                    string statusMessage;//预警信息
                    ItemProc row = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc("CQ", Sess.User.ID, Sess.User.OperBranchId,
                         targetBranchId, null, null, null, ItemId, null, 0, out statusMessage, "", "");
                    if (!String.IsNullOrEmpty(statusMessage) && statusMessage != "")
                    {
                        sb.Append(statusMessage);
                        continue;
                    }
                    //匹配库存
                    Model.Stock st = EntityBiz<StockBiz, Model.Stock>.Proxy.LoadByItemBranch(ItemId, targetBranchId);

                    var newRow = dt.NewRow();
                    newRow["ItemId"] = row.Id;
                    newRow["Barcode"] = row.Barcode;
                    newRow["ItemName"] = row.Name;
                    newRow["UnitId"] = row.UnitId;
                    newRow["UnitName"] = row.UnitName;
                    newRow["Size"] = row.Size;
                    newRow["UnitFactor"] = 1;
                    // Items are added with a count of zero, so the balance is the whole book stock
                    // written off. A stock of 8 at cost 2 gives BalanceQty -8 and BalanceAmount
                    // -16; without a stock record both are 0.
                    newRow["ActualQty"] = 0;
                    newRow["StocktakingQty"] = 0;
                    newRow["CostPrice"] = row.CostPrice;
                    newRow["SystemQty"] = st == null ? 0 : st.StockQty;
                    newRow["BalanceQty"] = st == null ? 0 : -st.StockQty;
                    newRow["BalanceAmount"] = Convert.ToDecimal(newRow["BalanceQty"]) * Convert.ToDecimal(newRow["CostPrice"]);
                    newRow["Memo"] = "";
                    newRow["CRetailPrice"] = row.RetailPrice;
                    newRow["CRetailSubAmt"] = Convert.ToDecimal(newRow["StocktakingQty"]) * Convert.ToDecimal(newRow["CRetailPrice"]);
                    // Marks the row as an ignored item, unlike rows built from scanned barcodes.
                    newRow["NeglectFlag"] = "1";
                    dt.Rows.Add(newRow);
                }
            }

            // As with scanned entries, Status is 1 and any warnings are returned in Msg alongside
            // the rows.
            ObjResult rl = new ObjResult
            {
                Status = 1,
                Msg = sb.ToString(),
                Data = dt
            };
            return rl;
        }
    }
}
