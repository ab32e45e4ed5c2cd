/*
 * Handles delivery-return sheets of type "DR" by overriding the hooks of a generic sheet page
 * controller and adding a few HTTP POST actions that build detail rows. The overrides filter the
 * list query, supply page settings, default a new sheet, refresh source-voucher quantities on
 * load, total the lines on save, check the lines before save, and approve, reverse or copy sheets.
 * The POST actions fill detail rows from a source voucher, from picked item ids or from a
 * weight-code scan. Each builder writes into a DataTable whose column layout comes from GetTable.
 * State is shared through the session user (Sess.User) and the user settings object (user).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelmeRa.Model;
using PelmeRa.Bll;
using ZalvoRa.Core;
using GalvaVio.Web;
using PelmeRa.Bll.DictTable;
using System.Data;
using PelmeRa.Web.Controllers.Page;
using System.Net.Http;
using System.Net.Http.Formatting;
using PelmeRa.Web.Models;
using System.Text;
using System.Web.SessionState;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Delivery
{
    public class DeliveryReturningController : SheetPageController<DeliveryReturning>
    {

        #region 重写父类
        /// <summary>
        /// Supplies the function identifier requested by the base sheet controller; the value is
        /// returned as a fixed string and is not computed.
        /// </summary>
        protected override string GetFuncId()
        {
            return "0705";
        }

        /// <summary>
        /// Builds a SQL WHERE fragment from the list page's query object by appending one condition
        /// per field through the SqlUtil helpers. The delivery-center filter is read from the
        /// DCBranchName property of the query object, not from a DCBranchId property.
        /// </summary>
        protected override string OnSqlFilter(dynamic obj)
        {
            string id = obj.Id;
            string BranchId = obj.BranchId;
            string DCBranchId = obj.DCBranchName;
            string OperId = obj.OperId;
            string OperDateFrom = obj.OperDateFrom;
            string OperDateTo = obj.OperDateTo;
            string ApproveFlag = obj.ApproveFlag;
            string DeliveryStatus = obj.DeliveryStatus;

            // The "1 = 1" seed gives every following AndQ* call an existing expression to append
            // its condition to.
            string strFilter = "1 = 1";
            SqlUtil.AndQDoubleLike(ref strFilter, "a.Id", BaseUtil.VarToStr(id));
            // Branch, delivery-center and operator values arrive as encoded key/value strings, so
            // only the decoded key part is compared.
            SqlUtil.AndQSame(ref strFilter, "a.BranchId", BaseUtil.DecodeKeyAsStr(BranchId));
            SqlUtil.AndQSame(ref strFilter, "a.DCBranchId", BaseUtil.DecodeKeyAsStr(DCBranchId));
            SqlUtil.AndQSame(ref strFilter, "a.OperId", BaseUtil.DecodeKeyAsStr(OperId));
            // An empty start date falls back to 2000-01-01 and an empty end date to today plus ten
            // years. Both bounds therefore always exist, and the date condition is always added,
            // formatted as yyyy-MM-dd.
            var DateFrom = string.IsNullOrEmpty(OperDateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(OperDateFrom);
            var DateTo = string.IsNullOrEmpty(OperDateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(OperDateTo);
            SqlUtil.AndQSmallDate(ref strFilter, "a.operDate", DateFrom.ToString("yyyy-MM-dd"), DateTo.ToString("yyyy-MM-dd"));
            SqlUtil.AndQSame(ref strFilter, "a.ApproveFlag", BaseUtil.VarToStr(ApproveFlag));
            SqlUtil.AndQSame(ref strFilter, "a.DeliveryState", BaseUtil.VarToStr(DeliveryStatus));

            // The multi-stage approval text for this entity type and the current user is
            // concatenated straight onto the filter, with no separator added here.
            strFilter += EntityBiz<MultiStageApproveSetupBiz, MultiStageApproveSetup>.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID);

            return strFilter;
        }

        /// <summary>
        /// Gives the list page its default query window from the user's sheet-query settings, and
        /// whether the user may reverse (red-flush) sheets.
        /// </summary>
        protected override object OnLoadListPage()
        {
            var beginDate = user.SheetQueryDaysBegin;
            var endDate = user.SheetQueryDaysEnd;
            return new
            {
                BeginDateStr = beginDate,
                EndDateStr = endDate,
                SystemReverseAllowed = Sess.User.SystemReverseAllowed
            };
        }

        /// <summary>
        /// Gives the edit page its settings: the "DeliveryReturn" dictionary rows (the "1=1" filter
        /// leaves them unrestricted), user display flags, and three system switches.
        /// </summary>
        protected override object OnLoadPage(DeliveryReturning entity)
        {
            // Each system value below becomes a boolean by comparison with "1", so "0" or any
            // other value gives false.
            DataTable DataType = EntityBiz<DictTableBiz, DictTable>.Proxy.GetDict("DeliveryReturn", "1=1");
            return new
            {
                HideActualPriceFlag = user.HideActualPriceFlag,
                DataType = DataType,
                Delivery_Change_ActualPriceSubAmt = user.Delivery_Change_ActualPriceSubAmt,
                CheckOrder = DataBiz<MiscBiz>.Proxy.GetSystemValue("Delivery_Returning_CheckOrder", "0") == "1",
                CheckOrderQty = DataBiz<MiscBiz>.Proxy.GetSystemValue("Delivery_Returning_CheckOrderQty", "0") == "1",
                Purchase_AllowUpdateUnitFactor = DataBiz<MiscBiz>.Proxy.GetSystemValue("Purchase_AllowUpdateUnitFactor", "0") == "1",
                UnitFactor_Integral_MultipleLable = user.DeliveryUnitFactor_Integral_Multiple,
                MultiVersion_Type = Sess.User.MultiVersion_Type
            };
        }

        /// <summary>
        /// Status is set to 1 before the print count is incremented, so any exception from
        /// AddPrintCount propagates instead of producing a failure result.
        /// </summary>
        protected override ObjResult OnAddPrintCount(string Id)
        {
            ObjResult result = new ObjResult();
            result.Status = 1;
            EntityBiz<DeliveryReturningBiz, DeliveryReturning>.Proxy.AddPrintCount(Id);
            return result;
        }

        /// <summary>
        /// Defaults a sheet only when IsNewEntity is set, so a loaded sheet passing through this
        /// hook keeps its stored values. The operator fields come from the session user.
        /// </summary>
        protected override void OnNewEntity(DeliveryReturning entity)
        {
            if (entity.IsNewEntity)
            {
                entity.OperDate = DateTime.Now;
                entity.OperBranchId = Sess.User.OrganNo;
                entity.OperId = Sess.User.ID;
                entity.OperName = Sess.User.Name;

                //原数据，查找Branchid对应的配送中心
                if (!string.IsNullOrEmpty(Sess.User.DefaultBranch))
                {
                    // DefaultBranch holds an encoded key/value pair: the key becomes BranchId and
                    // the value becomes BranchName. The branch record then supplies its delivery
                    // center.
                    string DefaultBranch = Sess.User.DefaultBranch;
                    entity.BranchId = BaseUtil.DecodeKeyAsStr(DefaultBranch);
                    entity.BranchName = BaseUtil.DecodeValueAsStr(DefaultBranch);
                    Branch branch = EntityBiz<BranchBiz, Branch>.Proxy.Load(BaseUtil.DecodeKeyAsStr(entity.BranchId));
                    entity.DCBranchId = branch.DeliveryBranchId;
                    // The delivery-center display text is built as "[id]name", for example id 001
                    // with name Central gives "[001]Central".
                    entity.DCBranchName = "[" + branch.DeliveryBranchId + "]" + branch.DeliveryBranchName;

                }
                // A new sheet starts as type "1", the return-request kind used by OnLoadEntity,
                // with IOFlag 1. CopyEntity negates IOFlag for a red sheet.
                entity.SheetType = "1";
                entity.IOFlag = 1;
            }
        }

        /// <summary>
        /// Derives SheetType from the first two characters of VoucherId, then refreshes each line's
        /// source quantity from that voucher. A sheet without a voucher is set to type "1".
        /// </summary>
        protected override void OnLoadEntity(DeliveryReturning entity)
        {
            if (!string.IsNullOrEmpty(entity.VoucherId))
            {
                // "DI" marks a receiving voucher (type "0") and "DQ" a return request (type "1").
                // Any other prefix leaves the stored SheetType unchanged.
                if (entity.VoucherId.Substring(0, 2) == "DI")
                    entity.SheetType = "0";
                else if (entity.VoucherId.Substring(0, 2) == "DQ")
                    entity.SheetType = "1";

                // Type "0" lines get ReceiveQty from the receiving voucher, and every other type
                // gets ApplyReturnQty from the return-request voucher, queried per item.
                foreach (DeliveryReturningEntry entry in entity.Details)
                {
                    if (entity.SheetType == "0")
                        entry.ReceiveQty = EntityBiz<DeliveryReturningBiz, DeliveryReturning>.Proxy.getOrderQty_DeliveryReceiving(entity.VoucherId, entry.ItemId);
                    else
                        entry.ApplyReturnQty = EntityBiz<DeliveryReturningBiz, DeliveryReturning>.Proxy.getOrderQty_DeliveryReturnRequest(entity.VoucherId, entry.ItemId);
                }
            }
            else
            {
                entity.SheetType = "1";
            }
        }

        /// <summary>
        /// Prepares a sheet for storage: it drops zero-quantity lines, recomputes the header totals
        /// and, for a new sheet, assigns the sheet number and fixed type and state values.
        /// </summary>
        protected override void OnSaveEntity(DeliveryReturning entity)
        {

            // Lines whose ReturnQty compares equal to 0 through Dequal are removed, so they
            // neither count toward the totals below nor get stored.
            entity.Details = entity.Details.Where(t => !t.ReturnQty.Dequal(0)).ToList();

            if (entity.VoucherId == null) //数据库中是Not Null，所以做判断！
                entity.VoucherId = "";

            // Amount is the sum of line SubAmt plus the sum of line IndustryAmt. For example,
            // lines with SubAmt 10 and 5 and IndustryAmt 1 and 0 give IndustryAmt 1 and Amount 16.
            var subAmt = 0.0;
            var indAmt = 0.0;
            foreach (DeliveryReturningEntry entry in entity.Details)
            {
                subAmt += entry.SubAmt;
                indAmt += entry.IndustryAmt;
            }
            entity.IndustryAmt = indAmt;
            entity.Amount = subAmt + indAmt;
            entity.IsPosCreate = "0";  //手工输入的单据这个值应为false
            if (entity.IsNewEntity)
            {
                // The sheet number comes from GetSheetNo with the "DR" prefix and the sheet's
                // BranchId. CopyEntity instead passes the session OrganNo.
                entity.Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("DR", entity.BranchId);
                entity.Type = "DR";
                entity.RedState = "0";
            }
        }

        /// <summary>
        /// Checks a sheet before it is saved. Status 0 means rejected, and the first hard failure
        /// returns at once with its message. Status becomes 1 only after every line passes.
        /// </summary>
        protected override ObjResult OnValidate(DeliveryReturning entity)
        {
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };

            // The same zero-quantity filter as OnSaveEntity is applied here, so a sheet whose
            // lines all have ReturnQty 0 fails with the empty-details message.
            entity.Details = entity.Details.Where(t => !t.ReturnQty.Dequal(0)).ToList();

            if (entity.Details.Count == 0)
            {
                result.Msg = "单据明细不能为空！";
                return result;
            }

            if (!WebUI.LenValidate(entity.Memo, 200))
            {
                result.Msg = "备注长度不能超过200位字符（100个汉字）。";
                return result;
            }

            // Only new sheets that cite a voucher are checked for a voucher already used by
            // another sheet. Edits to an existing sheet skip this check.
            if (entity.IsNewEntity && (!string.IsNullOrEmpty(entity.VoucherId)) && DataBiz<SheetBiz>.Proxy.Check_VoucherSheetUseFlag(entity.GetType().Name, entity.VoucherId, true))
            {
                result.Status = 0;
                result.Msg = "保存失败：引用的原始单据" + entity.VoucherId + "已经被引用。";
                return result;
            }

            StringBuilder sb1 = new StringBuilder();
            // Groups lines whose BatchId is not "" by item, batch and unit. Every group with more
            // than one row adds its item id to the message. For example, two rows of item A with
            // batch B1 in the same unit give "商品编码A," followed by the duplicate-batch text.
            var checkBatchRpeat1 = from a in entity.Details
                                   where a.BatchId != ""
                                   group a by new
                                   {
                                       t1 = a.ItemId,
                                       t2 = a.BatchId,
                                       t3 = a.UnitId
                                   }
                                   into checkRepeat
                                   select new
                                   {
                                       ItemId = checkRepeat.Key.t1,
                                       BatchId = checkRepeat.Key.t2,
                                       UnitId = checkRepeat.Key.t3,
                                       rowCount = checkRepeat.Count()
                                   };
            if (checkBatchRpeat1.Any())
            {
                foreach (var row in checkBatchRpeat1.Where(a => a.rowCount > 1).ToList())
                {
                    sb1.Append("商品编码" + row.ItemId + ",");
                }
                if (sb1.ToString() != "")
                {
                    sb1.Append("批次号不能重复!");
                    result.Msg = sb1.ToString();
                    return result;
                }
            }
            // Per-line checks: negative stock for stock items, batch stock for batch-managed
            // items, and the item status. Each line loads its Item record.
            foreach (var entry in entity.Details)
            {
                //检查商品是否是库存商品
                var item = EntityBiz<ItemBiz, Item>.Proxy.Load(entry.ItemId);

                if (item.StockFlag == true)
                {
                    //检查商品对应类别是否设置负库存
                    string setMinusStock = DataBiz<MiscBiz>.Proxy.GetStockNegative(item.ItemClsId, entity.BranchId, "");
                    if (setMinusStock == "1" || setMinusStock == "2")
                    {
                        // The list sent to GetNoStockFlag holds every line's ItemId and ActualQty,
                        // not just the current line. It is rebuilt on each pass and encoded under
                        // an "IList" root.
                        List<ItemIdAndQty> CheckItemList = new List<ItemIdAndQty>();
                        foreach (DeliveryReturningEntry checkItem in entity.Details)
                        {
                            ItemIdAndQty itemObj1 = new ItemIdAndQty();
                            itemObj1.ItemId = checkItem.ItemId;
                            itemObj1.ActualQty = checkItem.ActualQty;
                            CheckItemList.Add(itemObj1);
                        }
                        string items = StrUtil.EncodeParamsAddRoot(CheckItemList, "IList");
                        int noStockCount = 0;
                        string noStockMsg = "";
                        bool success = DataBiz<MiscBiz>.Proxy.GetNoStockFlag(entity.BranchId, entry.ItemId, items, ref noStockCount, ref noStockMsg);
                        if (success)
                        {
                            result.Msg = "商品[" + BaseUtil.VarToStr(entry.ItemId) + "]" + BaseUtil.VarToStr(entry.ItemName) + ",退货后商品库存量为负数。";
                            // With setting "2" a projected negative stock rejects the sheet. With
                            // "1" the message stays in result.Msg and checking continues, so if
                            // nothing later fails the result has Status 1 and still carries the
                            // last such message.
                            if (setMinusStock == "2")
                            {
                                return result;
                            }
                        }
                    }
                }
                //检查批次库存
                if (entry.BatchMGTFlag == "1")
                {
                    // Batch stock is checked only for a real batch id with a positive ActualQty.
                    // An empty batch and the 自动分配 placeholder written by the row builders are
                    // skipped.
                    if (!string.IsNullOrEmpty(entry.BatchId)&&entry.ActualQty > 0 && entry.BatchId != "自动分配")
                    {
                        //检查批次商品库存量是否足够                    
                        bool checkBatchFlag = EntityBiz<BatchStocktakingBiz, BatchStocktaking>.Proxy.CheckBatchStock(BaseUtil.VarToStr(entry.BatchId), entity.BranchId, BaseUtil.VarToStr(entry.ItemId), BaseUtil.VarToFloat(entry.ActualQty));
                        // A true return from CheckBatchStock is treated as insufficient batch
                        // stock and rejects the sheet.
                        if (checkBatchFlag)
                        {
                            result.Msg = "商品[" + entry.ItemId + "]" + BaseUtil.VarToStr(entry.ItemName) + ",此批次" + BaseUtil.VarToStr(entry.BatchId) + "商品库存量不足。";
                            return result;
                        }
                    }
                }
                // Items whose ItemStatus is "2" are rejected with a message calling the item
                // discontinued.
                if (item.ItemStatus == "2")
                {
                    result.Msg = string.Format("商品[{0}]{1}是淘汰商品。", entry.ItemId, entry.ItemName);
                    return result;
                }
            }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Approves a sheet by passing null for both the red sheet and the original to the same
        /// Approve call that OnReverse uses with both filled in.
        /// </summary>
        protected override ObjResult OnApprove(string id)
        {
            ObjResult result = new ObjResult();
            result.Status = 1;

            EntityBiz<DeliveryReturningBiz, DeliveryReturning>.Proxy.Approve(id, Sess.User.ID, null, null);

            #region 来自退货需求单，也需要回写确认单的生效状态
            // The sheet is reloaded after approval to read its VoucherId. Only a "DQ"
            // return-request voucher gets its effect flag updated, and "DI" vouchers are left
            // alone.
            string VoucherId = LoadEntity(id).VoucherId;
            if (!String.IsNullOrEmpty(VoucherId) && VoucherId.Substring(0, 2) == "DQ")
            {
                EntityBiz<DeliveryReturningBiz, DeliveryReturning>.Proxy.UpEffectFlag(VoucherId);
            }
            #endregion

            return result;
        }
        #endregion


        #region 选择门店时，检查门店对应配送中心是否允许配送，并返回相应配送中心

        /// <summary>
        /// Returns Status 0 with only the result when the branch's DeliveryBranchFlag is "0". Any
        /// other value, including null, returns Status 1 with the loaded branch so the client can
        /// fill in the delivery center. The id is used as posted, without the key decoding that
        /// OnSqlFilter applies.
        /// </summary>
        [HttpPost]
        public object SelectBranch(dynamic obj)
        {
            ObjResult result = new ObjResult();
            result.Status = 0;
            string BranchId = obj.BranchId;

            PelmeRa.Model.Branch b = EntityBiz<BranchBiz, Branch>.Proxy.Load(BranchId);

            if (b.DeliveryBranchFlag == "0")
            {
                result.Status = 0;
                return new
                {
                    Result = result
                };

            }
            else
            {
                result.Status = 1;
                return new
                {
                    Result = result,
                    entity = b
                };

            }
        }
        #endregion


        #region 选择商品时自动取单据content内容 分解
        /// <summary>
        /// Fills a posted sheet from its source voucher. It copies the header for "DQ" and "DI"
        /// vouchers, then builds the detail rows through AddDetailFromVoucherId. An empty VoucherId
        /// returns a bare failed ObjResult instead of the wrapped object returned on success.
        /// </summary>
        [HttpPost]
        public object SelectOrderVoucherPickNext(DeliveryReturning entity)
        {
            StringBuilder sb = new StringBuilder();
            string VoucherId = entity.VoucherId;

            ObjResult result = new ObjResult() { Status = 0, Msg = "" };
            if (string.IsNullOrEmpty(VoucherId))
            {
                return result;
            }
            // A return request supplies the header including the reason. A receiving voucher
            // supplies branch, delivery center and document summary only. Other prefixes leave the
            // posted header untouched.
            if (VoucherId.Substring(0, 2) == "DQ")
            {
                PelmeRa.Model.DeliveryReturnRequest request =
                    EntityBiz<DeliveryReturnRequestBiz, DeliveryReturnRequest>.Proxy.Load(VoucherId);

                entity.VoucherId = request.Id.ToString();
                entity.ReasonId = request.ReasonId;
                entity.BranchId = request.BranchId;
                entity.BranchName = request.BranchName;
                entity.DCBranchId = request.DCBranchId;
                entity.DCBranchName = request.DCBranchName;
                entity.DocumentSummaryId = request.DocumentSummaryId;
                entity.DocumentSummaryName = request.DocumentSummaryName;

                entity.ReasonId = request.ReasonId;
                entity.ReasonName = request.ReasonName;
            }
            else if (VoucherId.Substring(0, 2) == "DI")
            {
                PelmeRa.Model.DeliveryReceiving receiving = EntityBiz<DeliveryReceivingBiz, DeliveryReceiving>.Proxy.Load(VoucherId);

                entity.VoucherId = receiving.Id.ToString();
                entity.BranchId = receiving.BranchId;
                entity.BranchName = receiving.BranchName;
                entity.DCBranchId = receiving.DCBranchId;
                entity.DCBranchName = receiving.DCBranchName;
                entity.DocumentSummaryId = receiving.DocumentSummaryId;
                entity.DocumentSummaryName = receiving.DocumentSummaryName;
            }

            // Any collected item message makes AddDetailFromVoucherId return Status 0 without
            // rows, and that result goes back to the client in place of the wrapped success
            // object.
            ObjResult objResult = AddDetailFromVoucherId(VoucherId, entity);
            if (objResult.Msg.Length > 0)
            {
                return objResult;

            }

            result.Status = 1;
            result.Msg = sb.ToString();

            // On success the client gets the status, the updated header, and the detail rows as a
            // DataTable in the GetTable layout.
            return new
            {
                ObjResult = result,
                Entity = entity,     //返回明细
                DataTable = objResult.Data
            };

        }

        /// <summary>
        /// Turns a voucher's lines into detail rows. A "DQ" voucher is read as a return request,
        /// and every other prefix is read as a receiving voucher. Lines are kept only when
        /// IsExistOperid accepts the item for the current operator.
        /// </summary>
        private ObjResult AddDetailFromVoucherId(string VoucherId, DeliveryReturning entity)
        {
            #region 第二步 查询订单内容并进行相关判断（包括重量码商品）

            ObjResult result = new ObjResult() { Status = 1, Msg = "" };

            var table = GetTable();
            StringBuilder appendResult = new StringBuilder();


            string branchId = entity.BranchId;
            string dcBranchId = entity.DCBranchId;
            // The store's Property decides the TaxRate column below. Property "8" takes the sales
            // rate and anything else the purchase rate.
            var branchProp = EntityBiz<BranchBiz, Branch>.Proxy.Load(branchId).Property;
            if (VoucherId.Substring(0, 2) == "DQ")
            {
                PelmeRa.Model.DeliveryReturnRequest request =
                    EntityBiz<DeliveryReturnRequestBiz, DeliveryReturnRequest>.Proxy.Load(VoucherId);
                foreach (DeliveryReturnRequestEntry requestEntry in request.Details)
                {
                    if (EntityBiz<ItemBiz, Item>.Proxy.IsExistOperid(requestEntry.ItemId, Sess.User.ID, null))
                    {
                        string message;
                        // On the return-request path each item is also checked by ItemByProc. A
                        // non-empty message is collected and that line gets no row.
                        var itemProc =
                            EntityBiz<ItemBiz, Item>.Proxy.ItemByProc("DR", Sess.User.ID,
                                Sess.User.OperBranchId, dcBranchId, branchId, null, null, requestEntry.ItemId, "0", 0, out message);
                        if (!string.IsNullOrEmpty(message) && message != "")
                        {
                            appendResult.Append(message);
                        }
                        else
                        {
                            DataRow dr = table.NewRow();
                            dr["ItemId"] = requestEntry.ItemId;
                            dr["Barcode"] = requestEntry.Barcode;
                            dr["ItemName"] = requestEntry.ItemName;
                            dr["UnitId"] = requestEntry.UnitId;
                            dr["UnitName"] = requestEntry.UnitName;
                            dr["Size"] = requestEntry.Size;
                            // ApplyReturnQty is queried with entity.VoucherId. The caller has
                            // already set that to the same voucher id passed in.
                            dr["ApplyReturnQty"] = EntityBiz<DeliveryReturningBiz, DeliveryReturning>.Proxy.getOrderQty_DeliveryReturnRequest(entity.VoucherId, requestEntry.ItemId);
                            // When UseOldOrder_FreshNumber is on, quantities start at 0 for every
                            // item if UseOldOrder_FreshNumberOrALL is "1", or for items whose
                            // ValuationFlag is not "0" if it is "0". Otherwise the voucher
                            // quantities are copied.
                            if (user.UseOldOrder_FreshNumber)
                            {
                                if ((user.UseOldOrder_FreshNumberOrALL == "0" && itemProc.ValuationFlag != "0") || (user.UseOldOrder_FreshNumberOrALL == "1"))
                                {
                                    dr["ReturnQty"] = 0;
                                    dr["ActualQty"] = 0;
                                }
                                else
                                {
                                    dr["ReturnQty"] = requestEntry.ReturnQty;
                                    dr["ActualQty"] = requestEntry.ActualQty;
                                }
                            }
                            else
                            {
                                dr["ReturnQty"] = requestEntry.ReturnQty;
                                dr["ActualQty"] = requestEntry.ActualQty;
                            }
                        
                            dr["UnitFactor"] = requestEntry.UnitFactor;
                            dr["ItemUnitFactor"] = requestEntry.UnitFactor;
                            dr["ActualPrice"] = requestEntry.ActualPrice;
                            dr["StockQty"] = itemProc.EnquiryStockQty;
                            dr["Memo"] = requestEntry.Memo;
                            dr["SubAmt"] = requestEntry.SubAmt;
                            dr["UnTaxSubAmt"] = requestEntry.UnTaxSubAmt;
                            dr["RetailPrice"] = requestEntry.RetailPrice;
                            // RetailSubAmt uses ActualQty when UnitBarcodeFlag is "0" and
                            // ReturnQty otherwise. For example, ActualQty 12, ReturnQty 1 and
                            // RetailPrice 2 give 24 in the first case and 2 in the second.
                            if (requestEntry.UnitBarcodeFlag == "0")
                            {
                                dr["RetailSubAmt"] = BaseUtil.VarToFloat(dr["ActualQty"]) * BaseUtil.VarToFloat(dr["RetailPrice"]);
                            }
                            else
                            {
                                dr["RetailSubAmt"] = BaseUtil.VarToFloat(dr["ReturnQty"]) * BaseUtil.VarToFloat(dr["RetailPrice"]);
                            }
                            dr["BatchMGTFlag"] = itemProc.BatchMGTFlag;
                            dr["UnitBarcodeFlag"] = requestEntry.UnitBarcodeFlag;
                            if (itemProc.BatchMGTFlag == "1")
                            {
                                // A batch id list containing a comma is replaced by the 自动分配
                                // placeholder, which OnValidate's batch check skips. A single
                                // batch id is used as is. GeBatchId is called twice here.
                                dr["BatchId"] = EntityBiz<ItemBiz, Item>.Proxy.GeBatchId("Get", branchId, requestEntry.ItemId).Contains(",") ? "自动分配" : EntityBiz<ItemBiz, Item>.Proxy.GeBatchId("Get", branchId, requestEntry.ItemId);
                            }
                            else
                            {
                                dr["BatchId"] = "";
                            }
                            if (branchProp == "8")
                            {
                                dr["TaxRate"] = itemProc.SalesTaxRate;
                            }
                            else
                            {
                                dr["TaxRate"] = itemProc.PurchaseTaxRate;
                            }
                            // InTaxRate always takes the purchase rate, whatever the store
                            // Property. PieceQty and IndustryAmt start at 0, so TotalAmt equals
                            // SubAmt on this path.
                            dr["InTaxRate"] = itemProc.PurchaseTaxRate;
                            dr["PieceQty"] = 0;
                            dr["IndustryAmt"] = 0;
                            dr["TotalAmt"] = BaseUtil.VarToFloat(dr["SubAmt"]) + BaseUtil.VarToFloat(dr["IndustryAmt"]);
                            table.Rows.Add(dr);
                        }
                    }
                }
            }
            else
            {
                PelmeRa.Model.DeliveryReceiving request =
                    EntityBiz<DeliveryReceivingBiz, DeliveryReceiving>.Proxy.Load(VoucherId);
                foreach (DeliveryReceivingEntry receivingEntry in request.Details)
                {
                    #region 根据人员挂接经营方式和门店范围
                    // The receiving path runs no ItemByProc check, so it never adds messages. Its
                    // ReturnQty defaults to the receiving line's ReceiveQty.
                    if (EntityBiz<ItemBiz, Item>.Proxy.IsExistOperid(receivingEntry.ItemId, Sess.User.ID, null))
                    {
                        DataRow dr = table.NewRow();
                        dr["ItemId"] = receivingEntry.ItemId;
                        dr["Barcode"] = receivingEntry.Barcode;
                        dr["ItemName"] = receivingEntry.ItemName;
                        dr["UnitId"] = receivingEntry.UnitId;
                        dr["UnitName"] = receivingEntry.UnitName;
                        dr["Size"] = receivingEntry.Size;
                        dr["ReceiveQty"] = EntityBiz<DeliveryReturningBiz, DeliveryReturning>.Proxy.getOrderQty_DeliveryReceiving(entity.VoucherId, receivingEntry.ItemId);
                        // ValuationFlag is read from the Item record, because a receiving line is
                        // not passed through ItemByProc.
                        string itemValuationFlag = EntityBiz<ItemBiz, Item>.Proxy.Load(receivingEntry.ItemId).ValuationFlag;
                        if (user.UseOldOrder_FreshNumber)
                        {
                            if ((user.UseOldOrder_FreshNumberOrALL == "0" && itemValuationFlag != "0") || (user.UseOldOrder_FreshNumberOrALL == "1"))
                            {
                                dr["ReturnQty"] = 0;
                                dr["ActualQty"] = 0;
                            }
                            else
                            {
                                dr["ReturnQty"] = receivingEntry.ReceiveQty;
                                dr["ActualQty"] = receivingEntry.ActualQty;
                            }
                        }
                        else
                        {
                            dr["ReturnQty"] = receivingEntry.ReceiveQty;
                            dr["ActualQty"] = receivingEntry.ActualQty;
                        }
                        dr["UnitFactor"] = receivingEntry.UnitFactor;
                        dr["ItemUnitFactor"] = receivingEntry.UnitFactor;
                        dr["ActualPrice"] = receivingEntry.ActualPrice;
                        dr["SubAmt"] = receivingEntry.SubAmt;
                        dr["UnTaxSubAmt"] = receivingEntry.UnTaxSubAmt;
                        dr["TaxRate"] = receivingEntry.TaxRate;
                        dr["InTaxRate"] = receivingEntry.InTaxRate;
                        dr["RetailPrice"] = receivingEntry.RetailPrice;
                        if (receivingEntry.UnitBarcodeFlag == "0")
                        {
                            dr["RetailSubAmt"] = BaseUtil.VarToFloat(dr["ActualQty"]) * BaseUtil.VarToFloat(dr["RetailPrice"]);
                        }
                        else
                        {
                            dr["RetailSubAmt"] = BaseUtil.VarToFloat(dr["ReturnQty"]) * BaseUtil.VarToFloat(dr["RetailPrice"]);
                        }
                        // The Item's boolean BatchMGTFlag is turned into "1" or "0" to match the
                        // string flag used on the other paths.
                        dr["BatchMGTFlag"] = (EntityBiz<ItemBiz, Item>.Proxy.Load(BaseUtil.VarToStr(receivingEntry.ItemId)).BatchMGTFlag) ? "1" : "0";
                        dr["UnitBarcodeFlag"] = receivingEntry.UnitBarcodeFlag;
                        if (BaseUtil.VarToStr(dr["BatchMGTFlag"]) == "1")
                        {
                            // The batch id is copied from the receiving line, and a
                            // comma-separated list becomes the 自动分配 placeholder.
                            dr["BatchId"] = dr["BatchId"] = BaseUtil.VarToStr(receivingEntry.BatchId).Contains(",") ? "自动分配" : receivingEntry.BatchId;
                        }
                        else
                        {
                            dr["BatchId"] = "";
                        }
                        // Stock here is the item's total stock for the branch, with the branch id
                        // passed through SqlUtil.GetSQLValue.
                        dr["StockQty"] = EntityBiz<ItemBiz, Item>.Proxy.GetItemStockQtyTotal(receivingEntry.ItemId, SqlUtil.GetSQLValue(branchId));
                        dr["Memo"] = receivingEntry.Memo;
                        // Unlike the return-request path, PieceQty, IndustryAmt and both tax rates
                        // come from the receiving line, so TotalAmt can differ from SubAmt.
                        dr["PieceQty"] = receivingEntry.PieceQty;
                        dr["IndustryAmt"] = receivingEntry.IndustryAmt;
                        dr["TotalAmt"] = BaseUtil.VarToFloat(dr["SubAmt"]) + BaseUtil.VarToFloat(dr["IndustryAmt"]);
                        table.Rows.Add(dr);
                    }
                    #endregion
                }
            }
            // Any collected message fails the whole call, and rows already built are not returned.
            if (appendResult.Length > 0)
            {
                result.Status = 0;
                result.Msg = appendResult.ToString();
                return result;
            }

            result.Data = table;
            return result;
            #endregion

        }
        #endregion
        /// <summary>
        /// Creates and approves a red (reversing) copy of a sheet. A sheet whose RedState is "1" is
        /// refused as already reversed, and a sheet that IsQuoted reports as referenced is refused
        /// too. Status 1 is set only after the red sheet is approved.
        /// </summary>
        protected override ObjResult OnReverse(string id)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            DeliveryReturning toReverse = EntityBiz<DeliveryReturningBiz, DeliveryReturning>.Proxy.Load(id);
            if (toReverse.RedState != "1")
            {
                if (EntityBiz<DeliveryReturningBiz, DeliveryReturning>.Proxy.IsQuoted(toReverse.Id))
                {
                    result.Msg = "此单据已经在业务中被引用，不能红冲!";
                    return result;
                }

                //创建红冲记录
                DeliveryReturning red = this.CopyEntity(toReverse, true);
                // Approve receives both the new red sheet and the sheet being reversed, unlike
                // OnApprove, which passes null for both.
                EntityBiz<DeliveryReturningBiz, DeliveryReturning>.Proxy.Approve(id, Sess.User.ID, red, toReverse);

                result.Msg = "红冲成功,产生红冲单据[" + red.Id + "]')";

            }
            else
            {
                result.Msg = "该单已被红冲,不能多次红冲！";
                return result;
            }

            result.Status = 1;
            return result;
        }

        /// <summary>
        /// Replaces the sheet about to be copied with a non-red duplicate built by CopyEntity. The
        /// parameter is by ref, so the caller receives the new object.
        /// </summary>
        protected override void OnCopyBefore(ref DeliveryReturning entity)
        {
            entity = CopyEntity(entity, false);
        }

        /// <summary>
        /// Builds a new sheet from an existing one under a fresh "DR" number. With isRedFlag true,
        /// IOFlag, the header amounts and the line quantities and amounts are negated, Memo becomes
        /// "红冲单", RedState becomes "2" and RedSheetId points to the source. A plain copy gets
        /// RedState "0". Operator, date and branch of operation come from the session, and
        /// ApproveFlag starts false.
        /// </summary>
        private DeliveryReturning CopyEntity(DeliveryReturning old, bool isRedFlag)
        {
            // When a plain copy is made from a red sheet (RedState "2"), the memo is cleared
            // instead of inherited.
            bool isRedFlagForThis = (old.RedState == "2");//是红冲单时，存在isRedFlag为0的情况

            DeliveryReturning entity = new DeliveryReturning
            {
                Id = DataBiz<MiscBiz>.Proxy.GetSheetNo("DR", Sess.User.OrganNo),
                Type = old.Type,
                IOFlag = isRedFlag ? -old.IOFlag : old.IOFlag,
                DCBranchId = old.DCBranchId,
                BranchId = old.BranchId,
                VoucherId = old.VoucherId,
                ReasonId = old.ReasonId,

                Amount = isRedFlag ? -old.Amount : old.Amount,
                IndustryAmt = isRedFlag ? -old.IndustryAmt : old.IndustryAmt,
                OperId = Sess.User.ID,
                OperDate = DateTime.Now,
                OperBranchId = Sess.User.OrganNo,
                ApproveFlag = false,
                Memo = isRedFlag ? "红冲单" : (isRedFlagForThis ? "" : old.Memo),
                DocumentSummaryId = old.DocumentSummaryId,
                RedState = isRedFlag ? "2" : "0",
                RedSheetId = isRedFlag ? old.Id : null
            };

            // Each line keeps its sequence, item, unit and prices. Only ReturnQty, ActualQty,
            // SubAmt, PieceQty and IndustryAmt change sign for a red copy.
            foreach (DeliveryReturningEntry oldEntry in old.Details)
            {
                DeliveryReturningEntry entry = new DeliveryReturningEntry
                {
                    SheetId = entity.Id,
                    Sequence = oldEntry.Sequence,
                    ItemId = oldEntry.ItemId,
                    UnitId = oldEntry.UnitId,
                    UnitFactor = oldEntry.UnitFactor,
                    ReturnQty = isRedFlag ? -oldEntry.ReturnQty : oldEntry.ReturnQty,
                    ActualQty = isRedFlag ? -oldEntry.ActualQty : oldEntry.ActualQty,
                    ActualPrice = oldEntry.ActualPrice,
                    RetailPrice = oldEntry.RetailPrice,
                    SubAmt = isRedFlag ? -oldEntry.SubAmt : oldEntry.SubAmt,
                    TaxRate = oldEntry.TaxRate,
                    InTaxRate = oldEntry.InTaxRate,
                    Memo = oldEntry.Memo,
                    Barcode = oldEntry.Barcode,
                    PieceQty = isRedFlag ? -oldEntry.PieceQty : oldEntry.PieceQty,
                    PiecePrice = oldEntry.PiecePrice,
                    IndustryAmt = isRedFlag ? -oldEntry.IndustryAmt : oldEntry.IndustryAmt,
                };
                // RetailSubAmt is recomputed from the already signed ActualQty, whatever the
                // UnitBarcodeFlag. For example, price 3 with ActualQty -4 gives -12 on a red line.
                entry.RetailSubAmt = entry.RetailPrice * entry.ActualQty;
                entity.Details.Add(entry);
            }
            return entity;
        }

        /// <summary>
        /// Builds rows for items picked on the client. queryParam.Id carries the picks as a
        /// semicolon-separated string, and the branch ids come from param.
        /// </summary>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            string Id = queryParam.Id;
            string sheetType = param.SheetType;
            var dt = GetTable();
            return GetItemBySheetType(dt, sheetType, Id, param);
        }

        /// <summary>
        /// Defers to the base entity-type lookup unchanged.
        /// </summary>
        protected override Type DoGetEntityType()
        {

            return base.DoGetEntityType();
        }

        /// <summary>
        /// Parses each "itemId$qty" pick, checks it with ItemByProc and adds a row for each
        /// accepted item. Unlike the voucher path, messages are returned together with the rows
        /// that were built, and Status is left unset.
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string toAddIds, dynamic param)
        {
            StringBuilder sb = new StringBuilder();
            string BranchId = param.BranchId;
            string DCBranchId = param.DCBranchId;
            // The variable branchId holds the store's Property, not an id. Property "8" selects
            // the sales tax rate below.
            string branchId = EntityBiz<BranchBiz, Branch>.Proxy.Load(BranchId).Property;
            string[] toAddIdArr = toAddIds.Split(';');
            for (int i = 0; i < toAddIdArr.Length; i++)
            {
                // Only a '$' after position 0 splits a pick: "1001$3" gives item 1001 with
                // quantity 3, while "1001" and "$5" are taken whole as the id with quantity 0.
                // Only the form without a split is trimmed.
                string itemId = (toAddIdArr[i].LastIndexOf('$') > 0) ? toAddIdArr[i].Substring(0, toAddIdArr[i].LastIndexOf('$')) : toAddIdArr[i].Trim();
                double returnQty = BaseUtil.VarToFloat((toAddIdArr[i].LastIndexOf('$') > 0) ? toAddIdArr[i].Substring(toAddIdArr[i].LastIndexOf('$') + 1) : "0");
                string message;
                var itemProc = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc("DR", Sess.User.ID, Sess.User.OperBranchId, DCBranchId, BranchId, null, null, itemId, "0", 0, out message);
                if (!string.IsNullOrEmpty(message) && message != "")
                {
                    sb.Append(message);
                }
                else
                {
                    DataRow dr = dt.NewRow();
                    dr["ItemId"] = itemProc.Id;
                    dr["Barcode"] = itemProc.Barcode;
                    dr["ItemName"] = itemProc.Name;
                    dr["UnitId"] = itemProc.UnitId;
                    dr["UnitName"] = itemProc.UnitName;
                    dr["Size"] = itemProc.Size;
                    dr["ReturnQty"] = returnQty;
                    dr["UnitFactor"] = itemProc.UnitFactor;
                    dr["ItemUnitFactor"] = itemProc.UnitFactor;//用于变更单位校验
                    dr["ActualPrice"] = itemProc.ActualPrice;
                    dr["RetailPrice"] = itemProc.RetailPrice;
                    dr["BatchMGTFlag"] = itemProc.BatchMGTFlag;
                    if (itemProc.BatchMGTFlag == "1")
                    {
                        // Unlike the voucher and weight-code paths, the GeBatchId result is stored
                        // as returned, even when it holds several ids.
                        dr["BatchId"] = EntityBiz<ItemBiz, Item>.Proxy.GeBatchId("Get", BranchId, itemProc.Id); ;
                    }
                    else
                    {
                        dr["BatchId"] = "";
                    }
                    dr["StockQty"] = itemProc.EnquiryStockQty;
                    dr["Memo"] = itemProc.Memo;
                    if (branchId == "8")
                    {
                        dr["TaxRate"] = itemProc.SalesTaxRate;
                    }
                    else
                    {
                        dr["TaxRate"] = itemProc.PurchaseTaxRate;
                    }
                    dr["InTaxRate"] = itemProc.PurchaseTaxRate;
                    dr["PieceQty"] = 0;
                    dr["IndustryAmt"] = 0;
                    dr["UnitBarcodeFlag"] = itemProc.UnitBarcodeFlag;
                    bool UnitBarcodeCheck = BaseUtil.VarToStr(dr["UnitBarcodeFlag"]) == "1";
                    // ActualQty is ReturnQty times UnitFactor. For example, 3 cases with
                    // UnitFactor 12 give 36.
                    dr["ActualQty"] = BaseUtil.VarToFloat(dr["ReturnQty"]) * BaseUtil.VarToFloat(dr["UnitFactor"]);
                    
                    // With UnitBarcodeFlag "1" the amounts use ReturnQty, and otherwise ActualQty.
                    // The voucher path instead tests for "0", so the two paths differ only for
                    // values other than "0" and "1". For example, with flag "0", 36 units at price
                    // 2.5 give SubAmt 90.
                    dr["SubAmt"] = UnitBarcodeCheck
                                                ? BaseUtil.VarToFloat(dr["ReturnQty"]) * BaseUtil.VarToFloat(dr["ActualPrice"])
                                                : BaseUtil.VarToFloat(dr["ActualQty"]) * BaseUtil.VarToFloat(dr["ActualPrice"]);

                    dr["RetailSubAmt"] = UnitBarcodeCheck
                                                ? BaseUtil.VarToFloat(dr["ReturnQty"]) * BaseUtil.VarToFloat(dr["RetailPrice"])
                                                : BaseUtil.VarToFloat(dr["ActualQty"]) * BaseUtil.VarToFloat(dr["RetailPrice"]);
                    // TaxRate is used as a fraction: SubAmt 90 with TaxRate 0.13 gives 90 / 1.13 ≈
                    // 79.65 without tax.
                    dr["UnTaxSubAmt"] = BaseUtil.VarToFloat(dr["SubAmt"]) / (1 + BaseUtil.VarToFloat(dr["TaxRate"]));
                    dr["TotalAmt"] = BaseUtil.VarToFloat(dr["SubAmt"]) + BaseUtil.VarToFloat(dr["IndustryAmt"]);
                    dt.Rows.Add(dr);
                }
            }
            return new ObjResult { Msg = sb.ToString(), Data = dt };
        }
        #region 录入重量码

        #region 录入重量码
        /// <summary>
        /// 录入重量码
        /// </summary>
        [HttpPost]
        public object AddItemInfo(DeliveryReturning entity)
        {
            // Adds one row from a scanned weight code. CommonUtil.GetItemInfo splits the code into
            // ItemBarcode and ItemWeight. The barcode must resolve through ListItemByProc and pass
            // ItemByProc, and items whose ValuationFlag is "0" are refused. On each failure
            // TextItemNo is cleared so the client input resets.
            string txtItemNo = entity.TextItemNo;
            ObjResult result = new ObjResult() { Status = 0, Msg = "" };
            string message = string.Empty;

            if (string.IsNullOrEmpty(txtItemNo))
            {
                return result;
            }

            string branchId = entity.BranchId;//必填
            string dcBranchId = entity.DCBranchId;//必填

            //读取重量码信息
            var dictItemInfo = CommonUtil.GetItemInfo(txtItemNo);
            // A blank barcode part means the code could not be parsed, so the call stops with a
            // format message.
            if (string.IsNullOrEmpty(dictItemInfo["ItemBarcode"].Trim()))
            {
                entity.TextItemNo = string.Empty;
                string errorMsg = string.Format("[{0}]重量码格式不正确，请重新输入。", txtItemNo);
                result.Msg = errorMsg;
                return result;
            }
            // The Item found by barcode decides the fresh-item checks below. If no Item is found,
            // the checks are skipped and the item list lookup decides.
            var itemItem =
                EntityBiz<ItemBiz, Item>.Proxy.LoadByBarcode(dictItemInfo["ItemBarcode"].Trim());
            if (itemItem != null && itemItem.ValuationFlag == "0")
            {
                result.Msg = "请录入生鲜商品";
                return result;
            }
            #region 根据重量码取货
            //重量码取货
            var selectItemParams = @"<?xml version='1.0' encoding='utf-16'?> 
                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";

            EntityParams entityParams = new EntityParams();
            // The item list is requested as a first page of 50 rows, and only the first row's Id
            // is used.
            entityParams.PagerInfo = new PagerInfo()
            {
                ActiveIndex = 0,
                PageSize = 50
            };
            entityParams.SqlFilter = selectItemParams;
            // The empty SelectItemParams XML is decoded into a parameter object whose fields are
            // then filled in. The delivery-center id is passed through the DCBranchName field, as
            // in cb_InitializeDataSource.
            var sqlParams = StrUtil.DecodeParams(entityParams.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            sqlParams.SheetType = "DR";
            sqlParams.OperId = Sess.User.ID;
            sqlParams.OperBranchId = Sess.User.OperBranchId;
            sqlParams.BranchId = branchId;
            sqlParams.DCBranchName = dcBranchId;

            sqlParams.Barcode = dictItemInfo["ItemBarcode"];
            var itemListTable = EntityBiz<ItemBiz, Item>.Proxy.ListItemByProc(entityParams.PagerInfo, sqlParams);


            if (itemListTable == null || itemListTable.Rows.Count <= 0)
            {
                entity.TextItemNo = string.Empty;
                string errorMsg = string.Format("[{0}]重量码对应的商品不存在，请重新输入。", txtItemNo);
                result.Msg = errorMsg;
                return result;
            }
            var itemId = itemListTable.Rows[0]["Id"].ToString().Trim();

            #endregion
            #region 检查商品

            // ItemByProc performs the "DR" eligibility check. Any returned message is reported as
            // the item not existing.
            var itemProc = EntityBiz<ItemBiz, Item>.Proxy.ItemByProc("DR", Sess.User.ID,
                                Sess.User.OperBranchId, dcBranchId, branchId, null, null, itemId, "0", 0, out message);

            if (!string.IsNullOrEmpty(message) && message.Length > 0)
            {
                entity.TextItemNo = string.Empty;
                string errorMsg = string.Format("[{0}]重量码对应的商品不存在，请重新输入。", txtItemNo);
                result.Msg = errorMsg;
                return result;
            }
            #endregion
            #endregion
            var dt = GetTable();

            DataRow dr = dt.NewRow();
            dr["ItemId"] = itemProc.Id;
            dr["Barcode"] = itemProc.Barcode;
            dr["ItemName"] = itemProc.Name;
            dr["UnitId"] = itemProc.UnitId;
            dr["UnitName"] = itemProc.UnitName;
            dr["Size"] = itemProc.Size;
            //生鲜商品判断
            if (itemItem != null && itemItem.ValuationFlag == "1")
            {
                // Weighed fresh items (ValuationFlag "1") take the scanned weight as ReturnQty.
                // Counted fresh items ("2") take it only when the Fresh_QuantityAccurate_Flag
                // setting is "1" and use 1 otherwise. All other items use 1.
                dr["ReturnQty"] = BaseUtil.VarToFloat(dictItemInfo["ItemWeight"]);
            }
                //计件生鲜商品精确模式判断
            else if (itemItem != null && itemItem.ValuationFlag == "2")
            {
                var quantityAccurate = "0";
                PelmeRa.Model.SysSetting t = EntityBiz<SysSettingBiz, SysSetting>.Proxy.Load("Fresh_QuantityAccurate_Flag");
                if (t != null && !string.IsNullOrEmpty(t.Value))
                {
                    quantityAccurate = t.Value.Trim();
                }

                if (quantityAccurate == "1")
                {
                    dr["ReturnQty"] = BaseUtil.VarToFloat(dictItemInfo["ItemWeight"]);
                }
                else
                {
                    dr["ReturnQty"] = 1;
                }
            }
            else
            {
                dr["ReturnQty"] = 1;
            }

            // Amount columns start at 0 and are filled in only when ReturnQty is positive.
            // RetailSubAmt stays 0 on this path.
            dr["ActualQty"] = 0;
            dr["UnitFactor"] = itemProc.UnitFactor;
            dr["ItemUnitFactor"] = itemProc.UnitFactor;
            dr["ActualPrice"] = itemProc.ActualPrice;
            dr["SubAmt"] = 0;
            dr["UnTaxSubAmt"] = 0;
            dr["RetailPrice"] = itemProc.RetailPrice;
            dr["RetailSubAmt"] = 0;
            dr["BatchMGTFlag"] = itemProc.BatchMGTFlag;
            if (itemProc.BatchMGTFlag == "1")
            {
                dr["BatchId"] = EntityBiz<ItemBiz, Item>.Proxy.GeBatchId("Get", branchId, itemProc.Id);
            }
            else
            {
                dr["BatchId"] = "";
            }
            dr["Memo"] = itemProc.Memo;
            // Like the voucher and pick paths, the tax rate keys on the store's Property. Property
            // "8" selects the sales rate and anything else the purchase rate.
            if (EntityBiz<BranchBiz, Branch>.Proxy.Load(branchId).Property == "8")
            {
                dr["TaxRate"] = itemProc.SalesTaxRate;
            }
            else
            {
                dr["TaxRate"] = itemProc.PurchaseTaxRate;
            }
            dr["InTaxRate"] = itemProc.PurchaseTaxRate;
            // Values are stored as text, with SubAmt rounded to 4 decimals and UnTaxSubAmt to 2.
            // For example, weight 0.75 with UnitFactor 1, price 20 and rate 0.09 gives ActualQty
            // "0.75", SubAmt "15.0000" and UnTaxSubAmt "13.76".
            if (BaseUtil.VarToFloat(dr["ReturnQty"]) > 0)
            {
                dr["ActualQty"] = (BaseUtil.VarToFloat(dr["ReturnQty"]) * BaseUtil.VarToFloat(dr["UnitFactor"])).ToString();
                dr["SubAmt"] = (BaseUtil.VarToFloat(dr["ActualQty"]) * BaseUtil.VarToFloat(dr["ActualPrice"])).ToString("f4");
                dr["UnTaxSubAmt"] = (BaseUtil.VarToFloat(dr["SubAmt"]) / (1 + BaseUtil.VarToFloat(dr["TaxRate"]))).ToString("f2");
            }
            // With DeliveryUnitFactor_Integral_Multiple on, PieceQty is 0. Otherwise it mirrors
            // ReturnQty.
            if (user.DeliveryUnitFactor_Integral_Multiple)
            {
                dr["PieceQty"] = 0;
            }
            else
            {
                dr["PieceQty"] = dr["ReturnQty"];
            }
            dr["IndustryAmt"] = 0;
            dt.Rows.Add(dr);
            // TextItemNo is cleared on success as well, so the entry box is empty for the next
            // scan.
            entity.TextItemNo = string.Empty;
            result.Status = 1;
            return new { ObjResult = result, Entity = entity, DataTable = dt };
        }
        #endregion

        #region 重量码相关和选择商品共用static
        /// <summary>
        /// Resolves typed item text for the lookup box. It requests a one-row page of "DR" items
        /// for the decoded branch and delivery center, with a SQL condition chosen from what
        /// GetItemIdBarcode matched.
        /// </summary>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            string cbDCBranchId = obj.Param.DCBranchId;
            string cbBranchId = obj.Param.BranchId;
            string selectItemParams = @"<?xml version='1.0' encoding='utf-16'?> 
                                                                            <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                                                            xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";

            EntityParams entityParams = new EntityParams();
            entityParams.PagerInfo = new PagerInfo()
            {
                ActiveIndex = 0,
                PageSize = 1
            };
            entityParams.SqlFilter = selectItemParams;
            var sqlParams = StrUtil.DecodeParams(entityParams.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;
            sqlParams.SheetType = "DR";
            sqlParams.OperId = Sess.User.ID;
            sqlParams.OperBranchId = Sess.User.OperBranchId;
            sqlParams.BranchId = BaseUtil.DecodeKeyAsStr(cbBranchId);
            sqlParams.DCBranchName = BaseUtil.DecodeKeyAsStr(cbDCBranchId);

            string itemIdBarcode = obj.QueryParam.FieldValue;
            var tableSearch = EntityBiz<ItemBiz, Item>.Proxy.GetItemIdBarcode(itemIdBarcode, false, "", "");
            // An exact single match filters by its barcode, with single quotes doubled so O'Neil
            // becomes O''Neil. Otherwise Share.GetValueToSql builds the condition from the raw
            // text.
            if (tableSearch.Rows.Count == 1)
            {
                sqlParams.SQL = string.Format(" and Item.Barcode = '{0}'", BaseUtil.VarToStr(tableSearch.Rows[0]["Barcode"]).Replace("'", "''"));
            }
            else
            {
                sqlParams.SQL = Share.GetValueToSql(itemIdBarcode, "cb");
            }

            // A matched row whose flag is "1" overrides either condition with an id-and-barcode
            // filter taken from the first such row, and it also clears SupplierId.
            if (tableSearch.Rows.Count > 0)
            {
                var flaggedRows = tableSearch.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                if (flaggedRows.Count > 0)
                {
                    sqlParams.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", BaseUtil.VarToStr(flaggedRows[0]["Id"]).Replace("'", "''"), BaseUtil.VarToStr(flaggedRows[0]["Barcode"]).Replace("'", "''"));
                    sqlParams.SupplierId = null;
                }
            }
            return EntityBiz<ItemBiz, Item>.Proxy.ListItemByProc(entityParams.PagerInfo, sqlParams);
        }

        /// <summary>
        /// Creates the detail-row layout shared by every row builder in this controller. Columns
        /// are added by name only, so each one is a string column and assigned numbers are stored
        /// as text. Writing a name that is not listed throws ArgumentException.
        /// </summary>
        protected DataTable GetTable()
        {
            var dt = new DataTable()
            {
                Columns = {
                        "FlowId", "ItemId",
                        "Barcode","ItemName",
                        "UnitId","UnitName","Size","ReturnQty","ActualQty","UnitFactor","ActualPrice",
                        "SubAmt","UnTaxSubAmt","RetailPrice","RetailSubAmt","BatchMGTFlag","BatchId","StockQty",
                        "Memo","TaxRate","InTaxRate","PieceQty","IndustryAmt","TotalAmt",
                        "UnitBarcodeFlag","ReceiveQty","ItemUnitFactor","ApplyReturnQty","PiecePrice"
                }
            };
            return dt;
        }
        #endregion
    }
}
