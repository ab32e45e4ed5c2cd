/*
 * Controller for a supplier delivery sheet, built on a generic sheet page base class that it
 * supplies with a function id, a SQL filter for list queries, page defaults, defaults for new
 * entities, validation, save-time totals, approval and stop handling. Its detail grid is a
 * DataTable shaped by GetTable. GetItemBySheetType, GetItemBySheetTypeImport and
 * AddDetailByBranchAndQty each fill that table, deriving ActualQty as PurchaseQty times UnitFactor
 * and SubAmt as a quantity times ActualPrice. Public HTTP actions load supplier data, per-branch
 * quantities and display names for the page. cb_InitializeDataSource builds the item lookup used
 * by the combo box.
 */
using ZalvoRa.Core;
using PelmeRa.Model.BaseInfo;
using PelmeRa.Web.Models;
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Http;
using System.Linq;
using System.Collections.Generic;
using GalvaVio.Web;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using LanteTec.Model;
using PelmeRa.Bll.Purchase;
using Entities = PelmeRa.Model;

namespace PelmeRa.Web.Controllers.Purchase
{
    /// <summary>
    /// 送货单控制器。
    /// </summary>
    public class SupplierDeliveryController : Page.SheetPageController<SupplierDelivery>
    {
        #region 实体接口实现（必须覆盖）

        /// <summary>
        /// Returns the fixed function identifier that the base sheet controller requests from each
        /// subclass.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0214";
        }

        protected override string OnSqlFilter(dynamic obj)
        {
            // The filter starts as " 1=1 " so every later condition can be appended with a leading
            // "and", whether or not any earlier condition was added.
            string SQLFilter = " 1=1 ";

            // Query values from the page are converted with VarToStr before SqlUtil appends a
            // condition for each column. Id uses the like-style helper, and SupplierId and OperId
            // use exact matches.
            SqlUtil.AndQDoubleLike(ref SQLFilter, "a.Id", BaseUtil.VarToStr(obj.Id));
            SqlUtil.AndQSame(ref SQLFilter, "a.SupplierId", BaseUtil.VarToStr(obj.SupplierId));
            SqlUtil.AndQSame(ref SQLFilter, "a.OperId", BaseUtil.VarToStr(obj.OperId));
            string OperDateFrom = BaseUtil.VarToStr(obj.OperDateFrom);
            string OperDateTo = BaseUtil.VarToStr(obj.OperDateTo);

            // A missing From date becomes 2000-01-01 and a missing To date becomes ten years after
            // today, so the date condition always gets two bounds. For example, with neither date
            // given, the range runs from 2000-01-01 to today plus ten years, and both bounds are
            // formatted as yyyy-MM-dd.
            System.DateTime AQDateFrom = String.IsNullOrEmpty(OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom);
            System.DateTime AQDateTo;
            if (!string.IsNullOrEmpty(OperDateTo))
                AQDateTo = BaseUtil.VarToDate(OperDateTo);
            else
                AQDateTo = DateTime.Today.AddYears(10);

            SqlUtil.AndQSmallDate(ref SQLFilter, "a.operDate", AQDateFrom.ToString("yyyy-MM-dd"), AQDateTo.ToString("yyyy-MM-dd"));

            // The receive-status checkboxes are collected into a comma list: NotReceiving adds 0,
            // PartReceiving adds 1 and Finish adds 2. If only NotReceiving and Finish are checked,
            // the list is "0,2", which is split into {"0","2"} for an IN condition on
            // ReceiveStatus. If none is checked, no status condition is added.
            StringBuilder statusFilter = new StringBuilder();

            if (!BaseUtil.IsEmpty(obj.NotReceiving) && BaseUtil.VarToBool(obj.NotReceiving.Value))
            {
                statusFilter.Append("0");
            }
            if (!BaseUtil.IsEmpty(obj.PartReceiving) && BaseUtil.VarToBool(obj.PartReceiving.Value))
            {
                // A comma is prepended only when the builder already holds a value, so the list
                // never starts with a comma.
                statusFilter.Append(statusFilter.Length == 0 ? "1" : ",1");
            }
            if (!BaseUtil.IsEmpty(obj.Finish) && BaseUtil.VarToBool(obj.Finish.Value))
            {
                statusFilter.Append(statusFilter.Length == 0 ? "2" : ",2");
            }
            if (statusFilter.Length > 0)
            {
                SqlUtil.AndIn(ref SQLFilter, "a.ReceiveStatus", statusFilter.ToString().Split(','));
            }
            //已终止
            if (!BaseUtil.IsEmpty(obj.Stop) && BaseUtil.VarToBool(obj.Stop.Value))
            {
                // When Stop is checked, this condition is added on top of any status list: the
                // sheet must have a cancel operator and EffectFlag '1'.
                SQLFilter += " and a.CancelOper is not null and a.EffectFlag = '1' ";
            }
            SqlUtil.AndQSame(ref SQLFilter, "a.ApproveFlag", BaseUtil.VarToStr(obj.ApproveFlag));

            // EffectFlag chooses at most one clause. With "0", the sheet must not be cancelled and
            // must be past its ValidityDate or carry flag '0'. With "2", the sheet must have both
            // a cancel operator and a cancel date. With "1", the flag must be '1' and ValidityDate
            // must be today or later. Any other value, including empty, adds nothing.
            string valEffectFlag = BaseUtil.VarToStr(obj.EffectFlag);
            if (valEffectFlag == "0")
            {
                SQLFilter += string.Format(" and a.CancelOper is null and(a.ValidityDate<'{0}' or a.EffectFlag like '{1}')", DateTime.Now.Date, valEffectFlag);
            }
            if (valEffectFlag == "2")
            {
                SQLFilter += " and a.CancelOper is not null and a.CancelDate is not null ";
            }
            if (valEffectFlag == "1")
            {
                //有效
                SqlUtil.AndQSame(ref SQLFilter, "a.EffectFlag", valEffectFlag);
                SQLFilter += string.Format(" and a.ValidityDate>='{0}'", DateTime.Now.Date);
            }

            // Always appended: only sheets whose SalesMan is returned by
            // Sys_Fn_Select_OperatorSaleMan for the current user, or that the current user
            // created, are listed. Single quotes in the user id are doubled before it is embedded.
            SQLFilter += string.Format(" AND (A.SalesMan IN (select * from Sys_Fn_Select_OperatorSaleMan('{0}')) or a.OperId='{0}') ", BaseUtil.VarToStr(Sess.User.ID).Replace("'", "''"));

            return SQLFilter;
        }

