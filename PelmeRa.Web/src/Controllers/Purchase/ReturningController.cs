using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.Http;
using System.Web.UI;
using GalvaVio.Web;
using ZalvoRa.Core;
using DbUtil = ZalvoRa.Core.DbUtil;
using PelmeRa.Bll;
using PelmeRa.Bll.DictTable;
using PelmeRa.Bll.SysManagement;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;

namespace PelmeRa.Web.Controllers.Purchase
{
    /// <summary>
    /// 采购退货单控制器
    /// </summary>
    public class ReturningController : SheetPageController<Returning>
    {
        /// <summary>
        /// The base controller gets this page's function id from here, and the value is fixed for
        /// every request.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0208";
        }

        /// <summary>
        /// Doubles single quotes so a value stays inside a quoted SQL string literal. null passes
        /// through as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            // For example, a'b becomes a''b, which the SQL literal reads back as a'b. No character
            // other than the single quote is changed.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds the WHERE fragment for the list. Every clause is appended with AND after " 1=1 ",
        /// so the order of clauses does not matter.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {

            // The always-true seed lets every later clause begin with AND. This holds whether or
            // not obj is null, and when obj is null only the rights and workflow clauses are
            // added.
            string sql = " 1=1 ";

            /***************筛选参数***************/
            if ((obj != null))
            {
                // Both dates arrive as strings. An empty string selects the defaults further down
                // instead of being passed to VarToDate.
                string OperDateFrom = BaseUtil.VarToStr(obj.OperDateFrom);
                string OperDateTo = BaseUtil.VarToStr(obj.OperDateTo);
                // Each SqlUtil helper receives sql by ref and appends its own clause. What it
                // writes for an empty value is left to SqlUtil.
                SqlUtil.AndQDoubleLike(ref sql, "a.Id", BaseUtil.VarToStr(obj.Id));
                SqlUtil.AndQSame(ref sql, "a.BranchId", BaseUtil.VarToStr(obj.BranchId));
                SqlUtil.AndQSame(ref sql, "a.SupplierId", BaseUtil.VarToStr(obj.SupplierId));
                SqlUtil.AndQSame(ref sql, "a.OperId", BaseUtil.VarToStr(obj.OperId));

                // Empty bounds default to 2000-01-01 and to today plus ten years, which leaves the
                // range effectively open on both sides.
                DateTime dateFrom = string.IsNullOrEmpty(OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom);
                DateTime dateTo = string.IsNullOrEmpty(OperDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(OperDateTo);
                // Both bounds are formatted as yyyy-MM-dd, so only the date part reaches the
                // filter, whatever time of day VarToDate returned.
                SqlUtil.AndQSmallDate(ref  sql, "a.operDate", dateFrom.ToString("yyyy-MM-dd"), dateTo.ToString("yyyy-MM-dd"));
                SqlUtil.AndQSame(ref sql, "a.ApproveFlag", BaseUtil.VarToStr(obj.ApproveFlag));
            }

            //查询经营权限
            sql += string.Format(" AND (A.SalesMan IN (select * from Sys_Fn_Select_OperatorSaleMan('{0}')) or a.OperId='{0}') ", EscapeSql(Sess.User.ID));

            //加载工作流
            sql += MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(this.EntityType, Sess.User.ID);

            // The operator record is loaded only for GrantSupplierFlag. The rights clause and the
            // workflow clause above have already been appended for every request, including one
            // with no filter object.
            Operator liOper = OperatorBiz.Proxy.Load(Sess.User.ID);
            // Operators without the all-suppliers grant only see sheets of suppliers granted to
            // them.
            if (!liOper.GrantSupplierFlag)
            {
              //是否关联供应商
              sql += " and a.SupplierId  in (   select OperatorSupplierGrant.SupplierId FROM OperatorSupplierGrant  LEFT join Operator on OperatorSupplierGrant.OperId=Operator.Id  WHERE OperId='" + EscapeSql(Sess.User.ID) + "' and GrantSupplierFlag<>'1' ) ";
            }
            // The result is a bare condition that starts with 1=1 and has no WHERE keyword.
            return sql;
        }

        /// <summary>
        /// Provides the list page's first date range and the reverse permission. All three values
        /// come from the session user, with no database call.
        /// </summary>
        protected override object OnLoadListPage()
        {
            // The default list date range comes from the user's sheet query settings.
            string OperDateFrom = Sess.User.SheetQueryDaysBegin;
            string OperDateTo = Sess.User.SheetQueryDaysEnd;
            bool  systemReverseAllowed  = Sess.User.SystemReverseAllowed;

            return new
            {
                startTime = OperDateFrom,
                endTime = OperDateTo,
                systemReverseAllowed = systemReverseAllowed
            };
        }

        /// <summary>
        /// Collects what the edit page needs besides the entity: the PurchaseReturn dictionary and
        /// three switches read from system settings. Each switch is true only when the stored value
        /// is exactly "1", and the fallback "0" makes a missing setting false.
        /// </summary>
        protected override object OnLoadPage(Returning entity)
        {
            DataTable dictDt = DictTableBiz.Proxy.GetDict("PurchaseReturn");

            bool canChangeUnitFactor = (MiscBiz.Proxy.GetSystemValue("Purchase_AllowUpdateUnitFactor", "0") == "1");
            // CanChangePrice is read from the Purchase_Returning_CheckVoucher key, not from a key
            // named after prices.
            bool CanChangePrice = (MiscBiz.Proxy.GetSystemValue("Purchase_Returning_CheckVoucher", "0") == "1");
            bool ItemSupFlag = (MiscBiz.Proxy.GetSystemValue("Purchase_Manage_ItemSup", "0") == "1");

            // readOnlyFlag is true only for a sheet that has not been saved yet.
            bool readOnlyFlag = true;
            if (!entity.IsNewEntity)
            {
                readOnlyFlag = false;
            }
            return new
            {

                dictDt = dictDt,
                canChangeUnitFactor = canChangeUnitFactor,
                readOnlyFlag = readOnlyFlag,
                CanChangePrice = CanChangePrice,
                ItemSupFlag = ItemSupFlag

            };
        }

        /// <summary>
        /// Fills defaults for a sheet that has never been saved. SheetType "1" is the value
        /// OnLoadEntity also gives a PY voucher. SaleWay "A" carries the label the OnValidate
        /// switch uses for "A". The session user becomes operator and operating organ.
        /// </summary>
        protected override void OnNewEntity(Returning entity)
        {
            entity.SheetType = "1";
            entity.SaleWay = "A";
            entity.SaleWayName = "[购销]";
            // DateTime.Now keeps the time of day, while the list filter compares dates only.
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            // ReconciliationFlag starts at "0". OnReverse only reverses sheets whose flag is still
            // "0".
            entity.ReconciliationFlag = "0";

            // DefaultBranch holds an encoded key/value pair, split here into id and name.
            if (!string.IsNullOrEmpty(Sess.User.DefaultBranch))
            {
                string tempBranch = Sess.User.DefaultBranch;
                // The key part becomes BranchId and the value part becomes BranchName. A user
                // without a default branch leaves both unset.
                entity.BranchId = BaseUtil.DecodeKeyAsStr(tempBranch);
                entity.BranchName = BaseUtil.DecodeValueAsStr(tempBranch);
            }
        }

        /// <summary>
        /// Checks run in order and the first failing group returns with Status 0 and its message.
        /// Status 1 is set only when every check passes.
        /// </summary>
        protected override ObjResult OnValidate(Returning entity)
        {
            // Status starts at 0, so every early return reports failure with only Msg filled.
            ObjResult or = new ObjResult
            {
                Status = 0,
                Msg = string.Empty
            };
            // The message gives the limit as 100 characters or 50 Chinese characters. The counting
            // itself is done by WebUI.LenValidate.
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                or.Msg = "备注长度不能超过100位字符（50个汉字）！";
                return or;
            }

            // Details is read directly and must not be null. An empty list passes every per-row
            // check below.
            List<ReturningEntry> items = entity.Details;
            StringBuilder canNotSave = new StringBuilder();

