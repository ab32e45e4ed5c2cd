/*
 * Backs the pages for delivery receiving sheets (sheet type "DI"): it builds the list query
 * filter, supplies edit-page settings, stamps new sheets, validates and totals them before saving,
 * and approves them by id. The overridden On* members are hooks of the generic sheet controller.
 * Two POST actions build detail rows for the client. SelectOrderVoucherPickNext copies a delivery
 * sheet's header and the lines the operator may see, and AddItemInfo turns one scanned weight code
 * into a single row. Both shape their rows with GetTable's column set, so any column a builder
 * writes must exist there. Validation and saving each drop lines whose ReceiveQty compares equal
 * to zero.
 */
using PelmeRa.Web.Controllers.Page;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using PelmeRa.Model;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Web.Models;
using System.Web.Http;
using GalvaVio.Web;
using System.Web;
using SessionRedis;
using LanteTec.Model;
using log4net;

namespace PelmeRa.Web.Controllers.Delivery
{
    /// <summary>
    /// The generic argument binds the base sheet controller to DeliveryReceiving entities, whose
    /// details are DeliveryReceivingEntry lines.
    /// </summary>
    public class DeliveryReceivingController : SheetPageController<DeliveryReceiving>
    {
        /// <summary>
        /// Fixed function id handed to the base controller; it does not depend on the user or the
        /// sheet.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0703";
        }

