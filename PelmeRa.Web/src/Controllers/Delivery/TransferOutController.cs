/*
 * Backs the transfer-out sheet pages on top of the generic sheet page controller. It builds the
 * list filter SQL and fills defaults on new sheets. It validates lines before save, drops
 * zero-quantity lines and renumbers on save, and checks negative stock before approval. Reversal
 * copies the stored sheet with negated quantities and amounts through CopyEntity and hands both
 * sheets to the business layer's Approve. Several endpoints build grid rows in the shared column
 * layout from GetTable: lookup by item id list, scanned weight codes, and loading a transfer
 * request as the source voucher. The current session user supplies the operator, branches and
 * price-visibility flags throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using LanteTec.Bll;
using LanteTec.Model;
using ZalvoRa.Core;
using DbUtil = ZalvoRa.Core.DbUtil;
using PelmeRa.Bll;
using PelmeRa.Model;
using PelmeRa.Web.Controllers.Page;
using PelmeRa.Web.Models;
using GalvaVio.Web;
using Newtonsoft.Json.Linq;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Http;

namespace PelmeRa.Web.Controllers.Delivery
{
    /// <summary>
    /// The protected overrides below are hooks called by SheetPageController. A TransferOut carries
    /// its lines in Details as TransferOutEntry objects.
    /// </summary>
    public class TransferOutController : SheetPageController<TransferOut>
    {
        /// <summary>
        /// Used as the sheet type when OnSaveEntity numbers a new sheet and when VoucherIdNext
        /// looks up delivery prices. CopyEntity passes the literal "TB" instead, and the SheetType
        /// parameter of SelectItemUnit hides this field inside that method.
        /// </summary>
        public static string SheetType = "TB";

        /// <summary>
        /// 获得页码
        /// </summary>
        /// <returns></returns>
        protected override string GetFuncId()
        {
            //调拨出库
            return "0708";
        }

        
      
        /// <summary>
        /// 加载列表参数
        /// </summary>
        /// <returns></returns>
        protected override object OnLoadListPage()
        {
            // The list page opens with a date range taken from the user's begin and end query-day
            // settings.
            return new
            {
                ofromdate = user.SheetQueryDaysBegin,
                otodate = user.SheetQueryDaysEnd,
            };
        }
        /// <summary>
        /// 构造列表中的查询SQL
        /// 和实际查询相同
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected override string OnSqlFilter(object obj)
        {
            // The always-true start lets every later helper and literal clause begin with "and",
            // whichever filters are present.
            string sql = " 1=1 ";
            // With no filter object only the base clause and the approval-ordering suffix are
            // returned, so no date range is applied.
            if (obj != null)
            {
                // Both date bounds are only collected inside the loop and applied after it, so
                // exactly one date clause is added whether the keys arrive, and in any key order.
                string DateFrom = "", DateTo = "";
                foreach (var filterField in obj as JObject)
                {
                    if (filterField.Key == "OperDateFrom")
                    {
                        DateFrom = filterField.Value.ToString();
                    }
                    else if (filterField.Key == "OperDateTo")
                    {
                        DateTo = filterField.Value.ToString();
                    }
                    else if (filterField.Key == "Id")
                    {
                        // The sheet number uses the same AndQDoubleLike helper as unlisted keys.
                        // The two branch fields go through AndOneOrManySql, and operator and
                        // approval flag through AndQSame.
                        SqlUtil.AndQDoubleLike(ref sql, "a.Id", BaseUtil.VarToStr(filterField.Value));
                    }
                    else if (filterField.Key == "BranchId")
                    {
                        SqlUtil.AndOneOrManySql(ref sql, "a.BranchId", BaseUtil.VarToStr(filterField.Value));
                    }
                    else if (filterField.Key == "DestBranchId")
                    {
                        SqlUtil.AndOneOrManySql(ref sql, "a.DestBranchId", BaseUtil.VarToStr(filterField.Value));
                    }
                    else if (filterField.Key == "OperId")
                    {
                        SqlUtil.AndQSame(ref sql, "a.OperId", BaseUtil.VarToStr(filterField.Value));
                    }
                    else if (filterField.Key == "ApproveFlag")
                    {
                        SqlUtil.AndQSame(ref sql, "a.ApproveFlag", BaseUtil.VarToStr(filterField.Value));
                    }
                    else if (filterField.Key == "ReceivingStatus")
                    {
                        // This filter targets alias i, not a, so the base query must join that
                        // table. "1" keeps rows whose i.ApproveFlag is 1, "0" keeps rows where it
                        // is anything else or null, and any other value adds no clause.
                        if(BaseUtil.VarToStr(filterField.Value) == "1")
                        {
                            sql += " and i.ApproveFlag = 1 ";
                        }
                        else if(BaseUtil.VarToStr(filterField.Value) == "0")
                        {
                            sql += " and (i.ApproveFlag <> 1 or i.ApproveFlag is null) "; 
                        }
                    }
                    else if (Regex.IsMatch(filterField.Key, "^[A-Za-z0-9_]+$"))
                    {
                        SqlUtil.AndQDoubleLike(ref sql, "a." + filterField.Key, BaseUtil.VarToStr(filterField.Value));
                    }
                }
                // A missing start falls back to 2000-01-01 and a missing end to ten years after
                // today, so the range is always closed. For example, only OperDateTo=2024-03-31
                // gives 2000-01-01 to 2024-03-31.
                DateTime dateFrom = (string.IsNullOrEmpty(DateFrom) ? BaseUtil.VarToDate("2000-01-01") : BaseUtil.VarToDate(DateFrom));    //起始日期
                DateTime dateTo = (string.IsNullOrEmpty(DateTo) ? DateTime.Today.AddYears(10) : BaseUtil.VarToDate(DateTo));            //截至日期
                SqlUtil.AndQSmallDate(ref sql, "a.operDate", dateFrom.ToString("yyyy-MM-dd"), dateTo.ToString("yyyy-MM-dd"));
            }
            // The multi-stage approval SQL for this entity type and user is appended last, after
            // all filters, including when obj was null.
            sql += MultiStageApproveSetupBiz.Proxy.GetOrderMultiSQL(EntityType, Sess.User.ID);
            return sql;
        }


       
        /// <summary>
        /// 加载新增或编辑页面时,得到的html数据
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override object OnLoadPage(TransferOut entity)
        {
            // Both flags come from the session user and are handed to the page so it can hide
            // delivery and cost price columns.
            bool hideDeliveryPrice = Sess.User.HideDeliveryPriceFlag;
            bool hideCostPrice = Sess.User.HideCostPriceFlag;
            return new
            {
                hideDeliveryPrice,
                hideCostPrice,
                stransferInOut = (MiscBiz.Proxy.GetSystemValue("Delivery_TransferInOut_LeagueFlag", "0") == "1" ? true : false),
                ctransferOutFlag = (MiscBiz.Proxy.GetSystemValue("Delivery_TransferOut_CheckOrder", "0") == "1" ? true : false),
                mutliVersionType = Sess.User.MultiVersion_Type
            };


        }
        /// <summary>
        /// 新增单据
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnNewEntity(TransferOut entity)
        {
            // New sheets are stamped with the current time and the session user as operator and
            // operating branch. IOFlag starts at -1, and CopyEntity negates it for reversal
            // copies.
            entity.OperDate = DateTime.Now;
            entity.OperBranchId = Sess.User.OrganNo;
            entity.OperId = Sess.User.ID;
            entity.OperName = Sess.User.Name;
            entity.IOFlag = -1;
            //加载单据汇总方式默认第一笔
            entity.DocumentSummaryId = "";

            //专卖店新增时，机构参数取默认机构
            if (!string.IsNullOrEmpty(Sess.User.DefaultBranch))
            {
                string defaultBranch = Sess.User.DefaultBranch;
                entity.BranchId = BaseUtil.DecodeKeyAsStr(defaultBranch);
                entity.BranchName = BaseUtil.DecodeValueAsStr(defaultBranch);
            }
        }
        /// <summary>
        /// 异常时返回操作界面的数据初始化
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnLoadEntity(TransferOut entity)
        {
            // Runs when the page is rebuilt after an error. Each line is rounded and its stock is
            // reloaded for the source branch, which costs one stock query per line.
            foreach (var detail in entity.Details)
            {
                //金额保留2位小数
                detail.CRetailSubAmt = Math.Round(detail.CRetailSubAmt, 2);


                //显示商品库存
                var stockDt = StockBiz.Proxy.GetStockByItemBranch(entity.BranchId, detail.ItemId);
                if (stockDt != null && stockDt.Rows.Count > 0)
                {
                    // Only the first returned row is read. A null table or no rows shows zero
                    // stock.
                    detail.StockQty = BaseUtil.VarToFloat(stockDt.Rows[0]["StockQty"]);
                }
                else
                {
                    detail.StockQty = 0;
                }
            }

        }
        /// <summary>
        /// 保存前的最后确定数据项是否合法
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        protected override ObjResult OnValidate(TransferOut entity)
        {

            // Both order-check settings are read afresh on every validation, so a setting change
            // applies to the next save without a restart.
            int ctransferOutFlag = MiscBiz.Proxy.GetSystemValue("Delivery_TransferOut_CheckOrder", "0") == "1" ? 1 : 0; // 调拨出库强制检查订货单
            bool otransferOutQtyFlag = MiscBiz.Proxy.GetSystemValue("Delivery_TransferOut_CheckOrderQty", "0") == "1" ? true : false; //调拨出库强制检查订货单数量

            // Status 0 means rejected. Every early return below leaves Status at 0 with a message,
            // and only the final step sets 1.
            var result = new ObjResult { Status = 0, Msg = "" };

            #region 数据检验

            // When the check-order setting is on, a sheet without a source voucher is refused
            // before any other check.
            if (ctransferOutFlag != 0)
            {
                if (string.IsNullOrEmpty(entity.VoucherId))
                {
                    result.Msg = "必须选择原单。";
                    return result;
                }
            }

            // Source and destination branch must differ. Two blank branch ids also compare equal
            // and are refused here.
            if (entity.BranchId == entity.DestBranchId)
            {
                result.Msg = "调出机构不能等于调入机构。";
                return result;
            }

            // The memo length is checked with WebUI.LenValidate against a limit of 100.
            if (!WebUI.LenValidate(entity.Memo, 100))
            {
                result.Msg = "备注长度不能超过100位字符（50个汉字）。";
                return result;
            }

            //调拨数量为0的明细
            var items = entity.Details.Where(t => BaseUtil.Dequal(t.TransferOutQty, 0, 4)).ToList();
            if (items.Count == entity.Details.Count)
            {
                result.Msg = "请至少填写一笔调拨数量。";
                return result;
            }
            if (entity.Details.Where(t => !BaseUtil.Dequal(t.TransferOutQty, 0, 4)).ToList().Count <= 0)
            {
                result.Msg = "单据明细不能为空。";
                return result;
            }

            /******调出库如果是新增状态：引用的原始单据已经被引用，不能新增******/
            if (entity.IsNewEntity && !string.IsNullOrEmpty(entity.VoucherId))
            {
                // Only new sheets that name a voucher are checked, so editing a saved sheet keeps
                // its existing reference. OnSaveEntity repeats the same check.
                if (SheetBiz.Proxy.Check_VoucherSheetUseFlag(entity.GetType().Name, entity.VoucherId, true))
                {
                    result.Msg = "引用的原始单据" + entity.VoucherId + "已经被引用。";
                    return result;
                }
            }

            #region 明细行存在相同批次的商品时，提示不能保存；
            var objPs = new StringBuilder();
            // Only lines with a non-blank BatchId are grouped, by item, batch and unit. Each group
            // holding more than one line adds its item id to the message. For example, two lines
            // for item A with batch B1 and unit U report item A. Lines without a batch never count
            // as duplicates.
            var optionGroup = from a in entity.Details.AsEnumerable()
                              where BaseUtil.VarToStr(a.BatchId) != ""
                              group a by new { a.ItemId, a.BatchId, a.UnitId } into CheckRepeat
                              select new
                              {
                                  ItemId = CheckRepeat.Key.ItemId,
                                  BatchId = CheckRepeat.Key.BatchId,
                                  unitId = CheckRepeat.Key.UnitId,
                                  rowCount = CheckRepeat.Count()
                              };
            if (optionGroup.Count() > 0)
            {
                foreach (var duplicateRow in optionGroup.Where(a => a.rowCount > 1).ToList())
                {
                    objPs.Append("商品编码" + duplicateRow.ItemId + ",");
                }
                if (objPs.ToString() != "")
                {
                    objPs.Append("这些商品的批次号不能重复!");
                    result.Msg = objPs.ToString();
                    return result;
                }
            }
            #endregion

            #region 明细行判空
            // Lines are checked in order, and the first failing line decides the message.
            foreach (var detail in entity.Details)
            {
                if (BaseUtil.IsEmpty(detail.UnitId))
                {
                    result.Msg = "单据明细商品编码为" + detail.ItemId + "的【单位】不能为空！";
                    return result;
                }
                //调拨数量必须与原单数量一致
                if (!string.IsNullOrEmpty(entity.VoucherId))
                {
                    if (otransferOutQtyFlag == true)
                    {
                        // The voucher's order quantity is compared with the line's ActualQty, not
                        // TransferOutQty. An order quantity of zero lets the line pass, so the
                        // check only bites when the voucher returns a non-zero quantity that
                        // differs.
                        var orderQty = TransferOutBiz.Proxy.getOrderQty(entity.VoucherId, detail.ItemId);

                        if (!BaseUtil.Dequal(orderQty, 0) && !BaseUtil.Dequal(orderQty, detail.ActualQty))
                        {

                            result.Msg = "商品[" + detail.ItemId + "]" + detail.ItemName + ",调拨出库数量必须与原单数量一致。";
                            return result;
                        }
                    }
                }

                //判断批次商品是否库存足够
                if (detail.BatchMGTFlag == "1" && !string.IsNullOrEmpty(detail.BatchId) && detail.ActualQty > 0 &&
                    BatchStocktakingBiz.Proxy.CheckBatchStock(BaseUtil.VarToStr(detail.BatchId), entity.BranchId, BaseUtil.VarToStr(detail.ItemId), BaseUtil.VarToFloat(detail.ActualQty)))
                {
                    result.Msg = "商品[" + detail.ItemId.ToString() + "]" + BaseUtil.VarToStr(detail.ItemName) + ",此批次" + BaseUtil.VarToStr(detail.BatchId) + "商品库存量不足。";
                    return result;
                }
            }

            #endregion

            #region 检查商品负库存
            // Each line loads its item. Only items with StockFlag set are examined, with the
            // negative-stock mode looked up by item class and source branch. Modes "1" and "2"
            // trigger the check, and any other value skips it.
            foreach (var detail in entity.Details)
            {
                var item = ItemBiz.Proxy.Load(detail.ItemId);
                if (item.StockFlag)
                {
                    // itemClassid holds item.Id, and that value is what GetNoStockFlag receives
                    // below.
                    string itemClassid = BaseUtil.VarToStr(item.Id);
                    string StockNegative = MiscBiz.Proxy.GetStockNegative(item.ItemClsId, entity.BranchId, "");
                    if (StockNegative == "1" || StockNegative == "2")
                    {
                        // The list handed to the check holds every line of the sheet, not only the
                        // current one, and is rebuilt for each qualifying line.
                        var detailList = new List<ItemIdAndQty>();
                        foreach (var detailRecord in entity.Details)		//商品列表
                        {
                            ItemIdAndQty itemIdAndQty = new ItemIdAndQty();
                            itemIdAndQty.ItemId = BaseUtil.VarToStr(detailRecord.ItemId);
                            itemIdAndQty.ActualQty = BaseUtil.VarToFloat(detailRecord.ActualQty);
                            detailList.Add(itemIdAndQty);
                        }

                        // The lines are encoded under the root name "IList" and passed as one
                        // string to GetNoStockFlag.
                        var jsonStr = StrUtil.EncodeParamsAddRoot(detailList, "IList");
                        var status = 0;
                        var statusMessage = "";
                        //商品检查
                        //处理结果为true，status = 0：可负库存通用商品，status = 1：可负库存门店商品，status = 2：不可负库存门店商品
                        var blResult = MiscBiz.Proxy.GetNoStockFlag(entity.BranchId, itemClassid, jsonStr, ref status, ref statusMessage);

                        // A true result appends its message to result.Msg without returning.
                        // Several lines can add messages, and the method still ends with Status 1,
                        // so these messages travel with an accepted result.
                        if (blResult == true)
                        {
                            result.Msg += statusMessage; //拼接报错消息
                        }
                    }
                }
            }

            #endregion
            #endregion

            // Reached only when no check returned early.
            result.Status = 1;
            return result;
        }
        /// <summary>
        /// Returns the item's units from ItemBiz. The ItemId member of the posted object must be
        /// present, because the dynamic conversion reads it directly.
        /// </summary>
        [System.Web.Http.HttpPost]
        public DataTable GetItemUnits(dynamic obj)
        {
            string Id = obj.ItemId;
            return ItemBiz.Proxy.GetItemUnits(Id, false, false, true, true);
        }


        /// <summary>
        /// Forwards the unit choice to ItemBiz with the session operator and operating branch. The
        /// supplier and out-date arguments are passed as empty strings.
        /// </summary>
        [System.Web.Http.HttpGet]
        public object SelectItemUnit(string SheetType, string BranchId, string DCBranchId, string ItemId, string UnitId)
        {
            string operId = Sess.User.ID;
            string operBranchId = Sess.User.OperBranchId;
            string sheetType = SheetType;
            string branchId = BranchId;
            string supplierId = "";
            string operDateOut = "";
            string dcBranchId = DCBranchId;
            string fieldValue = ItemId;
            string unitId = UnitId;
            return ItemBiz.Proxy.SelectItemUnit(operId, operBranchId, sheetType, branchId, supplierId, operDateOut, dcBranchId, fieldValue, unitId);
        }
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="entity"></param>
        protected override void OnSaveEntity(TransferOut entity)
        {
            //去掉调拨数量为0的明细
            entity.Details = entity.Details.Where(t => !BaseUtil.Dequal(t.TransferOutQty, 0, 4)).ToList();
            entity.IndustryAmt = entity.Details.Sum(i => i.IndustryAmt);
            entity.Amount = entity.Details.Sum(i => i.SubAmt) + entity.IndustryAmt;

            // Sequences are reassigned from 1 in list order, closing gaps left by removed lines.
            // For example, three lines with the middle one dropped become 1 and 2.
            int seq = 0;
            foreach (var detail in entity.Details)
            {
                detail.Sequence = seq + 1;
                seq++;
            }

            // Every sheet saved through this page is marked as not created at the POS.
            entity.IsPosCreate = "0";

            // Numbering happens only for new sheets, from GetSheetNo with the TB type and the
            // source branch. The voucher check repeats the one in OnValidate but throws, so the
            // save is aborted rather than answered with a message.
            if (entity.IsNewEntity)
            {
                /*如果是新增状态，则生成单据编号*/
                if (!string.IsNullOrEmpty(entity.VoucherId) && SheetBiz.Proxy.Check_VoucherSheetUseFlag(entity.GetType().Name, entity.VoucherId, true))
                {
                    throw new Exception("保存失败：引用的原始单据" + entity.VoucherId + "已经被引用。");
                }
                entity.Id = MiscBiz.Proxy.GetSheetNo(SheetType, entity.BranchId);
                entity.Type = SheetType;
                entity.RedState = "0";//非红冲状态
            }
        }
        /// <summary>
        /// 触发审核之后
        /// </summary>
        /// <param name="id"></param>
        protected override ObjResult OnApprove(string id)
        {
            // Approval reloads the stored sheet instead of trusting posted data. Lines are grouped
            // by ItemId, so each distinct item is checked once even if it appears on several
            // lines.
            ObjResult result = new ObjResult();
            TransferOut Record = TransferOutBiz.Proxy.Load(id);
            string BranchId = Record.BranchId;
            var CombineEntitys = Record.Details.AsEnumerable().ToLookup(r => r.ItemId);
            foreach (var detailRecord in CombineEntitys)
            {
                // Here the mode is looked up by branch and item id with an empty class. Only mode
                // "2" triggers the check, whereas OnValidate also checks mode "1".
                if (MiscBiz.Proxy.GetStockNegative("", BranchId, detailRecord.Key) == "2")
                {
                    var detailList = new List<ItemIdAndQty>();
                    foreach (var detailEntry in Record.Details)		//商品列表
                    {
                        ItemIdAndQty itemIdAndQty = new ItemIdAndQty();
                        itemIdAndQty.ItemId = BaseUtil.VarToStr(detailEntry.ItemId);
                        itemIdAndQty.ActualQty = BaseUtil.VarToFloat(detailEntry.ActualQty);
                        detailList.Add(itemIdAndQty);
                    }

                    var jsonStr = StrUtil.EncodeParamsAddRoot(detailList, "IList");
                    var status = 0;
                    var statusMessage = "";
                    //商品检查
                    //一样的逻辑，处理结果为true，status = 0：可负库存通用商品，status = 1：可负库存门店商品，status = 2：不可负库存门店商品
                    var blResult = MiscBiz.Proxy.GetNoStockFlag(BranchId, detailRecord.Key, jsonStr, ref status, ref statusMessage);
                    // The first true result stops approval and returns Status 0 with that message.
                    // Approve is then never called.
                    if (blResult == true)
                    {
                        result.Msg = statusMessage;
                        result.Status = 0;
                        return result;
                    }
                }
            }
            // Passing null for both sheet arguments is the plain approval. OnReverse calls the
            // same method with the reversal copy and the original.
            TransferOutBiz.Proxy.Approve(id, Sess.User.ID, null, null);
            result.Status = 1;
            return result;
        }
        protected override void OnCopyBefore(ref TransferOut entity)
        {
            // Replaces the incoming entity by reference with a non-reversal copy, so the copied
            // sheet has a new number, the current operator and date, and is unapproved.
            entity = CopyEntity(entity, false);

           
        }
        /// <summary>
        /// 复制时对新增实体附值
        /// </summary>
        /// <param name="old"></param>
        /// <param name="isRedFlag"></param>
        private TransferOut CopyEntity(TransferOut old, bool isRedFlag)
        {
            //判断：如果已经红冲，则在复制新单据时将备注置空掉
            bool hasRed = old.RedState == "2";

            var cp = new TransferOut
            {
                Id = MiscBiz.Proxy.GetSheetNo("TB", Sess.User.OrganNo),
                Type = old.Type,
                IOFlag = isRedFlag ? -old.IOFlag : old.IOFlag,
                DestBranchId = old.DestBranchId,
                BranchId = old.BranchId,
                VoucherId = old.VoucherId,
                Amount = isRedFlag ? -old.Amount : old.Amount,
                IndustryAmt = isRedFlag ? -old.IndustryAmt : old.IndustryAmt,
                OperId = Sess.User.ID,
                OperDate = DateTime.Now,
                OperBranchId = Sess.User.OrganNo,
                ApproveFlag = false,
                Memo = isRedFlag ? "红冲单" : hasRed ? "" : old.Memo,
                DocumentSummaryId = old.DocumentSummaryId,
                RedState = isRedFlag ? "2" : "0",
                RedSheetId = isRedFlag ? old.Id : null,
            };
            // Lines are copied field by field under the new sheet id and keep their old sequence.
            // Entry fields not named here, such as BatchId, take their defaults.
            foreach (var oldEntry in old.Details)
            {
                var record = new TransferOutEntry
                {
                    SheetId = cp.Id,
                    Sequence = oldEntry.Sequence,
                    ItemId = oldEntry.ItemId,
                    Barcode = oldEntry.Barcode,
                    UnitId = oldEntry.UnitId,
                    UnitFactor = oldEntry.UnitFactor,
                    TransferOutQty = isRedFlag ? -oldEntry.TransferOutQty : oldEntry.TransferOutQty,
                    ActualQty = isRedFlag ? -oldEntry.ActualQty : oldEntry.ActualQty,
                    ActualPrice = oldEntry.ActualPrice,
                    SubAmt = isRedFlag ? -oldEntry.SubAmt : oldEntry.SubAmt,
                    TaxRate = oldEntry.TaxRate,
                    InTaxRate = oldEntry.InTaxRate,
                    Memo = oldEntry.Memo,
                    ProductionDate = oldEntry.ProductionDate,
                    BatchNo = oldEntry.BatchNo,
                    ValidDate = oldEntry.ValidDate,
                    RetailPrice = oldEntry.RetailPrice,
                    PieceQty = isRedFlag ? -oldEntry.PieceQty : oldEntry.PieceQty,
                    PiecePrice = oldEntry.PiecePrice,
                    IndustryAmt = isRedFlag ? -oldEntry.IndustryAmt : oldEntry.IndustryAmt,
                };

                cp.Details.Add(record);
            }
            return cp;
        }
        /// <summary>
        /// 触发红冲之后,处理红冲完成之后一些业务逻辑
        /// </summary>
        /// <param name="id"></param>
        protected override ObjResult OnReverse(string id)
        {
            // Reversal starts from the stored sheet. A RedState of "1" is refused as already
            // reversed, and any other state continues.
            var result = new ObjResult { Status = 0, Msg = "" };
            TransferOut dbEntity = TransferOutBiz.Proxy.Load(id);

            if (dbEntity.RedState != "1")
            {

                //已经在业务中被引用的不能被红冲
                if (TransferOutBiz.Proxy.IsQuoted(dbEntity.Id))
                {
                    result.Msg = "此单据已经在业务中被引用，不能红冲。";
                    return result;
                }

                // The reversal copy is built first so its number is known for the message. Approve
                // receives both sheets and skips the negative-stock check, because all quantities
                // are negative.
                TransferOut redEntity = CopyEntity(dbEntity, true);

                //红冲时，都是用负值，并且不用考虑负库存，所以不用做检查，减少数据库压力。
                TransferOutBiz.Proxy.Approve(id, Sess.User.ID, redEntity, dbEntity);

                result.Msg = "红冲成功,产生红冲单据[" + redEntity.Id + "]')";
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
        /// 通过id得到实体对象的数据
        /// </summary>
        /// <param name="queryParam"></param>
        /// <returns></returns>
        protected override object OnGetDataById(dynamic queryParam, dynamic param)
        {
            // queryParam.Id carries one or more item entries separated by ';'. Each entry may end
            // in '$' followed by a quantity, which GetItemBySheetType parses.
            string id = queryParam.Id;

            string sheetType = param.SheetType;
            // The rows are built in the shared grid layout so the page can treat them like other
            // grid data.
            var dt = GetTable();
            return GetItemBySheetType(dt, sheetType, id, param);
        }
        /// <summary>
        /// Returns the base entity type unchanged.
        /// </summary>
        protected override Type DoGetEntityType()
        {
            return base.DoGetEntityType();
        }

        /// <summary>
        /// Builds one grid row per entry in the ';' list, split at the last '$'. For example,
        /// "A001$3;B002" gives item A001 with quantity 3 and item B002 with quantity 0. A '$' at
        /// position 0 is not taken as a separator. The item id is trimmed only when no quantity is
        /// given.
        /// </summary>
        protected ObjResult GetItemBySheetType(DataTable dt, string sheetType, string ItemId, dynamic param)
        {
            //调出机构
            string pBranchId = param.BranchId;
            //调入机构
            string pDestBranchId = param.DestBranchId;
            var itemIdList = ItemId.Split(';');
            var result = new StringBuilder();
            for (var i = 0; i < itemIdList.Length; i++)
            {
                var reslut = "";
                var iteminfo = itemIdList[i];
                string itemId = iteminfo.LastIndexOf('$') > 0 ? iteminfo.Substring(0, iteminfo.LastIndexOf('$')) : iteminfo.Trim();
                double TransferOutqty = BaseUtil.VarToFloat(iteminfo.LastIndexOf('$') > 0 ? iteminfo.Substring(iteminfo.LastIndexOf('$') + 1) : "0");
                // ItemByProc writes a message to reslut for items that cannot be used. Such
                // entries add their message and get no row, so the result can hold both rows and a
                // combined message.
                var data = ItemBiz.Proxy.ItemByProc("TB", Sess.User.ID, Sess.User.OperBranchId, pDestBranchId, pBranchId, null, null, itemId, "0", 0, out reslut, "", "");
                if (reslut != null && string.IsNullOrEmpty(reslut) == false && reslut != "")
                {

                    result.Append(reslut);
                    continue;
                }
                var row = dt.NewRow();
                row["ItemId"] = data.Id;
                row["Barcode"] = data.Barcode;
                row["ItemName"] = data.Name;
                row["UnitId"] = data.UnitId;
                row["UnitName"] = data.UnitName;
                row["Size"] = data.Size;
                row["ShelfLife"] = data.ShelfLife;
                row["TransferOutQty"] = TransferOutqty;
                row["ActualQty"] = 0;
                row["UnitFactor"] = data.UnitFactor;
                row["ActualPrice"] = data.ActualPrice;
                row["RetailPrice"] = data.RetailPrice;
                row["TaxRate"] = data.PurchaseTaxRate;
                row["InTaxRate"] = data.PurchaseTaxRate;
                row["BatchMGTFlag"] = BaseUtil.VarToStr(data.BatchMGTFlag);
                // Batch-managed items get a batch id for the source branch from GeBatchId. Other
                // items get an empty batch.
                if (BaseUtil.VarToStr(data.BatchMGTFlag) == "1")
                {
                    row["BatchId"] = ItemBiz.Proxy.GeBatchId("Get", pBranchId, BaseUtil.VarToStr(data.Id));
                }
                else
                {
                    row["BatchId"] = "";
                }

                // The stock shown is the item's enquiry stock quantity returned by ItemByProc.
                row["StockQty"] = (data.EnquiryStockQty);

                row["Memo"] = (data.Memo);

                row["PieceQty"] = 0;
                row["IndustryAmt"] = 0;
                row["UnitBarcodeFlag"] = data.UnitBarcodeFlag;
                bool unitById = (BaseUtil.VarToStr(row["UnitBarcodeFlag"]) == "1");

                // ActualQty is TransferOutQty times UnitFactor. Amounts use TransferOutQty when
                // UnitBarcodeFlag is "1", otherwise ActualQty. For example, quantity 2, factor 12
                // and price 1.5 give ActualQty 24 and SubAmt 36, or SubAmt 3 with the flag set.
                row["ActualQty"] = BaseUtil.VarToFloat(row["TransferOutQty"]) * BaseUtil.VarToFloat(row["UnitFactor"]); //实际数量=调拨数量*换算系数
                row["SubAmt"] = unitById ? BaseUtil.VarToFloat(row["TransferOutQty"]) * BaseUtil.VarToFloat(row["ActualPrice"]) : BaseUtil.VarToFloat(row["ActualQty"]) * BaseUtil.VarToFloat(row["ActualPrice"]); 			  //金额=数量*单价
                row["RetailSubAmt"] = unitById ? BaseUtil.VarToFloat(row["TransferOutQty"]) * BaseUtil.VarToFloat(row["RetailPrice"]) : BaseUtil.VarToFloat(row["ActualQty"]) * BaseUtil.VarToFloat(row["RetailPrice"]);							  //零售金额=数量*零售价
                // The untaxed amounts divide by one plus the line's TaxRate. For example, SubAmt
                // 36 at rate 0.13 gives about 31.86.
                row["UnTaxAmt"] = BaseUtil.VarToFloat(row["SubAmt"]) / (1 + BaseUtil.VarToFloat(row["TaxRate"]));					  //desc=不含税金额; formula=金额/（1+税率）
                row["RetailUnTaxAmt"] = BaseUtil.VarToFloat(row["RetailSubAmt"]) / (1 + BaseUtil.VarToFloat(row["TaxRate"]));		  //desc=不含税零售金额=零售金额/（1+税率);
                // TotalAmt equals SubAmt here because IndustryAmt was set to 0 above.
                row["TotalAmt"] = BaseUtil.VarToFloat(row["SubAmt"]) + BaseUtil.VarToFloat(row["IndustryAmt"]);
                dt.Rows.Add(row);
            }


            return new ObjResult { Msg = result.ToString(), Data = dt };
        }




        /// <summary>
        /// Serves the barcode lookup box. An empty SelectItemParams document is decoded into a
        /// blank parameter object and then filled. The page size is 1, the sheet type is set to
        /// "DR", and the branch is decoded from its encoded key.
        /// </summary>
        protected override DataTable cb_InitializeDataSource(dynamic obj)
        {
            string pBranchId = obj.Param.BranchId;

            string sxml = @"<?xml version='1.0' encoding='utf-16'?> 
                     <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                       xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";

            var condition = new ZalvoRa.Core.EntityParams()
            {
                PagerInfo = new PagerInfo
                {
                    ActiveIndex = 0,
                    PageSize = 1
                },
                SqlFilter = sxml
            };

            var selectItemParams = StrUtil.DecodeParams(condition.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;


            selectItemParams.SheetType = "DR";
            selectItemParams.OperId = Sess.User.ID;
            selectItemParams.OperBranchId = Sess.User.OperBranchId;
            selectItemParams.BranchId = BaseUtil.DecodeKeyAsStr(pBranchId);

            string Barcode = obj.QueryParam.FieldValue;

            //优先这样处理
            var dtTemp0 = ItemBiz.Proxy.GetItemIdBarcode(Barcode, false, "", "");
            if (dtTemp0.Rows.Count == 1)
            {
                selectItemParams.SQL = string.Format(" and Item.Barcode = '{0}'", BaseUtil.VarToStr(dtTemp0.Rows[0]["Barcode"]).Replace("'", "''"));
            }
            else
            {
                selectItemParams.SQL = Share.GetValueToSql(Barcode, "cb");
            }

            // The first match whose flag column is "1" overrides the filter with that row's id and
            // barcode and clears the supplier. For example, with three matches where only the
            // second is flagged, the second row decides.
            if (dtTemp0.Rows.Count > 0)
            {
                var flaglist = dtTemp0.AsEnumerable().Where(x => x["flag"].ToString() == "1").ToList();
                if (flaglist.Count > 0)
                {
                    selectItemParams.SQL = string.Format(" and Item.Id = '{0}' and Item.Barcode='{1}' ", BaseUtil.VarToStr(flaglist[0]["Id"]).Replace("'", "''"), BaseUtil.VarToStr(flaglist[0]["Barcode"]).Replace("'", "''"));
                    selectItemParams.SupplierId = null;
                }
            }

            return ItemBiz.Proxy.ListItemByProc(condition.PagerInfo, selectItemParams);
        }

        //获取返回到界面上的数据表
        protected DataTable GetTable()
        {
            return new DataTable
            {
                Columns =
                    {
                        "FlowId",        //流水号
                        "ItemId",        //商品编码
                        "Barcode",       //商品条码
                        "ItemName",        //商品名称
                        "UnitId",        //单位编码
                        "UnitName",      //单位名称
                        "Size",          //规格
                        "TransferOutQty",      //调拨数量
                        "UnitFactor",    //换算系数
                        "ActualQty",     //实际数量
                        "ActualPrice",   //实际单价
                        "SubAmt",			   //金额=数量*单价
                        "RetailPrice",		   //零售价
                        "RetailSubAmt",		   //零售金额=数量*零售价
                        "TaxRate",		   //税率
                        "InTaxRate",	   //进项税率
                        "UnTaxAmt",		   //不含税金额
                        "RetailUnTaxAmt",	   //不含税零售金额
                        "ShelfLife",        //保质期
                        "Memo",             //备注
                        "StockQty",//库存
                        "BatchMGTFlag",
                        "BatchId",
                        "PiecePrice",		//件价
                        "PieceQty",			//件数
                        "IndustryAmt",//行业金额
                        "SellWay",
                        "UnitBarcodeFlag",   // 是否按计量单位条码销售
                        "TotalAmt",          // 含行业金额的总金额
                    }
            };
        }

        /// <summary>
        /// Each incoming row is copied column by column into the shared layout, so the incoming
        /// table must contain every layout column or the copy throws. MergeRows then matches rows
        /// on item, batch, unit and barcode and takes the listed quantity and amount columns for
        /// merged rows. Different batches of one item therefore stay as separate rows.
        /// </summary>
        protected override DataTable CombineTable(DataTable dt)
        {
            var dt1 = GetTable();
            foreach (DataRow tempRow in dt.Rows)
            {
                var row = dt1.NewRow();
                foreach (DataColumn TbCol in dt1.Columns)
                {
                    row[TbCol.ColumnName] = tempRow[TbCol.ColumnName];
                }
                //合并商品行，引入批次后相同商品不同批次应新起一行
                DbUtil.MergeRows(dt1, row, "ItemId,BatchId,UnitId,Barcode", "TransferOutQty,ActualQty,SubAmt,RetailSubAmt,UnTaxAmt,RetailUnTaxAmt,TotalAmt");  //合并相同批次，相同条码的数据行
            }
            return dt1;
        }
                

        /// <summary> 扫描录入
        /// 
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public object AddItemInfo(TransferOut entity)
        {
            string itemNo = entity.TextItemNo; //扫描到的商品编码
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            if (string.IsNullOrEmpty(itemNo))
            {
                return result;
            }
            string opertionMsg = string.Empty;
            string branchId = entity.BranchId;
            string destBranchId = entity.DestBranchId;
            Dictionary<string, string> weightCodeParts = CommonUtil.GetItemInfo(itemNo); //传进的参数拆分成：{"ItemBarcode":"10178427","ItemWeight":"0.0","ItemPrice":"0.0"}

            #region 数据验证

            if (string.IsNullOrEmpty(weightCodeParts["ItemBarcode"].Trim()))
            {
                entity.TextItemNo = string.Empty;
                result.Msg = string.Format("[{0}]重量码格式不正确，请重新输入。", itemNo);
                return new { result = result };
            }
            //商品验证
            var loaditem = ItemBiz.Proxy.LoadByBarcode(weightCodeParts["ItemBarcode"].Trim());
            // An item found by barcode with ValuationFlag "0" is refused. When no item is found by
            // barcode, the lookup continues through ListItemByProc.
            if (loaditem != null)
            {
                if (loaditem.ValuationFlag == "0")
                {
                    result.Msg = "请录入生鲜商品";
                    return new { result = result };
                }
            }

            var sxml = @"<?xml version='1.0' encoding='utf-16'?> 
                     <SelectItemParams xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' 
                                       xmlns:xsd='http://www.w3.org/2001/XMLSchema'></SelectItemParams>";

            var condition = new ZalvoRa.Core.EntityParams()
            {
                PagerInfo = new PagerInfo
                {
                    ActiveIndex = 0,
                    PageSize = 50
                },
                SqlFilter = sxml
            };

            var selectItemParams = StrUtil.DecodeParams(condition.SqlFilter, typeof(SelectItemParams)) as SelectItemParams;


            // The lookup uses sheet type TB, the session operator and the source branch. Up to 50
            // rows may come back, but only the first row's Id is used.
            selectItemParams.SheetType = "TB"; //商品判断为TB方式
            selectItemParams.OperId = Sess.User.ID; //当前操作员
            selectItemParams.OperBranchId = Sess.User.OperBranchId; //当前操作员所属机构
            selectItemParams.BranchId = branchId; //调出机构
            selectItemParams.Barcode = weightCodeParts["ItemBarcode"];			//商品编码

            var dts = ItemBiz.Proxy.ListItemByProc(condition.PagerInfo, selectItemParams);
            if (dts == null || dts.Rows.Count <= 0)
            {
                entity.TextItemNo = string.Empty;
                result.Msg = string.Format("[{0}]重量码对应的商品不存在，请重新输入。", itemNo);
                return new { result = result };
            }

            //得到商品编码
            string productCodeFull = dts.Rows[0]["Id"].ToString().Trim();

            // Any message from ItemByProc is reported as the weight-code item not existing,
            // whatever the message says.
            var itemres = ItemBiz.Proxy.ItemByProc("TB", Sess.User.ID, Sess.User.OperBranchId, destBranchId, branchId, null, null, productCodeFull, "0", 0, out opertionMsg, "", "");
            //如果返回消息有内容则提示
            if (!string.IsNullOrEmpty(opertionMsg) && opertionMsg.Length > 0)
            {
                entity.TextItemNo = string.Empty;
                result.Msg = string.Format("[{0}]重量码对应的商品不存在，请重新输入。", itemNo);
                return new { result = result };
            }

            #endregion

            #region 处理返回结果
            var dt1 = GetTable();
            DataRow dr = dt1.NewRow();
            dr["ItemId"] = itemres.Id;
            dr["Barcode"] = itemres.Barcode;
            dr["ItemName"] = itemres.Name;
            dr["UnitId"] = itemres.UnitId;
            dr["UnitName"] = itemres.UnitName;
            dr["Size"] = itemres.Size;
            dr["ShelfLife"] = itemres.ShelfLife;
            // ValuationFlag "1" takes the scanned weight as the quantity. Flag "2" takes it only
            // when the Fresh_QuantityAccurate_Flag setting is "1", otherwise 1. Every other case,
            // including no item loaded by barcode, uses 1. For example, weight 0.5 with flag "1"
            // gives quantity 0.5.
            if (loaditem != null && loaditem.ValuationFlag == "1")
            {
                //如果是计价商品，从计重系统删取的重量
                dr["TransferOutQty"] = BaseUtil.VarToFloat(weightCodeParts["ItemWeight"]);
            }
            else if (loaditem != null && loaditem.ValuationFlag == "2")
            {
                string fresh_Quantity_Accurate_Flag = "0";  //生鲜商品是否取得数量
                var freshFalg = SysSettingBiz.Proxy.Load("Fresh_QuantityAccurate_Flag");
                if (freshFalg != null && !string.IsNullOrEmpty(freshFalg.Value))
                {
                    fresh_Quantity_Accurate_Flag = freshFalg.Value.Trim();
                }
                //如果生鲜且取得计量商品
                if (fresh_Quantity_Accurate_Flag == "1")
                {
                    dr["TransferOutQty"] = BaseUtil.VarToFloat(weightCodeParts["ItemWeight"]);
                }
                else
                {
                    dr["TransferOutQty"] = 1;
                }
            }
            else
            {
                dr["TransferOutQty"] = 1;
            }
            dr["RetailPrice"] = itemres.RetailPrice;
            // Retail amounts use quantity times UnitFactor times RetailPrice whatever the
            // UnitBarcodeFlag, formatted to 2 decimals. For example, 0.5 × 1 × 20 gives "10.00",
            // and at tax 0.13 the untaxed value is "8.85".
            dr["RetailSubAmt"] = (BaseUtil.VarToFloat(dr["TransferOutQty"]) * BaseUtil.VarToFloat(itemres.UnitFactor) * itemres.RetailPrice).ToString("f2");
            dr["RetailUnTaxAmt"] = (BaseUtil.VarToFloat(dr["TransferOutQty"]) * BaseUtil.VarToFloat(itemres.UnitFactor) * itemres.RetailPrice / (1 + itemres.PurchaseTaxRate)).ToString("f2");
            dr["ActualQty"] = 0;
            dr["UnitFactor"] = itemres.UnitFactor;
            dr["ActualPrice"] = itemres.ActualPrice;
            dr["SubAmt"] = 0;
            dr["TaxRate"] = itemres.PurchaseTaxRate;
            dr["InTaxRate"] = itemres.PurchaseTaxRate;
            dr["Memo"] = itemres.Memo;
            // ActualQty and SubAmt are filled only for a positive quantity, with SubAmt kept to 4
            // decimals. A zero or negative quantity leaves both at 0.
            if (BaseUtil.VarToFloat(dr["TransferOutQty"]) > 0)
            {
                dr["ActualQty"] = (BaseUtil.VarToFloat(dr["TransferOutQty"]) * BaseUtil.VarToFloat(dr["UnitFactor"])).ToString();//实际数量=调拨数量*换算系数
                dr["SubAmt"] = (BaseUtil.VarToFloat(dr["ActualQty"]) * BaseUtil.VarToFloat(dr["ActualPrice"])).ToString("f4");	//金额=数量*单价
            }
            dr["PieceQty"] = 0;
            dr["IndustryAmt"] = 0;

            //合并行数据
            //添加行数据进去，已经存在商品编码+价格相同的则不添加
            var rowlist = dt1.Select(string.Format(" ItemId = '{0}' and ActualPrice = {1} ", BaseUtil.VarToStr(dr["ItemId"]), BaseUtil.VarToFloat(dr["ActualPrice"])));
            if (rowlist != null && rowlist.Count() > 0)
            {
                var row = rowlist[0];
                row["TransferOutQty"] = BaseUtil.VarToFloat(row["TransferOutQty"]) + BaseUtil.VarToFloat(dr["TransferOutQty"]);//相同商品的调拨数量累加
                row["ActualQty"] = BaseUtil.VarToFloat(row["ActualQty"]) + BaseUtil.VarToFloat(dr["ActualQty"]);//相同商品的实发数量累加
                row["SubAmt"] = BaseUtil.VarToFloat(row["SubAmt"]) + BaseUtil.VarToFloat(dr["SubAmt"]);//相同商品的金额累加
            }
            else
            {
                dt1.Rows.Add(dr); //增加数据行
            }

            // The scan box is emptied, and the updated entity and the one-row grid are returned
            // together.
            entity.TextItemNo = string.Empty;
            result.Status = 1;
            return new { result = result, entity = entity, grid = dt1 };
            #endregion
        }


        [System.Web.Http.HttpPost]
        public object VoucherIdNext(TransferOut entity)
        {
            ObjResult result = new ObjResult { Status = 0, Msg = "" };
            DataTable dt = GetTable();
            // Loads the transfer request named by VoucherId. The request's destination becomes
            // this sheet's source branch and its source becomes the destination, and the summary
            // method is carried over.
            var baseEntity = TransferRequestBiz.Proxy.Load(entity.VoucherId);

            //2 机构赋值，默认通用机构
            entity.BranchId = baseEntity.DestBranchId; //调出机构
            entity.BranchName = baseEntity.DestBranchName;
            entity.DestBranchId = baseEntity.BranchId; //调入机构
            entity.DestBranchName = baseEntity.BranchName;
            entity.DocumentSummaryId = baseEntity.DocumentSummaryId; //单据汇总方式
            entity.DocumentSummaryName = baseEntity.DocumentSummaryName;

            //1 明细表
            foreach (var requestEntry in baseEntity.Details)
            {
                DataRow row = dt.NewRow();
                row["ItemId"] = requestEntry.ItemId;
                row["Barcode"] = requestEntry.Barcode;
                row["ItemName"] = requestEntry.ItemName;
                row["UnitId"] = requestEntry.UnitId;
                row["UnitName"] = requestEntry.UnitName;
                row["Size"] = requestEntry.Size;
                row["UnitFactor"] = requestEntry.UnitFactor;
                // ActualQty is the requested quantity times UnitFactor. For example, 3 packs of
                // factor 6 give 18.
                row["TransferOutQty"] = requestEntry.TransferQty;
                row["ActualQty"] = requestEntry.TransferQty * requestEntry.UnitFactor;
                row["ShelfLife"] = requestEntry.ShelfLife;

                #region 调拨时取配送价

                // The delivery price is looked up for this sheet type from destination to source
                // branch. With UnitBarcodeFlag "1" it is scaled by UnitFactor, so price 2 with
                // factor 6 becomes 12. The retail price is TempRetailPrice unless that is zero at
                // 4 decimals, in which case CRetailPrice is used.
                var itemPrice = ItemBiz.Proxy.GetDeliveryPrice(SheetType, entity.DestBranchId, entity.BranchId, requestEntry.ItemId);
                row["ActualPrice"] = requestEntry.UnitBarcodeFlag == "1" ? itemPrice * requestEntry.UnitFactor : itemPrice;
                row["RetailPrice"] = BaseUtil.Dequal(requestEntry.TempRetailPrice, 0, 4) ? requestEntry.CRetailPrice : requestEntry.TempRetailPrice;
                row["RetailSubAmt"] = requestEntry.CRetailSubAmt.ToString("f2");

                #endregion              
                // SubAmt multiplies the request line's own ActualQty by the unscaled delivery
                // price. For example, ActualQty 12 at price 2 gives 24.
                row["SubAmt"] = requestEntry.ActualQty * itemPrice;
                row["TaxRate"] = ItemBiz.Proxy.GetTaxRateByItemId(requestEntry.ItemId);
                row["InTaxRate"] = BaseUtil.VarToFloat(row["TaxRate"]);
                row["UnTaxAmt"] = (BaseUtil.VarToFloat(row["SubAmt"]) / (1 + BaseUtil.VarToFloat(row["TaxRate"]))).ToString("f2");
                row["RetailUnTaxAmt"] = (BaseUtil.VarToFloat(row["RetailSubAmt"]) / (1 + BaseUtil.VarToFloat(row["TaxRate"]))).ToString("f2");
                row["Memo"] = requestEntry.Memo;
                // The item is loaded again to read its batch flag, which is written as "1" or "0".
                // Batch-managed items then get a batch id for the source branch.
                row["BatchMGTFlag"] = ((ItemBiz.Proxy.Load(BaseUtil.VarToStr(requestEntry.ItemId))).BatchMGTFlag ? "1" : "0");
                if (BaseUtil.VarToStr(row["BatchMGTFlag"]) == "1")
                {
                    row["BatchId"] = ItemBiz.Proxy.GeBatchId("Get", entity.BranchId, requestEntry.ItemId);
                }
                else
                {
                    row["BatchId"] = "";
                }
                // Stock shown is the item's total for the source branch, passed through
                // SqlUtil.GetSQLValue.
                row["StockQty"] = ItemBiz.Proxy.GetItemStockQtyTotal(requestEntry.ItemId, SqlUtil.GetSQLValue(entity.BranchId));
                row["UnitBarcodeFlag"] = requestEntry.UnitBarcodeFlag;
                row["PieceQty"] = 0;
                row["IndustryAmt"] = 0;
                // TotalAmt equals SubAmt because IndustryAmt is 0 on rows built from a request.
                row["TotalAmt"] = BaseUtil.VarToFloat(row["SubAmt"]) + BaseUtil.VarToFloat(row["IndustryAmt"]);
                dt.Rows.Add(row);
            }

            result.Status = 1;
            return new { result = result, entity = entity, grid = dt };
        }


        /// <summary>
        /// The base list result is cast to List&lt;TransferOut&gt; and returned unchanged. Any
        /// other type from the base throws InvalidCastException.
        /// </summary>
        protected override object OnGetData(ZalvoRa.Core.EntityParams pm)
        {
            var _List = (List<TransferOut>)base.OnGetData(pm);
    
            return _List;
        }
        
    }
}