            //检查退货单明细是否重复（根据商品+批次+单位
            var checkRepeatList = items.Where(a => a.BatchId != "")
                .GroupBy(c => new { c.ItemId, c.BatchId, c.UnitId })
                .Select(checkRepeat => new { checkRepeat.Key.ItemId, checkRepeat.Key.BatchId, checkRepeat.Key.UnitId, rowCount = checkRepeat.Count() });
            // Rows whose BatchId equals the empty string are left out before grouping, but a null
            // BatchId is not equal to "" and is grouped. For example, two rows of item 1001 with
            // batch B1 and unit PCS form a group of count 2 and the item code is listed. The same
            // item with batches B1 and B2 forms two groups and passes.
            if (checkRepeatList.Any())
            {
                foreach (var c in checkRepeatList.Where(a => a.rowCount > 1).ToList())
                {
                    // An item repeated under more than one batch or unit combination is listed
                    // once for each repeated group.
                    canNotSave.Append("商品编码" + c.ItemId + ",");
                }
                // canNotSave is still empty at this point, so a non-empty value means at least one
                // repeated group was found.
                if (canNotSave.ToString() != "")
                {
                    canNotSave.Append("这些商品的批次号不能重复!");
                    or.Msg = canNotSave.ToString();
                    return or;
                }
            }

            // The same supplier record drives both the consignment voucher rule and the per-item
            // sell-way comparison below.
            string supplierId = entity.SupplierId;
            Supplier sp = SupplierBiz.Proxy.Load(supplierId);
            // A consignment supplier ("C") requires a cited PI receipt that has no settlement yet.
            // Any other voucher, or none, is refused.
            if (sp.SellWay == "C")
            {
                // A voucher made only of spaces counts as no voucher.
                if (!string.IsNullOrEmpty(entity.VoucherId) && entity.VoucherId.Trim().Length > 0)
                {
                    string VoucherId = entity.VoucherId;

                    // Only the first two characters decide the voucher kind. A PI receipt is then
                    // checked for settlement, while a CG, PY or any other voucher is refused.
                    if (VoucherId.Substring(0, 2) == "PI")
                    {
                        // The voucher id is passed, so the settlement asked about belongs to the
                        // cited receipt, not to this return.
                        if (SupSheetStatusBiz.Proxy.IsExistsSettled(VoucherId))
                        {
                            canNotSave.Append("引用的入库单已经存在结算业务，不能退货，请重新选择!");
                            or.Msg = canNotSave.ToString();
                            return or;
                        }
                    }
                    else
                    {
                        canNotSave.Append("代销供应商必须按原单验收入库单退货!");
                        or.Msg = canNotSave.ToString();
                        return or;
                    }
                }
                else
                {
                    canNotSave.Append("代销供应商必须按原单验收入库单退货!");
                    or.Msg = canNotSave.ToString();
                    return or;
                }
            }

            //商品经营方式检查
            if (!string.IsNullOrEmpty(supplierId))
            {
                // tip collects messages across all rows, so every failing row is reported together
                // instead of stopping at the first.
                string tip = string.Empty;
                foreach (ReturningEntry item in entity.Details)
                {
                    // For a consignment supplier the block above has already required a non-blank
                    // voucher. Each row's item must then pass Validate_Save_Item against that
                    // voucher, and a false result adds a message.
                    if (sp.SellWay == "C" && entity.VoucherId.Trim().Length > 0)
                    {
                        if (!MiscBiz.Proxy.Validate_Save_Item(entity.VoucherId, item.ItemId))
                        {
                            tip += "代销供应商必须按原单收货，没有" + item.ItemId + "商品！";
                        }
                    }


                    // The item master's SellWay is what gets compared with the supplier. The row's
                    // own SellWay is used only to pick the label in the message.
                    Item im = ItemBiz.Proxy.Load(item.ItemId);
                    // A mismatch is only an error when either side is consignment. Purchase and
                    // joint-operation items may differ from the supplier without complaint.
                    if (im.SellWay != sp.SellWay)
                    {
                        // For example, item "A" against supplier "B" passes without a message,
                        // while "C" against "A" is reported whichever side holds the "C".
                        if ((im.SellWay == "C") || (sp.SellWay == "C"))
                        {
                            string sellWay = "";

                            // The label comes from the row's SellWay, so an unknown code leaves it
                            // empty in the message.
                            switch (item.SellWay)
                            {
                                case "C":
                                    sellWay = "代销";
                                    break;
                                case "B":
                                    sellWay = "联营";
                                    break;
                                case "A":
                                    sellWay = "购销";
                                    break;
                            }
                            tip += string.Format("商品[{0}] {1}是{2}商品和所选供应商经营方式不符合。", item.ItemId, item.ItemName, sellWay);
                        }
                    }
                }

                if (!string.IsNullOrEmpty(tip))
                {
                    or.Msg = tip;
                    return or;
                }
            }

            //引用的原始单据被红冲的，不能保存
            if (entity.IsNewEntity)
            {
                // Only sheets not yet saved that cite a PI voucher are checked. Saved sheets and
                // CG or PY vouchers skip this check.
                if (!string.IsNullOrEmpty(entity.VoucherId) && entity.VoucherId.Substring(0, 2) == "PI")
                {
                    bool isRedState = SheetBiz.Proxy.Check_VoucherRedStateFlag("ReceivingNote", entity.VoucherId);
                    if (isRedState)
                    {
                        or.Msg = "保存失败：引用的原始单据[" + entity.VoucherId + "]已经被红冲！";
                        return or;
                    }
                }
            }