        /// <summary>
        /// Builds the list WHERE fragment from the query object. It starts from the always-true "1
        /// = 1", so each SqlUtil helper can append its own condition. The distribution-centre
        /// filter value is read from the DCBranchName property and then decoded as a key.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            // 分类查询条件
            string strId = obj.Id;
            string strBranchId = obj.BranchId;
            string strDCBranchId = obj.DCBranchName;
            string strOperId = obj.OperId;
            string strOperDateFrom = obj.OperDateFrom;
            string strOperDateTo = obj.OperDateTo;
            string strApproveFlag = obj.ApproveFlag;
            string strDeliveryStatus = obj.DeliveryStatus;
            string strVoucherId = obj.VoucherId;
            string strWhere = "1 = 1";
            SqlUtil.AndQDoubleLike(ref strWhere, "a.Id", BaseUtil.VarToStr(strId)); // 单据编号
            SqlUtil.AndQSame(ref strWhere, "a.BranchId", BaseUtil.DecodeKeyAsStr(strBranchId)); // 门店编号
            SqlUtil.AndQSame(ref strWhere, "a.DCBranchId", BaseUtil.DecodeKeyAsStr(strDCBranchId)); // 配送中心编号
            SqlUtil.AndQSame(ref strWhere, "a.OperId", BaseUtil.DecodeKeyAsStr(strOperId)); // 操作员编号
            // Missing date bounds are widened rather than omitted: an empty start becomes
            // 2000-01-01 and an empty end becomes today plus ten years, so with both empty the
            // range runs from 2000-01-01 to ten years ahead, passed as yyyy-MM-dd.
            DateTime _OperDateFrom = string.IsNullOrEmpty(strOperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(strOperDateFrom);
            DateTime _OperDateTo = (string.IsNullOrEmpty(strOperDateTo)) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(strOperDateTo);
            SqlUtil.AndQSmallDate(ref strWhere, "a.operDate", _OperDateFrom.ToString("yyyy-MM-dd"), _OperDateTo.ToString("yyyy-MM-dd")); // 操作日期
            SqlUtil.AndQSame(ref strWhere, "a.ApproveFlag", BaseUtil.VarToStr(strApproveFlag)); // 审核
            // The source-number filter is added only when the value has characters after trimming,
            // so whitespace-only input adds no condition.
            if (BaseUtil.VarToStr(strVoucherId).Trim().Length > 0) // 源单号
            {
                SqlUtil.AndQDoubleLike(ref strWhere, "a.VoucherId", BaseUtil.VarToStr(strVoucherId));
            }
            // The multi-stage approval fragment for this entity type and the current user is
            // concatenated onto the filter as returned.
            strWhere += MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID);
            return strWhere;
        }

        /// <summary>
        /// The list page opens with the date range taken from the user's SheetQueryDays settings,
        /// which the client sends back as OperDateFrom and OperDateTo.
        /// </summary>
        protected override object OnLoadListPage()
        { // 主列表页
            string strBegin = user.SheetQueryDaysBegin;
            string strEnd = user.SheetQueryDaysEnd;
            return new
            {
                OperDateFrom = strBegin,
                OperDateTo = strEnd
            };
        }

        /// <summary>
        /// Each system setting is read with a default of "0", and a flag becomes true only when the
        /// stored value is exactly "1"; any other value yields false.
        /// </summary>
        protected override object OnLoadPage(DeliveryReceiving entity)
        { // 主编辑页
            var w_Change_ActualPriceSubAmt = this.user.Delivery_Change_ActualPriceSubAmt;
            var w_Check_OrderQty = DataBiz<MiscBiz>.Proxy.GetSystemValue("Delivery_DeliveryReceiving_CheckOrderQty", "0") == "1"; // 配送验货时是否检查数量大于订单数量
            var w_CheckAmountOrderQty = DataBiz<MiscBiz>.Proxy.GetSystemValue("Delivery_Delivery_CheckAmountOrderQty", "0") == "1";  // 配送验货是否启用数量大于订单数量判断
            var w_Freshdelay = DataBiz<MiscBiz>.Proxy.GetSystemValue("Delivery_DeliveryReceiving_QtyFlag", "0") == "1";
            var w_MultiVersion = Sess.User.MultiVersion_Type;
            return new { Change_ActualPriceSubAmt = w_Change_ActualPriceSubAmt, Check_OrderQty = w_Check_OrderQty, Check_AmountOrderQty = w_CheckAmountOrderQty, Freshdelay = w_Freshdelay, MultiVersion = w_MultiVersion };
        }

        /// <summary>
        /// Only new entities get the current time and the session user's branch, id and name; a
        /// loaded sheet keeps its stored operator fields.
        /// </summary>
        protected override void OnNewEntity(DeliveryReceiving entity)
        { // 新建记录
            if (entity.IsNewEntity)
            { // 新记录的时候初始化单据字段
                entity.OperDate = DateTime.Now; // 日期
                entity.OperBranchId = Sess.User.OrganNo; // 操作门店
                entity.OperId = Sess.User.ID; // 操作人
                entity.OperName = Sess.User.Name; // 操作人名称
            }
        }

        /// <summary>
        /// When the sheet references a source voucher, every line's DeliveryQty is overwritten with
        /// the quantity getOrderQty returns for that voucher and item. That is one business call
        /// per line. Without a voucher the lines are left as loaded.
        /// </summary>
        protected override void OnLoadEntity(DeliveryReceiving entity)
        { // 装载的，包括新建／保存、查询
            if (!string.IsNullOrEmpty(entity.VoucherId))
            {
                // 实收数量显示订单数量
                foreach (DeliveryReceivingEntry entry in entity.Details)
                {
                    entry.DeliveryQty = PelmeRa.Bll.DictTable.DeliveryReceivingBiz.Proxy.getOrderQty(entity.VoucherId, entry.ItemId);
                }
            }
        }

        /// <summary>
        /// Sheets saved through this controller are always marked IsPosCreate "0".
        /// </summary>
        protected override void OnSaveEntity(DeliveryReceiving entity)
        {
            entity.IsPosCreate = "0"; // 用户自定义添加默认为否  // IsPosCreate是在订单流程中由系统自动生成的单据为TRUE(1)，用户自己增加的单据为FALSE(0)
            // Lines whose ReceiveQty Dequal reports as zero at precision 4 are removed before
            // totalling, so they neither count toward the amounts nor get saved.
            entity.Details = entity.Details.Where(t => !t.ReceiveQty.Dequal(0, 4)).ToList();

            var strTotalAmt = 0d;
            double w_IndustryAmt = 0;
            foreach (DeliveryReceivingEntry entry in entity.Details)
            {
                strTotalAmt += entry.SubAmt;
                w_IndustryAmt += entry.IndustryAmt;
            }
            entity.IndustryAmt = w_IndustryAmt;

            // Example: lines with SubAmt 10 and 5 and IndustryAmt 1 and 0 give IndustryAmt 1 and
            // Amount 16.
            entity.Amount = strTotalAmt + w_IndustryAmt; //整单总金额 = 整单总金额 + 明细行付行业返点购金金额

            // Only a new sheet draws a number from GetSheetNo with prefix "DI" for its branch; an
            // existing sheet keeps its Id and Type.
            if (entity.IsNewEntity)
            {
                // 取单据号
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("DI", entity.BranchId);
                entity.Type = "DI";
            }
        }

        /// <summary>
        /// Returns Status 0 with the message of the first failed check, and Status 1 with an empty
        /// message only after every check passes. The detail filter below replaces entity.Details
        /// on the caller's object.
        /// </summary>
        protected override ObjResult OnValidate(DeliveryReceiving entity)
        { // 数据验证
            var result = new ObjResult { Status = 0, Msg = "" };
            entity.Details = entity.Details.Where(t => !t.ReceiveQty.Dequal(0, 4)).ToList();
            if (entity.Details.Count == 0)
            {
                result.Msg = "单据明细不能为空！";
                return result;
            }
            // LenValidate is given a limit of 200; the message equates this to 100 Chinese
            // characters.
            if (!WebUI.LenValidate(entity.Memo, 200))
            {
                result.Msg = "备注长度不能超过200位字符（100个汉字）。";
                return result;
            }
            // The source-voucher checks run only for new sheets with a non-empty VoucherId, in
            // order: already-referenced first, then red-reversed. The first hit stops validation.
            if (entity.IsNewEntity)
            {
                // 引用的原始单据验证
                var strVoucherId = entity.VoucherId;
                if (!string.IsNullOrEmpty(strVoucherId))
                {
                    // 源单是否已使用
                    if (DataBiz<SheetBiz>.Proxy.Check_VoucherSheetUseFlag(entity.GetType().Name, strVoucherId, false))
                    {
                        result.Msg = $"保存失败：引用的原始单据{strVoucherId}已经被引用。";
                        return result;
                    }
                    else if (DataBiz<SheetBiz>.Proxy.Check_VoucherRedStateFlag("Delivery", strVoucherId)) //判断引用单据是否已经红冲
                    {
                        result.Msg = $"保存失败：引用的原始单据{strVoucherId}已经被红冲。";
                        return result;
                    }
                }
            }
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Hands approval of the sheet id to the business layer with the current user id, and sets
        /// Status to 1 for the response.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            var result = new ObjResult();
            result.Status = 1;
            PelmeRa.Bll.DictTable.DeliveryReceivingBiz.Proxy.Approve(id, true, Sess.User.ID);
            return result;
        }

        /// <summary>
        /// // 根据选择的配送单编号生成一张配送验货单
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public object SelectOrderVoucherPickNext(DeliveryReceiving entity)
        {
            // An empty VoucherId returns a bare Status 0 result with an empty message, without
            // loading anything.
            StringBuilder sb = new StringBuilder("");
            var strVouherID = entity.VoucherId;
            var result = new ObjResult { Status = 0, Msg = "" };
            if (string.IsNullOrEmpty(strVouherID)) { return result; }

            // 根据配送单号生成一张配送验货单
            var w_Delivery = DeliveryMasterBiz.Proxy.Load(strVouherID);

            // Header fields from the loaded delivery sheet overwrite whatever the client sent,
            // including VoucherId, which is reassigned from the loaded Id.
            entity.VoucherId = w_Delivery.Id;
            entity.BranchId = w_Delivery.BranchId;
            entity.BranchName = w_Delivery.BranchName;
            entity.DCBranchId = w_Delivery.DCBranchId;
            entity.DCBranchName = w_Delivery.DCBranchName;
            entity.DocumentSummaryId = w_Delivery.DocumentSummaryId;
            entity.DocumentSummaryName = w_Delivery.DocumentSummaryName;
            entity.Memo = w_Delivery.Memo;
            var w_Result = AddDetailFromVoucherId(entity, w_Delivery);
            // A non-empty message from the detail builder is returned on its own. Otherwise the
            // response bundles the result, the filled header and the row table under Result,
            // Delivery and Data.
            if (w_Result.Msg.Length > 0)
            {
                return w_Result;
            }
            result.Status = 1;
            result.Msg = sb.ToString();
            return new { Result = result, Delivery = entity, Data = w_Result.Data };
        }

        /// <summary>
        /// // 明细表生成
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="po"></param>
        /// <returns></returns>
        private ObjResult AddDetailFromVoucherId(DeliveryReceiving entity, DeliveryMaster po)
        {
            // Builds one row per delivery line the operator is allowed to see, in the delivery's
            // detail order, using GetTable's untyped columns.
            var result = new ObjResult { Status = 1, Msg = "" };
            #region 
            DataTable table = GetTable(); //新明细表
            StringBuilder strB = new StringBuilder("");

            // 取操作员有权限的数据的物料ID
            string strWhereOperItem = " and a.Id IN (SELECT ItemId FROM DeliveryEntry WHERE SheetId=" + SqlUtil.GetSQLValue(entity.VoucherId) + ")";
            var operItemIds = ItemBiz.Proxy.SearchByOperId(Sess.User.ID, strWhereOperItem);
            foreach (DeliveryEntry entry in po.Details.Where(x => operItemIds.Contains(x.ItemId)))
            {
                DataRow dr = table.NewRow();
                dr["ItemId"] = entry.ItemId;
                dr["Barcode"] = entry.Barcode;
                dr["ItemName"] = entry.ItemName;
                dr["UnitId"] = entry.UnitId;
                dr["UnitName"] = entry.UnitName;
                dr["Size"] = entry.Size;
                // With UseOldOrder_FreshNumber on, mode "1" zeroes the quantities of every line,
                // and mode "0" zeroes only lines whose ValuationFlag is not "0". Example: in mode
                // "0" a line with flag "1" gets 0 while a line with flag "0" keeps its delivered
                // quantities.
                if (user.UseOldOrder_FreshNumber && ((user.UseOldOrder_FreshNumberOrALL == "0" && entry.ValuationFlag != "0") || user.UseOldOrder_FreshNumberOrALL == "1"))
                {
                    dr["ReceiveQty"] = 0;
                    dr["ActualQty"] = 0;
                }
                else
                {
                    dr["ReceiveQty"] = entry.DeliveryQty;
                    dr["ActualQty"] = entry.ActualQty;
                }
                dr["UnitFactor"] = entry.UnitFactor;
                dr["ActualPrice"] = entry.ActualPrice;
                dr["RetailPrice"] = entry.RetailPrice;
                // Computed after the quantities, so zeroed lines get 0. Unit-barcode lines
                // multiply ReceiveQty by RetailPrice and others use ActualQty. Example: ReceiveQty
                // 2 at RetailPrice 3.5 gives 7.
                dr["CRetailSubAmt"] = entry.UnitBarcodeFlag == "1" ? (BaseUtil.VarToFloat(dr["ReceiveQty"]) * BaseUtil.VarToFloat(dr["RetailPrice"])) : (BaseUtil.VarToFloat(dr["ActualQty"]) * BaseUtil.VarToFloat(dr["RetailPrice"]));
                dr["SubAmt"] = entry.SubAmt;
                dr["TaxRate"] = entry.TaxRate;
                dr["InTaxRate"] = entry.InTaxRate;
                dr["ShelfLife"] = entry.ShelfLife;

                // 批次管理的情况下，取批次号及失效期
                Item itemModle = ItemBiz.Proxy.Load(BaseUtil.VarToStr(entry.ItemId));

                dr["BatchMGTFlag"] = itemModle.BatchMGTFlag ? "1" : "0"; //2013.11.14加（区分批次管理）
                    if (BaseUtil.VarToStr(dr["BatchMGTFlag"]) == "1")
                {
                    // Dates before 1900-01-02 count as unset. The production date then becomes
                    // today, and the valid date becomes the production date plus ShelfLife days,
                    // e.g. today plus 30 for a 30-day shelf life.
                    dr["ProductionDate"] = (entry.ProductionDate >= Convert.ToDateTime("1900-01-02") ? entry.ProductionDate : DateTime.Now).ToString("yyyy-MM-dd");
                    dr["ValidDate"] = (entry.ValidDate >= Convert.ToDateTime("1900-01-02") ? entry.ValidDate : DateTime.Parse(BaseUtil.VarToDate(dr["ProductionDate"]).ToString()).AddDays(BaseUtil.VarToInt(dr["ShelfLife"]))).ToString("yyyy-MM-dd");
                    // A comma-separated batch list is shown as the auto-allocation label instead
                    // of the raw ids.
                    dr["BatchId"] = BaseUtil.VarToStr(entry.BatchId).Contains(",") ? "自动分配" : entry.BatchId;
                }
                else
                {
                    dr["ProductionDate"] = DBNull.Value;
                    dr["ValidDate"] = DBNull.Value;
                    dr["BatchId"] = "";
                }

                // Stock is looked up for the receiving branch, whose id is passed as a quoted SQL
                // value.
                dr["StockQty"] = ItemBiz.Proxy.GetItemStockQtyTotal(entry.ItemId, SqlUtil.GetSQLValue(entity.BranchId));
                dr["Memo"] = entry.Memo;
                dr["Sequence"] = entry.Sequence;
                dr["UnitBarcodeFlag"] = entry.UnitBarcodeFlag;
                // DeliveryQty comes from getOrderQty, the same source OnLoadEntity uses, so
                // freshly built rows match reloaded sheets.
                dr["DeliveryQty"] = PelmeRa.Bll.DictTable.DeliveryReceivingBiz.Proxy.getOrderQty(entity.VoucherId, entry.ItemId);
                dr["PieceQty"] = entry.PieceQty;
                dr["PiecePrice"] = entry.PiecePrice;
                dr["IndustryAmt"] = entry.IndustryAmt;
                // TotalAmt follows the save-time rule: SubAmt plus IndustryAmt.
                dr["TotalAmt"] = BaseUtil.VarToFloat(dr["SubAmt"]) + BaseUtil.VarToFloat(dr["IndustryAmt"]);
                table.Rows.Add(dr);
            }
            if (strB.Length > 0)
            {
                result.Status = 0;
                result.Msg = strB.ToString();
                return result;
            }
            #endregion
            result.Data = table;
            return result;
        }


        #region 根据条码生成


        /// <summary>
        /// 根据前台传过来的商品编码生成一张新的商品行
        /// </summary>
        /// <param name="entity"></param>
        [HttpPost]
        public object AddItemInfo(DeliveryReceiving entity)
        {
            // An empty scan returns a bare Status 0 result. Each rejection below returns Status 0
            // with a message, and some also clear TextItemNo so the returned entity carries an
            // empty input.
            var strTextItemNo = entity.TextItemNo;
            var result = new ObjResult { Status = 0, Msg = "" };
            if (string.IsNullOrEmpty(strTextItemNo)) { return result; }
            var strMsg = string.Empty;
            var strBranchId = entity.BranchId;
            var strDCBranchId = entity.DCBranchId;
            // The scanned text is split into the ItemBarcode and ItemWeight entries used below; an
            // empty barcode part means the code could not be parsed.
            Dictionary<string, string> dictItem = CommonUtil.GetItemInfo(strTextItemNo);

            if (string.IsNullOrEmpty(dictItem["ItemBarcode"].Trim()))
            {
                entity.TextItemNo = string.Empty;
                var strError = string.Format("[{0}]重量码格式不正确，请重新输入。", strTextItemNo);
                result.Msg = strError;
                return result;
            }
            Item itemModle = ItemBiz.Proxy.LoadByBarcode(dictItem["ItemBarcode"].Trim());
            // An item with ValuationFlag "0" is rejected as not fresh. An unknown barcode (null
            // item) is not rejected here and is left to the lookups that follow.
            if (itemModle != null && itemModle.ValuationFlag == "0")
            {
                result.Msg = @"请录入生鲜商品";
                return result;
            }
            // A missing delivery sheet or detail list returns Status 0 with an empty message.
            var po = DeliveryMasterBiz.Proxy.Load(entity.VoucherId);
            if (po == null) { return result; }
            if (po.Details == null) { return result; }
            // The barcode must appear on at least one line of the referenced delivery sheet.
            if (po.Details.Count(x => x.Barcode == dictItem["ItemBarcode"].Trim()) == 0)
            {
                var strError = string.Format("[{0}]重量码对应的商品不在配送单内，请重新输入。", strTextItemNo);
                result.Msg = strError;
                return result;
            }
            // An empty SelectItemParams document is decoded to obtain a default criteria object,
            // which is then filled from the session and the sheet. The first page of up to 50
            // items is requested, and only the first row's Id is used.
            var strFilter = @"<?xml version='1.0' encoding='utf-16'?> 
                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            var epparams = new EntityParams()
            {
                PagerInfo = new PagerInfo
                {
                    ActiveIndex = 0,
                    PageSize = 50
                },
                SqlFilter = strFilter
            };

            var w_Criteria = StrUtil.DecodeParams(epparams.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            w_Criteria.SheetType = "DI";
            w_Criteria.OperId = Sess.User.ID;
            w_Criteria.OperBranchId = Sess.User.OperBranchId;
            w_Criteria.BranchId = strBranchId;
            w_Criteria.DCBranchName = strDCBranchId;
            w_Criteria.Barcode = dictItem["ItemBarcode"];
            DataTable table = ItemBiz.Proxy.ListItemByProc(epparams.PagerInfo, w_Criteria);
            if (table == null || table.Rows.Count <= 0)
            {
                entity.TextItemNo = string.Empty;
                var strError = string.Format("[{0}]重量码对应的商品不存在，请重新输入。", strTextItemNo);
                result.Msg = strError;
                return result;
            }

            var itemId = table.Rows[0]["Id"].ToString().Trim();

            //取新生成的商品行的各项数据
            ItemProc itemProc = ItemBiz.Proxy.ItemByProc("DI", Sess.User.ID, Sess.User.OperBranchId, strDCBranchId, strBranchId, null, null, itemId, "0", 0, out strMsg, "", "");
            if (!string.IsNullOrEmpty(strMsg) && strMsg.Length > 0)
            {
                entity.TextItemNo = string.Empty;
                var strError = string.Format("[{0}]重量码对应的商品不存在，请重新输入。", strTextItemNo);
                result.Msg = strError;
                return result;
            }

            #region 
            DataTable table1 = GetTable(); //新明细表
            DataRow dr = table1.NewRow();
            dr["ItemId"] = itemProc.Id;
            dr["Barcode"] = itemProc.Barcode;
            dr["ItemName"] = itemProc.Name;
            dr["UnitId"] = itemProc.UnitId;
            dr["UnitName"] = itemProc.UnitName;
            dr["Size"] = itemProc.Size;
            // Flag "1" receives the scanned weight. Flag "2" receives the weight only when the
            // Fresh_QuantityAccurate_Flag setting, trimmed, is "1", and otherwise counts one
            // piece. Every other case, including an unknown item, counts 1.
            if (itemModle != null && itemModle.ValuationFlag == "1")
            {
                dr["ReceiveQty"] = BaseUtil.VarToFloat(dictItem["ItemWeight"]);
            }
            else if (itemModle != null && itemModle.ValuationFlag == "2")
            {
                var freshQuantityAccurate = "0";
                var sysSettingModle = SysSettingBiz.Proxy.Load("Fresh_QuantityAccurate_Flag");
                if (sysSettingModle != null && !string.IsNullOrEmpty(sysSettingModle.Value))
                {
                    freshQuantityAccurate = sysSettingModle.Value.Trim();
                }

                if (freshQuantityAccurate == "1")
                {
                    dr["ReceiveQty"] = BaseUtil.VarToFloat(dictItem["ItemWeight"]);
                }
                else
                {
                    dr["ReceiveQty"] = 1;
                }
            }
            else
            {
                dr["ReceiveQty"] = 1;
            }
            dr["ActualQty"] = 0;
            dr["UnitFactor"] = itemProc.UnitFactor;
            // The cost price is taken from the first delivery line with the same item id.
            dr["ActualPrice"] = po.Details.Where(x => x.ItemId == itemProc.Id).Select(x => x.ActualPrice).FirstOrDefault();
            dr["RetailPrice"] = ItemBiz.Proxy.GetItemBranchRetailPrice(entity.BranchId, itemProc.Id, "");
            dr["CRetailSubAmt"] = BaseUtil.VarToFloat(dr["ActualQty"]) * BaseUtil.VarToFloat(dr["RetailPrice"]);
            dr["SubAmt"] = 0;
            dr["ShelfLife"] = itemProc.ShelfLife;

            dr["BatchMGTFlag"] = itemProc.BatchMGTFlag;
            // A batch-managed item starts today, expires ShelfLife days later and gets a newly
            // generated batch id.
            if (itemProc.BatchMGTFlag == "1")
            {
                dr["ProductionDate"] = DateTime.Now.ToString("yyyy-MM-dd");
                dr["ValidDate"] = DateTime.Parse(BaseUtil.VarToDate(dr["ProductionDate"]).ToString()).AddDays(BaseUtil.VarToInt(itemProc.ShelfLife));
                dr["BatchId"] = ItemBiz.Proxy.GeBatchId("Create", "", "");
            }
            else
            {
                dr["ProductionDate"] = DBNull.Value;
                dr["ValidDate"] = DBNull.Value;
                dr["BatchId"] = "";
            }

            dr["Memo"] = itemProc.Memo;
            // A receiving store whose Property is "8" uses the sales tax rate. Others use the
            // purchase rate, and InTaxRate is always the purchase rate.
            if (BranchBiz.Proxy.Load(strBranchId).Property == "8")
            {
                dr["TaxRate"] = itemProc.SalesTaxRate;
            }
            else
            {
                dr["TaxRate"] = itemProc.PurchaseTaxRate;
            }
            dr["InTaxRate"] = itemProc.PurchaseTaxRate;

            // Amounts are derived only for a positive quantity. Example: weight 1.25, UnitFactor
            // 1, ActualPrice 8 and RetailPrice 12 give ActualQty 1.25, SubAmt "10.0000" and
            // CRetailSubAmt "15.00".
            if (BaseUtil.VarToFloat(dr["ReceiveQty"]) > 0)
            {
                dr["ActualQty"] = (BaseUtil.VarToFloat(dr["ReceiveQty"]) * BaseUtil.VarToFloat(dr["UnitFactor"])).ToString();
                dr["SubAmt"] = (BaseUtil.VarToFloat(dr["ActualQty"]) * BaseUtil.VarToFloat(dr["ActualPrice"])).ToString("f4");
                dr["CRetailSubAmt"] = (BaseUtil.VarToFloat(dr["ActualQty"]) * BaseUtil.VarToFloat(dr["RetailPrice"])).ToString("f2");
            }
            dr["PieceQty"] = 0;
            dr["IndustryAmt"] = 0;
            table1.Rows.Add(dr);
            #endregion
            // Clearing TextItemNo on success lets the returned entity reset the scan input.
            entity.TextItemNo = string.Empty;
            result.Status = 1;
            return new { Result = result, Delivery = entity, Data = table1 };
        }


        /// <summary>
        /// Every column is created with only a name, so it has the default string type; numeric
        /// values are stored as text and read back through BaseUtil.VarToFloat. FlowId is never
        /// filled by the row builders shown here.
        /// </summary>
        protected DataTable GetTable()
        { // 取明细表
            DataTable table = new DataTable();
            table.Columns.AddRange(new DataColumn[]{
				new DataColumn("FlowId"),
				new DataColumn("ItemId"),
				new DataColumn("Barcode"),
				new DataColumn("ItemName"),
				new DataColumn("UnitId"),
				new DataColumn("UnitName"),
				new DataColumn("Size"),
				new DataColumn("ReceiveQty"),
				new DataColumn("ActualQty"),
				new DataColumn("UnitFactor"),
				new DataColumn("ActualPrice"),
				new DataColumn("RetailPrice"),
				new DataColumn("CRetailSubAmt"),
				new DataColumn("SubAmt"),
				new DataColumn("TaxRate"),
				new DataColumn("InTaxRate"),
                new DataColumn("ShelfLife"),
                new DataColumn("BatchMGTFlag"),
                new DataColumn("ProductionDate"),
                new DataColumn("ValidDate"),
                new DataColumn("BatchId"),
                new DataColumn("StockQty"),
                new DataColumn("Memo"),
                new DataColumn("Sequence"),
                new DataColumn("UnitBarcodeFlag"), 
                new DataColumn("DeliveryQty"), 
                new DataColumn("PieceQty"),  
                new DataColumn("PiecePrice"),        /*整箱进价*/
                new DataColumn("IndustryAmt"),       /*行业返点购金*/
                new DataColumn("TotalAmt")         /*总价=金额+行业返点购金*/
            });
            return table;
        }

        #endregion
    }
}
