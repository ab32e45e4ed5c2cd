/*
 * Handles price adjustment sheets ("PA") on top of the base sheet page controller. It builds the
 * list page's SQL filter, loads a sheet for display, fills defaults for a new sheet, normalizes
 * fields before saving, and validates and approves sheets. For each barcode typed into the detail
 * grid it builds a row, plus a nested table of the item's other unit and barcode rows, and it
 * supplies the item picker's data source. The stored BranchId is a comma list with a trailing
 * comma, while the page uses semicolons: LoadEntity converts stored values to the page form and
 * OnSaveEntity converts them back. Stock quantities shown on detail rows come from
 * GetItemStockQtyTotal, whose scope depends on the sheet's PriceFlag, and OnApprove runs
 * OnValidate and approves only when it does not report status 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoRa.Core;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;

using System.Web.Routing;

using PelmeRa.Bll;
using PelmeRa.Bll.BaseInfo;
using LanteTec.Model;
using PelmeRa.Web.Models;
using Newtonsoft.Json.Linq;
using LanteTec.Model;
using PelmeRa.Model.BaseInfo;
using System.Web.Http;
using System.Data;

namespace PelmeRa.Web.Controllers.Base
{
    /// <summary>
    /// 类PriceAdjustController 价格调整控制器
    /// </summary>
    public class PriceAdjustController : SheetPageController<PriceAdjust>
    {
        #region 控制器扩展实现 ***************************************************
        /// <summary>
        /// 获取功能号
        /// </summary>
        protected override string GetFuncId()
        {
            // Function id handed to the base page controller for this sheet type.
            return "0111";
        }

        protected override object OnLoadListPage()
        {
            // The list page's default date range comes from the current user's sheet query
            // settings and reaches the page as t1 and t2.
            string dateFrom = user.SheetQueryDaysBegin;
            string dateTo = user.SheetQueryDaysEnd;

            return new
            {
                t1 = dateFrom,
                t2 = dateTo
            };
        }
        #endregion
        #region 过滤条件
        /// <summary>
        /// 后台查询SQL
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            // The filter starts as " 1=1 " so every later condition can be appended with a leading
            // AND. When obj is null this is returned alone, with no date or branch restriction.
            string sqlFilter = " 1=1 ";

            if (obj != null)
            {
                string OperDateFrom = ""; string OperDateTo = ""; string ApproveDateFrom = ""; string ApproveDateTo = ""; string itemId = "";

                // Date bounds and ItemId are held back for the special handling below. Any other
                // key made only of letters, digits and underscores is treated as a column of alias
                // a and matched with AndQDoubleLike. Keys with other characters are ignored.
                foreach (var prop in (JObject)obj)
                {
                    if (prop.Key == "OperDateFrom")
                    {
                        OperDateFrom = prop.Value.ToString();
                    }
                    else if (prop.Key == "OperDateTo")
                    {
                        OperDateTo = prop.Value.ToString();
                    }
                    else if (prop.Key == "ApproveDateFrom")
                    {
                        ApproveDateFrom = prop.Value.ToString();
                    }
                    else if (prop.Key == "ApproveDateTo")
                    {
                        ApproveDateTo = prop.Value.ToString();
                    }
                    else if (prop.Key == "ItemId")
                    {
                        itemId = prop.Value.ToString();
                    }
                    else if (IsColumnName(prop.Key))
                    {
                        SqlUtil.AndQDoubleLike(ref sqlFilter, "a." + prop.Key, BaseUtil.VarToStr(prop.Value));
                    }
                }

                // Missing operation-date bounds default to 2000-01-01 and to ten years after
                // today, so the operDate condition always has both ends.
                DateTime operDateFrom = string.IsNullOrEmpty(OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom);
                DateTime operDateTo = string.IsNullOrEmpty(OperDateTo) ? System.DateTime.Today.AddYears(10) : BaseUtil.VarToDate(OperDateTo);

                SqlUtil.AndQSmallDate(ref sqlFilter, "a.operDate", operDateFrom.ToString("yyyy-MM-dd"), operDateTo.ToString("yyyy-MM-dd"));
                // The approval bounds are passed exactly as received, so either one may be empty.
                // isnull turns a null ApproveDate into an empty string before the comparison.
                SqlUtil.AndQSmallDate(ref sqlFilter, "isnull(a.ApproveDate,'')", ApproveDateFrom, ApproveDateTo);

                if (!(string.IsNullOrEmpty(itemId)))
                {
                    // Keeps only sheets that have an entry line for the given item. Single quotes
                    // in the item id are doubled before it is inserted.
                    sqlFilter += string.Format(" and exists(select 1 from PriceAdjustEntry where PriceAdjustEntry.ItemId='{0}'and PriceAdjustEntry.SheetId=a.Id)", itemId.Replace("'", "''"));
                }

                // The operator branch's Property decides which sheets are visible. For most
                // values, only sheets from branches granted to the operator are shown. For "8" and
                // "6", sheets with PriceFlag "1" are also shown, as are sheets with PriceFlag "2"
                // whose BranchId list names the operator's branch.
                Branch operOrg = BranchBiz.Proxy.Load(Sess.User.OperBranchId);
                if (operOrg.Property != "8" && operOrg.Property != "6")
                {
                    sqlFilter += string.Format(" AND a.OperBranchId IN (SELECT BranchId FROM OperatorBranchGrant WHERE OperId = '{0}')", Sess.User.ID);
                }
                else
                {
                    // The two LIKE patterns match a branch anywhere in the stored trailing-comma
                    // list. For "B01,B02,", "B01,%" matches B01 as the first entry and "%,B02,%"
                    // matches B02 later in the list.
                    sqlFilter += string.Format(" AND (a.OperBranchId IN (SELECT BranchId FROM OperatorBranchGrant WHERE OperId = '{0}') OR (a.PriceFlag = '2' AND (a.BranchId LIKE '%,{1},%' OR a.BranchId LIKE '{1},%' )) OR a.PriceFlag = '1')", Sess.User.ID, Sess.User.OperBranchId);
                }
            }
            return sqlFilter;
        }

        /// <summary>
        /// Accepts a key only if it is non-empty and made of letters, digits or underscores.
        /// "Price_2" passes; "a.Id" and "Id desc" fail, so such keys never reach the filter.
        /// </summary>
        private static bool IsColumnName(string name)
        {
            return !string.IsNullOrEmpty(name) && name.All(c => char.IsLetterOrDigit(c) || c == '_');
        }
        #endregion
        #region 实体加载实现 ---------------------------------------------------

        /// <summary>
        /// 调价单加载方法实现过程
        /// </summary>
        /// <param name="id">记录Id</param>
        /// <returns>单据实体</returns>
        protected override PriceAdjust LoadEntity(string id)
        {
            // BranchId is stored as, for example, "B01,B02,". Names are looked up for B01 and B02,
            // and BranchId becomes "B01;B02" for the page.
            PriceAdjust entity = base.LoadEntity(id);
            if (!(string.IsNullOrEmpty(entity.BranchId)))
            {
                entity.BranchName = CommonBiz.Proxy.GetPickNamesByIds3("Branch", "Name", entity.BranchId.Trim(',').Split(','));
                entity.BranchId = entity.BranchId.TrimEnd(',').Replace(",", ";");
            }
            // Any negative new price or amount on a detail line is turned into null when the sheet
            // loads. Null values and values of zero or more are left unchanged.
            entity.Details.ForEach(t =>
            {
                t.NewPurchasePrice = t.NewPurchasePrice < 0 ? null : t.NewPurchasePrice;
                t.NewSalesPrice = t.NewSalesPrice < 0 ? null : t.NewSalesPrice;
                t.NewRetailPrice = t.NewRetailPrice < 0 ? null : t.NewRetailPrice;
                t.NewRetailAmt = t.NewRetailAmt < 0 ? null : t.NewRetailAmt;
                t.NewDeliveryPrice = t.NewDeliveryPrice < 0 ? null : t.NewDeliveryPrice;
                t.NewVipPrice = t.NewVipPrice < 0 ? null : t.NewVipPrice;
                t.NewVipPrice2 = t.NewVipPrice2 < 0 ? null : t.NewVipPrice2;
                t.NewVipPrice3 = t.NewVipPrice3 < 0 ? null : t.NewVipPrice3;
                t.NewVipPrice4 = t.NewVipPrice4 < 0 ? null : t.NewVipPrice4;
                t.NewVipPrice5 = t.NewVipPrice5 < 0 ? null : t.NewVipPrice5;
                t.NewMinRetailPrice = t.NewMinRetailPrice < 0 ? null : t.NewMinRetailPrice;
            });
            return entity;
        }



        #endregion 实体加载实现 ***********************************************

        #region 新增保存验证实现 -------------------------------------------------

        /// <summary>
        /// 处理保持时增加的默认信息
        /// </summary>
        /// <param name="entity">调价实体</param>
        protected override void OnNewEntity(PriceAdjust entity)
        {
            // EffectiveDate is set to today at midnight through a date-string round trip.
            // EffectiveWay "0" matches what OnSaveEntity assigns to a date of today.
            entity.OperDate = DateTime.Now;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.EffectiveWay = "0";
            entity.PriceType = "11111";
            entity.OperBranchId = Sess.User.OrganNo;
            entity.EffectiveDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
            // A new sheet gets PriceFlag "0" only when the operator's branch property is "0";
            // otherwise it gets "2". Users with ParticularGrantFlag "1" always start with "2".
            entity.PriceFlag = Sess.User.OperBranchProperty != "0" ? "2" : "0";
            if (Sess.User.ParticularGrantFlag == "1")
            {
                entity.PriceFlag = "2";
            }
        }

        #endregion 新增保存验证实现 *******************************************


        /// <summary>
        /// 处理页面显示相关参数
        /// </summary>
        /// <param name="entity">调价实体对象</param>
        /// <returns>参数集合</returns>
        protected override object OnLoadPage(PriceAdjust entity)
        {
            string SuperGrantFlag = Sess.User.SuperGrantFlag;
            Branch operOrg = BranchBiz.Proxy.Load(Sess.User.OperBranchId);
            // For ParticularGrantFlag "1" users, flags "0" and "1" are removed from the choices,
            // which matches OnNewEntity forcing "2". The remaining flags are sorted by Id as
            // strings, in descending order.
            IList<PriceFlag> priceFlags = DictBiz.Proxy.ListPriceFlag();
            if (Sess.User.ParticularGrantFlag == "1")
            {
                priceFlags = priceFlags.Where(p => "0" != p.Id && "1" != p.Id).ToList();
            }
            priceFlags = priceFlags.OrderByDescending(p => p.Id).ToList();
            return new
            {
                SuperGrantFlag = SuperGrantFlag,
                OperOrg = operOrg,
                PriceFlagList = priceFlags
            };
        }

        #region 单据保存之前的处理 -----------------------------------------------

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="entity">调价实体对象</param>
        protected override void OnSaveEntity(PriceAdjust entity)
        {
            // Every save from this page marks the sheet as not created by POS. A new sheet
            // receives its number from GetSheetNo with prefix "PA" and the user's organ number.
            entity.IsPosCreate = "0";
            if (entity.IsNewEntity)
            {
                //处理单据编号
                entity.Id = MiscBiz.Proxy.GetSheetNo("PA", Sess.User.OrganNo);
                entity.Type = "PA";
            }

            // EffectiveWay is "0" when the effective date is today or earlier and "1" when it is
            // later. For example, if today is the 10th, a date of the 12th gives "1".
            DateTime eff = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
            if (entity.EffectiveDate <= eff)
            {
                entity.EffectiveWay = "0";
            }
            else
            {
                entity.EffectiveWay = "1";
            }
            if (!string.IsNullOrEmpty(entity.BranchId))
            {
                // Converts the page form back to the stored form. Both "B01;B02" and "B01;B02;"
                // become "B01,B02,".
                entity.BranchId = entity.BranchId.Replace(';', ',').TrimEnd(',') + ",";
            }
        }
        #endregion 单据保存之前的处理 *******************************************

        #region 单据审核实现 -----------------------------------------------------

        /// <summary>
        /// 单据审核实现过程
        /// </summary>
        /// <param name="id">记录标识</param>
        /// <returns>审核状态</returns>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult otRet = new ObjResult();
            // The base loader is used here, so BranchId keeps its stored comma form when
            // OnValidate checks it.
            PriceAdjust entity = base.LoadEntity(id);
            // A validation failure (status 0) is raised as an exception that carries the message.
            // Status 1 with a duplicate-item message does not stop approval.
            otRet = OnValidate(entity);
            if (otRet.Status == 0)
            {
                throw new Exception(otRet.Msg);
            }
            PriceAdjustBiz.Proxy.Approve(id, true, Sess.User.ID);
            // After a successful approval, "GetItem" is sent to every connected socket client.
            FleckServer.SendMsgToAll("GetItem");
            otRet.Status = 1;
            return otRet;
        }
        #endregion 单据审核实现 ***********************************************



        /// <summary>
        /// 根据商品条码获取调价明细数据。
        /// </summary>
        /// <returns>查询结果</returns>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            // queryParam.Id holds one or more entries separated by ';'. param supplies SheetType,
            // BranchId and PriceFlag.
            string id = queryParam.Id;
            string sheetType = param.SheetType;
            DataTable dt = GetTable();
            return GetItemBySheetType(dt, sheetType, id, param);
        }

        /// <summary>
        /// Builds one detail row per entry that resolves to an item. Lookup messages for entries
        /// that fail are collected and returned in Msg, next to the rows that did resolve.
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string id, dynamic param)
        {

            string branchId = param.BranchId;
            string priceFlag = param.PriceFlag;
            // An object-typed column is added so each row can carry a nested DataTable of
            // alternative unit and barcode rows.
            dt.Columns.Add("ItemBarcodeUnitList", typeof(object));
            StringBuilder strb = new StringBuilder();
            string[] items = id.Split(';');
            for (int i = 0; i < items.Length; i++)
            {
                // The barcode is the text before the last '$' when that '$' is past the first
                // character. "6901234$3" gives "6901234"; an entry without '$' is only trimmed.
                string barcode = items[i].LastIndexOf('$') > 0 ? items[i].Substring(0, items[i].LastIndexOf('$')) : items[i].Trim();
                string msg2;
                var itemModel = ItemBiz.Proxy.ItemByProc("PA", Sess.User.ID, Sess.User.OperBranchId, branchId, "", "", "", barcode, null, 0, out msg2);
                if (!string.IsNullOrEmpty(msg2) && msg2 != "")
                {
                    strb.Append(msg2);
                }
                else
                {
                    // The stock total's scope follows priceFlag, as described at
                    // GetItemStockQtyTotal.
                    itemModel.StockQty = GetItemStockQtyTotal(priceFlag, branchId, itemModel.Id);


                    DataRow row = dt.NewRow();
                    row["ItemId"] = itemModel.Id;
                    row["Barcode"] = itemModel.Barcode;
                    row["ItemName"] = itemModel.Name;
                    row["UnitId"] = itemModel.UnitId;
                    row["UnitName"] = itemModel.UnitName;
                    row["Size"] = itemModel.Size;
                    row["ActualQty"] = itemModel.StockQty;
                    row["OldPurchasePrice"] = itemModel.PurchasePrice;
                    row["ItemPurchasePrice"] = itemModel.PurchasePrice;
                    row["NewPurchasePrice"] = DBNull.Value;
                    row["OldSalesPrice"] = itemModel.SalesPrice;
                    row["NewSalesPrice"] = DBNull.Value;
                    row["OldRetailPrice"] = itemModel.RetailPrice;
                    // The old retail amount is retail price times stock quantity. For example,
                    // 5.00 × 12 gives 60.
                    row["OldRetailAmt"] = itemModel.RetailPrice * itemModel.StockQty;
                    row["NewRetailPrice"] = DBNull.Value;
                    row["NewRetailAmt"] = DBNull.Value;
                    row["OldVipPrice"] = itemModel.VipPrice;
                    row["NewVipPrice"] = DBNull.Value;
                    row["OldVipPrice2"] = itemModel.VipPrice2;
                    row["NewVipPrice2"] = DBNull.Value;
                    row["OldVipPrice3"] = itemModel.VipPrice3;
                    row["NewVipPrice3"] = DBNull.Value;
                    row["OldVipPrice4"] = itemModel.VipPrice4;
                    row["NewVipPrice4"] = DBNull.Value;
                    row["OldVipPrice5"] = itemModel.VipPrice5;
                    row["NewVipPrice5"] = DBNull.Value;
                    row["OldMinRetailPrice"] = itemModel.MinRetailPrice;
                    row["NewMinRetailPrice"] = DBNull.Value;
                    row["OldDeliveryPrice"] = itemModel.DeliveryPrice;
                    row["NewDeliveryPrice"] = DBNull.Value;
                    row["UnitBarcodeFlag"] = itemModel.UnitBarcodeFlag;
                    // The operator branch is loaded again for every item. Both branches of the
                    // check compute the margin on retail price as a percentage with two decimals.
                    // For example, retail 10 and purchase 8 give "20.00".
                    Branch operOrg = BranchBiz.Proxy.Load(Sess.User.OperBranchId);
                    if (operOrg.Property == "8" || operOrg.Property == "6")
                    {
                        row["RetailPriceRate"] = ((itemModel.RetailPrice - BaseUtil.VarToFloat(row["OldPurchasePrice"])) / itemModel.RetailPrice * 100).ToString("f2");

                    }
                    else
                    {
                        row["RetailPriceRate"] = ((itemModel.RetailPrice - itemModel.PurchasePrice) / itemModel.RetailPrice * 100).ToString("f2");
                    }
                    DataTable itemBarcodeUnit = ItemBarcodeUnitBiz.Proxy.GetItemBarcodeUnit(itemModel.Id.Trim(), branchId);

                    // Nested unit rows are built only when no earlier row already has this ItemId.
                    // The check runs before this row is added, and the row is added either way, so
                    // a repeated item gets a row with no nested list.
                    if (dt.Select(string.Format("ItemId='{0}'", itemModel.Id)).Count() == 0)
                    {
                        if (itemBarcodeUnit != null && itemBarcodeUnit.Rows.Count > 0)
                        {
                            DataTable itemBarcodeUnitDt = dt.Clone();
                            // When the item's own barcode appears in the unit barcode table, the
                            // item's base record is added first in item mode ("1"). All unit
                            // barcode rows are then added in unit mode ("0"), into a clone that
                            // has the same columns as dt.
                            if (itemBarcodeUnit.Select(string.Format("itemId = '{0}' and Barcode='{1}'", itemModel.Id, itemModel.Barcode)).Count() > 0)
                            {
                                DataTable itemUnit = ItemBiz.Proxy.GetItemById(itemModel.Id.Trim());
                                itemBarcodeUnitDt = AddItemToTable(itemModel.Size, priceFlag, branchId, itemUnit, itemBarcodeUnitDt, items);
                            }
                            itemBarcodeUnitDt = AddItemToTable(itemModel.Size, priceFlag, branchId, itemBarcodeUnit, itemBarcodeUnitDt, items, "0");
                            row["ItemBarcodeUnitList"] = itemBarcodeUnitDt;
                        }

                    }
                    dt.Rows.Add(row);
                }
            }
            return new ObjResult() { Msg = strb.ToString(), Data = dt };
        }
        /// <summary>
        /// isItemUnit "1" reads item-table columns (Id, Name, PurchaseUnitFactor) and looks up the
        /// unit name. Any other value reads unit-barcode columns (itemId, BarcodeName, UnitFactor,
        /// UnitName).
        /// </summary>
        protected DataTable AddItemToTable(string size, string priceFlag, string branchId, DataTable dtItemBarcodeUnit, DataTable itemBarcodeUnitDt, string[] items, string isItemUnit = "1")
        {
            foreach (DataRow ib in dtItemBarcodeUnit.Rows)
            {
                // A source row is skipped when any entry, with "$" appended, starts with
                // "ItemId#Barcode$". For example, entry "I01#690$2" or "I01#690" excludes item I01
                // with barcode 690, so the list never repeats an entry the user already has.
                if (items.Where(p => (p + "$").StartsWith(ib[isItemUnit == "1" ? "Id" : "itemId"].ToString().Trim() + "#" + ib["Barcode"].ToString() + "$")).ToList().Count() <= 0)
                {
                    DataRow rows = itemBarcodeUnitDt.NewRow();
                    rows["ItemId"] = BaseUtil.VarToStr(ib[isItemUnit == "1" ? "Id" : "itemId"]).Trim();
                    rows["Barcode"] = BaseUtil.VarToStr(ib["Barcode"]).Trim();
                    rows["ItemName"] = ib[isItemUnit == "1" ? "Name" : "BarcodeName"];
                    rows["UnitId"] = ib["UnitId"];
                    if (isItemUnit == "1")
                    {
                        DataTable itemUnit = ItemBiz.Proxy.GetItemUnit(Convert.ToString(ib["Id"]), Convert.ToString(ib["UnitId"]));
                        // Reads the first unit row returned for this item and unit.
                        rows["UnitName"] = itemUnit.Rows[0]["Name"].ToString();
                    }
                    else
                    {
                        rows["UnitName"] = ib["UnitName"];
                    }
                    rows["Size"] = size;
                    // Converts the total stock into this unit by dividing by the unit factor. For
                    // example, a stock of 48 with factor 12 gives 4.
                    rows["ActualQty"] = GetItemStockQtyTotal(priceFlag, BaseUtil.VarToStr(branchId), ib[isItemUnit == "1" ? "Id" : "itemId"].ToString()) / BaseUtil.VarToFloat(ib[isItemUnit == "1" ? "PurchaseUnitFactor" : "UnitFactor"]);
                    rows["OldPurchasePrice"] = ib["PurchasePrice"];
                    rows["ItemPurchasePrice"] = ib["PurchasePrice"];
                    rows["NewPurchasePrice"] = DBNull.Value;
                    rows["OldSalesPrice"] = ib["SalesPrice"];
                    rows["OldRetailAmt"] = (BaseUtil.VarToFloat(ib["RetailPrice"]) * BaseUtil.VarToFloat(rows["ActualQty"]));
                    rows["NewSalesPrice"] = DBNull.Value;
                    rows["OldRetailPrice"] = ib["RetailPrice"];
                    rows["NewRetailPrice"] = DBNull.Value;
                    rows["NewRetailAmt"] = DBNull.Value;
                    rows["OldVipPrice"] = ib["VipPrice"];
                    rows["NewVipPrice"] = DBNull.Value;
                    rows["OldVipPrice2"] = ib["VipPrice2"];
                    rows["NewVipPrice2"] = DBNull.Value;
                    rows["OldVipPrice3"] = ib["VipPrice3"];
                    rows["NewVipPrice3"] = DBNull.Value;
                    rows["OldVipPrice4"] = ib["VipPrice4"];
                    rows["NewVipPrice4"] = DBNull.Value;
                    rows["OldVipPrice5"] = ib["VipPrice5"];
                    rows["NewVipPrice5"] = DBNull.Value;
                    rows["OldMinRetailPrice"] = ib["MinRetailPrice"];
                    rows["NewMinRetailPrice"] = DBNull.Value;
                    rows["OldDeliveryPrice"] = ib["DeliveryPrice"];
                    rows["NewDeliveryPrice"] = DBNull.Value;
                    // True for base-item rows and false for unit barcode rows.
                    rows["UnitBarcodeFlag"] = isItemUnit == "1";
                    // Same margin formula as for the main row, using this source row's retail and
                    // purchase prices.
                    rows["RetailPriceRate"] = ((BaseUtil.VarToFloat(ib["RetailPrice"]) - BaseUtil.VarToFloat(ib["PurchasePrice"])) / BaseUtil.VarToFloat(ib["RetailPrice"]) * 100).ToString("f2");
                    itemBarcodeUnitDt.Rows.Add(rows);
                }
            }
            return itemBarcodeUnitDt;
        }
        protected DataTable GetTable()
        {
            // Creates a new table on every call. Columns added by name alone default to type
            // string, so assigned values are stored as strings.
            return new DataTable()
        {
            Columns =
            {
                "ItemId",
                "Barcode",
                "ItemName",
                "UnitId",
                "UnitName",
                "Size",
                "ActualQty",
                "OldPurchasePrice",
                "ItemPurchasePrice",
                "NewPurchasePrice",
                "OldSalesPrice",
                "NewSalesPrice",
                "OldRetailPrice",
                "OldRetailAmt",
                "NewRetailPrice",
                "NewRetailAmt",
                "OldVipPrice",
                "NewVipPrice",
                "OldVipPrice2",
                "NewVipPrice2",
                "OldVipPrice3",
                "NewVipPrice3",
                "OldVipPrice4",
                "NewVipPrice4",
                "OldVipPrice5",
                "NewVipPrice5",
                "OldMinRetailPrice",
                "NewMinRetailPrice",
                "OldDeliveryPrice",
                "NewDeliveryPrice",
                "UnitBarcodeFlag",
                "RetailPriceRate"
            }
        };
        }
        #region 选择商品 ---------------------------------------------------------

        /// <summary>
        /// 过滤商品数据表，以便表示单据对应的可用于选择的商品列表。
        /// </summary>
        /// <param name="obj">查询条件</param>
        /// <returns>商品数据表</returns>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            string branchIdParam = obj.Param.BranchId;
            // An empty SelectItemParams XML document is decoded below to get a default parameter
            // object; the pager asks for one row per page.
            String args = "<?xml version='1.0' encoding='utf-16'?> \r\n                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' \r\n                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            EntityParams entityParams = new EntityParams()
            {
                PagerInfo = new PagerInfo()
                {
                    ActiveIndex = 0,
                    PageSize = 1
                },
                SqlFilter = args
            };
            SelectItemParams selectParams = StrUtil.DecodeParams(entityParams.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            selectParams.SheetType = "PA";
            selectParams.OperId = Sess.User.ID;
            selectParams.OperBranchId = Sess.User.OperBranchId;
            // The branch is narrowed to the operator's own branch only when BranchId splits on ';'
            // into exactly two parts, as with "B01;" or "B01;B02".
            if (!string.IsNullOrEmpty(branchIdParam) && branchIdParam.Split(';').ToList().Count() == 2)
            {
                selectParams.BranchId = Sess.User.OperBranchId;
            }
            string val = obj.QueryParam.FieldValue;
            DataTable itemBarcode = ItemBiz.Proxy.GetItemIdBarcode(val, false);
            // If exactly one id/barcode row matches the typed value, filtering is by that barcode;
            // otherwise GetValueToSql builds the condition. Any returned row with flag "1" then
            // replaces the condition with the first such row's Id and Barcode.
            if (itemBarcode.Rows.Count == 1)
            {
                selectParams.SQL = string.Format(" and Item.Barcode = '{0}'", itemBarcode.Rows[0]["Barcode"]);
            }
            else
            {
                selectParams.SQL = Share.GetValueToSql(val, "cb");
            }
            if (itemBarcode.Rows.Count > 0)
            {
                List<DataRow> rows = itemBarcode.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                if (rows.Count > 0)
                {
                    selectParams.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", rows[0]["Id"], rows[0]["Barcode"]);
                }
            }
            return ItemBiz.Proxy.ListItemByProc(entityParams.PagerInfo, selectParams);
        }


        /// <summary>
        /// priceFlag "0" returns 0 without a query, and "1" totals stock across all branches by
        /// passing an empty list. Any other value, including null, totals only the listed branches:
        /// "B01;B02" becomes "'B01','B02'", with quotes doubled inside each id.
        /// </summary>
        private double GetItemStockQtyTotal(string priceFlag, string branchId, string itemId)
        {
            string branchList = "";
            if ("0" == priceFlag)
            {
                return 0;
            }
            else if ("1" == priceFlag)
            {
                return ItemBiz.Proxy.GetItemStockQtyTotal(itemId, "");
            }
            else
            {
                branchList = branchId;
                string[] branchIds = branchList.Split(';');
                for (int i = 0; i < branchIds.Length; i++)
                {
                    branchIds[i] = "'" + branchIds[i].Replace("'", "''") + "'";
                }
                return ItemBiz.Proxy.GetItemStockQtyTotal(itemId, string.Join(",", branchIds));
            }
        }

        /// <summary>
        /// Returns status 0 with a message for the first failed check, in this order: price scope,
        /// branch list for flags "2" and "3", details, effective date, branch restriction.
        /// </summary>
        protected override ObjResult OnValidate(PriceAdjust entity)
        {
            ObjResult oResult = new ObjResult();
            oResult.Status = 0;
            oResult.Msg = "";
            //调价范围
            if (entity.PriceFlag == null)
            {
                oResult.Msg = "调价范围不能为空。";
                return oResult;
            }
            else
            {
                //机构范围选择门店时，机构列表不能为空
                if (entity.PriceFlag == "2")
                {
                    if (string.IsNullOrEmpty(entity.BranchId))
                    {
                        oResult.Msg = "机构范围选择指定门店时，机构列表不能为空。";
                        return oResult;
                    }
                }

                //机构范围选择区域时，机构列表不能为空
                if (entity.PriceFlag == "3")
                {
                    if (string.IsNullOrEmpty(entity.BranchId))
                    {
                        oResult.Msg = "机构范围选择指定区域时，机构列表不能为空。";
                        return oResult;
                    }
                }
            }
            if (entity.Details.Count <= 0)
            {
                oResult.Msg = "单据没有明细，不能保存。";
                return oResult;
            }
            // Both dates are cut to the day, so only the calendar date is compared.
            DateTime effectiveDate = BaseUtil.VarToDate(entity.EffectiveDate.ToString("yyyy-MM-dd"));

            if (Convert.ToDateTime(effectiveDate) < Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd")))
            {
                oResult.Msg = "生效日期不能小于今天。";
                return oResult;
            }
            if (Convert.ToDateTime(effectiveDate) > Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd")))
            {
                try
                {
                    // A future effective date is accepted only when IsOpenService returns a value
                    // with a non-empty string form. An exception from that call gives the same
                    // message.
                    if (IntegralResetPlanBiz.Proxy.IsOpenService().ToString().Length < 1)
                    {
                        oResult.Msg = "生效日期不是今天，请打开服务器数据库SQL Server代理服务,否则调价单无法生效。";
                        return oResult;
                    }
                }
                catch
                {
                    oResult.Msg = "生效日期不是今天，请打开服务器数据库SQL Server代理服务,否则调价单无法生效。";
                    return oResult;
                }

            }
            Branch operOrg = BranchBiz.Proxy.Load(Sess.User.OperBranchId);
            // Applies only when the operator's branch property is "8" or "6". The sheet is checked
            // against the operator's own branch.
            if (operOrg.Property == "8" || operOrg.Property == "6")
            {
                if (!string.IsNullOrEmpty(entity.BranchId))
                {
                    List<string> bList = new List<string>();
                    // Splits on ',' when a comma appears after the first character, and on ';'
                    // otherwise. This lets the check read both the stored form and the page form.
                    if (entity.BranchId.IndexOf(',') > 0)
                    {
                        bList = entity.BranchId.Split(',').ToList();
                    }
                    else
                    {
                        bList = entity.BranchId.Split(';').ToList();
                    }
                    // BranchId may hold more than one branch in either separator form, so allow
                    // only one non-empty part, equal to the operator's branch. "B01," splits
                    // into "B01" and "" and passes, while "B01,B02," or "B01;B02" fails.
                    if (bList.Count(b => b.Trim() != "") > 1 || bList.ElementAt(0) != Sess.User.OperBranchId.Trim())
                    {
                        oResult.Msg = "加盟店用户只能调自己门店的商品价格。";
                        return oResult;
                    }
                }
            }
            // The branch list is passed in comma form. The query returns sheet Ids and ItemIds
            // from other sheets for this price scope and branches.
            string branchId = entity.BranchId == null ? null : entity.BranchId.Replace(';', ',');
            DataTable dt = PriceAdjustBiz.Proxy.GetSameItemSheetId(entity.Id, entity.PriceFlag, branchId);
            // Details are joined to those rows by trimmed ItemId, giving the sheet Id for each
            // shared item.
            var result = entity.Details.Join(dt.AsEnumerable(),
                a => a.ItemId.Trim(),
                    b => b.Field<string>("ItemId").Trim(),
                        (a, b) => (b.Field<string>("Id").Trim()));
            if (result.Any())
            {
                // Distinct sheet Ids are listed in brackets, for example 【PA001】【PA002】, to form
                // the message.
                List<string> row = result.ToList().Distinct().ToList();
                string msg = "商品在未审核商品调价单";
                foreach (string row1 in row)
                {
                    msg += "【" + row1 + "】";
                }
                msg += "中存在。<br/>";
                oResult.Msg = msg;
            }
            // Status is set to 1 even when the shared-item message was set, so that message
            // informs the user but does not block saving or approval.
            oResult.Status = 1;
            return oResult;
        }
        #endregion 选择商品 ***************************************************
    }


}
