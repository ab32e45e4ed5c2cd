/*
 * Serves the purchase-order pages as a subclass of the sheet page controller, overriding its hooks
 * for the list query, new and copied orders, validation, saving, approval and stopping. The list
 * filter is built as raw SQL text from the query object and is always narrowed to orders visible
 * to the signed-in user in Sess.User. Item lines are built in two ways: one item lookup per entry
 * string, or a single bulk import list. Both fill a DataTable whose columns come from GetTable and
 * compute quantities and amounts for each row. System settings read through MF.MiscBiz and
 * MF.SysSettingBiz switch the document type, the validity days and the item and supplier scoping.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Text;
using System.Web;
using System.Web.Http;
using System.Xml.Serialization;
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Web.Models;
using LanteTec.Bll;
using LanteTec.Model;
using VellaVio.Web;

namespace PelmeRa.Web.Controllers.Purchase
{
    public class PurchaseOrderController : Controllers.Page.SheetPageController<PurchaseOrder>
    {
        protected override string GetFuncId()
        {
            return "0204";
        }
        protected override string OnSqlFilter(dynamic obj)
        {
            // Starting with " 1=1 " lets every later condition, including the literal " and ..."
            // strings appended below, be joined without checking whether it is the first one.
            string result = " 1=1 ";
            SqlUtil.AndQDoubleLike(ref result, "a.Id", BaseUtil.VarToStr(obj.Id));
            SqlUtil.AndOneOrManySql(ref result, "a.BranchId", BaseUtil.VarToStr(obj.BranchId));
            SqlUtil.AndOneOrManySql(ref result, "a.SupplierId", BaseUtil.VarToStr(obj.SupplierId));
            SqlUtil.AndQSame(ref result, "a.OperId", BaseUtil.VarToStr(obj.OperId));

            string dateFrom = BaseUtil.VarToStr(obj.OperDateFrom);
            string dateTo = BaseUtil.VarToStr(obj.OperDateTo);
            // Empty bounds fall back to a wide range: with no dates given, the filter runs from
            // 2000-01-01 to ten years after today, both formatted as yyyy-MM-dd before being
            // handed to AndQSmallDate.
            DateTime operDateFrom = string.IsNullOrEmpty(dateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(dateFrom);
            DateTime operDateTo = string.IsNullOrEmpty(dateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(dateTo);
            SqlUtil.AndQSmallDate(ref result, "a.operDate", operDateFrom.ToString("yyyy-MM-dd"), operDateTo.ToString("yyyy-MM-dd"));

            // Each ticked status box adds its code to a comma-separated list. For example,
            // NotReceiving and Finish give "0,2", which is split into ["0","2"] for the IN clause.
            // With no box ticked, no ReceiveStatus condition is added at all.
            StringBuilder strStatus = new StringBuilder();
            if (!BaseUtil.IsEmpty(obj.NotReceiving) && BaseUtil.VarToBool(obj.NotReceiving.Value)) strStatus.Append("0");
            if (!BaseUtil.IsEmpty(obj.PartReceiving) && BaseUtil.VarToBool(obj.PartReceiving.Value)) strStatus.Append(strStatus.Length == 0 ? "1" : ",1");
            if (!BaseUtil.IsEmpty(obj.Finish) && BaseUtil.VarToBool(obj.Finish.Value)) strStatus.Append(strStatus.Length == 0 ? "2" : ",2");
            if (strStatus.Length > 0) SqlUtil.AndIn(ref result, "a.ReceiveStatus", strStatus.ToString().Split(','));

            // The Stop box keeps only orders that have a cancelling operator and whose EffectFlag
            // is '1'.
            if (!BaseUtil.IsEmpty(obj.Stop) && BaseUtil.VarToBool(obj.Stop.Value)) result += " and a.CancelOper is not null and a.EffectFlag = '1' ";
            SqlUtil.AndQSame(ref result, "a.ApproveFlag", BaseUtil.VarToStr(obj.ApproveFlag));

            // EffectFlag "0" keeps orders that are not cancelled and are either past their
            // ValidityDate or flagged '0'. The date is written into the SQL through string.Format,
            // so its text form follows the current culture. Any EffectFlag other than "0", "1" or
            // "2" adds no condition.
            if (BaseUtil.VarToStr(obj.EffectFlag) == "0")
            {
                result += string.Format(" and a.CancelOper is null and(a.ValidityDate<'{0}' or a.EffectFlag like '{1}')", DateTime.Now.Date, BaseUtil.VarToStr(obj.EffectFlag));
            }
            if (BaseUtil.VarToStr(obj.EffectFlag) == "2")
            {
                result += " and a.CancelOper is not null and a.CancelDate is not null ";
            }
            if (BaseUtil.VarToStr(obj.EffectFlag) == "1")
            {
                // Style 23 of convert gives a yyyy-mm-dd string, so orders still valid today are
                // kept.
                result += " and a.EffectFlag like '1' and a.ValidityDate>=convert(varchar(10),getdate(),23) ";
            }
            // Single quotes are doubled so the user id can sit inside the SQL string literals
            // below. A null id becomes an empty string.
            string operId = (Sess.User.ID ?? "").Replace("'", "''");
            // Visibility rule: an order is listed only if its SalesMan is one returned by
            // Sys_Fn_Select_OperatorSaleMan for this user, or if this user created it.
            result += string.Format(" AND (A.SalesMan IN (select * from Sys_Fn_Select_OperatorSaleMan('{0}')) or a.OperId='{0}') ", operId);
            // When the operator record does not carry GrantSupplierFlag, orders are further
            // limited to suppliers granted to this operator in OperatorSupplierGrant.
            if (!MF.OperatorBiz.Load(Sess.User.ID).GrantSupplierFlag)
            {
                result += " and a.SupplierId  in (   select OperatorSupplierGrant.SupplierId FROM OperatorSupplierGrant  LEFT join Operator on OperatorSupplierGrant.OperId=Operator.Id  WHERE OperId='" + operId + @"' and GrantSupplierFlag<>'1' ) ";
            }
            return result;

        }


        //订货单-列表页
        protected override dynamic OnLoadListPage()
        {

            // The list page opens with the date range stored on the user as the sheet query begin
            // and end.
            string operDateFrom = user.SheetQueryDaysBegin;
            string operDateTo = user.SheetQueryDaysEnd;
            return new { OperDateFrom = operDateFrom, OperDateTo = operDateTo };
        }

       //订货单-编辑页面
        protected override dynamic OnLoadPage(PurchaseOrder entity)
        {
            // The supplier and branch contact lines join phone and address with two spaces. If the
            // supplier or branch cannot be loaded, the entity field is left as it was.
            Supplier supplier = MF.SupplierBiz.Load(entity.SupplierId);
            if (supplier != null)
            {
                entity.SupplierAddr = supplier.Mobile + "  " + supplier.Addr;
            }
            Branch branch = MF.BranchBiz.Load(entity.BranchId);
            if (branch != null)
            {
                entity.PurchaseBranchAddr = branch.Tel + "  " + branch.Addr;
            }
            // Each setting counts as on only when its value is exactly "1"; the default "0" leaves
            // it off.
            int isAutoPurchaseSelf = MF.MiscBiz.GetSystemValue("Purchase_AutoPurchase_Self", "0") == "1" ? 1 : 0;
            bool allowUpdateUnitFactor = MF.MiscBiz.GetSystemValue("Purchase_AllowUpdateUnitFactor", "0") == "1" ? true : false;
            bool changeActualPrice = MF.MiscBiz.GetSystemValue("Purchase_Change_ActualPrice", "0") == "1" ? true : false;
            bool isManageItemSup = MF.MiscBiz.GetSystemValue("Purchase_Manage_ItemSup", "0") == "1" ? true : false;
            // The page works with document type "PO" unless self auto-purchase is on, in which
            // case it switches to "PF".
            var docType = "PO";// 采购订单
            if (isAutoPurchaseSelf != 0)
            {
                docType = "PF";
            }
            // This flag is read from the per-organisation setting for the user's OrganNo rather
            // than from MiscBiz, and it drives whether the page shows an item's past sales.
            bool isShow = MF.SysSettingBiz.LoadByKey("Purchase_Show_ReferenceSales", this.user.OrganNo).Value == "1" ? true : false;
            return new
            {
                QueryDaysBegin = Sess.User.SheetQueryDaysBegin,
                QueryDaysEnd = Sess.User.SheetQueryDaysEnd,
                AllowUpdateUnitFactor = allowUpdateUnitFactor,
                ChangeActualPrice = changeActualPrice,
                DocType = docType,
                IsManageItemSup = isManageItemSup,
                IsShow = isShow  //显示还是隐藏货品的历史地销售情况
            };
        }

       //订货单-审核
        protected override ObjResult OnApprove(string id)
        {
            // The result always reports Status 1 with an empty message; nothing here inspects the
            // outcome of Approve.
            MF.PurchaseOrderBiz.Approve(id, true, Sess.User.ID);
            return new ObjResult()
            {
                Status = 1,
                Msg = ""
            };
        }

       //订货单-新增
        protected override void OnNewEntity(PurchaseOrder entity)
        {
            // A new order starts as a purchase sale way, stamped with the current operator, branch
            // and time, and marked as not yet received ("0").
            entity.SaleWay = "A";
            entity.SaleWayName = "[购销]";
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.ReceiveStatus = "0";
            entity.ReceiveStatusName = "未收货";
            // If Purchase_Order_ValidDays is set, the receiving deadline is now plus that many
            // days, time of day included. For example, "7" gives the same clock time one week
            // ahead. If the setting is unset or empty, ValidityDate keeps its default.
            var _PoValidDays = MF.MiscBiz.GetSystemValue("Purchase_Order_ValidDays", null);// 收货期限单店设置
            if (!string.IsNullOrEmpty(_PoValidDays))
            {
                entity.ValidityDate = System.DateTime.Now.AddDays(
                    BaseUtil.VarToInt(_PoValidDays));
            }
        }

       //订货单-保存验证
        protected override ObjResult OnValidate(PurchaseOrder entity)
        {
            // Checks run in order and stop at the first failure, returning Status 0 with that
            // message: memo length, deadline, deposit above total, then negative deposit. Only
            // when all pass is Status set to 1.
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };
            if (!WebUI.LenValidate(entity.Memo, 500))
            {
                result.Msg = "备注长度不能超过500位字符（250个汉字）！";
                return result;
            }
            // The deadline is compared with today's midnight, so any time on today's date still
            // passes.
            if (entity.ValidityDate < DateTime.Now.Date)
            {
                result.Msg = "收货期限小于当前日期。";
                return result;
            }

            // 整单金额=所有货品金额的合计
            entity.Amount = entity.Details.Sum(e => e.SubAmt);
            // Amount has just been recomputed from the details, so the deposit is checked against
            // the current lines. For example, lines of 100 and 50 give 150, and a deposit of 200
            // is rejected.
            if (entity.DepositAmt > entity.Amount)
            {
                result.Msg = "订金金额不可以大于整单金额！";
                return result;
            }
            if (entity.DepositAmt < 0)
            {
                result.Msg = "订金金额不可以为负数！";
                return result;
            }
            result.Status = 1;
            return result;
        }

       //订货单-保存
        protected override void OnSaveEntity(PurchaseOrder entity)
        {
            // Amount is recomputed again here so the saved total always equals the sum of the
            // detail SubAmt values.
            entity.Amount = entity.Details.Sum(e => e.SubAmt);
            // Only new orders get a sheet number, taken from GetSheetNo with "PO" and the order's
            // branch. Existing orders keep their Id.
            if (entity.IsNewEntity)
            {
                entity.Id = MF.MiscBiz.GetSheetNo("PO", entity.BranchId);
                entity.Type = "PO";
            }
            foreach (var item in entity.Details)
            {
                // Each detail's input tax rate is made equal to its tax rate before saving.
                item.InTaxRate = item.TaxRate;
            }
            // The supplier's prepaid balance is recorded on the order at save time. GetPrepaidAmt
            // returns it as text, and it is converted back to a number here; the value is 0 when
            // there is no positive balance.
            entity.PrepaidAmt = BaseUtil.VarToFloat(GetPrepaidAmt(entity.SupplierId));
        }
        /// <summary>
        /// 单据终止
        /// </summary>
        /// <param name="id"></param>
        /// <param name="cancelReason"></param>
        /// <returns></returns>
        protected override ObjResult OnStop(string id, string cancelReason)
        {
            // OrderStop reports failure through the ref error string. An empty string counts as
            // success (Status 1); otherwise Status stays 0 and the error text is returned as Msg.
            ObjResult objresult = new ObjResult
            {
                Status = 0,
                Msg = ""
            };
            string error = "";
            MF.PurchaseOrderBiz.OrderStop(id, Sess.User.ID, cancelReason, ref error);
            if (string.IsNullOrEmpty(error))
            {
                objresult.Status = 1;
            }
            else
            {
                objresult.Msg = error;
            }
            return objresult;
        }

        //复制单据-覆盖基类方法
        protected override void OnCopyBefore(ref PurchaseOrder entity)
        {
            // A copied order is reset to a fresh, unreceived and ineffective order under the
            // current operator, with its cancel and stage fields cleared.
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperDate = DateTime.Now;
            entity.ReceiveStatus = "0";
            entity.EffectFlag = false;
            var _PoValidDays = MF.MiscBiz.GetSystemValue("Purchase_Order_ValidDays", null);// 收货期限单店设置
            if (!string.IsNullOrEmpty(_PoValidDays))
            {
                // This deadline passes through DateUtil.FormatDate and Convert.ToDateTime, unlike
                // the one set in OnNewEntity, which keeps DateTime.Now plus the days directly.
                entity.ValidityDate = Convert.ToDateTime(
                    DateUtil.FormatDate(DateTime.Now.AddDays(
                    BaseUtil.VarToInt(_PoValidDays))));
            }

            entity.CancelOper = null;
            entity.CancelDate = BaseUtil.VarToDate(null);
            entity.CancelReason = null;
            entity.StageId = null;

            // Each copied line gets its DMS and in-transit quantity refreshed for the order's
            // branch and supplier, and its received quantity reset to 0. If the lookup returns
            // null, the line keeps its old values, and the error text is not used.
            foreach (var item in entity.Details)
            {
                string error;
                ItemProc itemproc = MF.ItemBiz.ItemByProc("PO", Sess.User.ID, Sess.User.OperBranchId, entity.BranchId, null, entity.SupplierId, null, item.ItemId, "0", 0, out error);
                if (itemproc != null)
                {
                    item.DMS = itemproc.DMS;
                    item.InTransitInQty = itemproc.InTransitInQty;
                    item.ReceivedQty = 0;
                }
            }
        }

        #region 获取单店订金余额
        /// <summary>
        /// 获取单店订金余额
        /// </summary>
        /// <param name="supplierId"></param>
        /// <returns></returns>
        string GetPrepaidAmt(string supplierId)
        {
            // The text "0.00" is returned unless the first row has a PrePaidAmt greater than 0. A
            // zero or negative balance, a null table or an empty table all give "0.00".
            string prepaidAmtCurrent = "0.00";
            DataTable dtPrepaid = MF.SupSheetStatusBiz.GetSupplierPrePaidAmt(supplierId);
            if (dtPrepaid != null && dtPrepaid.Rows.Count > 0 && BaseUtil.VarToFloat(dtPrepaid.Rows[0]["PrePaidAmt"]) > 0)
            {
                prepaidAmtCurrent = BaseUtil.VarToStr(dtPrepaid.Rows[0]["PrePaidAmt"]);

            }
            return prepaidAmtCurrent;
        }
        #endregion

        #region 供应商下一个
        /// <summary>
        /// 供应商下一个
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        public dynamic SupplierNext(dynamic obj)
        {
            // An empty supplierId returns only a Status 0 result. Otherwise the supplier is loaded
            // and returned with its prepaid balance and a Status 1 result.
            string curSupplierId = obj.supplierId;
            if (string.IsNullOrEmpty(curSupplierId))
            {
                return new { Result = new ObjResult { Status = 0, Msg = "没有供应商数据" }};
            }
            Supplier supplier = MF.SupplierBiz.Load(curSupplierId);
            var dd = BaseUtil.EncodeKey(supplier.SalesMan, supplier.SalesManName);
            var prepaidAmt = BaseUtil.VarToFloat(GetPrepaidAmt(supplier.Id));
            ObjResult result = new ObjResult { Status = 1, Msg = "" };
            return new
            {
                Supplier = supplier,
                PrepaidAmt= prepaidAmt,
                Result = result
            };
        }
        #endregion

        #region 门店下一个
        /// <summary>
        /// 门店下一个
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [HttpPost]
        public dynamic BranchNext(dynamic obj)
        {
            // This mirrors SupplierNext for a branch: an empty id returns a Status 0 result,
            // otherwise the loaded branch is returned with Status 1.
            string curBranchId = obj.branchId;
            if (string.IsNullOrEmpty(curBranchId))
            {
                return new { Result = new ObjResult { Status = 0, Msg = "没有供应商数据" } };
            }
            Branch branch = MF.BranchBiz.Load(curBranchId);
            ObjResult result = new ObjResult { Status = 1, Msg = "" };
            return new
            {
                Branch= branch,
                Result = result
            };
        }
        #endregion

        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            // The Id of the query parameter carries the semicolon-separated item entries that
            // GetItemBySheetType parses. They are added to a fresh table from GetTable.
            String itemEntries = queryParam.Id;
            string sheetType = param.SheetType;
            DataTable dt = GetTable();
            return GetItemBySheetType(dt, sheetType, itemEntries, param);
        }

        protected override Type DoGetEntityType()
        {
            return base.DoGetEntityType();
        }

        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string str_item, dynamic param)
        {
            string branchid = param.BranchId;
            string supplierid = param.SupplierId;
            StringBuilder strError = new StringBuilder();
            // Each entry is split at its last '$'. For example, "1001$12.5" gives flowId "1001"
            // and the number 12.5, while "1001" gives the number 0. A '$' at position 0 is not
            // treated as a separator, and flowId is trimmed only when there is no separator.
            string[] arrStr = str_item.Split(';');
            string flowId = "";
            bool autoMergeRepeatItem = MF.SysSettingBiz.LoadByKey("System_Sheet_RepeatItemAutoMerge", "").Value == "1";
            for (int i = 0; i < arrStr.Length; i++)
            {
                flowId = arrStr[i].LastIndexOf('$') > 0 ? arrStr[i].Substring(0, arrStr[i].LastIndexOf('$')) : arrStr[i].Trim();
                double purchasePrice = BaseUtil.VarToFloat(arrStr[i].LastIndexOf('$') > 0 ? arrStr[i].Substring(arrStr[i].LastIndexOf('$') + 1) : "0");
                string error="";
                ItemProc item = MF.ItemBiz.ItemByProc(sheetType, Sess.User.ID, Sess.User.OperBranchId, branchid, null, supplierid, null, flowId, "0", 0, out error);
                // When a lookup reports an error, its text is appended to strError with no
                // separator and that entry is skipped, so the remaining entries still produce
                // rows.
                if (!string.IsNullOrEmpty(error) && error!="")
                {
                    strError.Append(error);
                    continue;
                }
                DataRow dr = dt.NewRow();
                dr["ItemId"] = item.Id;
                dr["Barcode"] = item.Barcode;
                dr["ItemName"] = item.Name;
                dr["UnitId"] = item.UnitId;
                dr["UnitName"] = item.UnitName;
                dr["ItemClsName"] = item.ItemClsName;
                dr["ItemBrandName"] = item.ItemBrandName;
                dr["Size"] = item.Size;
                dr["PurchaseQty"] = purchasePrice;
                dr["OriginalPrice"] = item.PurchasePrice;
                dr["ActualPrice"] = item.PurchasePrice;
                dr["HidActualPrice"] = dr["ActualPrice"];
                dr["UnitFactor"] = item.UnitFactor;
                dr["TaxRate"] = item.PurchaseTaxRate;
                dr["InTaxRate"] = item.PurchaseTaxRate;
                dr["RetailPrice"] = item.RetailPrice;
                dr["RetailSubAmt"] = 0;
                dr["ReceivedQty"] = 0;
                dr["DMS"] = item.DMS;
                dr["InTransitInQty"] = item.InTransitInQty;
                dr["StockQty"] = item.StockQty;
                dr["Memo"] = item.Memo;
                dr["MinPurchaseNum"] = item.MinPurchaseNum;
                // The untaxed price is the price divided by one plus the tax rate. For example,
                // 11.3 at a rate of 0.13 gives 10. All columns are string columns, so values are
                // read back through VarToFloat.
                dr["UnTaxActualPrice"] = BaseUtil.VarToFloat(dr["ActualPrice"]) / (1 + item.PurchaseTaxRate);
                dr["UnTaxAmt"] = 0;
                dr["UnitBarcodeFlag"] = item.UnitBarcodeFlag;
                // ActualQty is the purchase quantity in base units. For example, 2 purchase units
                // with a UnitFactor of 12 give 24.
                dr["ActualQty"] = BaseUtil.VarToFloat(dr["PurchaseQty"]) * BaseUtil.VarToFloat(dr["UnitFactor"]);//计算实际数量
                // With UnitBarcodeFlag "0", the amount is priced per base unit (24 × 1.5 = 36 in
                // the example above). Any other flag prices per purchase unit (2 × 1.5 = 3).
                if (BaseUtil.VarToStr(dr["UnitBarcodeFlag"]) == "0")//计算采购额
                {
                    dr["SubAmt"] = BaseUtil.VarToFloat(dr["ActualQty"]) * BaseUtil.VarToFloat(dr["ActualPrice"]);
                    dr["RetailSubAmt"] = BaseUtil.VarToFloat(dr["ActualQty"]) * BaseUtil.VarToFloat(dr["RetailPrice"]);//计算零售额
                }
                else
                {

                    dr["SubAmt"] = BaseUtil.VarToFloat(dr["PurchaseQty"]) * BaseUtil.VarToFloat(dr["ActualPrice"]);
                    dr["RetailSubAmt"] = BaseUtil.VarToFloat(dr["PurchaseQty"]) * BaseUtil.VarToFloat(dr["RetailPrice"]);//计算零售额
                }
                // The untaxed amount removes the tax from SubAmt. For example, 113 at a rate of
                // 0.13 gives 100.
                dr["UnTaxAmt"] = BaseUtil.VarToFloat(dr["SubAmt"]) / (1 + BaseUtil.VarToFloat(dr["TaxRate"]));
                dr["RetailSubAmt"] = BaseUtil.VarToFloat(dr["ActualQty"]) * BaseUtil.VarToFloat(dr["RetailPrice"]);
                dr["ValuationFlag"] = item.ValuationFlag;
                dr["PromotionFlag"] = item.PromotionFlag;
                dt.Rows.Add(dr);
            }
            // Status is always 1. Msg holds any lookup errors, and Data holds the rows for the
            // entries that succeeded.
            return new ObjResult { Status = 1, Msg = strError.ToString(), Data = dt };
        }

        protected DataTable GetItemBySheetTypeImport(DataTable dt, string sheetType, string str_item, dynamic param)
        {
            string branchid = param.BranchId;
            string supplierid = param.SupplierId;
            bool autoMergeRepeatItem = MF.SysSettingBiz.LoadByKey("System_Sheet_RepeatItemAutoMerge", "").Value == "1";
            string arrStr = string.Empty;
            //得到货品集合
            DataTable dt_item = MF.ItemBiz.GetImportItemList("PO", Sess.User.ID, Sess.User.OperBranchId, branchid, null, supplierid, null, "0", 0, str_item, "");
            bool isAutoPurchaseSelf = MF.MiscBiz.GetSystemValue("Purchase_AutoPurchase_Self", "0") == "1" ? true : false;//是否允许开启商品采购自动建议
            //符合条件的商品集合。若未开启配置项该变量无意义
            DataTable dt_Item_Info = new DataTable();
            // When self auto-purchase is on, only items that also appear in the "PF" item list for
            // this supplier and branch are kept. The very large page size is used so that this
            // list arrives in one page. If the list is empty, the method returns null instead of a
            // table, and callers must handle that.
            if (isAutoPurchaseSelf)
            {
                SelectItemParams varQueryParam = new SelectItemParams();
                varQueryParam.SheetType = "PF";
                varQueryParam.OperId = Sess.User.ID;
                varQueryParam.OperBranchId = Sess.User.OperBranchId;
                varQueryParam.SupplierId = supplierid;
                varQueryParam.BranchId = branchid;
                varQueryParam.CurrentPage = 1;
                varQueryParam.PageSize = 10000000;
                dt_Item_Info = PelmeRa.Bll.EntityBiz<ItemBiz, Item>.Proxy.ListItemInfoByProc(varQueryParam);
                //筛选完没有一个符合条件的货品，直接返回null
                if (dt_Item_Info.Rows.Count < 1)
                {
                    return null;
                }
            }
            arrStr = "";
            for (int i = 0; i < dt_item.Rows.Count; i++)
            {
                if (isAutoPurchaseSelf)
                {
                    // Rows whose Id is not among the qualifying Ids are skipped, and their id and
                    // name are collected in arrStr as "[id]name,".
                    if (!dt_Item_Info.AsEnumerable().Select(d => d.Field<string>("Id")).ToArray().Contains(dt_item.Rows[i]["Id"].ToString()))
                    {
                        arrStr += "[" + BaseUtil.VarToStr(dt_item.Rows[i]["Id"]) + "]" + BaseUtil.VarToStr(dt_item.Rows[i]["Name"]) + ",";
                        continue;
                    }
                }
                DataRow dr = dt.NewRow();
                dr["ItemId"] = BaseUtil.VarToStr(dt_item.Rows[i]["Id"]);
                dr["Barcode"] = BaseUtil.VarToStr(dt_item.Rows[i]["Barcode"]);
                dr["ItemName"] = BaseUtil.VarToStr(dt_item.Rows[i]["Name"]);
                dr["UnitId"] = BaseUtil.VarToStr(dt_item.Rows[i]["PurchaseUnit"]);
                dr["UnitName"] = BaseUtil.VarToStr(dt_item.Rows[i]["PurchaseUnitName"]);
                dr["ItemClsName"] = BaseUtil.VarToStr(dt_item.Rows[i]["ItemClsName"]);
                dr["ItemBrandName"] = BaseUtil.VarToStr(dt_item.Rows[i]["ItemBrandName"]);
                dr["Size"] = BaseUtil.VarToStr(dt_item.Rows[i]["Size"]);
                // The imported purchase quantity comes from the item list's CopyQty column, and
                // the unit and factor come from its purchase-unit columns.
                dr["PurchaseQty"] = BaseUtil.VarToFloat(dt_item.Rows[i]["CopyQty"]);
                dr["ActualPrice"] = BaseUtil.VarToFloat(dt_item.Rows[i]["PurchasePrice"]);
                dr["OriginalPrice"] = BaseUtil.VarToFloat(dt_item.Rows[i]["PurchasePrice"]);
                dr["HidActualPrice"] = dr["ActualPrice"];
                dr["UnitFactor"] = BaseUtil.VarToFloat(dt_item.Rows[i]["PurchaseUnitFactor"]);
                dr["TaxRate"] = BaseUtil.VarToFloat(dt_item.Rows[i]["PurchaseTaxRate"]);
                dr["InTaxRate"] = BaseUtil.VarToFloat(dt_item.Rows[i]["PurchaseTaxRate"]);
                dr["RetailPrice"] = BaseUtil.VarToFloat(dt_item.Rows[i]["RetailPrice"]);
                dr["RetailSubAmt"] = 0;
                dr["ReceivedQty"] = 0;
                dr["DMS"] = BaseUtil.VarToStr(dt_item.Rows[i]["DMS"]);
                dr["InTransitInQty"] = BaseUtil.VarToFloat(dt_item.Rows[i]["InTransitInQty"]);
                dr["StockQty"] = BaseUtil.VarToFloat(dt_item.Rows[i]["StockQty"]);
                dr["Memo"] = BaseUtil.VarToStr(dt_item.Rows[i]["Memo"]);
                dr["MinPurchaseNum"] = BaseUtil.VarToFloat(dt_item.Rows[i]["MinPurchaseNum"]);
                dr["UnTaxActualPrice"] = BaseUtil.VarToFloat(dr["ActualPrice"]) / (1 + BaseUtil.VarToFloat(dt_item.Rows[i]["PurchaseTaxRate"]));
                dr["UnTaxAmt"] = 0;
                dr["UnitBarcodeFlag"] = BaseUtil.VarToStr(dt_item.Rows[i]["UnitBarcodeFlag"]);
                dr["ActualQty"] = BaseUtil.VarToFloat(dr["PurchaseQty"]) * BaseUtil.VarToFloat(dr["UnitFactor"]);//计算实际数量
                if (BaseUtil.VarToStr(dr["UnitBarcodeFlag"]) == "0")//计算采购额
                {
                    dr["SubAmt"] = BaseUtil.VarToFloat(dr["ActualQty"]) * BaseUtil.VarToFloat(dr["ActualPrice"]);
                    dr["RetailSubAmt"] = BaseUtil.VarToFloat(dr["ActualQty"]) * BaseUtil.VarToFloat(dr["RetailPrice"]);//计算零售额
                }
                else
                {

                    dr["SubAmt"] = BaseUtil.VarToFloat(dr["PurchaseQty"]) * BaseUtil.VarToFloat(dr["ActualPrice"]);
                    dr["RetailSubAmt"] = BaseUtil.VarToFloat(dr["PurchaseQty"]) * BaseUtil.VarToFloat(dr["RetailPrice"]);//计算零售额
                }
                dr["UnTaxAmt"] = BaseUtil.VarToFloat(dr["SubAmt"]) / (1 + BaseUtil.VarToFloat(dr["TaxRate"]));
                Item itemobj = MF.ItemBiz.Load(BaseUtil.VarToStr(dr["ItemId"]));
                dr["ValuationFlag"] = BaseUtil.VarToStr(dt_item.Rows[i]["ValuationFlag"]);
                dr["PromotionFlag"] = BaseUtil.VarToStr(dt_item.Rows[i]["PromotionFlag"]);
                int flowIdInt = BaseUtil.VarToInt(dt_item.Rows[i]["FlowId"]);
                dt.Rows.Add(dr);
            }
            return dt;
        }

        private DataTable dtAddRow(DataTable dt, DataRow r, string BranchId)
        {
            // A branch whose Property is "9" is replaced by its parent branch before its
            // ManageScope is read. The branch is loaded again for each of these steps.
            if (MF.BranchBiz.Load(BranchId).Property == "9")//如果当前操作门店是物流中心，则根据物流中心的父级去查询
            {
                BranchId = MF.BranchBiz.Load(BranchId).ParentId;
            }
            // A branch with no manage scope accepts every row. Otherwise the row is added only
            // inside the loop, when a scope row for this item has the branch's scope as its id, so
            // unmatched items are dropped.
            string scope = MF.BranchBiz.Load(BranchId).ManageScope;
            if (string.IsNullOrEmpty(scope))
            {
                dt.Rows.Add(r);
            }
            else
            {
                DataTable item_scope = EntityBiz<BranchManageScopeBiz, BranchManageScope>.Proxy.GetScopeByItem(r["ItemId"].ToString());
                if (item_scope != null && item_scope.Rows.Count > 0)
                {
                    foreach (DataRow scope_row in item_scope.Rows)
                    {
                        if (scope_row["itemid"].ToString().Trim() == r["ItemId"].ToString().Trim() && scope_row["id"].ToString().Trim() == scope)
                        {
                            dt.Rows.Add(r);
                        }
                    }
                }
            }

            return dt;
        }

        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            string supplierId = obj.Param.SupplierId;
            string branchId = obj.Param.BranchId;

            // An empty serialized SelectItemParams is decoded to obtain a default parameter
            // object, which is then filled in field by field. The pager asks for the first page
            // with a page size of 1.
            string sql_param = @"<?xml version='1.0' encoding='utf-16'?> 
                                <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";

            EntityParams entityParams = new EntityParams();
            entityParams.PagerInfo = new PagerInfo { ActiveIndex = 0, PageSize = 1 };
            entityParams.SqlFilter = sql_param;
            SelectItemParams param = StrUtil.DecodeParams(entityParams.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;

            param.SheetType = "PF";
            param.OperId = Sess.User.ID;
            param.OperBranchId = Sess.User.OperBranchId;
            //按供应商管理货品资料控制(查询货品放入进货功能，是否按供应管理货品资料参数)
            if (MF.SysSettingBiz.LoadByKey("Purchase_Manage_ItemSup", Sess.User.OrganNo).Value == "1")
            {
                param.SupplierId = BaseUtil.DecodeKeyAsStr(supplierId);
            }
            string int_branchId = BaseUtil.DecodeKeyAsStr(branchId);
            param.BranchId = int_branchId;
            string v_value = obj.QueryParam.FieldValue;

            // The typed value is resolved first. If it matches exactly one item, the search is
            // pinned to that barcode and the supplier filter is dropped; otherwise
            // Share.GetValueToSql turns the text into a general condition.
            DataTable toFindItemdt = MF.ItemBiz.GetItemIdBarcode(v_value,false,"","");
            if (toFindItemdt.Rows.Count == 1)
            {
                param.SQL = $" and Item.Barcode = '{ toFindItemdt.Rows[0]["Barcode"].ToString().Replace("'", "''")}'";
                param.SupplierId = null;
            }
            else
            {
                param.SQL = Share.GetValueToSql(v_value, "cb");
            }

            param.SheetType = "PF";
            // Any match with flag "1" overrides both cases above, pinning the search to that
            // item's Id and barcode and dropping the supplier filter. Quotes are doubled in every
            // literal inserted here.
            if (toFindItemdt.Rows.Count>0)
            {
                List<DataRow> dd = toFindItemdt.AsEnumerable()
                                .Where(x => x["flag"].ToString() == "1")
                                .ToList();

                if (dd.Count > 0)
                {
                    param.SQL = $" and Item.Id = '{ dd[0]["Id"].ToString().Replace("'", "''") }' and Item.Barcode='{dd[0]["Barcode"].ToString().Replace("'", "''")}' ";
                    param.SupplierId = null;
                }
            }
            return MF.ItemBiz.ListItemByProc(entityParams.PagerInfo, param);
        }



        protected DataTable GetTable()
        {
            // Columns added by name are string columns, so the numbers written by the row builders
            // are stored as text. Every name those builders index must appear here, or the
            // assignment throws. Neither builder fills FlowId or PurchaseUnitSum.
            return new DataTable
            {
                Columns = {
                                          "FlowId", //1
                                          "ItemId",//2
                                          "Barcode",//3
                                          "ItemName",//4
                                          "UnitId",//5
                                          "UnitName",//6
                                          "ItemBrandName",//7
                                          "ItemClsName",//8
                                          "Size",//9
                                          "PurchaseQty",//10
                                          "ActualQty",//11
                                          "ActualPrice",//12
                                          "OriginalPrice",//13
                                          "HidActualPrice",//14
                                          "UnitFactor",//15
                                          "SubAmt",//16
                                          "TaxRate",//17
                                          "InTaxRate",//18
                                          "RetailPrice",//19
                                          "RetailSubAmt",//20
                                          "ReceivedQty",//21
                                          "DMS",//22
                                          "InTransitInQty", //23
                                          "StockQty", //24
                                          "Memo", "MinPurchaseNum", "UnTaxActualPrice", "UnTaxAmt", "UnitBarcodeFlag", "PurchaseUnitSum"
                                          , "ValuationFlag", "PromotionFlag"

                                      }
            };

        }



        protected override void OnLoadEntity(PurchaseOrder entity)
        {


        }

        //返回采购单位集合
        [HttpPost]
        public DataTable GetItemPurchaseUnits(dynamic obj)
        {
            // Returns the purchase units of the item whose id is given in the posted object's
            // ItemId.
            string itemId = obj.ItemId;
            return MF.ItemBiz.GetItemPurchaseUnits(itemId);
        }
    }
}
