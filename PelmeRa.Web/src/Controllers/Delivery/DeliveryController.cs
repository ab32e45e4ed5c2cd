/*
 * Serves the delivery-sheet pages of a web API. It builds list filters, fills sheet headers and
 * detail rows from order requests, weight barcodes or typed item codes, and validates, saves,
 * copies and reverses sheets. The protected On... overrides plug into
 * SheetPageController<DeliveryMaster>, while the public actions return anonymous objects,
 * ObjResult values or DataTables to the client. Detail rows built outside a saved entity share the
 * column set from GetTable, and each row's prices, tax rates, stock and batch data come from
 * ItemBiz.Proxy.ItemByProc with sheet type "DS". Session values from Sess.User and the inherited
 * user object supply ids, amount precision and feature switches throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.Http;
using System.Resources;
using System.Data;

using PelmeRa;
using ZalvoRa.Core;
using GalvaVio.Web;
using VellaVio.Web;
using PelmeRa.Model;
using PelmeRa.Bll;
using PelmeRa.Web.Models;
using PelmeRa.Web.Controllers.Page;
using static ZalvoRa.Core.BaseUtil;

namespace PelmeRa.Web.Controllers.Delivery
{ 
    /// <summary>
    /// Controller for delivery sheets: listing, filling from order requests, weight-barcode entry,
    /// validation, copy and reversal.
    /// </summary>
    public class DeliveryController : SheetPageController<DeliveryMaster>
    {
        /// <summary>
        /// 获取模块编号
        /// </summary>
        /// <returns></returns>
        protected override string GetFuncId()
        {
            // A fixed identifier with no lookup, so every request to this controller reports the
            // same module number.
            return "0702";
        }
        
        /// <summary>
        /// 查询过滤
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override string OnSqlFilter(object obj)
        {
            // Fields are bound through dynamic at run time, so a renamed client field is only
            // noticed when a request arrives. Id goes through VarToStr, while the key fields go
            // through DecodeKeyAsStr.
            string iqsId = VarToStr((string)((dynamic)obj).Id);
            string iqsBranchId = DecodeKeyAsStr((string)((dynamic)obj).BranchId);
            // The DCBranchName field is decoded and filters a.DCBranchId.
            string iqsDCBranchId = DecodeKeyAsStr((string)((dynamic)obj).DCBranchName);
            string iqsOperId = DecodeKeyAsStr((string)((dynamic)obj).OperId);
            // The date texts are kept raw so the empty checks below can choose default bounds
            // before any conversion.
            string iqsOperDateFromText = ((dynamic)obj).OperDateFrom;
            string iqsOperDateToText = ((dynamic)obj).OperDateTo;
            // An empty date bound widens the range: from 2000-01-01 up to ten years past today.
            DateTime iqsOperDateFrom = string.IsNullOrEmpty(iqsOperDateFromText) ? VarToDate("2000-01-01") : VarToDate(iqsOperDateFromText);
            DateTime iqsOperDateTo = string.IsNullOrEmpty(iqsOperDateToText) ? DateTime.Today.AddYears(10) : VarToDate(iqsOperDateToText);
            string iqsApproveFlag = VarToStr((string)((dynamic)obj).ApproveFlag);
            string iqsDeliveryState = VarToStr((string)((dynamic)obj).DeliveryStatus);
            string iqsBranchRegion = DecodeKeyAsStr((string)((dynamic)obj).BranchRegionId);
            string iqsBranchClsId = DecodeKeyAsStr((string)((dynamic)obj).BranchClsId);
            string iqsPropertyId = DecodeKeyAsStr((string)((dynamic)obj).PropertyId);
            // The seed is always true, so the filter stays a complete condition whatever the
            // helpers and the approval SQL append after it.
            string iqsSqlFilter = "1 = 1";
            
            // The a. and c. prefixes must match the table aliases of the query that consumes this
            // filter; a column moved between them changes which table is filtered.
            SqlUtil.AndQDoubleLike(ref iqsSqlFilter, "a.Id", iqsId);
            SqlUtil.AndQSame(ref iqsSqlFilter, "a.BranchId", iqsBranchId);
            SqlUtil.AndQSame(ref iqsSqlFilter, "a.DCBranchId", iqsDCBranchId);
            SqlUtil.AndQSame(ref iqsSqlFilter, "a.OperId", iqsOperId);
            // Both bounds are cut to yyyy-MM-dd, so the time of day never reaches the helper.
            // Example: both dates empty on a day D gives the range "2000-01-01" to D plus ten
            // years.
            SqlUtil.AndQSmallDate(ref iqsSqlFilter, "a.operDate", iqsOperDateFrom.ToString("yyyy-MM-dd"), iqsOperDateTo.ToString("yyyy-MM-dd"));
            SqlUtil.AndQSame(ref iqsSqlFilter, "a.ApproveFlag", iqsApproveFlag);
            SqlUtil.AndQSame(ref iqsSqlFilter, "a.DeliveryState", iqsDeliveryState);
            // The multi-stage approval condition is appended verbatim between the sheet and branch
            // conditions.
            iqsSqlFilter += MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(this.EntityType, Sess.User.ID);
            SqlUtil.AndQSame(ref iqsSqlFilter, "c.BranchRegion", iqsBranchRegion);
            SqlUtil.AndQSame(ref iqsSqlFilter, "c.BranchClsId", iqsBranchClsId);
            SqlUtil.AndQSame(ref iqsSqlFilter, "c.Property", iqsPropertyId);

            return iqsSqlFilter;
        }

        /// <summary>
        /// 装载列表页面
        /// </summary>
        /// <returns></returns>
        protected override dynamic OnLoadListPage()
        {
            // The list page gets only the user's default query-day window and the
            // SystemReverseAllowed flag; no sheet data is loaded here.
            string iqsQueryDaysBegin = user.SheetQueryDaysBegin;
            string iqsQueryDaysEnd = user.SheetQueryDaysEnd;

            return new
            {
                QueryDaysBegin = iqsQueryDaysBegin,
                QueryDaysEnd = iqsQueryDaysEnd,
                SystemReverseAllowed = Sess.User.SystemReverseAllowed
            };
        }

        /// <summary>
        /// 装载单据列表
        /// </summary>
        /// <param name="entity"></param>
        protected override object OnGetData(EntityParams pm)
        {
            // The base result is cast with as, so the loop below depends on the base returning a
            // List<DeliveryMaster>.
            var icDeliverys = base.OnGetData(pm) as List<DeliveryMaster>;
            
            // One voucher lookup is made per listed sheet.
            foreach (var delivery in icDeliverys) 
            {
                // VoucherId on each listed sheet is replaced by whatever the voucher link table
                // returns for that sheet, not by the header field.
                delivery.VoucherId = DeliveryVoucherBiz.Proxy.GetVoucherIdsBySheetId(delivery.Id);
            }
            return icDeliverys;
        }
        
        /// <summary>
        /// 装载编辑页面
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override dynamic OnLoadPage(DeliveryMaster entity)
        {
            // All three stay "0" when the branch is not found.
            var _unpaidAccount = "0";
            var _creditLine = "0";
            var _property = "0";

            // The store branch is read by the sheet's BranchId. The credit figures below use the
            // user's amount precision: precision 3 builds the format "f3", so 12.3456 becomes
            // "12.346".
            Branch _branch = BranchBiz.Proxy.Load(entity.BranchId);

            if (entity != null && _branch != null)
            {
                double _UnpaidAccount = BranchBiz.Proxy.GetLeagueUnpaidAccount(entity.BranchId);
                _unpaidAccount = _UnpaidAccount.ToString(string.Format("f{0}", user.SystemAmountPrecision));
                _creditLine = _branch.LeagueCreditLine.ToString(string.Format("f{0}", user.SystemAmountPrecision));
                _property = _branch.Property;
            }

            return new
            {
                ActualPrice_Sub_Control = user.Delivery_Change_ActualPriceSubAmt,
                PriceUnitFactor_Control = ((MiscBiz.Proxy.GetSystemValue("Purchase_AllowUpdateUnitFactor", "0") == "1") ? true : false),
                DeliveryUnitFactor_Integral_Multiple = user.DeliveryUnitFactor_Integral_Multiple,
                SSLeague_Branch_CreditLine_Manage = ((MiscBiz.Proxy.GetSystemValue("ssLeague_Branch_CreditLine_Manage", "0") == "1") ? true : false),
                Delivery_Delivery_CheckOrder = ((MiscBiz.Proxy.GetSystemValue("Delivery_Delivery_CheckOrder", "0") == "1") ? true : false),
                Delivery_Delivery_CheckOrderQty = ((MiscBiz.Proxy.GetSystemValue("Delivery_Delivery_CheckOrderQty", "0") == "1") ? true : false),
                MultiVersion_Type = Sess.User.MultiVersion_Type,
                UnpaidAccount = _unpaidAccount,
                CreditLine = _creditLine,
                Property = _property
            };
        }

        /// <summary>
        /// 添加新单据预操作
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnNewEntity(DeliveryMaster entity)
        {
            // Defaults are applied only to new sheets, so reopening a stored sheet keeps its
            // original operator, branch and date.
            if (entity.IsNewEntity)
            {
                // OperDate keeps the full current time, not just the date.
                entity.OperDate = System.DateTime.Now;
                entity.OperBranchId = Sess.User.OrganNo;
                entity.OperId = Sess.User.ID;
                entity.OperName = Sess.User.Name;
                // New sheets start with IOFlag -1; reversal copies negate it.
                entity.IOFlag = -1;
            }
        }

        /// <summary>
        /// 装载单据预操作
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnLoadEntity(DeliveryMaster entity)
        {
            // The display name is derived on every load; any LoadingFlag that is not true gets the
            // first name.
            string _loadingFlagName = "未装车";
            if (entity.LoadingFlag == true)
            {
                _loadingFlagName = "已装车";
            }
            entity.LoadingFlagName = _loadingFlagName;
            
            // A new sheet keeps the VoucherId it arrived with, while a stored sheet reads it again
            // from the voucher link table.
            if (!entity.IsNewEntity)
            {
                entity.VoucherId = DeliveryVoucherBiz.Proxy.GetVoucherIdsBySheetId(entity.Id);
            }
            //有引用单据时，取各明细的订货数量
            if (!string.IsNullOrEmpty(entity.VoucherId))
            {
                // One getOrderQty call is made per detail row, with the whole VoucherId passed
                // each time, which may be a comma-separated list as handled in OnSaveEntity.
                foreach (DeliveryEntry _dependency in entity.Details)
                {
                    //据流水Id和商品Id得到补货数量
                    _dependency.EnquiryActualQty = DeliveryMasterBiz.Proxy.getOrderQty(entity.VoucherId, _dependency.ItemId);
                }
            }
        }

        /// <summary>
        /// 执行打印预操作
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        protected override ObjResult OnAddPrintCount(string Id)
        {
            // Status is set to 1 before the call, so a failing AddPrintCount surfaces as an
            // exception rather than as a result with Status 0.
            var result = new ObjResult();
            // This always reports success.
            result.Status = 1;

            DeliveryMasterBiz.Proxy.AddPrintCount(Id);

            return result;
        }

        /// <summary>
        /// 保存预操作
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnSaveEntity(DeliveryMaster entity)
        {
            // Rows whose DeliveryQty Dequal reports as 0 at 4 places are dropped before numbering.
            // The sequences are then renumbered 1..n, so no gaps remain.
            entity.Details = entity.Details.Where(t => !BaseUtil.Dequal(t.DeliveryQty, 0, 4)).ToList();

            // A null VoucherId becomes "", so the Contains(",") test below never meets null and a
            // link row stores "" rather than null.
            if (entity.VoucherId == null) entity.VoucherId = "";

            // Both totals are rebuilt from the surviving rows on each save, so any header amounts
            // sent by the client are overwritten.
            double _amount = 0;
            double _industryAmt = 0;

            // One pass both renumbers and sums. Example: three rows left after filtering get
            // Sequence 1, 2 and 3 in list order.
            for(int _i = 0; _i < entity.Details.Count; _i++)
            {
                var _detail = entity.Details[_i];

                _detail.Sequence = _i + 1;
                _amount += _detail.SubAmt;
                _industryAmt += _detail.IndustryAmt;
            }

            entity.IndustryAmt = _industryAmt;
            // Amount includes IndustryAmt. Example: SubAmt 10 and 5 with IndustryAmt 1 and 0 gives
            // IndustryAmt 1 and Amount 16.
            entity.Amount = _amount + _industryAmt;
            // Every save puts DeliveryState back to "0".
            entity.DeliveryState = "0";

            // A single link row is added only when none came in and VoucherId holds no comma. With
            // a comma-separated list, Vouchers stays as sent.
            if (entity.Vouchers.Count <= 0 && !entity.VoucherId.Contains(","))
            {
                entity.Vouchers.Clear();
                // This row takes entity.Id as it stands now, and the new-sheet branch below
                // assigns the number only afterwards, so swapping these two blocks changes which
                // Id the link row holds.
                entity.Vouchers.Add(new DeliveryVoucher()
                {
                    SheetId = entity.Id,
                    VoucherId = entity.VoucherId
                });
            }

            // Type and RedState are set together with the number, so a new sheet is always stored
            // as an ordinary "DS" sheet with RedState "0".
            if (entity.IsNewEntity)
            {
                
                // Sheet numbers come from GetSheetNo with the "DS" prefix and the store BranchId,
                // and only on first save.
                entity.Id = MiscBiz.Proxy.GetSheetNo("DS", entity.BranchId);
                entity.Type = "DS";
                entity.RedState = "0";
            }
        }

        /// <summary>
        /// 保存数据验证
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override ObjResult OnValidate(DeliveryMaster entity)
        {
            // Status starts at 0, so every early return below is a failure and only the final step
            // sets 1.
            ObjResult result = new ObjResult();
            result.Status = 0;
            result.Msg = "";
            
            // The checks run in a fixed order and the first failure returns: memo, non-zero qty,
            // voucher lock, duplicate batch, credit, then stock per row.
            if (!WebUI.LenValidate(entity.Memo, 4000))
            {
                result.Msg = "备注长度不能超过500位字符（250个汉字）。";
                return result;
            }

            // This filtered list serves only the count check; the rows kept for the later checks
            // still include zero-quantity ones.
            var validate_Properties = entity.Details.Where(t => !BaseUtil.Dequal(t.DeliveryQty, 0, 4)).ToList();
            if (validate_Properties.Count == 0)
            {
                result.Msg = "配送数量不能都为0。";
                return result;
            }

            entity.Details = entity.Details.ToList();
            if (entity.Details.Count <= 0)
            {
                result.Msg = "单据没有明细，不能保存。";
                return result;
            }

            //加盟商订货单锁定（新增单）
            if (entity.IsNewEntity && !string.IsNullOrEmpty(entity.VoucherId) && SheetBiz.Proxy.Check_VoucherSheetUseFlag("Delivery", entity.VoucherId, true))
            {
                result.Msg = "保存失败：引用的原始单据" + entity.VoucherId + "已经被引用。";
                return result;
            }
            // The builder collects one item code per duplicated key before the closing text is
            // appended.
            StringBuilder _msg = new StringBuilder();
            // Rows with BatchId exactly "" are left out; null BatchIds are still grouped. Each
            // duplicated (item, batch, unit) key adds its ItemId once. Example: two rows of item
            // A, batch B1, unit U give "商品编码A,批次号不能重复!".
            var data = from checkRepeat in entity.Details
                       where checkRepeat.BatchId != ""
                       group checkRepeat by new { t1 = checkRepeat.ItemId, t2 = checkRepeat.BatchId, t3 = checkRepeat.UnitId } into checkRepeat
                       select new
                       {
                           checkRepeat.Key.t1,
                           checkRepeat.Key.t2,
                           checkRepeat.Key.t3,
                           rowCount = checkRepeat.Count()
                       };
            // The grouped query is deferred, so Any and the Where below each run the grouping over
            // Details again.
            if (data.Any())
            {
                // Only keys seen more than once add to the message; a single row per key never
                // blocks the save.
                var repeatData = data.Where(a => a.rowCount > 1).ToList();
                foreach (var d in repeatData)
                {
                    _msg.Append("商品编码" + d.t1 + ",");
                }
                // An empty builder means no duplicates, and validation goes on to the credit
                // check.
                if (_msg.ToString() != "")
                {
                    _msg.Append("批次号不能重复!");
                    result.Msg = _msg.ToString();
                    return result;
                }
            }
            //加盟商可用信用额度限制
            if (SysSettingBiz.Proxy.LoadByKey("ssLeague_Branch_CreditLine_Manage", Sess.User.OrganNo).Value == "1" && !valiCreditLine(entity))
            {
                // The setting is read here and again inside valiCreditLine, so the credit check
                // runs only while the value is "1" in both reads.
                result.Msg = "加盟商可用信用额度不足";
                return result;
            }
            //验证数据操作
            foreach (var _fd in entity.Details)
            {
                // Each detail row loads its item once, and the stock and batch checks below both
                // use this load.
                var _item = ItemBiz.Proxy.Load(_fd.ItemId);

                //库存控制
                if (_item.StockFlag) 
                {
                    // The negative-stock setting is looked up per item class and DC branch, so
                    // items in different classes can follow different rules on the same sheet.
                    var _stockNegative = MiscBiz.Proxy.GetStockNegative(_item.ItemClsId, entity.DCBranchId); 
                    // Setting "1" only records the shortage text and keeps validating. Msg may be
                    // overwritten by a later item, and the method still ends with Status 1.
                    // Setting "2" stops with the error.
                    if (_stockNegative == "1" || _stockNegative == "2") 
                    {
                        // The whole sheet's item/qty list is sent for every stock-controlled row,
                        // so each check sees all rows' quantities, not just the current one.
                        List<ItemIdAndQty> p = new List<ItemIdAndQty>();
                        foreach (DeliveryEntry det in entity.Details)
                        {
                            ItemIdAndQty ir = new ItemIdAndQty();
                            ir.ItemId = det.ItemId;
                            ir.ActualQty = det.ActualQty;
                            p.Add(ir);

                        }
                        // The list is encoded under the root "IList" before it is passed to
                        // GetNoStockFlag.
                        string itemQtyParams = StrUtil.EncodeParamsAddRoot(p, "IList");
                        //验证
                        int _msgCount = 0;
                        string _msgStr = "";


                        // A true result means a shortage, with its text in _msgStr; _msgCount is
                        // filled by the call but not read here.
                        if (MiscBiz.Proxy.GetNoStockFlag(entity.DCBranchId, _fd.ItemId, itemQtyParams, ref _msgCount, ref _msgStr))
                        {
                            result.Msg = _msgStr;

                            if (_stockNegative == "2")
                            {
                                return result;
                            }
                        }
                    }
                }
                else 
                {
                    // Any item without stock control stops validation at once, whatever the
                    // negative-stock setting says.
                    result.Msg = "商品[" + _fd.ItemId + "]" + VarToStr(_fd.ItemName) + "不管库存不能进行配送。";
                    return result;
                }

                //判断该批次商品是否有库存
                if (_fd.BatchMGTFlag == "1" && !string.IsNullOrEmpty(_fd.BatchId) && _fd.ActualQty > 0 && _fd.BatchId != "自动分配" && BatchStocktakingBiz.Proxy.CheckBatchStock(VarToStr(_fd.BatchId), entity.DCBranchId, VarToStr(_fd.ItemId), VarToFloat(_fd.ActualQty)))
                {
                    // This runs only for batch-managed rows that have a batch id, positive
                    // ActualQty and a batch id other than the literal placeholder compared above,
                    // and a true result from CheckBatchStock is treated as a shortage.
                    result.Msg = "商品[" + _fd.ItemId + "]" + VarToStr(_fd.ItemName) + ",此批次" + VarToStr(_fd.BatchId) + "商品库存量不足。";
                    return result;
                }
            }
            // Status 1 is also reached when setting "1" left a shortage text in Msg, so callers
            // must test Status, not Msg.
            result.Status = 1;
            return result;
        }
        /// <summary>
        /// Returns whether the store's available credit covers this sheet's subtotal. A false
        /// result comes only from an empty BranchId or a shortfall, and every branch that is not
        /// Property "6" or "8" passes.
        /// </summary>
        public bool valiCreditLine(DeliveryMaster entity)
        {
            //控制开关
            var _controlClose = SysSettingBiz.Proxy.LoadByKey("ssLeague_Branch_CreditLine_Manage", Sess.User.OrganNo);
            string branchId = entity.BranchId;
            // An empty BranchId returns false, so the save fails with the credit message.
            if (string.IsNullOrEmpty(branchId))
                return false;

            // The branch is loaded before the setting is tested, so a lookup happens even when
            // credit control is off.
            Branch oBranch = BranchBiz.Proxy.Load(branchId);
            if (_controlClose.Value == "1")
            {
                // Branches with any other Property always pass.
                if(oBranch.Property == "6" || oBranch.Property == "8")
                {
                    // All three amounts are in sheet currency and compared directly, with no
                    // rounding to the system precision.
                    double _CreditLine, _UnpaidAccount, _localTotalAmt;

                    //配送加盟商ID不是0，需要验证加盟商信用度（获取加盟商配送门店的上级加盟商）
                    if (oBranch.LeagueCreditLine <= 0 && oBranch.Property == "8")
                    {
                        var _upBranch = BranchBiz.Proxy.Load(oBranch.ParentId);
                        if (_upBranch.Property == "6") 
                        {
                            if (_upBranch.Id == entity.DCBranchId)
                                return true;
                            else
                                oBranch = _upBranch;
                        }
                    }
                    //额度
                    _CreditLine = oBranch.LeagueCreditLine;

                    //减去加盟店未付货款
                    _UnpaidAccount = 0;
                    _localTotalAmt = 0;
                    // The status list is read for the chosen branch and the current user with two
                    // empty extra arguments; every listed row counts toward the unpaid figure.
                    var _table = AlliedShopSheetStatusBiz.Proxy.ListByAlliedShopId(oBranch.Id, Sess.User.ID, "", "");

                    /*
                     * 未付货款 = 单据金额 - 已付货款
                     * 剩余额度 = 信用额度 - 未付货款
                     */
                    _UnpaidAccount = _table.SumTable("{0}", "SheetAmt") - _table.SumTable("{0}", "PaidAmt");

                    //------------配送单中涉及的配送额
                    foreach (var v in entity.Details)
                    {
                        // Only SubAmt counts toward the sheet's total here; IndustryAmt is not
                        // added.
                        _localTotalAmt += v.SubAmt;
                    }

                    //可用信用额度 < 此配送单中涉及的配送门店配送额
                    if ((_CreditLine - _UnpaidAccount) < _localTotalAmt)
                    {
                        return false;
                    }
                }
            }
            // Reached when credit control is off, the branch type is not controlled, or the
            // available credit is enough.
            return true;
        }

        /// <summary>
        /// 审核单据预操作
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected override ObjResult OnApprove(string id)
        {
            // Status 1 is set up front, so a failing Approve comes back as an exception rather
            // than as Status 0.
            var result = new ObjResult();
            result.Status = 1;

            // The two null arguments make this a plain approval; OnReverse passes the reversal and
            // the original in these places. After it, FleckServer tells all connected clients to
            // refresh their delivery count.
            DeliveryMasterBiz.Proxy.Approve(id, Sess.User.ID, null, null);

            //发送订单数减一 
            FleckServer.SendMsgToAll("GetDeliveryCount");
            return result;
        }

        /// <summary>
        /// 检查门店资料是否完整
        /// </summary>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [HttpPost]
        public dynamic SelectBranch(dynamic obj)
        {
            // The branch id is read from the posted object through dynamic binding and loaded as
            // given.
            string branchId = obj.BranchId;
            ObjResult result = new ObjResult();
            result.Status = 0;

            Branch b = BranchBiz.Proxy.Load(branchId);

            // A branch with DeliveryBranchFlag "0" returns Status 0 and no branch data.
            if (b.DeliveryBranchFlag == "0")
            {
                // The early return wraps the result without a branch field, so the client must
                // check Status before reading branch.
                result.Status = 0;
                return new { result = result };
            }
            // Only delivery branches reach this point, and they are returned with their contact
            // fields normalised.
            result.Status = 1;
            // Null contact fields become "" before the branch is returned.
            b.Tel = string.IsNullOrEmpty(b.Tel) ? "" : b.Tel;
            b.Linkman = string.IsNullOrEmpty(b.Linkman) ? "" : b.Linkman;
            b.Addr = string.IsNullOrEmpty(b.Addr) ? "" : b.Addr;
            return new { result = result, branch = b };
        }

        /// <summary>
        /// 联盟门店信用额度及剩余额度
        /// </summary>
        /// <param name="branchId"></param>
        /// <returns></returns>
        [HttpPost]
        public dynamic UnpaidAccount(Branch b)
        {
            // Only the unpaid figure is computed here, from the posted branch Id.
            double _unpaidAccount = BranchBiz.Proxy.GetLeagueUnpaidAccount(b.Id);

            // The credit line is taken from the posted Branch as sent; only the unpaid figure is
            // read on the server. Precision 2 formats 1234.5 as "1234.50".
            return new { creditLine = b.LeagueCreditLine.ToString(string.Format("f{0}", user.SystemAmountPrecision)), unPaidAccount = _unpaidAccount.ToString(string.Format("f{0}", user.SystemAmountPrecision)) };
        }

        /// <summary>
        /// 选择一个订货单时，取订单明细
        /// </summary> 
        [HttpPost]
        public dynamic SelectOrderVoucherPickNext(DeliveryMaster entity)
        {
            StringBuilder msg = new StringBuilder();
            // The header fields are filled from a single order request, so _vid must hold one id,
            // not a comma-separated list.
            string _vid = entity.VoucherId;

            ObjResult pickResult = new ObjResult()
            {
                Status = 0,
                Msg = ""
            };

            // The empty case returns the bare ObjResult, while success returns a wrapper object
            // with result, deliveryMaster and data fields.
            if (string.IsNullOrEmpty(_vid))
            {
                return pickResult;
            }

            // The posted header is overwritten field by field from the order request, so any
            // client edits to these fields are replaced.
            EnquiryRequest er = EnquiryRequestBiz.Proxy.Load(_vid);
            entity.VoucherId = er.Id;
            entity.BranchId = er.BranchId;
            entity.BranchName = er.BranchName;
            entity.DCBranchId = er.DCBranchId;
            entity.DCBranchName = er.DCBranchName;
            entity.DocumentSummaryId = er.DocumentSummaryId;
            entity.DocumentSummaryName = er.DocumentSummaryName;
            entity.Memo = er.Memo;

            string _loadingFlagName = "未装车";
            entity.LoadingFlagName = _loadingFlagName;

            // Detail rows are built before the credit figures, and any item error stops the whole
            // selection.
            ObjResult _results = AddDetailFromVoucherId(entity, er);
            // On a detail error the error result is returned without the filled header.
            if (_results.Msg.Length > 0)
            {
                return _results;
            }

            // The store is loaded again by the order's BranchId, which matches the header BranchId
            // set above.
            Branch _branch = BranchBiz.Proxy.Load(er.BranchId);
            var _unpaidAccount = "";
            var _creditLine = "";

            // The credit figures stay "" unless the store has Property "6" or "8".
            if (_branch.Property == "6" || _branch.Property == "8")
            {
                double _UnpaidAccount = BranchBiz.Proxy.GetLeagueUnpaidAccount(_branch.Id);

                //按系统金额精度格式化
                _creditLine = _branch.LeagueCreditLine.ToString(string.Format("f{0}", user.SystemAmountPrecision));
                _unpaidAccount = _UnpaidAccount.ToString(string.Format("f{0}", user.SystemAmountPrecision));
            }

            pickResult.Status = 1;//加Status，将json数据类型转换
            pickResult.Msg = msg.ToString();
            // Property is returned with the result so the client can tell whether the credit
            // figures apply; they are "" for other store types.
            return new { result = pickResult, deliveryMaster = entity, data = _results.Data, Property = _branch.Property, creditLine = _creditLine, unPaidAccount = _unpaidAccount };
        }

        /// <summary>
        /// 根据单选订货单得到数据
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="po"></param>
        /// <returns></returns>
        private ObjResult AddDetailFromVoucherId(DeliveryMaster entity, EnquiryRequest po)
        {
            // Status starts at 1 and is turned to 0 only if some order line produced an item
            // error.
            var result = new ObjResult()
            {
                Status = 1,
                Msg = ""
            };

            // Rows use the string columns from GetTable, which is why numeric values are read back
            // through VarToFloat before arithmetic.
            var _table = GetTable();
            StringBuilder msg = new StringBuilder();

            string _sBranchId = entity.BranchId;
            string _sDCBranchId = entity.DCBranchId;
            // The store's Property is read once and decides the TaxRate column for every row
            // below.
            string _property = BranchBiz.Proxy.Load(_sBranchId).Property;

            foreach (EnquiryRequestEntry ele in po.Details)
            {
                // Items the operator may not use are skipped silently, without any message.
                if (ItemBiz.Proxy.IsExistOperid(ele.ItemId, Sess.User.ID))
                {
                    //核实单据商品是否存在 ----------------------------------------------------------
                    string _msg = "";
                    // ItemByProc is called with the DC branch before the store branch; a non-empty
                    // out message marks the item as unavailable for this pair.
                    ItemProc _itemProc = ItemBiz.Proxy.ItemByProc("DS", Sess.User.ID, Sess.User.OperBranchId, _sDCBranchId, _sBranchId, null, null, ele.ItemId, "0", 0, out _msg);
                    //如果商品不存在,记录错误并跳过
                    if (!string.IsNullOrEmpty(_msg) && _msg != "")
                    {
                        msg.Append(_msg);
                        continue;
                    }
                    //添加Data.Rows,进行保存
                    var dr = _table.NewRow();
                    // Descriptive fields come from the order line, while class, brand, shelf and
                    // shelf life come from the item lookup.
                    dr["ItemId"] = ele.ItemId;
                    dr["Barcode"] = ele.Barcode;
                    dr["ItemName"] = ele.ItemName;
                    dr["ItemClsName"] = _itemProc.ItemClsName;
                    dr["ItemBrandName"] = _itemProc.ItemBrandName;
                    dr["UnitId"] = ele.UnitId;
                    dr["UnitName"] = ele.UnitName;
                    dr["ItemShelfId"] = _itemProc.ItemShelfId;
                    dr["ItemShelfName"] = _itemProc.ItemShelfName;
                    dr["Size"] = ele.Size;
                    dr["ShelfLife"] = _itemProc.ShelfLife;
                    // With Delivery_UseOldOrder_FreshNumber on, fresh items (ValuationFlag not
                    // "0") start at zero qty and cost.
                    if (user.Delivery_UseOldOrder_FreshNumber && (_itemProc.ValuationFlag != "0"))
                    {
                        dr["DeliveryQty"] = 0;
                        dr["ActualQty"] = 0;
                        dr["CostAmt"] = 0;
                    }
                    else {
                        // Example: ActualQty 24 with UnitFactor 12 gives DeliveryQty 2.
                        dr["DeliveryQty"] = VarToFloat((ele.ActualQty / ele.UnitFactor));
                        // ActualQty is copied from the order line in base units, while DeliveryQty
                        // above is in order units.
                        dr["ActualQty"] = ele.ActualQty;
                        // Example: ActualQty 24 with CostPrice 1.5 gives CostAmt 36.
                        dr["CostAmt"] = VarToFloat(ele.ActualQty) * _itemProc.CostPrice;
                    }

                    //据流水Id和商品Id得到补货数量
                    dr["EnquiryQty"] = ele.EnquiryQty;
                    // EnquiryActualQty is looked up per item against the header VoucherId, one
                    // call per order line.
                    dr["EnquiryActualQty"] = DeliveryMasterBiz.Proxy.getOrderQty(entity.VoucherId, ele.ItemId); 

                    dr["UnitFactor"] = ele.UnitFactor;
                    dr["ItemUnitFactor"] = ele.UnitFactor;
                    // GiveFlag is stored as 1 or 0 because the row column holds text.
                    dr["GiveFlag"] = ele.GiveFlag ? 1 : 0;
                    dr["RecommendFlag"] = "0";
                    // Gift rows are priced at 0, so their SubAmt is 0.
                    dr["ActualPrice"] = ele.GiveFlag ? 0 : _itemProc.ActualPrice;
                    // SubAmt uses the row's own price, so gift rows give 0. Example: ActualQty 24
                    // at 0.5 gives 12.
                    dr["SubAmt"] = VarToFloat(dr["ActualQty"]) * VarToFloat(dr["ActualPrice"]);
                    // Example: 2 units at 10 with SalesTaxRate 0.13 → SubTaxAmt = 20 / 1.13 ≈
                    // 17.70.
                    dr["SubTaxAmt"] = VarToFloat(dr["ActualQty"]) * VarToFloat(dr["ActualPrice"]) / (1 + _itemProc.SalesTaxRate);
                    dr["StockQty"] = _itemProc.StockQty;
                    dr["EnquiryStockQty"] = _itemProc.EnquiryStockQty;
                    dr["RetailPrice"] = _itemProc.RetailPrice;
                    dr["PurchasePrice"] = _itemProc.PurchasePrice;
                    dr["BatchMGTFlag"] = _itemProc.BatchMGTFlag;

                    //如果此项为“1”，即批次管理
                    if (_itemProc.BatchMGTFlag == "1")
                    {
                        // The batch id comes from GeBatchId with "Get" for the DC branch; the
                        // dates below depend on finding that batch's stock row.
                        dr["BatchId"] = ItemBiz.Proxy.GeBatchId("Get", _sDCBranchId, ele.ItemId);
                        EntityParams _params = new EntityParams();
                        // Single quotes are doubled because the values are spliced into a SQL
                        // literal.
                        _params.SqlFilter = " a.BatchId = '" + VarToStr(dr["BatchId"]).Replace("'", "''") + "' and a.ItemId = '" + VarToStr(_itemProc.Id).Replace("'", "''") + "' and BranchId ='" + VarToStr(_sDCBranchId).Replace("'", "''") + "' ";
                        // When no stock row matches, ProductionDate and ValidDate stay empty in
                        // the new row.
                        BatchManagementStock _batch = BatchManagementStockBiz.Proxy.SearchByParams(_params);
                        if (_batch != null)
                        {
                            dr["ProductionDate"] = VarToStr(_batch.ProductionDate);
                            dr["ValidDate"] = VarToStr(_batch.ValidityDate);
                        }
                    }
                    else
                    {
                        dr["BatchId"] = "";
                    }
                    dr["Memo"] = ele.Memo;

                    // Retail subtotal uses the row's ActualQty, so fresh items zeroed above give 0
                    // here too.
                    dr["CRetailSubAmt"] = VarToFloat(dr["ActualQty"]) * VarToFloat(dr["RetailPrice"]);
                    // Store Property "8" takes the sales tax rate; every other store takes the
                    // purchase rate.
                    if (_property == "8")
                    {
                        dr["TaxRate"] = _itemProc.SalesTaxRate;
                    }
                    else
                    {
                        dr["TaxRate"] = _itemProc.PurchaseTaxRate;
                    }
                    // InTaxRate is always the purchase rate, whatever the store Property chose for
                    // TaxRate.
                    dr["InTaxRate"] = _itemProc.PurchaseTaxRate;
                    dr["CostPrice"] = _itemProc.CostPrice;
                    // Profit uses the item's ActualPrice even for gift rows priced at 0. Example:
                    // price 10, cost 7, ActualQty 24 gives 72.
                    dr["DeliveryProfit"] = (_itemProc.ActualPrice - _itemProc.CostPrice) * ele.ActualQty;
                    dr["PieceQty"] = ele.PieceQty;
                    dr["PiecePrice"] = ele.PiecePrice;
                    dr["IndustryAmt"] = 0;
                    // With IndustryAmt fixed at 0, TotalAmt equals SubAmt for every row built
                    // here.
                    dr["TotalAmt"] = VarToFloat(dr["SubAmt"]) + VarToFloat(dr["IndustryAmt"]);

                    _table.Rows.Add(dr);                    
                }
            }
            // Any skipped item fails the whole call, and Data is left unset even when other rows
            // were built.
            if (msg.Length > 0)
            {
                result.Status = 0;
                result.Msg = msg.ToString();
                return result;
            }
            result.Data = _table;
            return result;
        }

        /// <summary>
        /// 执行红冲预操作
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected override ObjResult OnReverse(string id)
        {
            ObjResult result = new ObjResult() 
            {
                Status = 0,
                Msg = ""
            };

            // The sheet is loaded by id and both checks below read its stored state.
            var entity = DeliveryMasterBiz.Proxy.Load(id);

            // RedState "1" is treated as already reversed.
            if (entity.RedState != "1")
            {
                // IsQuoted returns the documents that use this sheet, and only the first row's
                // Caption is shown.
                var dt = DeliveryMasterBiz.Proxy.IsQuoted(entity.Id);

                // Any row from IsQuoted means a later document uses this sheet. Its first Caption
                // names it in the refusal.
                if (dt.Rows.Count > 0)
                {

                    result.Msg = dt.Rows[0]["Caption"].ToString() + "，不能红冲。";
                    return result;
                }

                // CopyEntity with true negates quantities and amounts, marks RedState "2" and
                // points RedSheetId at the original.
                var redEntity = CopyEntity(entity,true);//红冲单据
                // Approve receives both the reversal and the original, so both are handled in one
                // call.
                DeliveryMasterBiz.Proxy.Approve(id, Sess.User.ID, redEntity, entity);
                // A success message is returned together with Status 1, set at the end of the
                // method.
                result.Msg = ("红冲成功,产生红冲单据[" + redEntity.Id + "]')");
            }
            else
            {
                result.Msg = "该单已被红冲,不能多次红冲！";
                return result;
            }

            result.Status = 1;//加Status，将json数据类型转换
            return result;
        }

        /// <summary>
        /// 复制当前单据
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override void OnCopyBefore(ref DeliveryMaster entity)
        {
            // The ref parameter is replaced by a fresh copy, so the caller continues with a new Id
            // and unapproved state.
            entity = CopyEntity(entity, false);
        }

        /// <summary>
        /// 复制单据
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        private DeliveryMaster CopyEntity(DeliveryMaster old, bool isRedFlag)
        {
            // Copying a sheet that is itself a reversal (RedState "2") drops its memo.
            var _isOldSheetRed = old.RedState == "2" ? true : false;

            // The new number is taken with the user's OrganNo here, while OnSaveEntity uses the
            // store BranchId. Example: reversing IOFlag -1 and Amount 100 gives IOFlag 1 and
            // Amount -100.
            var entity = new DeliveryMaster()
            {
                Id = MiscBiz.Proxy.GetSheetNo("DS", Sess.User.OrganNo),
                Type = old.Type,
                IOFlag = isRedFlag ? -old.IOFlag : old.IOFlag,
                DCBranchId = old.DCBranchId,
                BranchId = old.BranchId,
                Amount = isRedFlag ? -old.Amount : old.Amount,
                IndustryAmt = isRedFlag ? -old.IndustryAmt : old.IndustryAmt,
                OperId = Sess.User.ID,
                OperDate = DateTime.Now,
                OperBranchId = Sess.User.OrganNo,
                ApproveFlag = false,
                Memo = isRedFlag ? "红冲单" : (_isOldSheetRed ? "" : old.Memo),
                DeliveryState = "0",
                PrintCount = 0,
                DocumentSummaryId = old.DocumentSummaryId,
                RedState = isRedFlag ? "2" : "0",
                RedSheetId = isRedFlag ? old.Id : null,
                PickerId = old.PickerId//拣货员
            };

            // Detail rows are rebuilt field by field; any entry field not named in this
            // initializer keeps its default on the copy.
            foreach (var entry in old.Details)
            {
                var detail = new DeliveryEntry()
                {
                    SheetId = entity.Id,
                    Sequence = entry.Sequence,
                    ItemId = entry.ItemId,
                    UnitId = entry.UnitId,
                    UnitFactor = entry.UnitFactor,
                    DeliveryQty = isRedFlag ? -entry.DeliveryQty : entry.DeliveryQty,
                    ActualQty = isRedFlag ? -entry.ActualQty : entry.ActualQty,
                    ActualPrice = entry.ActualPrice,
                    RetailPrice = entry.RetailPrice,
                    SubAmt = isRedFlag ? -entry.SubAmt : entry.SubAmt,
                    TaxRate = entry.TaxRate,
                    InTaxRate = entry.InTaxRate,
                    Memo = entry.Memo,
                    ProductionDate = entry.ProductionDate,
                    BatchId = entry.BatchId,
                    CRetailSubAmt = isRedFlag ? -entry.CRetailSubAmt : entry.CRetailSubAmt,
                    ValidDate = entry.ValidDate,
                    RecommendFlag = entry.RecommendFlag,
                    ItemShelfId = entry.ItemShelfId,
                    ItemShelfName = entry.ItemShelfName,
                    EnquiryQty = entry.EnquiryQty,
                    Barcode = entry.Barcode,
                    PieceQty = isRedFlag ? -entry.PieceQty : entry.PieceQty,
                    PiecePrice = entry.PiecePrice,
                    IndustryAmt = isRedFlag ? -entry.IndustryAmt : entry.IndustryAmt,
                    CostPrice =  entry.CostPrice,
                    CostAmt = isRedFlag ? -entry.CostAmt : entry.CostAmt
                };

                entity.Details.Add(detail);
            }

            // Order links are copied, so the new sheet refers to the same order requests.
            foreach (var voucher in old.Vouchers)
            {
                // Each link row is re-pointed to the new sheet Id while keeping the same
                // VoucherId.
                var entityVoucher = new DeliveryVoucher()
                {
                    SheetId = entity.Id,
                    VoucherId = voucher.VoucherId
                };

                entity.Vouchers.Add(entityVoucher);
            }

            // The copy is returned unsaved; OnReverse passes it to Approve, and OnCopyBefore hands
            // it back through the ref parameter.
            return entity;
        }

        /// <summary>
        /// 得到添加后商品的信息
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        public dynamic AddItemInfo(DeliveryMaster entity)
        {
            // TextItemNo holds the scanned weight code; an empty one returns Status 0 without the
            // wrapper object.
            string _textItemNo = entity.TextItemNo;
            ObjResult result = new ObjResult()
            {
                Status = 0,
                Msg = ""
            };
            if (string.IsNullOrEmpty(_textItemNo))
            {
                return result;
            }
            string msgCount = string.Empty;
            string _branchId = entity.BranchId;
            string _dcBranchId = entity.DCBranchId;

            // This calls CommonUtil.GetItemInfo, not the GetItemInfo method declared below in this
            // controller.
            Dictionary<string, string> _itemValue = CommonUtil.GetItemInfo(_textItemNo);
            //获取重量码的条码
            if (string.IsNullOrEmpty(_itemValue["ItemBarcode"].Trim()))
            {
                entity.TextItemNo = string.Empty;
                string _str = string.Format("[{0}]重量码格式不正确，请重新输入。", _textItemNo);
                result.Msg = _str;
                return result;
            }

            //根据条码查询商品信息valuationFlag
            var _item = ItemBiz.Proxy.LoadByBarcode(_itemValue["ItemBarcode"].Trim());
            //如果输入商品为非生鲜类，则提示错误
            if (_item != null && _item.ValuationFlag == "0")
            {
                result.Msg = "请录入生鲜商品。";
                return result;
            }
            //条码中的信息不为空,则查找商品信息
            string _selectItemParams =
                                    @"<?xml version='1.0' encoding='utf-16'?> 
                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";
            // A null _item is not rejected; every later flag test treats it as non-fresh.
            EntityParams _params = new EntityParams();
            // Up to 50 rows are asked for, but only the first row's Id is used.
            _params.PagerInfo = new PagerInfo() { ActiveIndex = 0, PageSize = 50 };
            _params.SqlFilter = _selectItemParams;
            // The empty XML decodes to a blank SelectItemParams, which is then filled in field by
            // field.
            SelectItemParams _itemParams = StrUtil.DecodeParams(_params.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            _itemParams.SheetType = "DS";
            _itemParams.OperId = Sess.User.ID;
            _itemParams.OperBranchId = Sess.User.OperBranchId;
            _itemParams.BranchId = _branchId;
            // DCBranchName receives the DC branch id, as cb_InitializeDataSource also does.
            _itemParams.DCBranchName = _dcBranchId;
            _itemParams.Barcode = _itemValue["ItemBarcode"];


            
            // The list search uses the barcode taken from the weight code, not the full scanned
            // text.
            var _data = ItemBiz.Proxy.ListItemByProc(_params.PagerInfo, _itemParams);
            //Table为空,商品不存在 
            if (_data == null || _data.Rows.Count <= 0)
            {
                entity.TextItemNo = string.Empty;
                string _str = string.Format("[{0}]重量码对应的商品不存在，请重新输入。", _textItemNo);
                result.Msg = _str;
                return result;
            }
            //查询出商品信息
            var _itemId = _data.Rows[0]["Id"].ToString().Trim();
            // The item is looked up again by Id to get prices, stock and batch data for the DC and
            // store pair.
            ItemProc _itemProc = ItemBiz.Proxy.ItemByProc("DS", Sess.User.ID, Sess.User.OperBranchId, _dcBranchId, _branchId, null, null, _itemId, "0", 0, out msgCount);
            //错误信息不为空，则返回
            if (!string.IsNullOrEmpty(msgCount) && msgCount.Length > 0)
            {
                entity.TextItemNo = string.Empty;
                string _str = string.Format("[{0}]重量码对应的商品不存在，请重新输入。", _textItemNo);
                result.Msg = _str;
                return result;
            }
            var table = GetTable();
            var dr = table.NewRow();
            dr["ItemId"] = _itemProc.Id;
            dr["Barcode"] = _itemProc.Barcode;
            dr["ItemName"] = _itemProc.Name;
            dr["ItemClsName"] = _itemProc.ItemClsName;
            dr["ItemBrandName"] = _itemProc.ItemBrandName;
            dr["UnitId"] = _itemProc.UnitId;
            dr["UnitName"] = _itemProc.UnitName;
            dr["Size"] = _itemProc.Size;
            dr["ShelfLife"] = _itemProc.ShelfLife;
            //按重量算
            if (_item != null && _item.ValuationFlag == "1")
            {
                // Items with ValuationFlag "1" take the weight from the code as DeliveryQty.
                dr["DeliveryQty"] = VarToFloat(_itemValue["ItemWeight"]);
            }
            else if (_item != null && _item.ValuationFlag == "2") //按数量算
            {
                // For ValuationFlag "2", Fresh_QuantityAccurate_Flag "1" takes the weight from the
                // code; any other value gives quantity 1.
                var _quantityFlag = "0";
                //获取生鲜系统设置配送摘要相关系统设置是否需要取到重量码（按数量算的商品情况下）
                SysSetting _ss = SysSettingBiz.Proxy.Load("Fresh_QuantityAccurate_Flag");
                if (_ss != null && !string.IsNullOrEmpty(_ss.Value))
                    _quantityFlag = _ss.Value.Trim();
                if (_quantityFlag == "1")
                {
                    dr["DeliveryQty"] = VarToFloat(_itemValue["ItemWeight"]);
                }
                else
                {
                    dr["DeliveryQty"] = 1;
                }
            }
            else
            {
                // Non-fresh or unknown items start at quantity 1.
                dr["DeliveryQty"] = 1;
            }
            // ActualQty and amounts start at 0 and are filled only when DeliveryQty ends up
            // positive below.
            dr["ActualQty"] = 0;
            dr["UnitFactor"] = _itemProc.UnitFactor;
            dr["ItemUnitFactor"] = _itemProc.UnitFactor;
            // The barcode price wins only when it is positive and the item is fresh; otherwise the
            // item's own price is used.
            dr["ActualPrice"] = VarToFloat(_itemValue["ItemPrice"]) > 0 && _item != null && _item.ValuationFlag != "0" ? VarToFloat(_itemValue["ItemPrice"]) : _itemProc.ActualPrice;
            dr["SubAmt"] = 0;
            dr["SubTaxAmt"] = 0;
            dr["StockQty"] = _itemProc.StockQty;
            dr["EnquiryStockQty"] = _itemProc.EnquiryStockQty;
            dr["RetailPrice"] = _itemProc.RetailPrice;
            dr["CRetailSubAmt"] = VarToFloat(dr["ActualQty"]) * VarToFloat(dr["RetailPrice"]);
            // The store is loaded here to pick the tax rate; a store with Property "8" takes the
            // sales rate.
            if (BranchBiz.Proxy.Load(_branchId).Property == "8")
            {
                dr["TaxRate"] = _itemProc.SalesTaxRate;
            }
            else
            {
                dr["TaxRate"] = _itemProc.PurchaseTaxRate;
            }
            dr["InTaxRate"] = _itemProc.PurchaseTaxRate;
            if (VarToFloat(dr["DeliveryQty"]) > 0)
            {
                // Example: weight 1.234, factor 1, price 20 → ActualQty "1.234", SubAmt "24.6800".
                dr["ActualQty"] = (VarToFloat(dr["DeliveryQty"]) * VarToFloat(dr["UnitFactor"])).ToString();
                dr["SubAmt"] = (VarToFloat(dr["ActualQty"]) * VarToFloat(dr["ActualPrice"])).ToString("f4");
                // SubTaxAmt is not rounded. Example: SubAmt 24.68 with TaxRate 0.13 gives about
                // 21.84.
                dr["SubTaxAmt"] = VarToFloat(dr["ActualQty"]) * VarToFloat(dr["ActualPrice"]) / (1 + VarToFloat(dr["TaxRate"]));
                dr["CRetailSubAmt"] = (VarToFloat(dr["ActualQty"]) * VarToFloat(dr["RetailPrice"])).ToString("f2");
            }
            dr["RecommendFlag"] = "0";
            //是订货单推荐商品
            if (!string.IsNullOrEmpty(entity.VoucherId) && entity.VoucherId.Substring(0, 2) == "YH")
            {
                // Only voucher lists starting with "YH" are checked, and Substring needs at least
                // two characters. The row is marked "1" only when the item is absent from every
                // listed order. Example: two orders, item in neither, gives _token 2, equal to the
                // length, so the flag is "1".
                var _token = 0;
                string[] _arr = entity.VoucherId.Split(',');
                for (int _i = 0; _i < _arr.Length; _i++)
                {
                    // Each listed order is loaded in full for this single item, one load per order
                    // id.
                    if (EnquiryRequestBiz.Proxy.Load(_arr[_i]).Details.Where(a => a.ItemId == VarToStr(dr["ItemId"])).Count() == 0)
                    {
                        _token++;
                    }
                }
                //不是订货单推荐商品
                if (_arr.Length == _token)
                {
                    dr["RecommendFlag"] = "1";
                }
            }
            dr["BatchMGTFlag"] = _itemProc.BatchMGTFlag;
            //如果此项为“1”，即批次管理
            if (_itemProc.BatchMGTFlag == "1")
            {
                // Batch-managed items get a batch id but no dates here, unlike the order-fill
                // path.
                dr["BatchId"] = ItemBiz.Proxy.GeBatchId("Get", _dcBranchId, _itemProc.Id);
            }
            else
            {
                dr["BatchId"] = "";
            }

            // With integral-multiple units PieceQty starts at 0; otherwise it mirrors DeliveryQty.
            if (user.DeliveryUnitFactor_Integral_Multiple)
            {
                // With integral-multiple units the client must enter PieceQty; otherwise it starts
                // equal to DeliveryQty.
                dr["PieceQty"] = 0;
            }
            else
            {
                dr["PieceQty"] = dr["DeliveryQty"];
            }
            dr["IndustryAmt"] = 0;
            // The table always holds exactly one row on the success path.
            table.Rows.Add(dr);
            // TextItemNo is cleared on every path that reaches the lookup, so the entry box
            // resets.
            entity.TextItemNo = string.Empty;

            result.Status = 1;
            return new { result = result, deliveryMaster = entity, data = table };
        }


        /// <summary>
        /// 通过重量码得到商品信息
        /// </summary>
        /// <param name="strItemNo"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetItemInfo(string strItemNo)
        {
            // The widths are fixed; only the prefix text can change through settings.
            int orderNoLength = 2; //前缀长度
            int stockItemNoLength = 5; //商品编号
            int plunuLength = 5; //斤
            int totalAmountLength = 5; //总金额
            string weightValue = "0";  //重量
            string totalAmount = "0";  //总金额
            string itemNo = string.Empty; //商品编码
            string orderNo = string.Empty; //前缀
            // This is the default prefix. The Fresh_BarCode_Mark setting replaces it when set.
            string Prefix = "22"; //重量码前缀

            Dictionary<string, string> result = new Dictionary<string, string>();

            // A missing or empty Fresh_BarCode_Mark keeps the default prefix.
            SysSetting _ss = SysSettingBiz.Proxy.Load("Fresh_BarCode_Mark");
            if (_ss != null && !string.IsNullOrEmpty(_ss.Value))
                Prefix = _ss.Value.Trim();

            // The code comes in fixed-width fields: a 2-char prefix, a 5-char item code at index
            // 2, and a 5-char weight at index 7. A string shorter than 2 chars makes this
            // Substring throw, and a matching prefix needs at least 12 chars. Example: "22" +
            // "10025" + "01234" gives item "10025" and weight "01234".
            orderNo = strItemNo.Substring(0, orderNoLength);

            if (!string.IsNullOrEmpty(orderNo) && orderNo == Prefix)
            {
                itemNo = strItemNo.Substring(orderNoLength, stockItemNoLength);
                weightValue = strItemNo.Substring(orderNoLength + stockItemNoLength, plunuLength);

                // Without Fresh_Weight_Decimal the weight stays as the raw five digits, with no
                // decimal point.
                SysSetting _ss2 = SysSettingBiz.Proxy.Load("Fresh_Weight_Decimal");
                if (_ss2 != null && !string.IsNullOrWhiteSpace(_ss2.Value)) 
                {
                    // Fresh_Weight_Decimal gives how many trailing weight digits are decimals.
                    // With 3, "01234" becomes "01.234". A value above 5 makes decInx negative and
                    // Substring throws; 0 leaves a trailing dot, "01234.".
                    int dec = VarToInt(_ss2.Value);
                    int decInx = (weightValue.Length - dec);
                    weightValue = weightValue.Substring(0, decInx)+"."+ weightValue.Substring(decInx, dec);
                }
                

                // Only an 18-char code carries an amount field, read as 5 chars at index 12. With
                // Fresh_Money_Decimal 2, "00599" becomes "005.99".
                if (strItemNo.Length == 18)
                {
                    SysSetting _ss3 = SysSettingBiz.Proxy.Load("Fresh_Money_Decimal");
                    if (_ss3 != null && !string.IsNullOrWhiteSpace(_ss3.Value))
                    {
                        // The money decimal count is applied to the five-character amount field
                        // exactly as the weight decimals are.
                        int dec = VarToInt(_ss3.Value);

                        totalAmount = strItemNo.Substring(orderNoLength + stockItemNoLength + totalAmountLength, totalAmountLength); //总金额

                        int decInx = (totalAmount.Length - dec);
                        totalAmount = totalAmount.Substring(0, decInx) + "." + totalAmount.Substring(decInx, dec);
                    }
                }
            }
            // Only the item code and weight are returned. Without a matching prefix both keep
            // their defaults, "" and "0".
            result.Add("ItemBarcode", itemNo);
            result.Add("ItemWeight", weightValue);

            return result;
        }

        /// <summary>
        /// 查快递商品可选计量单位
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        [HttpPost]
        public DataTable GetItemUnits(dynamic obj)
        {
            // The item id is read from the posted object, and the four flags passed with it are
            // fixed.
            string _itemId = obj.ItemId;
            return ItemBiz.Proxy.GetItemUnits(_itemId, false, false, true, true);
        }

        /// <summary>
        /// 选择商品计量单位
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        [HttpGet]
        public dynamic SelectItemUnit(string SheetType, string BranchId, string DCBranchId, string ItemId, string UnitId)
        {
            // All filters are passed straight through from the query string; the parent branch and
            // brand are always empty.
            string _operId = Sess.User.ID;
            string _operBranchId = Sess.User.OperBranchId;
            string _sheetType = SheetType;
            string _branchId = BranchId;
            string _pBranchId = "";
            string _brandId = "";
            string _dcBranchId = DCBranchId;
            string _itemId = ItemId;
            string _unitId = UnitId;

            return ItemBiz.Proxy.SelectItemUnit(_operId, _operBranchId, _sheetType, _branchId, _pBranchId, _brandId, _dcBranchId, _itemId, _unitId);
        }

        /// <summary>
        /// 根据查询条件查询单据
        /// </summary>
        /// <param name="queryParam"></param>
        /// <returns></returns>
        protected override dynamic OnGetDataById(dynamic queryParam, dynamic param)
        {
            // The id text may hold several item entries separated by ';', and param supplies the
            // branch and voucher fields.
            string _queryParamId = queryParam.Id;
            string _sheetType = param.SheetType;
            var dt = GetTable();

            var _itemBySheet = GetItemBySheetType(dt, _sheetType, _queryParamId, param);
            return _itemBySheet;
        }

        /// <summary>
        /// Builds one row per ';' entry of the form code$qty. Example: "A01$2.5;B02" gives A01 with
        /// qty 2.5 and B02 with qty 0. A '$' at index 0 is not treated as a separator, because
        /// LastIndexOf must be above 0.
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string id, dynamic param)
        {
            StringBuilder _msg = new StringBuilder();

            //合作商处理
            string _sBranchId = param.BranchId;
            string _dcBranchId = param.DCBranchId;
            string _voucherId = param.VoucherId;

            // The store's Property decides the TaxRate column for every row, as in the order-fill
            // path.
            string _property = BranchBiz.Proxy.Load(_sBranchId).Property;


            //返回主题和明细
            string[] iqsSource = id.Split(';');
            for (int _sum = 0; _sum < iqsSource.Length; _sum++)
            {
                //得到商品详情 ----------------------------------------------------------------
                string _itemBarcode = iqsSource[_sum].LastIndexOf('$') > 0 ? iqsSource[_sum].Substring(0, iqsSource[_sum].LastIndexOf('$')) : iqsSource[_sum].Trim();
                double _deliveryQty = VarToFloat(iqsSource[_sum].LastIndexOf('$') > 0 ? iqsSource[_sum].Substring(iqsSource[_sum].LastIndexOf('$') + 1) : "0");
                //核实单据商品是否存在 ----------------------------------------------------------

                string _itemMsg = "";
                // The text before '$' is passed in the place where the other callers pass an item
                // id.
                ItemProc _itemProc = ItemBiz.Proxy.ItemByProc("DS", Sess.User.ID, Sess.User.OperBranchId, _dcBranchId, _sBranchId, null, null, _itemBarcode, "0", 0, out _itemMsg);
                //_itemMsg存储错误信息，不为空即商品不可用
                if (!string.IsNullOrEmpty(_itemMsg) && _itemMsg != "")
                {
                    // A failing entry is skipped, but the rows already built are kept. Msg and
                    // Data are returned together, so the caller gets a partial table plus the
                    // errors.
                    _msg.Append(_itemMsg);
                    continue;
                }

                var dr = dt.NewRow();
                dr["ItemId"] = _itemProc.Id;
                dr["Barcode"] = _itemProc.Barcode;
                dr["ItemName"] = _itemProc.Name;
                dr["ItemClsName"] = _itemProc.ItemClsName;
                dr["ItemBrandName"] = _itemProc.ItemBrandName;
                dr["UnitId"] = _itemProc.UnitId;
                dr["UnitName"] = _itemProc.UnitName;
                dr["Size"] = _itemProc.Size;
                dr["ItemShelfId"] = _itemProc.ItemShelfId;
                dr["ItemShelfName"] = _itemProc.ItemShelfName;
                dr["ShelfLife"] = _itemProc.ShelfLife;
                // Dates start as DBNull and are replaced only by the single-batch case below.
                dr["ProductionDate"] = DBNull.Value;
                dr["ValidDate"] = DBNull.Value;
                dr["DeliveryQty"] = _deliveryQty;
                dr["UnitFactor"] = _itemProc.UnitFactor;
                dr["ItemUnitFactor"] = _itemProc.UnitFactor;

                dr["StockQty"] = _itemProc.StockQty;
                dr["EnquiryStockQty"] = _itemProc.EnquiryStockQty;
                dr["RetailPrice"] = _itemProc.RetailPrice;
                dr["PurchasePrice"] = _itemProc.PurchasePrice;
                dr["BatchMGTFlag"] = _itemProc.BatchMGTFlag;

                //如果此项为“1”，即批次管理
                if (_itemProc.BatchMGTFlag == "1")
                {
                    // The batch id comes from GeBatchId, while the dates come from a separate
                    // stock query for the item.
                    dr["BatchId"] = ItemBiz.Proxy.GeBatchId("Get", _dcBranchId, _itemProc.Id);
                    //通过批次商品表主键查询批次生产日期及批次有效期
                    var _dsBatch = BatchManagementStockBiz.Proxy.GetBatchManagementStockTwoDate(_dcBranchId, VarToStr(_itemProc.Id));
                    // Batch dates are filled only when exactly one batch stock row comes back.
                    // With none or several they stay DBNull.
                    if (_dsBatch != null && _dsBatch.Rows.Count == 1)
                    {
                        dr["ProductionDate"] = VarToStr(_dsBatch.Rows[0]["ProductionDate"]);
                        dr["ValidDate"] = VarToStr(_dsBatch.Rows[0]["ValidityDate"]);
                    }
                }
                else
                {
                    dr["BatchId"] = "";
                }

                dr["RecommendFlag"] = "0";
                //是订货单推荐商品
                if (!string.IsNullOrEmpty(_voucherId) && _voucherId.Substring(0, 2) == "YH")
                {
                    var _token = 0;
                    string[] _arr = _voucherId.Split(',');
                    for (int _i = 0; _i < _arr.Length; _i++)
                    {
                        if (EnquiryRequestBiz.Proxy.Load(_arr[_i]).Details.Where(a => a.ItemId == VarToStr(dr["ItemId"])).Count() == 0)
                        {
                            _token++;
                        }
                    }
                    //不是订货单推荐商品
                    if (_arr.Length == _token)
                    {
                        dr["RecommendFlag"] = "1";
                    }
                }

                dr["Memo"] = _itemProc.Memo;
                // PieceQty starts at 0 for every row built here.
                dr["PieceQty"] = 0;
                dr["IndustryAmt"] = 0;

                if (_property == "8")
                {
                    dr["TaxRate"] = _itemProc.SalesTaxRate;
                }
                else
                {
                    dr["TaxRate"] = _itemProc.PurchaseTaxRate;
                }
                dr["InTaxRate"] = _itemProc.PurchaseTaxRate;
                // EnquiryQty is 0 because these rows do not come from an order request.
                dr["EnquiryQty"] = 0;
                dr["ActualPrice"] = _itemProc.ActualPrice;
                dr["CostPrice"] = _itemProc.CostPrice;
                // Below, qty is rounded to 3 decimals, factor to 2 and price to 4 before
                // multiplying. Example: qty 2.5, factor 12, price 1.25 gives ActualQty "30.000"
                // and SubAmt "37.50".
                dr["UnitBarcodeFlag"] = _itemProc.UnitBarcodeFlag;
                //保留3位
                double DeliveryQty = VarToFloat((VarToFloat(dr["DeliveryQty"])).ToString("0.000"));
                //只要2位
                double VFUnitFactor = VarToFloat((VarToFloat(dr["UnitFactor"])).ToString("0.00"));
                //保留4位
                double VFActualPrice = VarToFloat((VarToFloat(dr["ActualPrice"])).ToString("0.0000"));
                //商品数量
                dr["ActualQty"] = (DeliveryQty * VFUnitFactor).ToString("f3");
                // When UnitBarcodeFlag is "1", the amounts multiply DeliveryQty without
                // UnitFactor. ActualQty above still includes the factor.
                if (VarToStr(dr["UnitBarcodeFlag"]) != "1")
                {
                    //子金额
                    dr["SubAmt"] = (DeliveryQty * VFUnitFactor * VFActualPrice).ToString("f2");
                    // Retail and cost amounts use the same rounded quantity and factor, so both
                    // match ActualQty.
                    dr["CRetailSubAmt"] = (DeliveryQty * VFUnitFactor * VarToFloat(dr["RetailPrice"])).ToString("f2");
                    //不含税金额
                    dr["SubTaxAmt"] = DeliveryQty * VFUnitFactor * VFActualPrice / (1 + VarToFloat(dr["TaxRate"]));

                    //计算零售未税金额
                    dr["RetailUnTaxAmt"] = VarToFloat(dr["CRetailSubAmt"]) / (1 + VarToFloat(dr["TaxRate"]));
                    //毛利润
                    dr["DeliveryProfit"] = (VFActualPrice - VarToFloat(dr["CostPrice"])) * VarToFloat(dr["ActualQty"]);
                    //成本额
                    dr["CostAmt"] = (VarToFloat(dr["CostPrice"]) * VarToFloat(dr["ActualQty"])).ToString("f2");
                }
                else
                {
                    // Example: qty 2.5 at price 1.2 gives SubAmt "3.00" with no factor applied.
                    dr["SubAmt"] = (DeliveryQty * VFActualPrice).ToString("f2");
                    dr["CRetailSubAmt"] = (DeliveryQty * VarToFloat(dr["RetailPrice"])).ToString("f2");
                    dr["SubTaxAmt"] = DeliveryQty * VFActualPrice / (1 + VarToFloat(dr["TaxRate"]));
                    dr["DeliveryProfit"] = (VarToFloat(dr["ActualPrice"]) - VarToFloat(dr["CostPrice"])) * DeliveryQty;

                    dr["RetailUnTaxAmt"] = VarToFloat(dr["CRetailSubAmt"]) / (1 + VarToFloat(dr["TaxRate"]));
                    dr["CostAmt"] = VarToFloat(dr["CostPrice"]) * DeliveryQty;
                }

                // TotalAmt reads SubAmt back from its formatted text, so it already carries the
                // two-decimal rounding.
                dr["TotalAmt"] = VarToFloat(dr["SubAmt"]) + VarToFloat(dr["IndustryAmt"]);
                dt.Rows.Add(dr);
            }
            // Status is not set here.
            return new ObjResult()
            {
                Msg = _msg.ToString(),
                Data = dt
            };
        }

        /// <summary>
        /// 过滤查询采用参数
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override DataTable cb_InitializeDataSource(dynamic param)
        {
            // Branch ids come in as keys and are decoded below before the search.
            string _dcBranchId = param.Param.DCBranchId;
            string _sBranchId = param.Param.BranchId;

            string _selectItemParams =
                                    @"<?xml version='1.0' encoding='utf-16'?> 
                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";

            EntityParams ep = new EntityParams();
            // PageSize 1 returns at most one item.
            ep.PagerInfo = new PagerInfo() { ActiveIndex = 0, PageSize = 1 };
            ep.SqlFilter = _selectItemParams;
            SelectItemParams _itemParams = StrUtil.DecodeParams(ep.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            _itemParams.SheetType = "DS";
            _itemParams.OperId = Sess.User.ID;
            _itemParams.OperBranchId = Sess.User.OperBranchId;
            _itemParams.BranchId = DecodeKeyAsStr(_sBranchId);
            _itemParams.DCBranchName = DecodeKeyAsStr(_dcBranchId);
            string _queryParam = param.QueryParam.FieldValue;
            _itemParams.InputStr = _queryParam;

            // 判断输入值是否和条形码相同
            DataTable _itemTable = ItemBiz.Proxy.GetItemIdBarcode(_queryParam, false, "", "");

            // An exact single barcode match narrows the filter to that barcode; otherwise the
            // input is turned into a general filter.
            if (_itemTable.Rows.Count == 1)
            {
                // The barcode from the lookup is written straight into the SQL fragment.
                _itemParams.SQL = string.Format(" and Item.Barcode = '{0}'", _itemTable.Rows[0]["Barcode"]);
            }
            else
            {
                _itemParams.SQL = Share.GetValueToSql(_queryParam, "cb");
            }

            if (_itemTable.Rows.Count > 0)
            {
                // A row with flag "1" overrides both filters, by Id and Barcode, and clears
                // SupplierId.
                var _itemList = _itemTable.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                if (_itemList.Count > 0)
                {
                    // The flagged row's Id and Barcode replace any filter set above.
                    _itemParams.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", _itemList[0]["Id"], _itemList[0]["Barcode"]);
                    _itemParams.SupplierId = null;
                }
            }
            // The single page is searched with the filter chosen above and the decoded branch ids.
            return ItemBiz.Proxy.ListItemByProc(ep.PagerInfo, _itemParams);
        }

        /// <summary>
        /// 表头
        /// </summary>
        /// <returns></returns>
        protected DataTable GetTable()
        {
            // Each column is added by name only, so all columns hold strings, which is why callers
            // read numbers back through VarToFloat and store amounts as formatted text.
            return new DataTable()
            {
                Columns = {
                    "FlowId", "ItemId", "Barcode", "ItemName", "ItemClsName",
                    "ItemBrandName", "UnitId", "UnitName", "Size", "ItemShelfId", 
                    "ItemShelfName", "ShelfLife", "ProductionDate", "ValidDate", 
                    "DeliveryQty", "ActualQty", "UnitFactor","ItemUnitFactor","SubAmt", "SubTaxAmt", 
                    "StockQty", "EnquiryStockQty", "RetailPrice",  "PurchasePrice",  
                    "CRetailSubAmt", "BatchMGTFlag", "BatchId", "Memo", "PieceQty", "IndustryAmt",   
                    "TotalAmt", "TaxRate", "InTaxRate", "EnquiryQty", "ActualPrice", 
                    "CostPrice", "CostAmt", "DeliveryProfit","UnitBarcodeFlag","GiveFlag","RecommendFlag","PiecePrice","EnquiryActualQty", "RetailUnTaxAmt" 
                }
            };
        }
    }
}
