/*
 * Handles supply-adjustment sheets that add or remove a supplier's right to supply items, by
 * filling in the hooks of a generic sheet page controller. List queries go through OnSqlFilter,
 * which turns a JSON filter object into a SQL where clause, and OnLoadListPage supplies default
 * date bounds from the user's session. New sheets get operator fields in OnNewEntity and a sheet
 * number on first save. OnValidate checks each detail line against the item's and the sheet's sell
 * way and against existing item-supplier links. OnGetDataById builds a one-row detail table for a
 * single item id, using GetDetailRow to fill prices and the master flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web.Http.Controllers;
using PelmeRa.Model;
using PelmeRa.Model.Purchase;
using PelmeRa.Bll;
using PelmeRa.Bll.Purchase;
using PelmeRa.Web.Models;
using ZalvoRa.Core;
using Newtonsoft.Json.Linq;
using LanteTec.Model;

namespace PelmeRa.Web.Controllers.Purchase
{
    public class SupplyAdjustController : PelmeRa.Web.Controllers.Page.SheetPageController<PelmeRa.Model.Purchase.SupplyAdjust>
    {
        protected override  string GetFuncId()
        {
            return "0223";
        }
		/// <summary>
		/// The clause starts as " 1=1 " so every helper can append further conditions, and that
		/// neutral clause is returned unchanged when obj is null. The date, supplier and item keys
		/// are only collected in the loop and applied after it; any other key becomes a condition
		/// on the same-named column of alias a.
		/// </summary>
		protected override string OnSqlFilter(object obj) {
            string operDateFrom = "";
            string operDateTo = "";
            string SupplierIds = "";
            string ItemIds = "";
            string where = " 1=1 ";

            if (obj != null)
            {
                // The cast assumes obj is a JObject; any other non-null type throws
                // InvalidCastException.
                foreach (KeyValuePair<string, JToken> item in (JObject)obj)
                {
                    if (item.Key == "OperDateFrom")
                    {
                        operDateFrom = item.Value.ToString();
                    }
                    else if (item.Key == "OperDateTo")
                    {
                        operDateTo = item.Value.ToString();
                    }
                    else if (item.Key == "SupplierId")
                    {
                        // 供应商代码支持多选 
                        SupplierIds = BaseUtil.VarToStr(item.Value);
                    }
                    else if (item.Key == "ItemIds")
                    {
                        ItemIds = BaseUtil.VarToStr(item.Value);
                    }
                    else if (IsColumnName(item.Key))
                        SqlUtil.AndQDoubleLike(ref where, "a." + item.Key, BaseUtil.VarToStr(item.Value));
                }
                SqlUtil.AndOneOrManySql(ref where, "a.SupplierId", BaseUtil.VarToStr(SupplierIds));
                //默认日期
                var dtFrom = string.IsNullOrEmpty(operDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(operDateFrom);
                var dtTo = string.IsNullOrEmpty(operDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(operDateTo);
                // Both bounds are formatted as yyyy-MM-dd, so any time part of a supplied date is
                // dropped.
                SqlUtil.AndQSmallDate(ref where, "a.operDate", dtFrom.ToString("yyyy-MM-dd"), dtTo.ToString("yyyy-MM-dd"));
                // Item filtering is applied through a subquery on the entry table, keyed by sheet
                // id.
                if (!BaseUtil.IsEmpty(ItemIds))
                {
                    where += " and a.id in (select sheetid from SupplyAdjustEntry {where} 1=1 ";
                    SqlUtil.AndOneOrManySql(ref where, "itemid", BaseUtil.VarToStr(ItemIds));
                    where += " )";
                }
            }
            return where;
        }
        /// <summary>
        /// Null or empty names return false; a name such as "_" on its own returns true.
        /// </summary>
        private static bool IsColumnName(string name)
        {
            return !string.IsNullOrEmpty(name) && name.All(c => char.IsLetterOrDigit(c) || c == '_');
        }
        /// <summary>
        /// The property names match the keys OnSqlFilter reads for its date range, and the values
        /// come from the current user's session settings.
        /// </summary>
        protected override object  OnLoadListPage()
        {
            string begin = Sess.User.SheetQueryDaysBegin;
            string end = Sess.User.SheetQueryDaysEnd;
            return new
            {
                OperDateFrom = begin,
                OperDateTo=end,
            };
        }

        /// <summary>
        /// New sheets default to adding supply rights, are stamped with the current user, branch
        /// and time, and have no approver until approval.
        /// </summary>
        protected override void OnNewEntity(PelmeRa.Model.Purchase.SupplyAdjust entity)
        {
            entity.AdjustType = "1";// 1=新增供货资格，2=移除供货资格
            entity.OperDate=DateTime.Now;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.OperBranchId=Sess.User.OrganNo;
            entity.ApproveOper = ""; //审核人为空
        }
        protected override void OnLoadEntity(PelmeRa.Model.Purchase.SupplyAdjust entity)
        {
        }

        protected override void OnDeleteAfter(string id) { }

        /// <summary>
        /// Status starts at 0 and the first failing rule returns with Msg set; Status becomes 1
        /// only when every check passes. Any AdjustType other than "2" is handled as an addition.
        /// </summary>
        protected override ObjResult OnValidate(SupplyAdjust entity)
        {
            ObjResult result = new ObjResult();
            result.Status = 0;
            if (entity.AdjustType == "2")
            {
                //删除的供货资格
                //新的销售方式是联营
                if (entity.SellWay == "B")
                {
                    result.Msg = "不允许删除联营的供货资格";
                    return result;
                }
                //删除时，必须是存在已存在的副供商
                foreach (SupplyAdjustEntry item in entity.Details)
                {
                    // Each removed line must already have a link between its item and this
                    // supplier; the first line without one stops validation.
                    if (EntityBiz<ItemSupBiz, ItemSup>.Proxy.IsExistMasterSupplier(item.ItemId, entity.SupplierId) == false)
                    {
                        result.Msg = "此供应商与商品" + item.ItemId + "不存在副供应关系，无法删除供货资格";
                        return result;
                    }
                }
            }
            else {
                // Lines are checked in order and the first failure ends the loop, so later lines
                // are not examined. The new Item() is replaced by the loaded item.
                for (var iRow = 0; iRow < entity.Details.Count; iRow++)
                {
                    var centry = entity.Details[iRow];
                    Item itemvalue = new Item();
                    itemvalue = EntityBiz<ItemBiz, Item>.Proxy.Load(centry.ItemId);

                    // Example: on a B sheet, a B item with MasterFlag "0" is rejected, while the
                    // same item with MasterFlag "1" passes this rule. On any non-B sheet, a B item
                    // is rejected whatever its flag.
                    if (entity.SellWay == "B")
                    {
                        if (centry.MasterFlag == "0" && itemvalue.SellWay == "B")
                        {
                            result.Msg = "商品" + centry.ItemId + "是联营，必须设为主供应商";
                            return result;
                        }
                    }
                    else
                    {
                        if (itemvalue.SellWay == "B")
                        {
                            result.Msg = "商品" + centry.ItemId + "是联营的商品，供应商只允许是联营";
                            return result;
                        }
                    }
                    //购销可以多供应商
                    if (entity.SellWay != "A" && itemvalue.SellWay == "A")
                    {
                        if (centry.MasterFlag == "0")
                        {
                            result.Msg = "商品" + centry.ItemId + "是购销，多供应商只允许是购销";
                            return result;
                        }
                    }
                    // A C item may not receive a non-master supplier, whatever the sheet's sell
                    // way.
                    if (itemvalue.SellWay == "C")
                    {
                        if (centry.MasterFlag == "0")
                        {
                            result.Msg = "商品" + centry.ItemId + "是代销，不允许存在多供应商";
                            return result;
                        }
                    }
                    // A C sheet is rejected for any item that already has a non-master supplier
                    // link.
                    if (EntityBiz<ItemSupBiz, ItemSup>.Proxy.IsExistItemSupplierNotMaster(centry.ItemId) && entity.SellWay == "C")//有多个供应商
                    {
                        Supplier sup = EntityBiz<SupplierBiz, Supplier>.Proxy.Load(entity.SupplierId);
                        result.Msg = "商品" + centry.ItemId + "有多个供应商，不允许添加代销供货资格。";
                        return result;
                    }

                    // A duplicate item-supplier link is rejected whether the line is master or
                    // not.
                    if (EntityBiz<ItemSupBiz, ItemSup>.Proxy.IsExistItemSupplier(centry.ItemId, entity.SupplierId))
                    {
                        result.Msg = "商品" + centry.ItemId + "与供应商" + entity.SupplierId + "对应关系已存在，不需要添加供货资格";
                        return result;
                    }
                    // When the item is B or C, or the sheet is B, any stock-flow history for the
                    // item blocks the line.
                    if (itemvalue.SellWay == "C" || itemvalue.SellWay == "B" || entity.SellWay == "B")
                    {
                        if (EntityBiz<ItemBiz, Item>.Proxy.IsExistItemIdInStockFlow(centry.ItemId))
                        {
                            Supplier sup = EntityBiz<SupplierBiz, Supplier>.Proxy.Load(entity.SupplierId);
                            result.Msg = "商品" + centry.ItemId + "已经产生过出入库业务，不允许新增联营供货资格。";
                            return result;
                        }
                    }

                    // An A item moving to a C supplier needs its stock, summed over all returned
                    // rows, to equal zero under BaseUtil.Dequal with 4 as the precision argument.
                    // Rows of 2.5 and -2.5 sum to 0 and pass; a total of 3 fails, shown as 3.000.
                    if (itemvalue.SellWay == "A" && entity.SellWay == "C")
                    {
                        double stockqty = 0;
                        // The item id is passed through SqlUtil.GetSQLValue before being formatted
                        // into the condition.
                        DataTable dt = EntityBiz<ItemBiz, Item>.Proxy.GetItemStockQty(string.Format(" AND Item.Id = {0} ", SqlUtil.GetSQLValue(centry.ItemId)));
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            stockqty = dt.AsEnumerable().Sum(dr => BaseUtil.VarToFloat(dr["StockQty"]));
                        }
                        if (!BaseUtil.Dequal(stockqty, 0, 4))
                        {
                            Supplier sup = EntityBiz<SupplierBiz, Supplier>.Proxy.Load(entity.SupplierId);
                            result.Msg = "商品" + centry.ItemId + "是购销商品，库存为" + stockqty.ToString("f3") + "，不允许添加代销供货资格。";
                            return result;
                        }
                    }
                }
            }

            result.Status = 1;
            return result;
        }
        /// <summary>
        /// The sheet number and the "SE" type are set only on first save, so later edits keep their
        /// id; the number comes from GetSheetNo with the "SE" prefix and the user's branch.
        /// </summary>
        protected override void OnSaveEntity(SupplyAdjust entity)
        {
            if (entity.IsNewEntity)
            {
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("SE", Sess.User.OperBranchId);
                entity.Type = "SE";
            }
        }
        /// <summary>
        /// Reports Status 1 once AddPrintCount returns; any exception it throws propagates to the
        /// caller.
        /// </summary>
        protected override  ObjResult OnAddPrintCount(string Id) { 
            ObjResult result = new ObjResult();
            result.Status = 1;
            EntityBiz<SupplyAdjustBiz, SupplyAdjust>.Proxy.AddPrintCount(Id);
            return result;
        }
        /// <summary>
        /// The sheet is reloaded by id, so a missing or already approved sheet throws before
        /// Approve runs with the current user's id.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            SupplyAdjust sheet = EntityBiz<SupplyAdjustBiz, SupplyAdjust>.Proxy.Load(id);
            if (sheet == null)
            {
                throw new Exception("单据不存在");
            }
            if (sheet.ApproveFlag)
            {
                throw new Exception("单据已审核");
            }

            Bll.EntityBiz<PelmeRa.Bll.Purchase.SupplyAdjustBiz, PelmeRa.Model.Purchase.SupplyAdjust>.Proxy.Approve(id, true, Sess.User.ID);
            return new ObjResult()
            {
                Status = 1,
                Msg = ""
            };
        }
        /// <summary>
        /// Returns a table with all columns even when the item is not found, in which case it has
        /// no rows.
        /// </summary>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string Id = queryParam.Id;
            string memberId = param.AdjustSupplierId;
            string branchId = param.BranchId;
            string adjustType = param.AdjustType;

            var tbl = CreateTable();
            if (branchId == "ALL") branchId = "";
            // Text after the last '#' is cut off, so "10023#2" becomes "10023"; a '#' only at
            // index 0 is kept, and Trim applies only when no cut happens.
            var itemId = Id.LastIndexOf('#') > 0 ? Id.Substring(0, Id.LastIndexOf('#')) : Id.Trim();
            var entry = GetDetailRow(itemId, memberId, branchId, adjustType);
            if (entry == null) return tbl;
            var row = tbl.NewRow();
            row["ItemId"] = entry.ItemId;
            row["Barcode"] = entry.Barcode;
            row["ItemName"] = entry.ItemName;
            row["UnitName"] = entry.UnitName;
            row["ItemSize"] = entry.ItemSize;
            row["OldPrice"] = entry.OldPrice;
            row["NewPrice"] = entry.NewPrice;
            row["DiffPrice"] = entry.DiffPrice;
            row["MasterFlag"] = entry.MasterFlag;
            // "1" shows as 是 (yes); any other flag shows as 否 (no).
            row["MasterFlagName"] = entry.MasterFlag == "1" ? "是" : "否";
            row["Memo"] = entry.Memo;
            tbl.Rows.Add(row);

            return tbl;
        }
        /// <summary>
        /// Columns added by name default to string type, so numeric values such as prices are
        /// stored in the row as text.
        /// </summary>
        private DataTable CreateTable()
        {
            return new DataTable
            {
                Columns = {
                    "ItemId", "Barcode", "ItemName", "UnitName", "ItemSize", "OldPrice", "NewPrice", "DiffPrice", "MasterFlag", "MasterFlagName", "Memo"
                }
            };
        }

        /// <summary>
        /// Returns null when Find does not locate the item. Prices start unchanged: NewPrice equals
        /// OldPrice, the item's purchase price, and DiffPrice is 0.
        /// </summary>
        private SupplyAdjustEntry GetDetailRow(string itemId, string supplierId, string branchId, string adjustType)
        {
            var item = EntityBiz<ItemBiz, Item>.Proxy.Find(itemId);
            var detailRow = new SupplyAdjustEntry();
            if (item == null) return null;
            detailRow.ItemId = item.Id;
            detailRow.Barcode = item.Barcode;
            detailRow.ItemName = item.Name;
            detailRow.UnitName = item.UnitName;
            detailRow.SellWay = item.SellWay;
            detailRow.ItemSize = item.Size;
            detailRow.OldPrice = item.PurchasePrice;
            detailRow.MasterFlag = "0";//不调整主供应
            Supplier sup = EntityBiz<SupplierBiz, Supplier>.Proxy.Load(supplierId);
            // A supplier with sell way B forces the master flag to "1", which is what OnValidate
            // requires for B items on B sheets.
            if (sup.SellWay == "B")
                detailRow.MasterFlag = "1";
            detailRow.DiffPrice = 0; //解决金蝶费用金额异常
            detailRow.NewPrice = detailRow.OldPrice;
            detailRow.Memo = "";
            return detailRow;
        }
    }
}