            //核对批次[所有启用批次管理的商品必须填写批次]
            string batchMsg = string.Empty;
            // Rows whose BatchMGTFlag is anything other than "1" skip both the empty-batch check
            // and the stock check.
            foreach (ReturningEntry item in entity.Details)
            {
                if (item.BatchMGTFlag == "1")
                {
                    string itemId = item.ItemId;
                    string itemName = item.ItemName;

                    if (string.IsNullOrEmpty(item.BatchId))
                    {
                        // Empty-batch messages pile up with +=, one for each batch-managed row
                        // without a batch.
                        batchMsg += "商品[" + itemId + "]" + itemName + "批次号不能为空。";
                    }

                    // Stock is checked only for a positive ActualQty and an explicit batch. A true
                    // result from CheckBatchStock is treated as not enough stock.
                    if (item.ActualQty > 0)
                    {
                        // A row with an empty batch is still sent to the stock check when
                        // ActualQty is positive, after its empty-batch message was added.
                        if (item.BatchId != "自动分配")
                        {
                            if (BatchStocktakingBiz.Proxy.CheckBatchStock(item.BatchId, entity.BranchId, item.ItemId, item.ActualQty))
                            {
                                // This message is assigned with = rather than +=. It replaces
                                // everything collected so far, so only the last shortage found is
                                // shown.
                                batchMsg = "商品[" + itemId + "]" + itemName + ",此批次" + item.BatchId + "商品库存量不足。";
                            }
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(batchMsg))
            {
                or.Msg = batchMsg;
                return or;
            }
            // Msg stays empty on success, because no check that passes writes to it.
            or.Status = 1;
            return or;
        }

        /// <summary>
        /// IndustryAmt is summed first, because Amount adds it to the sum of SubAmt.
        /// </summary>
        protected override void OnSaveEntity(Returning entity)
        {
            // Totals are taken before zero-quantity rows are removed at the end, so those rows
            // still count. For example, rows with SubAmt 100 and 50 and IndustryAmt 2 and 3 give
            // IndustryAmt 5 and Amount 155.
            entity.IndustryAmt = entity.Details.Sum((o) => o.IndustryAmt);
            entity.Amount = entity.Details.Sum((o) => o.SubAmt) + entity.IndustryAmt;
            // IsPosCreate is reset to "0" on every save, for new and existing sheets alike.
            entity.IsPosCreate = "0";
            // An existing sheet keeps its Id, Type and RedState. Only a new sheet receives them
            // here.
            if (entity.IsNewEntity)
            {
                // The sheet number is taken only for a new sheet, using the RO prefix and the
                // sheet's branch.
                entity.Id = MiscBiz.Proxy.GetSheetNo("RO", entity.BranchId);
                entity.Type = "RO";
                // "0" is the ordinary state. It is the value the earlier-return queries in
                // AddDetailFromVoucherId filter on, and it is not the "1" that OnReverse refuses.
                entity.RedState = "0";

            }

            //保存时丢弃退货数量=0的项
            entity.Details.RemoveAll((o) => BaseUtil.Dequal(o.ReturnQty, 0));
        }

        /// <summary>
        /// Print counting needs no work in this controller, and the result is Status 1 on every
        /// call.
        /// </summary>
        protected override ObjResult OnAddPrintCount(string Id)
        {
            ObjResult result = new ObjResult();
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Status is set to 1 before Approve runs. If Approve throws, the exception leaves the
        /// method and no result is returned.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult();
            result.Status = 1;
            ReturningBiz.Proxy.Approve(id, Sess.User.ID);
            return result;
        }

        /// <summary>
        /// Sets SheetType from the voucher prefix: "0" for a receipt (PI/CG) and "1" for a
        /// pre-return (PY). Other prefixes, or vouchers of two characters or less, leave it
        /// unchanged.
        /// </summary>
        protected override void OnLoadEntity(Returning entity)
        {
            // For example, "PI0001" gives "0" and "PY0001" gives "1". The text "PI" alone has
            // length 2 and is skipped, so OnNewEntity's "1" or the stored value stays.
            string Voucher = entity.VoucherId;
            if (Voucher != null && Voucher.Length > 2)
            {
                if (Voucher.Substring(0, 2) == "PI" || Voucher.Substring(0, 2) == "CG")
                {
                    entity.SheetType = "0";
                }
                else if (Voucher.Substring(0, 2) == "PY")
                {
                    entity.SheetType = "1";
                }
            }
        }

        /// <summary>
        /// The page posts a supplier object and receives the due date wrapped as payDate. No other
        /// supplier field is returned.
        /// </summary>
        [HttpPost]
        public object SetSettleFlag(Supplier sp)
        {
            string payDate = GetPayDate(sp);
            return new
            {
                payDate = payDate
            };
        }

        /// <summary>
        /// Returns the due date as a string. An unlisted SettleFlag gives an empty string.
        /// </summary>
        public string GetPayDate(Supplier sp)
        {
            // Only SettleFlag, SettleDays and SettleDay are read. A system setting is looked up
            // only for flag "0".
            string settleFlag = sp.SettleFlag;
            int settleDays = sp.SettleDays;
            int settleDay = sp.SettleDay;
            //默认到期日期[比如：10号]

            var payDate = String.Empty;
            switch (settleFlag)
            {
                case "0":
                    // Flag "0" adds the system setting Purchase_ReceivingNote_PayDays to today,
                    // which defaults to "0" days.
                    var returningDays = MiscBiz.Proxy.GetSystemValue("Purchase_ReceivingNote_PayDays", "0");
                    // When the setting comes back empty the due date is today. For example, a
                    // stored value of "7" gives the day one week after today.
                    if (!string.IsNullOrEmpty(returningDays))
                    {
                        payDate = DateTime.Today.AddDays(returningDays.VarToInt()).ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        payDate = DateTime.Today.ToString("yyyy-MM-dd");
                    }
                    break;
                case "1":
                    // Flag "1" counts the supplier's SettleDays from today. For example, 15 gives
                    // the day fifteen days ahead.
                    payDate = DateTime.Today.AddDays(settleDays).ToString("yyyy-MM-dd");
                    break;
                case "2":
                    // Flag "2" pays on day settleDay. If settleDay is 10 and today is the 5th,
                    // that is the 10th of this month. From the 10th on, it is the 10th of next
                    // month. A day past the month's end falls on its last day.
                    if (settleDay > DateTime.Today.Day)
                        payDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, Math.Min(settleDay, DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month))).ToString("yyyy-MM-dd");
                    else
                    {
                        // AddMonths(1) also moves the year forward in December, so the due date
                        // then lands in January of the next year.
                        var date = DateTime.Today.AddMonths(1);
                        payDate = new DateTime(date.Year, date.Month, Math.Min(settleDay, DateTime.DaysInMonth(date.Year, date.Month))).ToString("yyyy-MM-dd");
                    }

                    break;
                case "3":
                    // Flag "3" is due on the current day, with nothing added.
                    payDate = DateTime.Today.ToString("yyyy-MM-dd");
                    break;
                case "5":
                    // Flag "5" is always 30 days from today.
                    payDate = DateTime.Today.AddDays(30).ToString("yyyy-MM-dd");
                    break;
            }
            // A null SettleFlag matches no case, so it also returns the empty string.
            return payDate;
        }

        /// <summary>
        /// Fills the posted sheet's header from the picked voucher and then builds its rows through
        /// AddDetailFromVoucherId. Result, due date, updated entity and row table come back
        /// together. An empty voucher returns only the bare Status 0 result, not the wrapped
        /// object.
        /// </summary>
        [HttpPost]
        public object VoucherIdPickNext(Returning entity)
        {
            string voucherId = entity.VoucherId;
            Models.ObjResult objResult = new Models.ObjResult()
            {
                Status = 0,
                Msg = string.Empty
            };
            string payDate = "";

            #region 创建datatable
            // The table is created from GetTable before any check, so the columns the row builders
            // write to are all present.
            DataTable dt = GetTable();
            #endregion

            if (string.IsNullOrEmpty(voucherId))
            {
                return objResult;
            }
            // PI and CG both load a ReceivingNote. Any other prefix besides PY leaves the header
            // as posted, but still reaches AddDetailFromVoucherId, which loads it as a pre-return.
            if (voucherId.Substring(0, 2) == "PI" || voucherId.Substring(0, 2) == "CG")
            {
                ReceivingNote receive = ReceivingNoteBiz.Proxy.Load(voucherId);
                // VoucherId is replaced by the loaded sheet's own Id as stored.
                entity.VoucherId = receive.Id;
                entity.SalesMan = receive.SalesMan;
                entity.SalesManName = receive.SalesManName;
                entity.BranchId = receive.BranchId;
                entity.BranchName = receive.BranchName;
                entity.SupplierId = receive.SupplierId;
                entity.SupplierName = receive.SupplierName;
                entity.DocumentSummaryId = receive.DocumentSummaryId;
                entity.DocumentSummaryName = receive.DocumentSummaryName;
                // A receipt carries no return reason, so the reason is cleared. A pre-return
                // brings its own.
                entity.ReasonId = "";
                // The due date follows the voucher's supplier, not any supplier already set on the
                // posted sheet.
                Supplier sp = SupplierBiz.Proxy.Load(receive.SupplierId);
                payDate = GetPayDate(sp);
            }
            else if (voucherId.Substring(0, 2) == "PY")
            {
                PreReturning reg = PreReturningBiz.Proxy.Load(voucherId);
                entity.VoucherId = reg.Id;
                entity.SalesMan = reg.SalesMan;
                entity.SalesManName = reg.SalesManName;
                entity.BranchId = reg.BranchId;
                entity.BranchName = reg.BranchName;
                entity.SupplierId = reg.SupplierId;
                entity.SupplierName = reg.SupplierName;
                entity.DocumentSummaryId = reg.DocumentSummaryId;
                entity.DocumentSummaryName = reg.DocumentSummaryName;
                entity.ReasonId = reg.ReasonId;
                entity.ReasonName = reg.ReasonName;
                Supplier sp = SupplierBiz.Proxy.Load(reg.SupplierId);
                payDate = GetPayDate(sp);
            }
            string errMsg = string.Empty;
            // The entity now carries the voucher's supplier and branch, which
            // AddDetailFromVoucherId trims and passes to ItemByProc together with the SheetType
            // the page posted.
            AddDetailFromVoucherId(entity, ref dt, ref errMsg);

            objResult.Msg = errMsg;
            // Status is 1 even when errMsg lists rejected items, so the page has to read Msg to
            // learn of them.
            objResult.Status = 1;
            return new
            {
                Result = objResult,
                payDate = payDate,
                Entity = entity,
                Table = dt
            };
        }