        /// <summary>
        /// Supplies the list page with the user's default query date range. isPrintPzPo is true
        /// only when the Supplier_Delivery_Flag setting equals "1".
        /// </summary>
        protected override object OnLoadListPage()
        {
            return new
            {
                queryFromDate = user.SheetQueryDaysBegin,
                queryToDate = user.SheetQueryDaysEnd,
                isPrintPzPo = SysSettingBiz.Proxy.LoadByKey("Supplier_Delivery_Flag", "").Value == "1"
            };
        }

        protected override object OnLoadPage(SupplierDelivery entity)
        {
            SupplierBiz.Proxy.Load(entity.SupplierId);
            var n = MiscBiz.Proxy.GetSystemValue("Purchase_AutoPurchase_Self", "0") == "1" ? 1 : 0; //厂家直送参数，若为1则添加时厂家直送自动打勾
            // Each system value is read with "0" as the default, so these flags are true only when
            // the setting is exactly "1". Only these two flags, the date range and the fixed
            // printFlag are returned to the page.
            var allowModifyExchangeRate = MiscBiz.Proxy.GetSystemValue("Purchase_AllowUpdateUnitFactor", "0") == "1" ? true : false;
            var isManageItemSup = MiscBiz.Proxy.GetSystemValue("Purchase_Manage_ItemSup", "0") == "1" ? true : false;

            var printFlag = "PO";
            return
                new
                {
                    queryFromDate = Sess.User.SheetQueryDaysBegin,
                    queryToDate = Sess.User.SheetQueryDaysEnd,
                    allowModifyExchangeRate,
                    printFlag,
                    isManageItemSup,
                };
        }

