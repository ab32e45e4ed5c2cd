/*
 * Serves the editing and list pages for delivery return receiving sheets by overriding hooks of a
 * generic sheet controller: list filtering, page flags, defaults for new sheets, loading,
 * validation, saving and approval. OnSqlFilter turns query fields into a WHERE fragment, while
 * OnLoadListPage and OnLoadPage send user and system settings to the pages. OnValidate and
 * OnSaveEntity both drop detail lines whose received quantity is zero, so the checks and the
 * totals see the same lines. SelectOrderVoucherPickNext copies a referenced delivery returning
 * sheet's header into the entity and its lines into a DataTable built by GetTable, filling
 * quantities, batch dates, stock, supplier and shelf for each item.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.Http;
using GalvaVio.Web;
using ZalvoRa.Core;
using PelmeRa.Bll;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Delivery
{
    /// <summary>
    /// 配送退货收货单
    /// </summary>
    public class DeliveryReturnReceivingController : PelmeRa.Web.Controllers.Page.SheetPageController<PelmeRa.Model.DeliveryReturnReceiving>
    {
        #region 基类虚方法

        /// <summary>
        /// Supplies the fixed function id that the base controller reads for this sheet.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0706";
        }

        /// <summary>
        /// Starts the WHERE fragment as "1 = 1" so each SqlUtil helper can append its condition
        /// with AND; the distribution centre filter is read from the query object's DCBranchName
        /// field and decoded as a key.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            string id = obj.Id;
            string BranchId = obj.BranchId;
            string DCBranchId = obj.DCBranchName;//配送中心
            string OperId = obj.OperId;
            string OperDateFrom = obj.OperDateFrom;
            string OperDateTo = obj.OperDateTo;
            string ApproveFlag = obj.ApproveFlag;

            string sql = "1 = 1";
            SqlUtil.AndQDoubleLike(ref sql, "a.Id", id.VarToStr());
            SqlUtil.AndQSame(ref sql, "a.BranchId", BranchId.DecodeKeyAsStr());
            SqlUtil.AndQSame(ref sql, "a.DCBranchId", DCBranchId.DecodeKeyAsStr());
            SqlUtil.AndQSame(ref sql, "a.OperId", OperId.DecodeKeyAsStr());
            // Empty bounds default to 2000-01-01 and to ten years after today, so the date
            // condition is always added; with both empty, the range runs from 2000-01-01 to today
            // plus ten years, formatted as yyyy-MM-dd.
            DateTime dt_OperDateFrom = string.IsNullOrEmpty(OperDateFrom) ? "2000-01-01".VarToDate() : OperDateFrom.VarToDate();
            DateTime dt_OperDateTo = string.IsNullOrEmpty(OperDateTo) ? DateTime.Today.AddYears(10) : OperDateTo.VarToDate();
            SqlUtil.AndQSmallDate(ref sql, "a.operDate", dt_OperDateFrom.ToString("yyyy-MM-dd"), dt_OperDateTo.ToString("yyyy-MM-dd"));
            SqlUtil.AndQSame(ref sql, "a.ApproveFlag", ApproveFlag.VarToStr());
            // Appends the multi-stage approval condition for this entity type and the session user
            // after all other filters.
            sql += MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID);
            return sql;
        }

        /// <summary>
        /// Gives the list page the user's default query start and end.
        /// </summary>
        protected override object OnLoadListPage()
        {
            string defaultBegin = user.SheetQueryDaysBegin;
            string defaultEnd = user.SheetQueryDaysEnd;
            return new { defaultBegin, defaultEnd };
        }

        /// <summary>
        /// A system switch counts as on only when its stored value is exactly "1"; when it is not
        /// set, the default "0" leaves it off.
        /// </summary>
        protected override object OnLoadPage(PelmeRa.Model.DeliveryReturnReceiving entity)
        {
            bool HideActualPriceFlag = user.HideActualPriceFlag;
            bool Change_ActualPriceSubAmt = user.Delivery_Change_ActualPriceSubAmt;
            bool IsCheckOrderQty = MiscBiz.Proxy.GetSystemValue("Delivery_Returning_CheckAmountOrderQty", "0") == "1";
            bool ReceivecCheckOrderQty = MiscBiz.Proxy.GetSystemValue("Delivery_Returning_Receiving_CheckOrderQty", "0") == "1";//配送收货数量是否校验配送退货通知单
            return new { HideActualPriceFlag, Change_ActualPriceSubAmt, IsCheckOrderQty, ReceivecCheckOrderQty };
        }

        /// <summary>
        /// Fills operator, date and IOFlag 1 only for new entities, so reopening a saved sheet
        /// keeps its stored values.
        /// </summary>
        protected override void OnNewEntity(PelmeRa.Model.DeliveryReturnReceiving entity)
        {
            if (entity.IsNewEntity)
            {
                entity.OperDate = DateTime.Now;
                entity.OperBranchId = Sess.User.OrganNo;
                entity.OperId = Sess.User.ID;
                entity.OperName = Sess.User.Name;
                entity.IOFlag = 1;
            }
        }

        /// <summary>
        /// When a voucher is referenced, each line's ReturnQty is fetched again for that voucher
        /// and item; without a voucher the loaded values stay.
        /// </summary>
        protected override void OnLoadEntity(PelmeRa.Model.DeliveryReturnReceiving entity)
        {
            if (!string.IsNullOrEmpty(entity.VoucherId))
            {
                foreach (var detail in entity.Details)
                {
                    detail.ReturnQty = DeliveryReturnReceivingBiz.Proxy.getOrderQty(entity.VoucherId, detail.ItemId);
                }
            }
        }

        protected override void OnSaveEntity(PelmeRa.Model.DeliveryReturnReceiving entity)
        {
            // Zero received lines are dropped before totalling; with SubAmt 10 and 5 and
            // IndustryAmt 1 and 0, IndustryAmt becomes 1 and Amount becomes 10 + 5 + 1 = 16.
            entity.Details = entity.Details.Where(t => !t.ReceiveQty.Dequal(0)).ToList();
            double amount = 0;//含税金额总和
            double industryAmt = 0;//厂家促销员金额总和
            foreach (var detail in entity.Details)
            {
                amount += detail.SubAmt;
                industryAmt += detail.IndustryAmt;
            }
            entity.IndustryAmt = industryAmt;
            entity.Amount = amount + industryAmt;
            if (entity.IsNewEntity)
            {
                // Only new sheets get a number from GetSheetNo with prefix "DP" for their branch;
                // saved sheets keep their Id.
                entity.Id = MiscBiz.Proxy.GetSheetNo("DP", entity.BranchId);
                entity.Type = "DP";
            }
            if (string.IsNullOrEmpty(entity.VoucherId))
            {
                entity.VoucherId = "";
            }
        }

        /// <summary>
        /// 保存前校验单据
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override ObjResult OnValidate(PelmeRa.Model.DeliveryReturnReceiving entity)
        {
            // Status starts at 0, so every early return reports failure; only passing all checks
            // sets it to 1.
            ObjResult objResult = new ObjResult { Status = 0, Msg = "" };
            // Uses the same zero filter as saving, so a sheet whose lines all have zero received
            // quantity is rejected as empty.
            entity.Details = entity.Details.Where(t => !t.ReceiveQty.Dequal(0)).ToList();
            if (entity.Details.Count == 0)
            {
                objResult.Msg = "单据明细不能为空！";
                return objResult;
            }
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                objResult.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return objResult;
            }
            if (entity.IsNewEntity)
            {
                // Reference checks run only for new sheets with a voucher: the save is refused if
                // the voucher is already used by a sheet of this type or if the delivery returning
                // voucher is red-reversed.
                if (!string.IsNullOrEmpty(entity.VoucherId))
                {
                    if (SheetBiz.Proxy.Check_VoucherSheetUseFlag(entity.GetType().Name, entity.VoucherId, false))
                    {
                        objResult.Status = 0;
                        objResult.Msg = "保存失败：引用的原始单据" + entity.VoucherId + "已经被引用。";
                        return objResult;
                    }
                    if (SheetBiz.Proxy.Check_VoucherRedStateFlag("DeliveryReturning", entity.VoucherId))
                    {
                        objResult.Status = 0;
                        objResult.Msg = "保存失败：引用的原始单据[" + entity.VoucherId + "]已经被红冲！";
                        return objResult;
                    }
                }
            }
            // Stops at the first line whose item has ItemStatus "2" and names that item in the
            // message.
            foreach (var entry in entity.Details)
            {
                var item = ItemBiz.Proxy.Load(entry.ItemId);
                if (item.ItemStatus == "2")
                {
                    objResult.Status = 0;
                    objResult.Msg = string.Format("商品[{0}]{1}是淘汰商品。", entry.ItemId, entry.ItemName);
                    return objResult;
                }
            }
            objResult.Status = 1;
            return objResult;
        }



        /// <summary>
        /// Approves through the business layer with flag true and the current user; status 1 is
        /// returned once that call comes back.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult objResult = new ObjResult();
            objResult.Status = 1;
            DeliveryReturnReceivingBiz.Proxy.Approve(id, true, Sess.User.ID);
            return objResult;
        }
        #endregion

        #region 操作方法
        /// <summary>
        /// Returns status 0 and nothing else when no voucher id is given; otherwise loads the
        /// delivery returning sheet, copies its header fields and adds one table row per line.
        /// </summary>
        [HttpPost]
        public dynamic SelectOrderVoucherPickNext(PelmeRa.Model.DeliveryReturnReceiving entity)
        {
            string PickId = entity.VoucherId;//单据编号
            ObjResult objResult = new ObjResult { Status = 0, Msg = "" };
            if (string.IsNullOrEmpty(PickId))
            {
                return objResult;
            }
            // Every column written below must exist in GetTable, since a DataRow indexer with an
            // unknown column name throws.
            var dataTable = GetTable();//用来接收表格数据

            entity.OperDate = DateTime.Now;//操作日期
            entity.OperBranchId = Sess.User.OrganNo;//操作门店
            entity.OperId = Sess.User.ID;//操作员ID
            entity.OperName = Sess.User.Name;//操作员名字
            entity.IOFlag = 1;
            var order = DeliveryReturningBiz.Proxy.Load(PickId);//配送退货单
            entity.VoucherId = order.Id;//引用的单据
            entity.BranchId = order.BranchId;
            entity.BranchName = order.BranchName;
            entity.DCBranchId = order.DCBranchId;
            entity.DCBranchName = order.DCBranchName;
            entity.Memo = order.Memo;//单据备注
            foreach (var pickEntry in order.Details)
            {
                var dr = dataTable.NewRow();
                dr["ItemId"] = pickEntry.ItemId;//商品编号
                dr["Barcode"] = pickEntry.Barcode;//条码
                dr["ItemName"] = pickEntry.ItemName;//商品名称
                dr["UnitId"] = pickEntry.UnitId;//单位编号
                dr["UnitName"] = pickEntry.UnitName;//单位名称
                dr["Size"] = pickEntry.Size;//规格
                // Uses the same per-item lookup as OnLoadEntity, so the picked rows and reopened
                // sheets show the same quantity.
                dr["ReturnQty"] = DeliveryReturnReceivingBiz.Proxy.getOrderQty(entity.VoucherId, pickEntry.ItemId);
                // Quantities start at zero when UseOldOrder_FreshNumber is on and either the scope
                // is "1" or the scope is "0" and the line's ValuationFlag is not "0"; with scope
                // "0", ValuationFlag "1" gives zero and ValuationFlag "0" copies the returned
                // quantities.
                if (user.UseOldOrder_FreshNumber && ((user.UseOldOrder_FreshNumberOrALL == "0" && pickEntry.ValuationFlag != "0") || user.UseOldOrder_FreshNumberOrALL == "1"))
                {
                    dr["ReceiveQty"] = 0;//数量
                    dr["ActualQty"] = 0;//实物数量
                }
                else 
                {
                    dr["ReceiveQty"] = pickEntry.ReturnQty;//数量
                    dr["ActualQty"] = pickEntry.ActualQty;
                }
                dr["UnitFactor"] = pickEntry.UnitFactor;//转换系数
                dr["ActualPrice"] = pickEntry.ActualPrice;//实物单价
                dr["SubAmt"] = pickEntry.SubAmt;//金额
                dr["TaxRate"] = pickEntry.TaxRate;//税率
                dr["InTaxRate"] = pickEntry.InTaxRate;//进项税额
                dr["ShelfLife"] = pickEntry.ShelfLife;//保质期
                dr["ProductionDate"] = DBNull.Value;//生产日期
                dr["ValidDate"] = DBNull.Value;//有效日期
                dr["BatchMGTFlag"] = ItemBiz.Proxy.Load(pickEntry.ItemId.VarToStr()).BatchMGTFlag == true ? "1" : "0";//是否批号管理商品
                if (dr["BatchMGTFlag"].VarToStr() == "1")
                {
                    // Batch items default to today as production date and today plus ShelfLife
                    // days as valid date, for example 30 days later for ShelfLife 30.
                    dr["ProductionDate"] = DateTime.Now.ToString("yyyy-MM-dd");//生产日期
                    dr["ValidDate"] = (DateTime.Parse(dr["ProductionDate"].VarToDate().ToString())).AddDays(dr["ShelfLife"].VarToInt());//有效期
                    // A BatchId containing a comma is replaced by the "自动分配" marker; a single
                    // batch is looked up in batch stock for that item and branch, and the found
                    // record's dates replace the defaults.
                    dr["BatchId"] = pickEntry.BatchId.VarToStr().Contains(",") ? "自动分配" : pickEntry.BatchId;//批次号
                    if (dr["BatchId"] != "自动分配")
                    {
                        EntityParams ep = new EntityParams();
                        // Single quotes are doubled so each value stays inside its SQL string
                        // literal.
                        ep.SqlFilter = " a.BatchId = '" + dr["BatchId"].VarToStr().Replace("'", "''") + "' and a.ItemId = '" + pickEntry.ItemId.VarToStr().Replace("'", "''") + "' and BranchId ='" + order.BranchId.VarToStr().Replace("'", "''") + "' ";
                        var ManagementStock = BatchManagementStockBiz.Proxy.SearchByParams(ep);
                        if (ManagementStock != null)
                        {
                            dr["ProductionDate"] = ManagementStock.ProductionDate.VarToStr();//生产日期
                            dr["ValidDate"] = ManagementStock.ValidityDate.VarToStr();//有效日期
                        }
                    }
                }
                else
                {
                    // Items without batch management carry null dates and an empty BatchId.
                    dr["ProductionDate"] = DBNull.Value;//生产日期
                    dr["ValidDate"] = DBNull.Value;//有效日期
                    dr["BatchId"] = "";//批次号
                }
                dr["UnitBarcodeFlag"] = pickEntry.UnitBarcodeFlag;//是否条码商品
                dr["RetailPrice"] = pickEntry.RetailPrice;//零售价
                // Barcode-unit items (flag "1") price ReceiveQty, others price ActualQty; a
                // quantity of 3 at retail price 2.5 gives 7.5.
                dr["RetailSubAmt"] = pickEntry.UnitBarcodeFlag == "1" ? dr["ReceiveQty"].VarToFloat() * dr["RetailPrice"].VarToFloat() : dr["ActualQty"].VarToFloat() * dr["RetailPrice"].VarToFloat();//零售总金额
                // Stock is read at the distribution centre copied from the voucher.
                dr["StockQty"] = ItemBiz.Proxy.GetItemStockQtyTotal(pickEntry.ItemId, entity.DCBranchId.GetSQLValue());//配送中心库存
                dr["Memo"] = pickEntry.Memo;//备注
                dr["PieceQty"] = pickEntry.PieceQty;//整件数量
                dr["PiecePrice"] = pickEntry.PiecePrice;//整件单价
                dr["IndustryAmt"] = pickEntry.IndustryAmt;//厂家促销员金额

                // Matches how OnSaveEntity builds Amount from SubAmt plus IndustryAmt.
                dr["TotalAmt"] = dr["SubAmt"].VarToFloat() + dr["IndustryAmt"].VarToFloat();//含厂家促销员金额总计
                var tbSupplier = ItemBiz.Proxy.GetSupplierForId(pickEntry.ItemId);
                // The supplier name is taken from the second column of the first row, and only
                // when rows exist.
                if (tbSupplier != null && tbSupplier.Rows.Count > 0)
                {
                    dr["SupplierName"] = tbSupplier.Rows[0][1];//供应商名称
                }
                string error_msg;
                var itemproc = ItemBiz.Proxy.ItemByProc("DP", Sess.User.ID, Sess.User.OperBranchId, entity.DCBranchId, entity.BranchId, null, null, pickEntry.ItemId, "0", 0, out error_msg);
                // The shelf is set only when the procedure reports no error; otherwise the column
                // stays empty.
                if (string.IsNullOrEmpty(error_msg))
                    dr["ItemShelfId"] = itemproc.ItemShelfId;
                dataTable.Rows.Add(dr);
            }
            // The caller receives the status, the filled entity header and the line table
            // together.
            objResult.Status = 1;//查询状态
            return new { objResult, entity, dataTable };
        }

        /// <summary>
        /// Columns added by name alone get the string type, so the numbers and dates written into
        /// rows are held as strings.
        /// </summary>
        protected DataTable GetTable()
        {
            var table = new DataTable
            {
                Columns = 
                {
                    "FlowId","ItemId","Barcode","ItemName","UnitId","UnitName","Size",
                    "ReceiveQty","ActualQty","UnitFactor","ActualPrice","SubAmt","TaxRate","InTaxRate",
                    "ShelfLife","ProductionDate","ValidDate","BatchMGTFlag","BatchId",
                    "UnitBarcodeFlag","RetailPrice","RetailSubAmt","StockQty","Memo",
                    "PieceQty","PiecePrice","IndustryAmt","TotalAmt","SupplierName","ReturnQty","ItemShelfId"
                }
            };
            return table;
        }
        #endregion
    }
}