        /// <summary>
        /// Appends rows to dt for every line of the voucher the operator may return. Rejection
        /// texts from ItemByProc are gathered into errMsg, which stays unchanged when nothing is
        /// rejected.
        /// </summary>
        public void AddDetailFromVoucherId(Returning entity, ref DataTable dt, ref string errMsg)
        {
            // s gathers rejection texts from whichever branch runs. They are joined with no
            // separator between them.
            StringBuilder s = new StringBuilder();

            // Trim is called on both values, so SupplierId and BranchId must be set before this
            // method runs.
            string supplierId = entity.SupplierId.Trim();
            string branchId = entity.BranchId.Trim(); ;
            // sheetType is passed unchanged to ItemByProc for every row.
            string sheetType = entity.SheetType;

            string voucherId = entity.VoucherId;

            // Every voucher that does not start with PI or CG is loaded as a pre-return in the
            // else branch.
            if (voucherId.Substring(0, 2) == "PI" || voucherId.Substring(0, 2) == "CG")
            {
                ReceivingNote receive = ReceivingNoteBiz.Proxy.Load(voucherId);

                EntityParams param = new EntityParams();
                // Finds earlier returns against the same voucher. Only approved sheets with
                // RedState '0' count, so reversed returns and reversal sheets do not reduce the
                // quantity left to return.
                param.SqlFilter = " a.RedState  ='0' and a.VoucherId = '" + EscapeSql(receive.Id) + "' and a.ApproveFlag=1 ";
                // retArry holds only the headers of earlier returns. Their rows are loaded one
                // sheet at a time inside the per-row loop.
                IList<Returning> retArry = ReturningBiz.Proxy.ListByParams(param);
                int returningCount = 0;
                if (retArry != null)
                {
                    returningCount = retArry.Count;
                }
                // No approved, non-reversed return cites this receipt yet, so the receipt rows are
                // copied in full. ReturnQty comes from ReceiveQty and ActualQty from ActualQty.
                if (returningCount == 0)
                {
                    foreach (ReceivingNoteEntry detail in receive.Details)
                    {
                        #region
                        string str_where = string.Empty;
                        // Items outside the operator's rights are skipped without any message.
                        // Items that ItemByProc rejects add its text to errMsg and are also
                        // skipped.
                        if (!ItemBiz.Proxy.IsExistOperid(detail.ItemId, Sess.User.ID))
                        {
                            continue;
                        }
                        // Only branch, supplier, item and sheetType vary between calls. The fixed
                        // "RO" matches the prefix used to number new return sheets.
                        ItemProc itemProc = ItemBiz.Proxy.ItemByProc("RO", Sess.User.ID, Sess.User.OperBranchId, branchId, null, supplierId, null, detail.ItemId, sheetType, 0f, out str_where, "", "");

                        if (!string.IsNullOrEmpty(str_where) && str_where != "")
                        {
                            s.Append(str_where);
                            continue;
                        }

                        DataRow dr = dt.NewRow();
                        dr["ItemId"] = detail.ItemId;
                        dr["Barcode"] = detail.Barcode;
                        dr["ItemName"] = detail.ItemName;
                        dr["ItemClsName"] = detail.ItemClsName;
                        dr["ItemBrandName"] = itemProc.ItemBrandName;
                        dr["UnitId"] = detail.UnitId;
                        dr["UnitName"] = detail.UnitName;
                        dr["Size"] = detail.Size;
                        dr["UnitFactor"] = detail.UnitFactor;
                        dr["ReturnQty"] = detail.ReceiveQty;
                        dr["ActualQty"] = detail.ActualQty;
                        dr["ActualPrice"] = detail.ActualPrice;
                        // HidActualPrice keeps a copy of ActualPrice as loaded from the source
                        // row.
                        dr["HidActualPrice"] = dr["ActualPrice"];
                        // ItemDiscount is 0 for a zero price and 1 otherwise. Every row builder in
                        // this controller applies the same rule.
                        dr["ItemDiscount"] = BaseUtil.Dequal(detail.ActualPrice.VarToFloat(), 0) ? 0 : 1;
                        dr["SubAmt"] = detail.SubAmt;
                        dr["CRetailSubAmt"] = detail.CRetailSubAmt;
                        dr["CRetailSubAmt1"] = detail.CRetailSubAmt;
                        dr["CRetailPrice"] = detail.CRetailPrice;
                        // Net price is the gross price divided by (1 + TaxRate). For example, 113
                        // at a rate of 0.13 gives 100. Rates are fractions, not percentages.
                        dr["UnTaxActualPrice"] = dr["ActualPrice"].VarToFloat() / (1 + detail.TaxRate);
                        dr["UnTaxAmt"] = (dr["SubAmt"].VarToFloat() / (1 + detail.TaxRate)).VarToStr();
                        dr["TaxRate"] = detail.TaxRate;
                        dr["InTaxRate"] = detail.InTaxRate;
                        // BatchMGTFlag comes from the item master, not from the receipt row. It is
                        // stored as "1" or "0" so the next line can compare text.
                        dr["BatchMGTFlag"] = ItemBiz.Proxy.Load(detail.ItemId.VarToStr()).BatchMGTFlag ? "1" : "0";
                        if (dr["BatchMGTFlag"].VarToStr() == "1")
                        {
                            // A comma-separated batch list on the source row becomes the
                            // auto-allocation marker. OnValidate skips the batch stock check for
                            // that marker.
                            dr["BatchId"] = detail.BatchId.VarToStr().Contains(",") ? "自动分配" : detail.BatchId;
                        }
                        else
                        {
                            dr["BatchId"] = "";
                        }

                        // StockQty comes from ItemByProc for the chosen branch, not from the
                        // receipt.
                        dr["StockQty"] = itemProc.StockQty;
                        dr["Memo"] = detail.Memo;
                        // For example, a retail price of 12 and a purchase price of 9 give a
                        // PriceSpread of 3.
                        dr["PriceSpread"] = dr["CRetailPrice"].VarToFloat() - dr["ActualPrice"].VarToFloat();
                        dr["UnitBarcodeFlag"] = detail.UnitBarcodeFlag;
                        dr["PieceQty"] = detail.PieceQty;
                        dr["PiecePrice"] = detail.PiecePrice;
                        dr["IndustryAmt"] = detail.IndustryAmt;
                        // TotalAmt adds IndustryAmt to SubAmt, the same way OnSaveEntity builds
                        // the header Amount from the rows.
                        dr["TotalAmt"] = dr["SubAmt"].VarToFloat() + dr["IndustryAmt"].VarToFloat();
                        dt.Rows.Add(dr);
                        #endregion
                    }
                }
                else
                {
                    //引用的原单已有此商品，则将所有总退货数量-已退总数量=得到所需的实退数量
                    foreach (ReceivingNoteEntry detail in receive.Details)
                    {
                        #region
                        string str_where = string.Empty;
                        if (!ItemBiz.Proxy.IsExistOperid(detail.ItemId, Sess.User.ID))
                        {
                            continue;
                        }
                        ItemProc itemProc = ItemBiz.Proxy.ItemByProc("RO", Sess.User.ID, Sess.User.OperBranchId, branchId, null, supplierId, null, detail.ItemId, sheetType, 0f, out str_where, "", "");

                        if (!string.IsNullOrEmpty(str_where) && str_where != "")
                        {
                            s.Append(str_where);
                            continue;
                        }

                        DataRow dr = dt.NewRow();
                        dr["ItemId"] = detail.ItemId;
                        dr["Barcode"] = detail.Barcode;
                        dr["ItemName"] = detail.ItemName;
                        dr["ItemClsName"] = detail.ItemClsName;
                        dr["ItemBrandName"] = itemProc.ItemBrandName;
                        dr["UnitId"] = detail.UnitId;
                        dr["UnitName"] = detail.UnitName;
                        dr["Size"] = detail.Size;
                        dr["UnitFactor"] = detail.UnitFactor;
                        // The starting point is the receipt's ActualQty, and every earlier
                        // approved, non-reversed return is subtracted from it. For example, 24
                        // received less returns of 10 and 6 leaves 8. Only the first row for this
                        // item in each earlier sheet counts, because of the break. Unlike
                        // PieceQty, the result is not floored at 0.
                        double totalQty = detail.ActualQty;
                        // totalPieceQty starts from the receipt's PieceQty and is reduced in step
                        // with totalQty.
                        double totalPieceQty = detail.PieceQty;

                        // Every earlier return is reloaded with its rows for each receipt row, so
                        // the loads grow with receipt rows times earlier returns.
                        for (int i = 0; i < returningCount; i++)
                        {
                            if (retArry != null)
                                foreach (ReturningEntry his in ReturningBiz.Proxy.Load(retArry[i].Id).Details)
                                {
                                    if (detail.ItemId == his.ItemId)
                                    {
                                        totalQty -= his.ActualQty;
                                        totalPieceQty -= his.PieceQty;
                                        break;
                                    }
                                }
                        }
                        dr["ActualQty"] = totalQty;
                        // Converts the remaining base quantity back into units of the row. For
                        // example, 8 left with UnitFactor 12 gives a ReturnQty of about 0.667.
                        dr["ReturnQty"] = totalQty / detail.UnitFactor;
                        // Prices and retail amounts are copied unchanged from the receipt. Only
                        // SubAmt is recomputed from the remaining quantity, so CRetailSubAmt still
                        // describes the full receipt row.
                        dr["ActualPrice"] = detail.ActualPrice;
                        dr["HidActualPrice"] = dr["ActualPrice"];
                        dr["CRetailPrice"] = detail.CRetailPrice;
                        dr["CRetailSubAmt"] = detail.CRetailSubAmt;
                        dr["CRetailSubAmt1"] = detail.CRetailSubAmt;
                        dr["ItemDiscount"] = BaseUtil.Dequal(detail.ActualPrice.VarToFloat(), 0) ? 0 : 1;
                        // With UnitBarcodeFlag "0", the amount is priced on base quantity,
                        // otherwise on unit quantity. For example, ReturnQty 2, UnitFactor 12 and
                        // price 1.5 give 36 under "0" and 3 otherwise.
                        if (detail.UnitBarcodeFlag == "0")
                        {
                            dr["SubAmt"] = (dr["ActualQty"].VarToFloat() * dr["ActualPrice"].VarToFloat()).VarToFloat();
                        }
                        else
                        {
                            dr["SubAmt"] = (dr["ReturnQty"].VarToFloat() * dr["ActualPrice"].VarToFloat()).VarToFloat();
                        }

                       // UnTaxAmt uses the recomputed SubAmt. For example, SubAmt 226 at TaxRate
                       // 0.13 gives 200.
                       dr["UnTaxAmt"] = (dr["SubAmt"].VarToFloat()/ (1+detail.TaxRate)).VarToStr();
                       dr["UnTaxActualPrice"] = dr["ActualPrice"].VarToFloat() / (1 + detail.TaxRate);
                       dr["PriceSpread"] = dr["CRetailPrice"].VarToFloat() - dr["ActualPrice"].VarToFloat();
                       dr["TaxRate"] = detail.TaxRate;
                       dr["InTaxRate"] = detail.InTaxRate;
                       dr["BatchMGTFlag"] = ItemBiz.Proxy.Load(detail.ItemId.VarToStr()).BatchMGTFlag ? "1" : "0";
                        if (dr["BatchMGTFlag"].VarToStr() == "1")
                        {
                            dr["BatchId"] = detail.BatchId.VarToStr().Contains(",") ? "自动分配" : detail.BatchId;
                        }
                        else
                        {
                            dr["BatchId"] = "";
                        }
                        dr["UnitBarcodeFlag"] = detail.UnitBarcodeFlag;
                        dr["StockQty"] = itemProc.StockQty;
                        dr["PieceQty"] = totalPieceQty < 0 ? 0 : totalPieceQty;
                        // IndustryAmt is the receipt's full value and is not reduced by earlier
                        // returns, so TotalAmt adds it in full.
                        dr["IndustryAmt"] = detail.IndustryAmt;
                        dr["TotalAmt"] = dr["SubAmt"].VarToFloat() + dr["IndustryAmt"].VarToFloat();
                        dt.Rows.Add(dr);
                        #endregion
                    }
                }
            }
            else
            {
                // A PreReturning is loaded for PY and for any prefix that is neither PI nor CG.
                PreReturning pre = PreReturningBiz.Proxy.Load(voucherId);

                EntityParams param = new EntityParams();
                // The filter matches the receipt branch: approved returns with RedState '0' that
                // cite this voucher.
                param.SqlFilter = " a.RedState  ='0' and a.VoucherId = '" + EscapeSql(pre.Id) + "' and a.ApproveFlag=1 ";
                IList<Returning> retArry = ReturningBiz.Proxy.ListByParams(param);
                int returningCount = 0;
                if (retArry != null)
                {
                    returningCount = retArry.Count;
                }
                // When earlier returns exist, the remaining quantity is worked out as in the
                // receipt branch. PieceQty and IndustryAmt are reset to 0 either way.
                if (returningCount != 0)
                {
                    foreach (PreReturningEntry detail in pre.Details)
                    {
                        #region
                        string str_where = string.Empty;
                        if (!ItemBiz.Proxy.IsExistOperid(detail.ItemId, Sess.User.ID))
                        {
                            continue;
                        }
                        ItemProc itemProc = ItemBiz.Proxy.ItemByProc("RO", Sess.User.ID, Sess.User.OperBranchId, branchId, null, supplierId, null, detail.ItemId, sheetType, 0f, out str_where, "", "");
                        if (!string.IsNullOrEmpty(str_where) && str_where != "")
                        {
                            s.Append(str_where);
                            continue;
                        }

                        DataRow dr = dt.NewRow();
                        dr["ItemId"] = detail.ItemId;
                        dr["Barcode"] = detail.Barcode;
                        dr["ItemName"] = detail.ItemName;
                        // Both pre-return branches take ItemClsName from ItemByProc, while the
                        // receipt branches copy it from the source row.
                        dr["ItemClsName"] = itemProc.ItemClsName;
                        dr["ItemBrandName"] = itemProc.ItemBrandName;
                        dr["UnitId"] = detail.UnitId;
                        dr["UnitName"] = detail.UnitName;
                        dr["Size"] = detail.Size;
                        dr["UnitFactor"] = detail.UnitFactor;
                        double totalQty = detail.ActualQty;

                        // Only ActualQty is reduced by earlier returns here. No piece quantity is
                        // carried over from a pre-return.
                        for (int i = 0; i < returningCount; i++)
                        {
                            if (retArry != null)
                                foreach (ReturningEntry his in ReturningBiz.Proxy.Load(retArry[i].Id).Details)
                                {
                                    if (detail.ItemId == his.ItemId)
                                    {
                                        totalQty -= his.ActualQty;
                                        break;
                                    }
                                }
                        }
                        dr["ReturnQty"] = totalQty / detail.UnitFactor;
                        dr["ActualQty"] = totalQty;

                        dr["ActualPrice"] = detail.ActualPrice;
                        dr["HidActualPrice"] = dr["ActualPrice"];

                        dr["CRetailPrice"] = detail.CRetailPrice;
                        dr["CRetailSubAmt"] = detail.CRetailSubAmt;
                        dr["CRetailSubAmt1"] = detail.CRetailSubAmt;
                        dr["ItemDiscount"] = BaseUtil.Dequal(detail.ActualPrice.VarToFloat(), 0) ? 0 : 1;
                        // SubAmt is priced on ActualQty here whatever UnitBarcodeFlag holds. The
                        // receipt branch instead lets the flag choose.
                        dr["SubAmt"] = (dr["ActualQty"].VarToFloat() * dr["ActualPrice"].VarToFloat()).VarToFloat();
                        dr["UnTaxAmt"] = (dr["SubAmt"].VarToFloat() / (1+detail.TaxRate)).VarToStr();
                        dr["UnTaxActualPrice"] = dr["ActualPrice"].VarToFloat() / (1 + detail.TaxRate);
                        dr["PriceSpread"] = dr["CRetailPrice"].VarToFloat() - dr["ActualPrice"].VarToFloat();
                        dr["TaxRate"] = detail.TaxRate;
                        dr["InTaxRate"] = detail.InTaxRate;
                        dr["BatchMGTFlag"] = ItemBiz.Proxy.Load(detail.ItemId.VarToStr()).BatchMGTFlag ? "1" : "0";
                        if (dr["BatchMGTFlag"].VarToStr() == "1")
                        {
                            dr["BatchId"] = detail.BatchId.VarToStr().Contains(",") ? "自动分配" : detail.BatchId;
                        }
                        else
                        {
                            dr["BatchId"] = "";
                        }
                        dr["UnitBarcodeFlag"] = detail.UnitBarcodeFlag;
                        dr["StockQty"] = itemProc.StockQty;
                        dr["PieceQty"] = 0;
                        dr["IndustryAmt"] = 0;
                        dr["TotalAmt"] = dr["SubAmt"].VarToFloat() + dr["IndustryAmt"].VarToFloat();
                        dt.Rows.Add(dr);
                        #endregion
                    }
                }
                else
                {
                    foreach (PreReturningEntry detail in pre.Details)
                    {
                        #region
                        string str_where = string.Empty;
                        if (!ItemBiz.Proxy.IsExistOperid(detail.ItemId, Sess.User.ID))
                        {
                            continue;
                        }
                        ItemProc itemProc = ItemBiz.Proxy.ItemByProc("RO", Sess.User.ID, Sess.User.OperBranchId, branchId, null, supplierId, null, detail.ItemId, sheetType, 0f, out str_where, "", "");
                        if (!string.IsNullOrEmpty(str_where) && str_where != "")
                        {
                            s.Append(str_where);
                            continue;
                        }

                        DataRow dr = dt.NewRow();
                        // Only this branch copies the source SheetId into the row.
                        dr["SheetId"] = detail.SheetId;
                        dr["ItemId"] = detail.ItemId;
                        dr["Barcode"] = detail.Barcode;
                        dr["ItemName"] = detail.ItemName;
                        dr["ItemClsName"] = itemProc.ItemClsName;
                        dr["ItemBrandName"] = itemProc.ItemBrandName;
                        dr["UnitId"] = detail.UnitId;
                        dr["UnitName"] = detail.UnitName;
                        dr["Size"] = detail.Size;
                        // This branch keeps the pre-return's own ReturnQty, ActualQty and SubAmt.
                        // Only the tax-free figures and the price spread are derived.
                        dr["ReturnQty"] = detail.ReturnQty;
                        dr["UnitFactor"] = detail.UnitFactor;
                        dr["ActualQty"] = detail.ActualQty;
                        dr["ActualPrice"] = detail.ActualPrice;
                        dr["HidActualPrice"] = dr["ActualPrice"];
                        dr["ItemDiscount"] = BaseUtil.Dequal(detail.ActualPrice.VarToFloat(), 0) ? 0 : 1;
                        dr["SubAmt"] = detail.SubAmt;
                        dr["CRetailPrice"] = detail.CRetailPrice;
                        dr["CRetailSubAmt"] = detail.CRetailSubAmt;
                        dr["CRetailSubAmt1"] = detail.CRetailSubAmt;
                        dr["TaxRate"] = detail.TaxRate;
                        dr["InTaxRate"] = detail.InTaxRate;
                        dr["UnTaxAmt"] = (dr["SubAmt"].VarToFloat() / (1 + detail.TaxRate)).VarToStr();
                        dr["UnTaxActualPrice"] = dr["ActualPrice"].VarToFloat() / (1 + detail.TaxRate);
                        dr["PriceSpread"] = dr["CRetailPrice"].VarToFloat() - dr["ActualPrice"].VarToFloat();
                        dr["UnitBarcodeFlag"] = detail.UnitBarcodeFlag;
                        dr["BatchMGTFlag"] = ItemBiz.Proxy.Load(detail.ItemId.VarToStr()).BatchMGTFlag ? "1" : "0";
                        if (dr["BatchMGTFlag"].VarToStr() == "1")
                        {
                            dr["BatchId"] = detail.BatchId.VarToStr().Contains(",") ? "自动分配" : detail.BatchId;
                        }
                        else
                        {
                            dr["BatchId"] = "";
                        }
                        dr["StockQty"] = itemProc.StockQty;
                        dr["PieceQty"] = 0;
                        dr["IndustryAmt"] = 0;
                        dr["TotalAmt"] = dr["SubAmt"].VarToFloat() + dr["IndustryAmt"].VarToFloat();
                        dt.Rows.Add(dr);
                        #endregion
                    }
                }

            }

            if (s.Length > 0)
            {
                errMsg = s.ToString();
            }
        }