        /// <summary>
        /// Approves the sheet for the current user, then updates the enquiry request entry
        /// quantities for the same id. Neither call's result is checked, so Status 1 is returned
        /// whenever both calls return.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            SupplierDeliveryBiz.Proxy.Approve(id, true, Sess.User.ID);
            SupplierDeliveryBiz.Proxy.UpdateEnquiryRequestEntryQty(id);
            return new ObjResult { Status = 1, Msg = "" };
        }

        /// <summary>
        /// Defaults for a new sheet: sale way "A", the operator and branch from the session, the
        /// current time as the operation date, and receive status "0".
        /// </summary>
        protected override void OnNewEntity(SupplierDelivery entity)
        {
            entity.SaleWay = "A";
            entity.SaleWayName = "[购销]";
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.ReceiveStatus = "0";
            entity.ReceiveStatusName = "未收货";
            // ValidityDate is set only when Purchase_Order_ValidDays has a value. For example, "7"
            // on the 1st gives the 8th at the same time of day. With no value, the entity keeps
            // its own default.
            var validDays = MiscBiz.Proxy.GetSystemValue("Purchase_Order_ValidDays", null);
            if (!string.IsNullOrEmpty(validDays))
            {
                entity.ValidityDate = DateTime.Now.AddDays(BaseUtil.VarToInt(validDays));
            }
        }

        /// <summary>
        /// Checks run in order, and the first failure returns Status 0 with its message. Status
        /// becomes 1 only after every check passes.
        /// </summary>
        protected override ObjResult OnValidate(SupplierDelivery entity)
        {
            ObjResult ret = new ObjResult() { Status = 0, Msg = "" };
            if (!WebUI.LenValidate(entity.Memo, 500))
            {
                ret.Msg = "备注长度不能超过500位字符（250个汉字）！";
                return ret;
            }
            // The comparison is against today's date at midnight, so a validity date of today at
            // any hour passes, and only earlier days are rejected.
            if (entity.ValidityDate < DateTime.Now.Date)
            {
                ret.Msg = "收货期限小于当前日期。";
                return ret;
            }
            var details = entity.Details;
            // Only detail rows with a non-empty BranchId take part in the duplicate check; rows
            // with an empty BranchId may repeat freely.
            if (details.Where(x => x.BranchId != "").Count() > 0)
            {
                // Rows are grouped by trimmed ItemId, BranchId and Barcode. Each group becomes one
                // row holding its count in Num, and CopyToDataTable gathers these rows into a
                // single table. For example, two rows for item A at branch 01 with barcode X plus
                // one row for item B give Num values 2 and 1, and only item A is reported.
                DataTable dt = details.Where(x => x.BranchId != "").GroupBy(y => new { ItemId = y.ItemId.Trim(), BranchId = y.BranchId.Trim(), Barcode = y.Barcode.Trim() })
               .Select(t =>
               {
                   DataRow dr = new DataTable()
                   {
                       Columns =
                           {
                               "Num",
                               "ItemId",
                               "BranchId",
                               "Barcode"
                           }
                   }.NewRow();
                   dr["Num"] = t.Count();
                   dr["ItemId"] = t.Key.ItemId;
                   dr["BranchId"] = t.Key.BranchId;
                   dr["Barcode"] = t.Key.Barcode;
                   return dr;
               }).CopyToDataTable();

                if (dt.AsEnumerable().Where(x => BaseUtil.VarToInt(x["Num"]) > 1).Count() > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    // Each group with Num above 1 adds one message line naming its branch and
                    // item. The barcode is part of the grouping key but does not appear in the
                    // text.
                    foreach (DataRow dr in dt.AsEnumerable().Where(x => BaseUtil.VarToInt(x["Num"]) > 1).CopyToDataTable().Rows)
                    {
                        sb.AppendLine("门店编码【" + dr["BranchId"] + "】的商品编码【" + dr["ItemId"] + "】重复");
                    }
                    ret.Msg = sb.ToString();
                    return ret;
                }
            }
            // Amount here is the value carried on the posted entity. OnSaveEntity recomputes it
            // from the detail subtotals. The deposit must lie between 0 and this amount.
            if (entity.DepositAmt > entity.Amount)
            {
                ret.Msg = "订金金额不可以大于整单金额！";
                return ret;
            }
            if (entity.DepositAmt < 0)
            {
                ret.Msg = "订金金额不可以为负数！";
                return ret;
            }
            ret.Status = 1;
            return ret;
        }

        protected override void OnSaveEntity(SupplierDelivery entity)
        {
            // The header amount is overwritten with the sum of the detail SubAmt values. Only new
            // sheets get an Id from GetSheetNo (prefix "PZ" plus the user's organ) and Type "PZ";
            // existing sheets keep their Id.
            entity.Amount = entity.Details.Sum(e => e.SubAmt);
            if (entity.IsNewEntity)
            {
                entity.Id = MiscBiz.Proxy.GetSheetNo("PZ", Sess.User.OrganNo);
                entity.Type = "PZ";
            }
        }

        protected override ObjResult OnStop(string id, string cancelReason)
        {
            ObjResult ret = new ObjResult { Status = 0, Msg = "" };
            string err = "";
            // OrderStop reports failure only through err. An empty err gives Status 1; otherwise
            // the text is returned as Msg with Status 0.
            SupplierDeliveryBiz.Proxy.OrderStop(id, Sess.User.ID, cancelReason, out err);
            if (string.IsNullOrEmpty(err))
            {
                ret.Status = 1;
            }
            else
            {
                ret.Msg = err;
            }
            return ret;
        }


        /// <summary>
        /// 获取供应商信息
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        public object SupplierNext(dynamic obj)
        {
            string supplierId = obj.supplierId;
            // Without a supplier id, the action returns Status 0 and a message, with no supplier
            // object.
            if (string.IsNullOrEmpty(supplierId))
            {
                return new { itemData = new ObjResult { Status = 0, Msg = "没有供应商数据" } };
            }
            var supplier = SupplierBiz.Proxy.Load(supplierId);
            // When the supplier's salesman id and name encode to a blank key, operator "9001" is
            // loaded and its id and name are put on the returned supplier.
            if (BaseUtil.EncodeKey(supplier.SalesMan, supplier.SalesManName).Trim() == "")
            {
                var salesMan = OperatorBiz.Proxy.Load("9001");
                supplier.SalesMan = salesMan.Id;
                supplier.SalesManName = salesMan.Name;
            }
            return new { supplier = supplier, itemData = new ObjResult { Status = 1, Msg = "" } };
        }

        /// <summary>
        /// 明细表单操作
        /// </summary>
        /// <param name="supplierId">供应商编码</param>
        /// <param name="itemId">商品编码</param>
        /// <param name="barcode">商品条码</param>
        /// <param name="branchAndQty">选择的门店和数量</param>
        /// <returns></returns>
        [HttpGet]
        public DataTable AddDetailByBranchAndQty(string supplierId, string itemId, string barcode, string branchAndQty)
        {
            DataTable dt = GetTable();
            StringBuilder sb = new StringBuilder();

            string supId = supplierId;
            string err;
            // Loads the item in the "PO" context for the current user, branch and supplier. If err
            // holds text, the method returns the table with no rows added.
            var itemProc = ItemBiz.Proxy.ItemByProc("PO", Sess.User.ID, Sess.User.OperBranchId, "", null, supId,
                null, itemId.Trim(), "0", 0, out err, "", "");
            if (!string.IsNullOrEmpty(err) && err != "")
            {
                sb.Append(err);
                return dt;
            }
            //移除已经明细
            string[] branchAndQtys = branchAndQty.Split(';');

            var remove = dt.AsEnumerable().Where(x => x.RowState != DataRowState.Deleted).Where(x => string.IsNullOrEmpty(x["BranchId"].ToString()) && x["ItemId"].ToString().Trim() == itemId && x["Barcode"].ToString().Trim() == barcode).ToList();
            foreach (DataRow dr in remove)
            {
                dt.Rows.Remove(dr);
            }

            //若是单位条码 赋值
            var itemunit = ItemBarcodeUnitBiz.Proxy.LoadByBarCode(barcode);

            // When the barcode is a unit barcode, that unit's barcode, price, unit, factor and
            // retail price replace the item's, and UnitBarcodeFlag becomes "1". For the name, a
            // null BarcodeName keeps the item name, an empty one gives item name plus "(unit)",
            // such as "Cola(Box)", and any other value is used as it stands.
            if (itemunit != null)
            {
                itemProc.Barcode = itemunit.Barcode;
                itemProc.Name = itemunit.BarcodeName == null ? itemProc.Name : itemunit.BarcodeName == "" ? itemProc.Name + "(" + itemunit.UnitName + ")" : itemunit.BarcodeName;
                itemProc.PurchasePrice = BaseUtil.VarToFloat(itemunit.PurchasePrice);
                itemProc.UnitId = itemunit.UnitId;
                itemProc.UnitName = itemunit.UnitName;
                itemProc.UnitFactor = BaseUtil.VarToFloat(itemunit.UnitFactor);
                itemProc.RetailPrice = BaseUtil.VarToFloat(itemunit.RetailPrice);
                itemProc.UnitBarcodeFlag = "1";
            }

            for (int i = 0; i < branchAndQtys.Length; i++)
            {
                if (!string.IsNullOrEmpty(branchAndQtys[i]))
                {
                    string branchId = branchAndQtys[i].Split(',')[0].ToString();
                    // A branch that already has a row for the same item, barcode and branch in the
                    // table is skipped, and its id is collected in sb.
                    if (dt.Select("ItemId='" + itemProc.Id + "' and Barcode='" + itemProc.Barcode + "' and BranchId='" + branchId + "'").Count() > 0)
                    {
                        sb.Append("门店【" + branchId + "】,");
                        continue;
                    }

                    // For branches whose Property is "8" or "6", the purchase price is replaced by
                    // the branch-specific price from GetItemPurchasePriceByBranch.
                    var propBranch = BranchBiz.Proxy.Load(branchId).Property;
                    if (propBranch == "8" || propBranch == "6")
                    {
                        itemProc.PurchasePrice = ItemBiz.Proxy.GetItemPurchasePriceByBranch(itemProc.Id, branchId, itemProc.Barcode);
                    }

                    // The quantity is the second comma part of the entry. ActualQty is that
                    // quantity times UnitFactor; for example, "5" with factor 12 gives 60.
                    string purchaseQty = branchAndQtys[i].Split(',')[1].ToString();
                    var row = dt.NewRow();
                    row["ItemId"] = itemProc.Id;
                    row["Barcode"] = itemProc.Barcode;
                    row["ItemName"] = itemProc.Name;
                    row["UnitId"] = itemProc.UnitId;
                    row["UnitName"] = itemProc.UnitName;
                    row["ItemClsName"] = itemProc.ItemClsName;
                    row["Size"] = itemProc.Size;
                    row["BranchId"] = branchId;
                    row["BranchName"] = BranchBiz.Proxy.Load(branchId).Name;
                    row["PurchaseQty"] = BaseUtil.VarToStr(purchaseQty); //数量 双击计算二三门店数量
                    row["ActualQty"] = BaseUtil.VarToFloat(purchaseQty) * itemProc.UnitFactor; //实际数量 (采购数量*单位换算关系)
                    row["ActualPrice"] = itemProc.PurchasePrice; //进货价（实际价格）
                    row["HidActualPrice"] = row["ActualPrice"]; //隐藏的进价列
                    row["UnitFactor"] = itemProc.UnitFactor;
                    row["ValuationFlag"] = itemProc.ValuationFlag;
                    // SubAmt is ActualQty times ActualPrice when this check holds, and PurchaseQty
                    // times ActualPrice otherwise, written with four decimals. For example, 5
                    // units with factor 12 and price 2 give 120.0000 on the first path and 10.0000
                    // on the second.
                    if (BaseUtil.VarToStr(row["UnitBarcodeFlag"]) == "0" || itemProc.UnitBarcodeFlag == null)
                    {
                        row["SubAmt"] = (BaseUtil.VarToFloat(row["ActualQty"]) * BaseUtil.VarToFloat(row["ActualPrice"])).ToString("f4");
                    } //小计 =数量*单价
                    else
                    {
                        row["SubAmt"] = (BaseUtil.VarToFloat(row["PurchaseQty"]) * BaseUtil.VarToFloat(row["ActualPrice"])).ToString("f4");
                    }//小计 =数量*单价

                    row["TaxRate"] = itemProc.PurchaseTaxRate;
                    row["ReceivedQty"] = 0; //已收数量
                    row["DMS"] = itemProc.DMS; //是否配送
                    // Stock is the item's total at this single branch. The branch id is passed
                    // through GetSQLValue before the call.
                    row["StockQty"] = ItemBiz.Proxy.GetItemStockQtyTotal(itemProc.Id, SqlUtil.GetSQLValue(branchId));
                    row["Memo"] = itemProc.Memo; //备注
                    row["MinPurchaseNum"] = itemProc.MinPurchaseNum;//最小订货量
                    // A null unit-barcode flag is stored as "0".
                    row["UnitBarcodeFlag"] = itemProc.UnitBarcodeFlag == null ? "0" : itemProc.UnitBarcodeFlag;
                    dt.Rows.InsertAt(row, 1000);
                }
            }
            // Wraps the collected branches into one sentence and drops the trailing comma. For
            // example, if branches 01 and 02 were skipped for item Cola, the text becomes the
            // "already exists" message listing 门店【01】,门店【02】 and then "中.".
            if (sb.Length > 0)
            {
                sb.Insert(0, "商品【" + itemProc.Name + "】已存在于");
                sb.Remove(sb.Length - 1, 1);
                sb.Append("中.");
            }

            return dt;
        }
        #endregion

        #region 页面相关操作

        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            // The Id field of queryParam is passed on as the item list string that
            // GetItemBySheetType parses, not used as a sheet lookup.
            string sheetId = queryParam.Id;
            string sheetType = param.SheetType;
            var dt = GetTable();

            return GetItemBySheetType(dt, sheetType, sheetId, param);
        }

        /// <summary>
        /// Parses ';'-separated "itemId$qty" entries, splitting at the last '$'. For example,
        /// "1001$5;1002" gives item 1001 with qty 5 and item 1002 with qty 0. An entry whose only
        /// '$' is at index 0 is treated as an id with qty 0. Items that ItemByProc rejects add
        /// their error to Msg and are skipped; the rest are added to dt, which is returned as Data.
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string str_item, dynamic param)
        {
            StringBuilder sb = new StringBuilder();

            string supplierId = param.SupplierId;
            //进行解析参数[商品编码$采购数量]
            var itemParams = str_item.Split(new char[] { ';' });

            var issamecode = (SysSettingBiz.Proxy.LoadByKey("System_Sheet_RepeatItemAutoMerge", "").Value == "1"); //无 "同一商品自动合并"

            for (int i = 0; i < itemParams.Length; i++)
            {
                // The id is trimmed only when the entry has no '$'.
                var itemId = itemParams[i].LastIndexOf('$') > 0 ? itemParams[i].Substring(0, itemParams[i].LastIndexOf('$')) : itemParams[i].Trim();

                double purchaseQty = BaseUtil.VarToFloat(itemParams[i].LastIndexOf('$') > 0 ? itemParams[i].Substring(itemParams[i].LastIndexOf('$') + 1) : "0");

                //进行商品状态
                var err = string.Empty;
                var itemProc = ItemBiz.Proxy.ItemByProc("PO", Sess.User.ID, Sess.User.OperBranchId, "", null, supplierId,
                    null, itemId, "0", 0, out err, "", "");
                if (!string.IsNullOrEmpty(err) && err != "")
                {
                    sb.Append(err);
                    continue;
                }

                var row = dt.NewRow();
                row["ItemId"] = itemProc.Id;
                row["Barcode"] = itemProc.Barcode;
                row["ItemName"] = itemProc.Name;
                row["UnitId"] = itemProc.UnitId;
                row["UnitName"] = itemProc.UnitName;
                row["ItemClsName"] = itemProc.ItemClsName;
                row["Size"] = itemProc.Size;
                row["BranchId"] = "";
                row["PurchaseQty"] = purchaseQty; //数量 双击计算二三门店数量
                row["ActualPrice"] = itemProc.PurchasePrice; //进货价（实际价格）
                row["HidActualPrice"] = row["ActualPrice"]; //隐藏的进价列
                row["UnitFactor"] = itemProc.UnitFactor;
                row["TaxRate"] = itemProc.PurchaseTaxRate;
                row["ValuationFlag"] = itemProc.ValuationFlag;
                row["ReceivedQty"] = 0; //已收数量
                row["DMS"] = itemProc.DMS; //是否配送
                row["Memo"] = itemProc.Memo; //备注
                row["MinPurchaseNum"] = itemProc.MinPurchaseNum;//最小订货量
                row["UnitBarcodeFlag"] = itemProc.UnitBarcodeFlag;

                // With flag "0", SubAmt uses ActualQty; any other flag value uses PurchaseQty. For
                // example, qty 2, factor 6 and price 1.5 give ActualQty 12, and SubAmt 18 with
                // flag "0" or 3 with flag "1".
                row["ActualQty"] = (BaseUtil.VarToFloat(row["PurchaseQty"]) * BaseUtil.VarToFloat(row["UnitFactor"])); //实际数量 (采购数量*单位换算关系)
                if (BaseUtil.VarToStr(row["UnitBarcodeFlag"]) == "0")
                {
                    row["SubAmt"] = (BaseUtil.VarToFloat(row["ActualQty"]) * BaseUtil.VarToFloat(row["ActualPrice"])); //金额 =数量*单价
                } //小计 =数量*单价
                else
                {
                    row["SubAmt"] = (BaseUtil.VarToFloat(row["PurchaseQty"]) * BaseUtil.VarToFloat(row["ActualPrice"])); //金额 =数量*单价
                }//小计 =数量*单价

                dt.Rows.Add(row);

            }
            return new ObjResult
            {
                Msg = sb.ToString(),
                Data = dt
            };
        }

        /// <summary>
        /// Import variant: GetImportItemList resolves the whole str_item in one call, and each
        /// returned row is mapped into the grid shape. Source columns are renamed, for example Id
        /// to ItemId, PurchaseUnit to UnitId, CopyQty to PurchaseQty and PurchaseUnitFactor to
        /// UnitFactor. Rows are appended to the passed dt, which is returned without any error
        /// text.
        /// </summary>
        protected System.Data.DataTable GetItemBySheetTypeImport(System.Data.DataTable dt, string sheetType, string str_item, dynamic param)
        {
            string supplierId = param.SupplierId;
            var issamecode = (SysSettingBiz.Proxy.LoadByKey("System_Sheet_RepeatItemAutoMerge", "").Value == "1"); //无 "同一商品自动合并"
            var table = ItemBiz.Proxy.GetImportItemList("PO", Sess.User.ID, Sess.User.OperBranchId, "", null, supplierId,
                    null, "0", 0, str_item, "");
            for (int i = 0; i < table.Rows.Count; i++)
            {
                var row = dt.NewRow();

                row["ItemId"] = BaseUtil.VarToStr(table.Rows[i]["Id"]);
                row["Barcode"] = BaseUtil.VarToStr(table.Rows[i]["Barcode"]);
                row["ItemName"] = BaseUtil.VarToStr(table.Rows[i]["Name"]);
                row["UnitId"] = BaseUtil.VarToStr(table.Rows[i]["PurchaseUnit"]);
                row["UnitName"] = BaseUtil.VarToStr(table.Rows[i]["PurchaseUnitName"]);
                row["Size"] = BaseUtil.VarToStr(table.Rows[i]["Size"]);
                row["ItemClsName"] = BaseUtil.VarToStr(table.Rows[i]["ItemClsName"]);
                row["BranchId"] = "";
                row["PurchaseQty"] = BaseUtil.VarToFloat(table.Rows[i]["CopyQty"]); //数量 双击计算二三门店数量
                row["ActualPrice"] = BaseUtil.VarToFloat(table.Rows[i]["PurchasePrice"]); //进货价（实际价格）
                // ValuationFlag is converted to a number here, while the other fill methods copy
                // the item's value unchanged.
                row["ValuationFlag"] = BaseUtil.VarToFloat(table.Rows[i]["ValuationFlag"]);
                row["HidActualPrice"] = row["ActualPrice"]; //隐藏的进价列
                row["UnitFactor"] = BaseUtil.VarToFloat(table.Rows[i]["PurchaseUnitFactor"]);
                row["TaxRate"] = BaseUtil.VarToFloat(table.Rows[i]["PurchaseTaxRate"]);
                row["ReceivedQty"] = 0; //已收数量
                row["DMS"] = BaseUtil.VarToStr(table.Rows[i]["DMS"]); //是否配送
                row["Memo"] = BaseUtil.VarToStr(table.Rows[i]["Memo"]); //备注
                row["MinPurchaseNum"] = BaseUtil.VarToFloat(table.Rows[i]["MinPurchaseNum"]);//最小订货量
                row["UnitBarcodeFlag"] = BaseUtil.VarToStr(table.Rows[i]["UnitBarcodeFlag"]);

                // Same quantity and subtotal rule as GetItemBySheetType: ActualQty is PurchaseQty
                // times UnitFactor, and SubAmt uses ActualQty only when UnitBarcodeFlag is "0".
                row["ActualQty"] = (BaseUtil.VarToFloat(row["PurchaseQty"]) * BaseUtil.VarToFloat(row["UnitFactor"])); //实际数量 (采购数量*单位换算关系)
                if (BaseUtil.VarToStr(row["UnitBarcodeFlag"]) == "0")
                {
                    row["SubAmt"] = (BaseUtil.VarToFloat(row["ActualQty"]) * BaseUtil.VarToFloat(row["ActualPrice"])); //金额 =数量*单价
                } //小计 =数量*单价
                else
                {
                    row["SubAmt"] = (BaseUtil.VarToFloat(row["PurchaseQty"]) * BaseUtil.VarToFloat(row["ActualPrice"])); //金额 =数量*单价
                }//小计 =数量*单价
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// Defers entirely to the base class for the entity type.
        /// </summary>
        protected override Type DoGetEntityType()
        {
            return base.DoGetEntityType();
        }
        #endregion

        /// <summary>
        /// 获取分店比例分配界面显示的商品名称（优先取单位条码名称）
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="barcode"></param>
        /// <returns></returns>
        [HttpGet]
        public object LoadSelectBranchAndItemNum(string itemId, string barcode)
        {
            string name;

            // When the barcode belongs to a unit barcode, that unit's BarcodeName is returned even
            // if it is null or empty. Only when no unit is found is the item's own name loaded.
            var unit = ItemBarcodeUnitBiz.Proxy.LoadByBarCode(BaseUtil.VarToStr(barcode));

            if (unit != null)
            {
                name = unit.BarcodeName;
            }
            else
            {
                name = ItemBiz.Proxy.Load(itemId).Name;
            }

            return new
            {
                Name = name
            };
        }

        protected override System.Data.DataTable cb_InitializeDataSource(dynamic obj)
        {
            string supplierId = obj.Param.SupplierId;

            // An empty SelectItemParams XML document is decoded into a parameter object and then
            // filled in code. The pager asks for page 0 with a page size of 1.
            String SQL = "<?xml version='1.0' encoding='utf-16'?> \r\n                                                        <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' \r\n                                                        xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            var arg = new EntityParams { PagerInfo = new PagerInfo { ActiveIndex = 0, PageSize = 1 }, SqlFilter = SQL };
            var selectParams = StrUtil.DecodeParams(arg.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            selectParams.SheetType = "PO";
            selectParams.OperId = Sess.User.ID;
            selectParams.OperBranchId = Sess.User.OperBranchId;
            // Items are restricted to the sheet's supplier only when Purchase_Manage_ItemSup for
            // the user's organ is "1". The supplier id arrives encoded and is decoded first.
            if (SysSettingBiz.Proxy.LoadByKey("Purchase_Manage_ItemSup", Sess.User.OrganNo).Value == "1")
            {
                selectParams.SupplierId = BaseUtil.DecodeKeyAsStr(supplierId);
            }
            selectParams.BranchId = "";

            //判断是否为条码，若不是则
            //用获取的编码和条码进行获取数据
            string fieldValue = obj.QueryParam.FieldValue;
            // The typed field value is resolved to matching item ids and barcodes. Exactly one
            // match filters by that barcode and drops the supplier restriction; any other count
            // builds the filter through Share.GetValueToSql.
            var itemTable = ItemBiz.Proxy.GetItemIdBarcode(fieldValue, false, "", "");
            if (itemTable.Rows.Count == 1)
            {
                selectParams.SQL = string.Format(" and Item.Barcode = '{0}'", BaseUtil.VarToStr(itemTable.Rows[0]["Barcode"]).Replace("'", "''"));
                selectParams.SupplierId = null;
            }
            else
            {
                selectParams.SQL = Share.GetValueToSql(fieldValue, "cb");
            }
            if (itemTable.Rows.Count > 0)
            {
                // If any resolved row has flag "1", the first such row overrides the filter with
                // its Id and Barcode, again without the supplier restriction. Quotes are doubled
                // before embedding.
                var flaggedRows = itemTable.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                if (flaggedRows.Count > 0)
                {
                    selectParams.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", BaseUtil.VarToStr(flaggedRows[0]["Id"]).Replace("'", "''"), BaseUtil.VarToStr(flaggedRows[0]["Barcode"]).Replace("'", "''"));
                    selectParams.SupplierId = null;
                }
            }

            return ItemBiz.Proxy.ListItemByProc(arg.PagerInfo, selectParams);
        }
        /// <summary>
        /// 导入数据格式表
        /// </summary>
        /// <returns></returns>
        protected DataTable GetTable()
        {
            // Columns are given by name only, so each one has the DataColumn default type of
            // string. That is why numeric values are converted back with VarToFloat wherever rows
            // are read.
            var dt = new DataTable()
            {
                Columns =
                {
                        { "FlowId"},
                        { "ItemId"},
                        { "Barcode" },
                        { "ItemName" },
                        { "UnitId" },
                        { "UnitName" },
                        { "ItemClsName" },
                        { "Size" },
                        { "BranchId" },
                        { "BranchName" },
                        { "PurchaseQty" },//数量 双击计算二三门店数量
                        { "ActualQty" },//实际数量 (采购数量*单位换算关系)
                        { "ActualPrice" },//进货价（实际价格）
                        { "HidActualPrice" },//隐藏的进价列
                        { "UnitFactor" },
                        { "SubAmt" },
                        { "TaxRate" },
                        { "ReceivedQty" },//已收数量
                        { "DMS" },
                        { "StockQty" }, //库存
                        { "Memo" },//备注
                        { "MinPurchaseNum" },
                        { "UnitBarcodeFlag" },
                        { "ValuationFlag" }, //计价方式
                    }
            };
            return dt;
        }

        /// <summary>
        /// 获取送货门店及各门店的采购数量
        /// </summary>
        /// <param name="supId"></param>
        /// <param name="itemId"></param>
        /// <param name="barCode"></param>
        /// <param name="branchIds"></param>
        /// <param name="purchaseQty"></param>
        /// <returns></returns>
        [HttpGet]
        public List<BranchTemp> GetSDBranch(string supId, string itemId, string barCode, string branchIds, string purchaseQty)
        {
            var branches = new List<BranchTemp>();
            // Lists the delivery branches for the supplier and item (type "ZP").
            var dt = DeliveryItemZCBiz.Proxy.GetDeliveryItemBranchBySupplierIdAndItemId(supId, "ZP", itemId, barCode);
            // branchIds and purchaseQty are parallel comma lists with the trailing comma trimmed,
            // and each branch takes the quantity at its own position. For example, "01,03," with
            // "5,7," gives branch 03 the quantity "7". Listed branches not in branchIds get "",
            // and a repeated id uses its first position.
            var bid = branchIds.TrimEnd(',').Split(',');
            var qty = purchaseQty.TrimEnd(',').Split(',');
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    var bra = new BranchTemp();
                    bra.Id = dr["BranchId"].ToString().Trim();
                    bra.Name = dr["Name"].ToString().Trim();
                    if (bid.Contains(bra.Id))
                    {
                        var index = bid.ToList().IndexOf(bra.Id);
                        bra.PurchaseQty = qty[index];
                    }
                    else
                    {
                        bra.PurchaseQty = "";
                    }
                    branches.Add(bra);
                }
            }
            return branches;
        }


        public static string SubString(string toSub, int startIndex, int length)
        {
            // Works on the bytes of Encoding.Default rather than on characters. When length
            // exceeds 490, length minus 3 bytes are decoded and "..." is appended; for example,
            // length 500 decodes 497 bytes plus the dots. Shorter lengths are decoded as given
            // from startIndex.
            byte[] bytes = System.Text.Encoding.Default.GetBytes(toSub);
            string result = "";
            if (length > 500 - 10)
            {
                result = System.Text.Encoding.Default.GetString(bytes, startIndex, length - 3) + "...";
            }
            else
            {
                result = System.Text.Encoding.Default.GetString(bytes, startIndex, length);
            }

            return result;
        }
    }
}