        /// <summary>
        /// obj is not read. The answer is Status 0 with an empty message, wrapped under the name
        /// or.
        /// </summary>
        [HttpPost]
        public object ExtractPrizeItem(object obj)
        {
            ObjResult or = new ObjResult()
            {
                Status = 0,
                Msg = string.Empty
            };
            return new {
                or = or
            };
        }

        /// <summary>
        /// queryParam.Id carries the semicolon-separated item list that GetItemBySheetType parses.
        /// param must also supply BranchId and SupplierId for the item lookup.
        /// </summary>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string Id = queryParam.Id;
            string SheetType = param.SheetType;
            DataTable dt = GetTable();

            return this.GetItemBySheetType(dt, SheetType, Id, param);
        }

        /// <summary>
        /// A branch with Property "9" uses its parent's ManageScope. An empty scope adds the row
        /// unconditionally. Otherwise the row is added once for each scope entry matching both the
        /// item and the scope id.
        /// </summary>
        private DataTable dtAddRow(DataTable dt, DataRow r,string BranchId)
        {
            // Up to three branch loads happen: one for Property, one for ParentId when the
            // property is "9", and one for ManageScope of whichever id is now current.
            Branch branch = BranchBiz.Proxy.Load(BranchId);
            string tag = branch.Property;
            if (tag == "9")
            {
                BranchId = BranchBiz.Proxy.Load(BranchId).ParentId;
            }

            string manageScope = BranchBiz.Proxy.Load(BranchId).ManageScope;
            if (string.IsNullOrEmpty(manageScope))
            {
                dt.Rows.Add(r);
            }
            else
            {
                DataTable table = BranchManageScopeBiz.Proxy.GetScopeByItem(r["ItemId"].ToString());
                if (table != null && table.Rows.Count > 0)
                {
                    foreach (DataRow dr in table.Rows)
                    {
                        // Item ids are trimmed on both sides, but manageScope is compared as
                        // stored. For example, scope rows (1001, S1) and (1001, S2) with
                        // manageScope S1 add the row only for the first.
                        if (dr["itemid"].ToString().Trim() == r["ItemId"].ToString().Trim() && dr["id"].ToString().Trim() == manageScope)
                        {
                            dt.Rows.Add(r);
                        }
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Type resolution is left entirely to the base controller.
        /// </summary>
        protected override Type DoGetEntityType()
        {
           return  base.DoGetEntityType();
        }

        /// <summary>
        /// Turns each entry of the item list into one row through ItemByProc. Rows go back in Data,
        /// and rejection texts are joined in Msg. A rejected entry adds its text and produces no
        /// row.
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string str_item, dynamic param)
        {
            // The merge switch is read once per call, and only the value "1" turns it on.
            var s_sheetmerger = SysSettingBiz.Proxy.LoadByKey("System_Sheet_RepeatItemAutoMerge", "").Value == "1";

            StringBuilder errMsg = new StringBuilder();
            string branchId = param.BranchId;
            string supplierId = param.SupplierId;
            string opType = param.SheetType;
            // Once both supplier and branch are given, the item lookup always runs with type "0",
            // whatever SheetType was passed.
            if (!String.IsNullOrWhiteSpace(supplierId) && !String.IsNullOrWhiteSpace(branchId))
            {
                opType = "0";
            }
            string[] item_id = str_item.Split(';');
            for (int i = 0; i < item_id.Length; i++)
            {
                // Each entry has the form code$qty, and entries are joined by ';'. A '$' only
                // counts as a separator past position 0. Without one, the whole trimmed entry is
                // the code and the quantity is 0.
                string item_barcode = item_id[i].LastIndexOf('$') > 0 ? item_id[i].Substring(0, item_id[i].LastIndexOf('$')) : item_id[i].Trim();
                // For example, "6901234$3;6905678" gives code 6901234 with quantity 3, then
                // 6905678 with quantity 0. "$5" has its '$' at position 0, so the whole text "$5"
                // is the code. Only codes without a '$' are trimmed.
                double qty = BaseUtil.VarToFloat(item_id[i].LastIndexOf('$') > 0 ? item_id[i].Substring(item_id[i].LastIndexOf('$') + 1) : "0");

                string str_where = string.Empty;
                // opType is "0" whenever both supplier and branch are given, as set above.
                ItemProc itemProc = ItemBiz.Proxy.ItemByProc("RO", Sess.User.ID, Sess.User.OperBranchId, branchId, null, supplierId, null, item_barcode, opType, 0f, out str_where, "", "");
                if (!string.IsNullOrEmpty(str_where) && str_where != "")
                {
                    errMsg.Append(str_where);
                    continue;
                }

                DataRow dr = dt.NewRow();
                // Identity fields come from ItemByProc's result, so an entered barcode is replaced
                // by the resolved Id and Barcode.
                dr["ItemId"] = itemProc.Id;
                dr["Barcode"] = itemProc.Barcode;
                dr["ItemName"] = itemProc.Name;
                dr["ItemClsName"] = itemProc.ItemClsName;
                dr["ItemBrandName"] = itemProc.ItemBrandName;
                dr["UnitId"] = itemProc.UnitId;
                dr["UnitName"] = itemProc.UnitName;
                dr["Size"] = itemProc.Size;
                dr["ReturnQty"] = qty;
                dr["UnitFactor"] = itemProc.UnitFactor;
                dr["ActualPrice"] = itemProc.PurchasePrice;
                dr["HidActualPrice"] = dr["ActualPrice"];
                dr["ItemDiscount"] = BaseUtil.Dequal(itemProc.PurchasePrice.VarToFloat(), 0) ? 0 : 1;
                dr["CRetailPrice"] = itemProc.RetailPrice;
                dr["UnTaxActualPrice"] = dr["ActualPrice"].VarToFloat() / (1 + itemProc.PurchaseTaxRate);
                // The item's purchase tax rate fills both TaxRate and InTaxRate.
                dr["TaxRate"] = itemProc.PurchaseTaxRate;
                dr["InTaxRate"] = itemProc.PurchaseTaxRate;
                dr["BatchMGTFlag"] = itemProc.BatchMGTFlag;
                dr["ValuationFlag"] = itemProc.ValuationFlag;
                //自动分配批次
                if (itemProc.BatchMGTFlag == "1")
                {
                    // A batch-managed item gets its batch from GeBatchId for the chosen branch
                    // rather than from the caller.
                    dr["BatchId"] = ItemBiz.Proxy.GeBatchId("Get", branchId, itemProc.Id);
                }
                else
                {
                    dr["BatchId"] = "";
                }
                dr["StockQty"] = itemProc.StockQty;
                dr["Memo"] = itemProc.Memo;
                dr["PriceSpread"] = dr["CRetailPrice"].VarToFloat() - dr["ActualPrice"].VarToFloat();
                dr["UnitBarcodeFlag"] = itemProc.UnitBarcodeFlag;
                dr["PieceQty"] = 0;
                dr["IndustryAmt"] = 0;
                // For example, ReturnQty 2 and UnitFactor 12 give ActualQty 24. That value feeds
                // SubAmt below when UnitBarcodeFlag is "0".
                dr["ActualQty"] = dr["ReturnQty"].VarToFloat() * dr["UnitFactor"].VarToFloat();
                // Same pricing rule as when filling from a voucher. "0" multiplies ActualQty
                // (ReturnQty × UnitFactor) by the price, and any other value multiplies ReturnQty.
                if (dr["UnitBarcodeFlag"].VarToStr() == "0")
                {
                    dr["SubAmt"] = dr["ActualQty"].VarToFloat() * dr["ActualPrice"].VarToFloat();
                    dr["CRetailSubAmt"] = dr["ActualQty"].VarToFloat() * dr["CRetailPrice"].VarToFloat();
                    dr["CRetailSubAmt1"] = dr["CRetailSubAmt"];
                }
                else
                {
                    dr["SubAmt"] = dr["ReturnQty"].VarToFloat() * dr["ActualPrice"].VarToFloat();
                    dr["CRetailSubAmt"] = dr["ReturnQty"].VarToFloat() * dr["CRetailPrice"].VarToFloat();
                    dr["CRetailSubAmt1"] = dr["CRetailSubAmt"];
                }
                // UnTaxAmt divides by the TaxRate already stored in the row, which is the purchase
                // tax rate set above.
                dr["UnTaxAmt"] = dr["SubAmt"].VarToFloat() / (1 + dr["TaxRate"].VarToFloat());
                dr["TotalAmt"] = dr["SubAmt"].VarToFloat() + dr["IndustryAmt"].VarToFloat();
                //加入dt中
                if (s_sheetmerger)
                {
                    // The merge setting decides whether the row goes through DbUtil.MergeRows with
                    // the two column lists shown or is simply appended.
                    DbUtil.MergeRows(dt, dr, "ItemId,BatchId,UnitId,ActualPrice", "ReturnQty,ActualQty,SubAmt,CRetailSubAmt,CRetailSubAmt1,UnTaxAmt");
                }
                else
                {
                    dt.Rows.Add(dr);
                }
            }
            return new ObjResult
            {
                Msg = errMsg.ToString(),
                Data = dt
            };
        }

        /// <summary>
        /// Serves the item picker. It builds SelectItemParams from an empty XML document, fills in
        /// sheet type, operator, branch and, if enabled, supplier, narrows the SQL by the typed
        /// text, and lists items through ListItemByProc.
        /// </summary>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            string supplierId = obj.Param.SupplierId;

            string branchId = obj.Param.BranchId;

            // The XML holds an empty SelectItemParams element, so DecodeParams yields an object
            // with default values that the lines below fill in.
            const string XML_SelectParams =
                "<?xml version='1.0' encoding='utf-16'?> \r\n                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' \r\n                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            // Paging is fixed at page 0 with size 1, so the lookup returns at most one item.
            var originalParams = new EntityParams
            {
                PagerInfo = new PagerInfo
                {
                    ActiveIndex = 0,
                    PageSize = 1
                },
                SqlFilter = XML_SelectParams
            };

            var selectItemParams = StrUtil.DecodeParams(originalParams.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            selectItemParams.SheetType = "RO";
            selectItemParams.OperId = Sess.User.ID;
            selectItemParams.OperBranchId = Sess.User.OperBranchId;
            String ItemBySupId = SysSettingBiz.Proxy.LoadByKey("Purchase_Manage_ItemSup", Sess.User.OrganNo).Value;
            // Items are limited to the selected supplier only when Purchase_Manage_ItemSup is "1"
            // for the user's organ.
            if (ItemBySupId == "1")
            {
                // supplierId and branchId arrive in encoded key/value form, and DecodeKeyAsStr
                // keeps only the key.
                selectItemParams.SupplierId = BaseUtil.DecodeKeyAsStr(supplierId);
            }
            selectItemParams.BranchId = BaseUtil.DecodeKeyAsStr(branchId);

            string queryContext = obj.QueryParam.FieldValue;

            // The typed text is looked up with GetItemIdBarcode. Its row count chooses between an
            // exact barcode filter and the general condition from Share.GetValueToSql.
            DataTable itemIdBarcodeTable = ItemBiz.Proxy.GetItemIdBarcode(queryContext, false, "", "");
            //唯一条码时按条码精确匹配，忽略供应商
            if (itemIdBarcodeTable.Rows.Count == 1)
            {
                selectItemParams.SQL = String.Format(" and Item.Barcode = '{0}'", EscapeSql(itemIdBarcodeTable.Rows[0]["Barcode"].ToString()));
                selectItemParams.SupplierId = null;
            }
            else
            {
                selectItemParams.SQL = Share.GetValueToSql(queryContext, "cb");
            }

            if (itemIdBarcodeTable.Rows.Count > 0)
            {
                // The first row with flag "1" pins both Id and Barcode and again clears the
                // supplier. It overwrites whichever SQL was set above.
                List<DataRow> checkRowList = itemIdBarcodeTable.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                if (checkRowList.Count > 0)
                {
                    selectItemParams.SQL = String.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ",
                        EscapeSql(checkRowList[0]["Id"].ToString()), EscapeSql(checkRowList[0]["Barcode"].ToString()));
                    selectItemParams.SupplierId = null;
                }
            }
            // The filled parameters are passed with the one-row page from
            // originalParams.PagerInfo.
            return ItemBiz.Proxy.ListItemByProc(originalParams.PagerInfo, selectItemParams);
        }

        /// <summary>
        /// Builds the empty row table used by every row-filling method. Columns added by name alone
        /// are of type string, so every number stored in them is converted to text.
        /// </summary>
        protected DataTable GetTable()
        {
            // Every column name written by the row-filling methods must be listed here, because
            // setting a DataRow value by an unknown column name throws ArgumentException.
            return new DataTable
            {
                Columns = { "FlowId", "ItemId", "Barcode", "ItemName", "ItemClsName", "ItemBrandName", "UnitId", "UnitName", "Size", "ReturnQty", "ActualQty", "UnitFactor", "ActualPrice", "HidActualPrice", "ItemDiscount", "CRetailPrice", "CRetailSubAmt", "CRetailSubAmt1", "SubAmt", "UnTaxActualPrice", "UnTaxAmt", "TaxRate", "InTaxRate", "BatchMGTFlag", "BatchId", "StockQty", "Memo", "PriceSpread", "UnitBarcodeFlag", "PieceQty", "IndustryAmt", "TotalAmt", "SheetId", "PiecePrice", "ValuationFlag" }
            };
        }

        /// <summary>
        /// The empty case answers under the name or, while the success case uses EntityView and
        /// ObjResult, so the page has to check which name is present.
        /// </summary>
        [HttpPost]
        public object SupplierNext(dynamic obj)
        {
            string supplierId = obj.supplierId;
            if (string.IsNullOrEmpty(supplierId))
            {
                return new
                {
                     or = new ObjResult
                    {
                        Status = 0,
                        Msg = "没有供应商数据"
                    }
                };
            }
            // The supplier is returned whole so the page can fill its fields. A missing id returns
            // Status 0 with a message instead.
            Supplier sp = SupplierBiz.Proxy.Load(supplierId);
            BaseUtil.EncodeKey(sp.SalesMan, sp.SalesManName);

            return new
            {
                EntityView = sp,
                ObjResult = new ObjResult
                {
                    Status = 1,
                    Msg = ""
                }
            };
        }


        /// <summary>
        /// Deletion needs no extra work in this controller, and Status is 1 on every call.
        /// </summary>
        protected override ObjResult OnDestroy(string id)
        {
            ObjResult result = new ObjResult();
            result.Status = 0;
            result.Msg = "";

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// A copy starts unapproved, unreconciled and unreversed, and is attributed to the current
        /// user, time and organ.
        /// </summary>
        protected override void OnCopyBefore(ref Returning entity)
        {
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperDate = DateTime.Now;
            entity.ApproveFlag = false;
            entity.Memo = "";
            entity.ReconciliationFlag = "0";
            entity.RedState = "0";
            // RedSheetId is cleared, so a copy of a reversal sheet no longer points at the sheet
            // it reversed.
            entity.RedSheetId = null;
        }

        protected override ObjResult OnReverse(string id)
        {
            ObjResult result = new ObjResult()
            {
                Status = 0,
                Msg = string.Empty
            };
            // The sheet is loaded once and read for RedState, ReconciliationFlag, ssRedState and
            // SupplierId.
            Returning old = ReturningBiz.Proxy.Load(id);
            // RedState "1" marks a sheet that has already been reversed. Only other states may be
            // reversed, and only if unreconciled and unsettled.
            if (old.RedState != "1")
            {
                if (old.ReconciliationFlag != "0")
                {
                    // ReconciliationFlagName puts the sheet's current reconciliation state into
                    // the refusal message.
                    result.Msg = "该单据" + old.ReconciliationFlagName + ",不能红冲。";
                    return result;
                }
                // ssRedState "0" is treated as settled.
                if (!String.IsNullOrEmpty(old.ssRedState) && old.ssRedState == "0")
                {
                    result.Msg = "该单据已被结算,不能红冲。";
                    return result;
                }

                string supplierId = old.SupplierId;
                Supplier sp = SupplierBiz.Proxy.Load(supplierId);
                // For a consignment supplier, existing settlement on this return also blocks
                // reversal.
                if (sp.SellWay == "C")
                {

                    // This settlement check uses the return's own id, whereas OnValidate asks
                    // about the cited receipt.
                    if (SupSheetStatusBiz.Proxy.IsExistsSettled(id))
                    {
                        result.Msg = "退货单已经存在结算业务，不能红冲，请重新选择!";
                        return result;
                    }

                }

                // The reversal sheet is a negated copy pointing back to the original through
                // RedSheetId. Both sheets go to Approve together.
                Returning entity = CopyEntity(old, true);
                ReturningBiz.Proxy.Approve(id, Sess.User.ID, entity, old);
                // The new number was drawn by CopyEntity with the RO prefix and the user's organ.
                result.Msg = "红冲成功,产生红冲单据[" + entity.Id + "]";
            }
            else
            {
                result.Msg = "该单已被红冲,不能多次红冲！";
                return result;
            }

            // Status 1 is reached only after Approve has run. Every refusal returns earlier with
            // Status 0.
            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Builds a new sheet from old. When isRedFlag is true, quantities, amounts, piece counts
        /// and industry amounts are negated while prices and tax rates are kept. RedState is then
        /// "2" and Memo is "红冲单".
        /// </summary>
        private Returning CopyEntity(Returning old, bool isRedFlag)
        {
            // RedState "2" marks a reversal sheet. A plain copy of one gets an empty Memo instead
            // of "红冲单".
            bool copyRedFlag = old.RedState == "2";
            // Unlike OnSaveEntity, the number uses the user's organ rather than the sheet's
            // branch. Header fields not named here, such as SupplierName or ReasonName, keep their
            // defaults.
            Returning newEntity = new Returning
            {
                Id = MiscBiz.Proxy.GetSheetNo("RO", Sess.User.OrganNo),
                Type = old.Type,
                BranchId = old.BranchId,
                VoucherId = old.VoucherId,
                SupplierId = old.SupplierId,
                ReasonId = old.ReasonId,
                Amount = (isRedFlag ? -old.Amount : old.Amount),
                IndustryAmt = (isRedFlag ? -old.IndustryAmt : old.IndustryAmt),
                SaleWay = old.SaleWay,
                TaxAmt = (isRedFlag ? -old.TaxAmt : old.TaxAmt),
                PayDate = old.PayDate,
                SalesMan = old.SalesMan,
                OperId = Sess.User.ID,
                OperDate = DateTime.Now,
                OperBranchId = Sess.User.OrganNo,
                ApproveFlag = false,
                Memo = (isRedFlag ? "红冲单" : (copyRedFlag ? "" : old.Memo)),
                DocumentSummaryId = old.DocumentSummaryId,
                ReconciliationFlag = "0",
                RedState = (isRedFlag ? "2" : "0"),
                RedSheetId = (isRedFlag ? old.Id : null)
            };


            // Sequence is kept, so rows stay in the same order and numbering as the original.
            foreach (ReturningEntry item in old.Details)
            {
                // Each row's SheetId points at the new number. For example, a row with ReturnQty 2
                // and SubAmt 30 becomes -2 and -30 in a reversal, while ActualPrice stays the
                // same.
                ReturningEntry entry = new ReturningEntry
                {
                    SheetId = newEntity.Id,
                    Sequence = item.Sequence,
                    ItemId = item.ItemId,
                    UnitId = item.UnitId,
                    UnitFactor = item.UnitFactor,
                    //此处要根据是否负单进行判断
                    ReturnQty = (isRedFlag ? -item.ReturnQty : item.ReturnQty),
                    ActualQty = (isRedFlag ? -item.ActualQty : item.ActualQty),
                    ActualPrice = item.ActualPrice,
                    ItemDiscount = item.ItemDiscount,
                    SubAmt = (isRedFlag ? -item.SubAmt : item.SubAmt),
                    TaxRate = item.TaxRate,
                    InTaxRate = item.InTaxRate,
                    Memo = item.Memo,
                    HidActualPrice = item.HidActualPrice,
                    Barcode = item.Barcode,
                    CRetailSubAmt = (isRedFlag ? -item.CRetailSubAmt : item.CRetailSubAmt),
                    PieceQty = isRedFlag ? -item.PieceQty : item.PieceQty,
                    PiecePrice = item.PiecePrice,
                    IndustryAmt = isRedFlag ? -item.IndustryAmt : item.IndustryAmt,
                    BatchId = item.BatchId
                };
                newEntity.Details.Add(entry);
            }
            return newEntity;
        }

        /// <summary>
        /// Looks up bulk item entries for the sheet's items when the branch allows it. The list is
        /// built from entity.Details, so the items follow the sheet's rows.
        /// </summary>
        private List<BulkItemEntry> GetBulkItemList(Returning entity)
        {
            List<BulkItemEntry> bulkItemBarcodeList = new List<BulkItemEntry>();
            var branch = BranchBiz.Proxy.Load(entity.BranchId);
            // Bulk item entries are only looked up for branches with Property "7" or "8". All
            // others get an empty list.
            if (branch.Property == "7" || branch.Property == "8")
            {
                // Item ids are trimmed, escaped, quoted and comma-joined into an SQL IN-style
                // list.
                var itemIdStr = string.Join(",", entity.Details.Select(x => ("'" + EscapeSql(x.ItemId.Trim()) + "'")));

                // For example, items 1001 and 1002 give the text '1001','1002', which is passed as
                // one string.
                bulkItemBarcodeList = BulkItemBiz.Proxy.GetBulkItemEntryList(itemIdStr);
            }

            return bulkItemBarcodeList;
        }
    }
}
